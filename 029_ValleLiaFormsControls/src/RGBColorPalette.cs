/*
 * Implements a color-picker control with four kinds of box: a zero-color box, an "other colors"
 * box that opens a ColorDialog, fourteen recently used colors, and a panel of palette boxes that
 * all tab pages share. Every color box routes Click, Paint, MouseEnter and MouseLeave to the same
 * four handlers. These handlers branch on the box's Name, either by prefix ("color", "recent") or
 * by exact name ("zeroBox", "otherBox"), so renaming a designer control changes how it behaves.
 * The selection is kept as an ARGB uint plus the Label drawn as pressed, and hotColorBox tracks
 * the box under the mouse. Recent and custom colors persist through Application.Parameters, while
 * tab names and palette colors come from Application.RGBColorNames.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// カラーパレット
	/// </summary>
	[Designer(typeof(RGBColorPaletteDesigner))]
	public partial class RGBColorPalette : UserControl
	{
        /// <summary>
        /// ゼロ色を有効にする
        /// </summary>
        private bool enabledZeroColor = true;
        /// <summary>
        /// ゼロ色
        /// </summary>
        private uint zeroColor;
        /// <summary>
        /// ゼロ色の文字
        /// </summary>
        private string zeroText = "色なし";
        /// <summary>
        /// ゼロ色の色を表示する
        /// </summary>
        private bool showNonZeroColor = false;
        /// <summary>
        /// 最近使った色を有効にする
        /// </summary>
        private bool enabledRecentColor = false;
        /// <summary>
        /// 最近使ったキー
        /// </summary>
        private string recentKey = "";
        /// <summary>
        /// 選択色
        /// </summary>
        private uint selectedColor = 0;
        /// <summary>
        /// ホットしている色ボックス
        /// </summary>
        private System.Windows.Forms.Label hotColorBox = null;
        /// <summary>
        /// 選択された色ボックス
        /// </summary>
        private System.Windows.Forms.Label selectedColorBox = null;

        /// <summary>
        /// カラーパレット
        /// </summary>
        public RGBColorPalette()
        {
            // この呼び出しはデザイナーで必要です。
            InitializeComponent();

            // Both calls work on the designer controls, so they must follow InitializeComponent.
            Application.DpiHelper.SetupDefaultFont(this);
            // Builds tab pages from the color-name categories; palette box colors are filled in
            // later, when a page is selected.
            InitColorBoxTabPages();
        }

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                GC.KeepAlive(this);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// 色が選択されたときのイベント
        /// </summary>
        [Category("RGBColorPalette")]
        [Description("色が選択されたときのイベント")]
        [Browsable(true)]
        public event EventHandler SelectColor;
        /// <summary>
        /// Copies the delegate to a local first, so a handler removed on another thread between the
        /// null check and the call cannot cause a null invocation.
        /// </summary>
        protected void raise_SelectColor(Object value0, EventArgs value1) { var pE = SelectColor; if (pE != null) pE(value0, value1); } 

        /// <summary>
        /// その他の色が選択されたときのイベント
        /// </summary>
        [Category("RGBColorPalette")]
        [Description("その他の色が選択されたときのイベント")]
        [Browsable(true)]
        public event EventHandler SelectOtherColor;
        protected void raise_SelectOtherColor(Object value0, EventArgs value1) { var pE = SelectOtherColor; if (pE != null) pE(value0, value1); }

        /// <summary>
        /// ゼロ色を表示
        /// </summary>
        [Category("RGBColorPalette")]
        [Description("ゼロ色を表示")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool EnabledZeroColor
        {
            get { return enabledZeroColor; }
            set 
            {
                // Returns early so the layout shift below happens once per actual change; running
                // it on an unchanged value would move every control again.
                if (enabledZeroColor == value)
                    return;
                // y is the vertical offset applied to every child and to the control's height.
                // With zeroBox.Top 3 and the tab control at 30, hiding gives y = -27 (zeroBox
                // moves to -24, the tabs to 3); showing then computes 3 - (-24) = 27, which
                // restores 3 and 30.
                int y;
                if (value)
                {
                    int h = zeroBox.Top;
                    y = tabControlColorSet.Top - h;
                }
                else
                {
                    y = zeroBox.Top - tabControlColorSet.Top;
                }
                // zeroBox is shifted as well, which lets the show branch recover the gap from its
                // moved position.
                foreach (Control ctrl in this.Controls) ctrl.Top += y;
                this.Height += y;
                enabledZeroColor = value;
                zeroBox.Visible = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ゼロ色の文字列
        /// </summary>
        [Category("RGBColorPalette")]
        [Description("ゼロ色の文字列")]
        [Browsable(true)]
        [DefaultValue("色なし")]
        public string ZeroColorText
        {
            get { return zeroText; }
            set
            {
                zeroText = value;
                // Invalidate(true) repaints the child boxes too, so zeroBox redraws with the new
                // text.
                this.Invalidate(true);
            }
        }

        /// <summary>
        /// ゼロ色の色
        /// </summary>
        [Category("RGBColorPalette")]
        [Description("ゼロ色の色")]
        [Browsable(true)]
        [DefaultValue(0)]
        public uint ZeroColor
        {
            get { return zeroColor; }
            set 
            {
                zeroColor = value;
                // Rebuilds the tooltip before repainting; for a zero value InitZeroBoxToolTip
                // leaves the existing tooltip as it is.
                InitZeroBoxToolTip();
                this.Invalidate(true);
            }
        }

        /// <summary>
        /// ゼロ色の色が０でも表示する
        /// </summary>
        [Category("RGBColorPalette")]
        [Description("ゼロ色の色が０でも表示する")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool ShowNonZeroColor
        {
            get { return showNonZeroColor; }
            set { showNonZeroColor = value; }
        }

        /// <summary>
        /// 最近使った色を表示
        /// </summary>
        [Category("RGBColorPalette")]
        [Description("最近使った色を表示")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool EnabledRecentColor
        {
            get { return enabledRecentColor; }
            set { enabledRecentColor = value; }
        }

        /// <summary>
        /// 最近使った色のキー
        /// </summary>
        [Category("RGBColorPalette")]
        [Description("最近使った色のキー")]
        [Browsable(true)]
        [DefaultValue("")]
        public string RecentKey
        {
            get { return recentKey; }
            set 
            {
                recentKey = value;
                // Assigning a key immediately reloads the fourteen recent boxes from the values
                // stored under that key; an empty key leaves them unchanged.
                LoadRecentColor();
            }
        }

        /// <summary>
        /// 選択されている色
        /// </summary>
        [Category("RGBColorPalette")]
        [Description("選択されている色")]
        [Browsable(true)]
        [DefaultValue(0)]
        public uint SelectedColor
        {
            get { return selectedColor; }
            set
            {
                // Resolves which Label draws as pressed: 0 means zeroBox; otherwise a palette box
                // with the same ARGB, then a recent box, else none.
                selectedColor = value;
                selectedColorBox = null;
                TabPage tabSel = null;
                if (value == 0)
                {
                    selectedColorBox = zeroBox;
                }
                else
                {
                    string name;
                    // The category tab and the palette search need the color-name table; without
                    // it only the recent boxes are searched.
                    if (Application.RGBColorNames != null)
                    {
                        name = Application.RGBColorNames.FindCategoryName(this.selectedColor);
                        // A null or empty category name leaves tabSel null, which falls back to
                        // the first page below.
                        if (!string.IsNullOrEmpty(name))
                        {
                            foreach (TabPage tab in this.tabControlColorSet.TabPages)
                            {
                                if (tab.Text != name)
                                    continue;
                                tabSel = tab;
                                break;
                            }
                        }

                        // The palette boxes still hold the colors of the currently shown page
                        // here, because the tab switch comes after this search.
                        foreach (Control ctrl in panelColors.Controls)
                        {
                            name = "color";
                            if (!ctrl.Name.StartsWith(name))
                                continue;
                            Color c = ctrl.BackColor;
                            // ToArgb includes alpha, so opaque red is 0xFFFF0000 and matches only
                            // a selectedColor of exactly that value; the uint is cast to int to
                            // compare.
                            if (c.ToArgb() == (int)this.selectedColor)
                            {
                                selectedColorBox = ctrl as System.Windows.Forms.Label;
                                if (selectedColorBox != null)
                                    break;
                            }
                        }
                    }

                    if (selectedColorBox == null)
                    {
                        foreach (Control ctrl in this.Controls)
                        {
                            name = "recent";
                            if (!ctrl.Name.StartsWith(name))
                                continue;
                            Color c = ctrl.BackColor;
                            if (c.ToArgb() == (int)this.selectedColor)
                            {
                                selectedColorBox = ctrl as System.Windows.Forms.Label;
                                if (selectedColorBox != null)
                                    break;
                            }
                        }
                    }
                }

                // With no matching category the first page is shown; TabPages[0] exists because
                // the designer adds tabPageStandard.
                if (tabSel == null) tabSel = tabControlColorSet.TabPages[0];
                tabControlColorSet.SelectedTab = tabSel;
                // Before the control is created, the Selected handler is called directly so the
                // shared panel is placed on the page and filled without relying on the Selected
                // event.
                if (!this.Created)
                    TabControlColorSet_Selected(null, null);
                this.Invalidate(true);
            }
        }

         
        /// <summary>
        /// カスタムカラーをロードする
        /// </summary>
        /// <returns>カスタムカラー配列</returns>
        public static Int32[] LoadCustomColor()
		{
			int i;
			// Always returns 16 entries read from keys RGBColorPalette.CustomColor.0 to .15; a
			// missing key yields 0x00ffffff.
			var customColors = new Int32[16];
            for(i=0; i < 16; ++i)
            {
                string name = "RGBColorPalette.CustomColor." + i.ToString();
                customColors[i] = Application.Parameters.GetInt32(name, 0x00ffffff);
            }
            return customColors;
        }

        /// <summary>
        /// カスタムカラーを保存する
        /// </summary>
        /// <param name="customColors">カスタムカラー配列</param>
        public static void SaveCustomColor(int[] customColors)
		{
			// A null array writes nothing. Entries past index 15 are ignored, and a shorter array
			// fills the remaining slots with 0x00ffffff: for 10 elements, slots 0 to 9 get its
			// values and slots 10 to 15 the default.
			if (customColors != null)
			{
				for(int i=0; i < 16; ++i)
                {
                    string text;
                    if (i < customColors.Length)
                    {
                        int index = customColors[i];
                        text = "RGBColorPalette.CustomColor." + i.ToString();
                        Application.Parameters.set_Int32(text, index);
                    }
                    else
                    {
                        int j = i;
                        text = "RGBColorPalette.CustomColor." + j.ToString();
                        Application.Parameters.set_Int32(text, 0x00ffffff);
                    }
                }
			}
		}

		/// <summary>
		/// 最近使った色の配列をロードする
		/// </summary>
		private void LoadRecentColor()
		{
            // Without a key there is nowhere to read from, so the boxes keep their current colors.
            if (string.IsNullOrEmpty(recentKey))
            {
                GC.KeepAlive(this);
                return;
            }

			var labels = new System.Windows.Forms.Label[] { recentBox1, recentBox2, recentBox3, recentBox4, recentBox5, recentBox6, recentBox7, recentBox8, recentBox9, recentBox10, recentBox11, recentBox12, recentBox13, recentBox14 };
			int index;
            // No separator comes before the index: the key "Pen" reads Pen.RecentColor0 through
            // Pen.RecentColor13, one per box in array order.
            string text = recentKey + ".RecentColor";
            int length = labels.Length;
			for(index=0; index < length; ++index)
			{
                int j = index;
                string colorKey = text + j.ToString();
                // A missing entry defaults to uint.MaxValue, which FromArgb turns into opaque
                // white (0xFFFFFFFF).
                uint recentColor = Application.Parameters.GetUInt32(colorKey, uint.MaxValue);
                Color backColor = Color.FromArgb((int)recentColor);
                labels[index].BackColor = backColor;
			}
			InitRecentBoxToolTip();
		}

		/// <summary>
		/// 最近使った色の配列をセーブする
		/// </summary>
		private void SaveRecentColor()
		{
            // Without a key nothing is stored. Only the parameters are written here; the boxes
            // show the new order after LoadRecentColor runs, as on the next RecentKey assignment.
            if (string.IsNullOrEmpty(recentKey))
            {
                GC.KeepAlive(this);
                return;
            }

            System.Windows.Forms.Label[] labels = new System.Windows.Forms.Label[] { recentBox1, recentBox2, recentBox3, recentBox4, recentBox5, recentBox6, recentBox7, recentBox8, recentBox9, recentBox10, recentBox11, recentBox12, recentBox13, recentBox14 };
            int i2, l, u, j, w;
			uint color;
            string text = recentKey + ".RecentColor";
            i2 = 0;
            color = selectedColor;
            // A nonzero selection takes slot 0 and the boxes follow from slot 1; a zero selection
            // writes no leading entry, so the first kept box lands in slot 0.
            if (color != 0)
            {
                int i1 = 0;
                string firstColorKey = text + i1.ToString();
                Application.Parameters.set_UInt32(firstColorKey, color);
                i2 = 1;
            }
            u = 0;
            l = labels.Length;
			// Copies the box colors in order, skipping each one equal to the selection, and stops
			// once 14 slots are written, so the last box can drop out. With boxes A, B, C ... N
			// and C selected, the stored order becomes C, A, B, D ... N; with a new color X it
			// becomes X, A ... M.
			for(j = u; j < l && i2 < l; ++j)
			{
                Color backColor = labels[j].BackColor;
                w = backColor.ToArgb();
                color = (uint)w;
                if (color != this.selectedColor)
                {
                    int i3 = i2;
                    string colorKey = text + i3.ToString();
                    Application.Parameters.set_UInt32(colorKey, color);
                    i2 = i2 + 1;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
		/// カラータブを初期化する
		/// </summary>
		private void InitColorBoxTabPages()
		{
            // Without the color-name table, the designer's single page stays as it is.
            if (Application.RGBColorNames == null)
            {
                GC.KeepAlive(this);
                return;
            }

            int index = 0;
            string[] categoryNames = Application.RGBColorNames.Names;
            int length = categoryNames.Length;
            TabPage tab;
            if (0 < length)
            {
                do
                {
                    string text = categoryNames[index];
                    // Existing pages are renamed in place, starting with the designer's
                    // tabPageStandard at index 0. A page is appended only when index has reached
                    // the page count, and pages beyond the category count are left untouched.
                    if (this.tabControlColorSet.TabPages.Count == index)
                    {
                        tab = new TabPage();
                        tab.Text = text;
                        tab.UseVisualStyleBackColor = true;
                        tabControlColorSet.TabPages.Add(tab);
                    }
                    else
                    {
                        tabControlColorSet.TabPages[index].Text = text;
                    }

                    ++index;
                }
                while (index < length);
            }
            // Leaves no page selected; palette colors are filled only when
            // TabControlColorSet_Selected runs for a page, for example through SelectedColor.
            tabControlColorSet.SelectedIndex = -1;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 最近使った色のカラー名を設定する
        /// </summary>
		private void InitRecentBoxToolTip()
		{
            // Matches on the "recent" name prefix, so each recentBox gets a tooltip with the full
            // name of its current ARGB color.
            foreach (Control control in this.Controls)
            {
                string text = "recent";
                if (!control.Name.StartsWith(text))
                    continue;
                Color backColor = control.BackColor;
                toolTip1.SetToolTip(control, Application.RGBColorNames.get_FullName((uint)backColor.ToArgb()));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        ///  ゼロ色のカラー名を設定する
        /// </summary>
		private void InitZeroBoxToolTip()
		{
			uint zeroColorValue = this.zeroColor;
			// A zero color leaves zeroBox's tooltip unchanged; otherwise the tooltip is zeroText,
			// a space, and the table's name for the color.
			if (zeroColorValue != 0u)
			{
				string toolTip = this.zeroText + " " + Application.RGBColorNames[zeroColorValue];
                toolTip1.SetToolTip(zeroBox, toolTip);
			}
            GC.KeepAlive(this);
        }

        /// <summary>
		/// カラーボックスがクリックされた
		/// </summary>
		private void ColorBox_Click(Object sender, EventArgs e)
		{
			// Every color box shares this handler, so the branch is chosen by the sender's Name.
			var colorBox = sender as System.Windows.Forms.Label;
            if (colorBox != null)
			{
                ColorDialog diag;
                System.Windows.Forms.Label colorBox3;
                System.Windows.Forms.Label colorBox2;
                uint sc;
                string text;
                string name2;
                Color item;
                text = "otherBox";
                if (colorBox.Name == text)
                {
                    diag = new ColorDialog();
                    sc = selectedColor;
                    // 0 means no color, so the dialog keeps its own starting color.
                    if (sc != 0)
                    {
                        item = Color.FromArgb((int)sc);
                        diag.Color = item;
                    }
                    diag.CustomColors = LoadCustomColor();
                    // On cancel nothing changes and no event is raised.
                    if (Application.ModalDialog.Show(diag, this) == DialogResult.OK)
                    {
                        SaveCustomColor(diag.CustomColors);
                        item = diag.Color;
                        // The field is set directly rather than through SelectedColor, so
                        // selectedColorBox and the shown tab stay unchanged; palette boxes of the
                        // same color still draw pressed because Paint compares them by value.
                        this.selectedColor = (uint)item.ToArgb();
                        SaveRecentColor();
                        // SelectOtherColor fires before SelectColor, and both get this control as
                        // sender.
                        raise_SelectOtherColor(this, e);
                        raise_SelectColor(this, e);
                    }
                }
                else
                {
                    text = "zeroBox";
                    if (colorBox.Name == text)
                    {
                        // The previous box is kept so both the old and the new box are refreshed
                        // and their borders redrawn at once.
                        var selectedColorBox = this.selectedColorBox;
                        this.selectedColorBox = colorBox;
                        this.selectedColor = 0u;
                        if (selectedColorBox != null)
                        {
                            selectedColorBox.Refresh();
                        }

                        if (this.selectedColorBox != null)
                        {
                            this.selectedColorBox.Refresh();
                        }

                        raise_SelectColor(this, e);
                    }
                    else
                    {
                        // Same swap as for zeroBox: the old box loses its pressed border and the
                        // clicked one gains it.
                        colorBox2 = selectedColorBox;
                        this.selectedColorBox = colorBox;
                        item = colorBox.BackColor;
                        selectedColor = (uint)item.ToArgb();
                        if (colorBox2 != null)
                        {
                            colorBox2.Refresh();
                        }
                        colorBox3 = selectedColorBox;
                        if (colorBox3 != null)
                        {
                            colorBox3.Refresh();
                        }
                        name2 = "recent";
                        // Only clicks on recent boxes reorder the stored recent list; palette
                        // clicks do not.
                        if (colorBox.Name.StartsWith(name2))
                        {
                            SaveRecentColor();
                        }

                        raise_SelectColor(this, e);
                    }
                }
			}
		}

        /// <summary>
        /// カラーボックスを描く
        /// </summary>
		private void ColorBox_Paint(Object sender, PaintEventArgs e)
		{
			var colorBox = sender as System.Windows.Forms.Label;
            if (colorBox != null)
			{
				Rectangle clientRectangle = colorBox.ClientRectangle;

                string text = "color";
				// Palette boxes (names starting with "color") draw pressed when their color equals
				// selectedColor, whatever selectedColorBox is; every other box draws pressed only
				// when it is selectedColorBox. Unpressed boxes get a raised border when hot and a
				// flat one otherwise.
				if ((colorBox.Name.StartsWith(text) || colorBox != this.selectedColorBox)
					&& (!colorBox.Name.StartsWith(text) || (uint) colorBox.BackColor.ToArgb() != selectedColor))
				{
					if (colorBox == this.hotColorBox)
                    {
                        Color backColor = this.BackColor;
                        System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, clientRectangle, backColor, ButtonBorderStyle.Outset);
					}
					else
                    {
                        Color backColor = this.BackColor;
                        System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, clientRectangle, backColor, ButtonBorderStyle.Solid);
					}
				}
				else
                {
                    Color backColor = this.BackColor;
                    System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, clientRectangle, backColor, ButtonBorderStyle.Inset);
				}

				// Shrinks by one pixel per side: a 20x20 client area gives the dark frame at (1,1)
				// sized 18x18 and, after the second shrink, a 16x16 content area at (2,2).
				++clientRectangle.X;
				++clientRectangle.Y;
				clientRectangle.Width -= 2;
				clientRectangle.Height -= 2;

				Color controlDark = SystemColors.ControlDark;
				System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, clientRectangle, controlDark, ButtonBorderStyle.Solid);

				++clientRectangle.X;
				++clientRectangle.Y;
				clientRectangle.Width -= 2;
				clientRectangle.Height -= 2;

				Color foreColor;
				// A disabled palette draws text in ControlDark instead of the box's ForeColor.
				if (this.Enabled)
				{
					foreColor = colorBox.ForeColor;
				}
				else
				{
					foreColor = SystemColors.ControlDark;
				}
				Color backColor2 = colorBox.BackColor;

                // Only otherBox and zeroBox get content; the other boxes show just their BackColor
                // inside the frames.
                text = "otherBox";
				if (colorBox.Name == text)
				{
                    string s = "その他の色";
					ControlPaint.DrawTextItem(e.Graphics, s, colorBox.Font, clientRectangle, foreColor, backColor2);
				}
				else
				{
                    text = "zeroBox";
					if (colorBox.Name == text)
					{
						// There are three zeroBox layouts: with zeroColor 0, the no-color item
						// sized by MeasureRGBColorItem when ShowNonZeroColor is set, or else plain
						// zeroText; with a nonzero zeroColor, a swatch drawn with its text.
						if (this.zeroColor == 0u)
						{
							if (this.ShowNonZeroColor)
							{
								Size szText = ControlPaint.MeasureRGBColorItem(this.zeroText, colorBox.Font);
								// Centers the measured item horizontally: a 100-pixel area and
								// 60-pixel text give an offset of 20 and a width of 60; text wider
								// than the area gives a negative offset.
								int textOffset = (clientRectangle.Width - szText.Width) / 2;
								clientRectangle.X += textOffset;
								clientRectangle.Width = szText.Width;
								string rgb10Text = this.zeroText;
								ControlPaint.DrawRGBNonColorItem(e.Graphics, rgb10Text, colorBox.Font, clientRectangle, foreColor, backColor2);
							}
							else
							{
								Size szText = ControlPaint.MeasureTextItem(this.zeroText, colorBox.Font);
								int textOffset = (clientRectangle.Width - szText.Width) / 2;
								clientRectangle.X += textOffset;
								clientRectangle.Width = szText.Width;
								string s = this.zeroText;
								ControlPaint.DrawTextItem(e.Graphics, s, colorBox.Font, clientRectangle, foreColor, backColor2);
							}
						}
						else
						{
							Size szText = ControlPaint.MeasureColorItem(this.zeroText, colorBox.Font);
							int textOffset = (clientRectangle.Width - szText.Width) / 2;
							clientRectangle.X += textOffset;
							clientRectangle.Width = szText.Width;
							string rgbText = this.zeroText;
							uint rgb = this.zeroColor;
							ControlPaint.DrawRGBColorItem(e.Graphics, rgb, rgbText, colorBox.Font, clientRectangle, foreColor, backColor2);
						}
					}
				}

                GC.KeepAlive(this);
			}
		}


        /// <summary>
		/// カラーボックスにマウスがのった
		/// </summary>
		private void ColorBox_MouseEnter(Object sender, EventArgs e)
		{
            var colorBox = sender as Label;
            if (colorBox != null)
			{
				// The previous hot box is refreshed to drop its raised border, and the new one to
				// gain it.
				var colorBox2 = this.hotColorBox;
				this.hotColorBox = colorBox;
				if (colorBox2 != null)
				{
					colorBox2.Refresh();
				}

				if (this.hotColorBox != null)
				{
					this.hotColorBox.Refresh();
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// カラーボックスからマウスが離れた
		/// </summary>
		private void ColorBox_MouseLeave(Object sender, EventArgs e)
		{
            var colorBox = sender as Label;
            if (colorBox != null)
			{
				// Clears only if this box is still hot, so a leave arriving after another box's
				// enter does not clear the newer hot box.
				if (this.hotColorBox == colorBox)
				{
					this.hotColorBox = null;
					colorBox.Refresh();
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// カラーセットタブが選択された
		/// </summary>
		private void TabControlColorSet_Selected(object sender, TabControlEventArgs e)
		{
            // Also called directly with null arguments from SelectedColor, so it reads the page
            // from the tab control instead of from e.
            if (Application.RGBColorNames == null)
            {
                GC.KeepAlive(this);
                return;
            }

            TabPage page = this.tabControlColorSet.SelectedTab;
            if (page == null)
            {
                GC.KeepAlive(this);
                return;
            }

            string categoryName = page.Text;
            // A page whose text is not a known category leaves the palette boxes as they are.
            if (!Application.RGBColorNames.Contains(categoryName))
            {
                GC.KeepAlive(this);
                return;
            }

            RGBColorName lhs = Application.RGBColorNames.get_Item(categoryName);
            foreach (Control control in this.panelColors.Controls)
            {
                string text = "color";
                if (!control.Name.StartsWith(text))
                    continue;
                // Splits the box name into text and numeric parts; the numbers, which the cast
                // expects as doubles, give the column (first) and the row (second, 0 when absent).
                var source = StringConvert.DivideString(control.Name);
                int index = 0;
                int value = 0;
                foreach (var item2 in source)
                {
                    if (item2.GetType() == typeof(string))
                    {
                        continue;
                    }
                    double value2 = (double) item2;
                    if (index == 0)
                    {
                        index = (int)value2;
                        continue;
                    }
                    value = (int)value2;
                }
                Color empty = Color.Black;
                // Maps the name to a slot in the category as index*6+value-6, so color1Box is 0,
                // color1Box5 is 5, color2Box is 6 and color14Box5 is 83; a name without a number
                // keeps index 0 and skips the lookup.
                if (index != 0 && lhs.GetColor((index * 6 + value - 6), ref empty))
                {
                    toolTip1.SetToolTip(control, lhs.get_FullName((uint)empty.ToArgb()));
                }
                // The back color is assigned even when the lookup is skipped or fails, so such a
                // box shows whatever empty holds, starting from Black.
                control.BackColor = empty;
            }
            Panel panelColors = this.panelColors;
            // One panel serves all pages: adding it to this page's Controls moves it off the
            // previously shown page.
            page.Controls.Add(panelColors);
            GC.KeepAlive(this);
        }
    }
}
