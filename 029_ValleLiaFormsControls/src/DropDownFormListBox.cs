/*
 * Provides a borderless tool window holding one owner-drawn list box that acts as a drop-down
 * picker for colors, line widths, patterns, hatch styles, fonts, icons, edge marks, construct
 * divisions, data-bound rows or caller-painted rows. A SetDropDownItems overload is called first:
 * it records the kind in itemsMode, keeps the source collection in items, and fills the list with
 * keys, numbers or empty placeholder strings. CalcBounds then measures the widest row for that
 * kind and sizes and places the form against a cell rectangle. While the form is shown,
 * ListBox_DrawItem paints each row from items. A click or Return closes the form and raises
 * Selected with SelectedIndex mapped back to the caller's numbering.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// DropDownFormListBox の概要の説明です。
	/// </summary>
	public class DropDownFormListBox : System.Windows.Forms.Form
	{
		/// <summary>
		/// The only child control, docked to fill the form; every row is painted by
		/// ListBox_DrawItem rather than by the list itself.
		/// </summary>
		private ListBox listBox = new ListBox();

//#region イベント
		public event DrawItemEventHandler DrawItem;			//概要:描画の実行
		/// <summary>
		/// Raised after the form has been closed by an item click or Return, never by Escape.
		/// </summary>
		public event SelectedIndexEventHandler Selected;	//概要:選択の実行
/// <summary>
/// 必要なデザイナ変数です。
/// </summary>
private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Picks the measuring, drawing and index-mapping branch in every other method; the last
		/// SetDropDownItems call wins, and before any call it holds DataSource, the enum's first
		/// member.
		/// </summary>
		private ItemsMode itemsMode;
		/// <summary>
		/// Holds the source for the current mode (Colors, Widths, PatternsEx, HatchStyles,
		/// FontFamily[], uint[] or a string[] of captions) and is cast back per mode. The
		/// DataSource overloads leave it untouched.
		/// </summary>
		private object items;
		/// <summary>
		/// Holds the layer entry's value handed to the measure and draw helpers: a color, width or
		/// pattern number, or, in CGColors mode, the uint color stored as int.
		/// </summary>
		private int byLayerNo;
		/// <summary>
		/// When true, Colors and Widths lists carry an extra first row for the layer entry, so row
		/// and caller index match; when false, SelectedIndex shifts by one.
		/// </summary>
		private bool isByLayer = false;
		private bool isByLayerColor = false;
		/// <summary>
		/// Set only by SetDropDownItems(string, object); when it is non-empty, DataSource rows are
		/// measured and drawn with an image from Application.OtherImages.
		/// </summary>
		private string propertyID;
		/// <summary>
		/// Stays 0, meaning no lower bound, unless MinimumHeight is set; CalcBounds applies it
		/// after the maximum cap.
		/// </summary>
		private int minimumHeight;
		private int maximumHeight;
		/// <summary>
		/// Used as the content width in OwnerDraw mode; remains 0 unless a positive width was
		/// passed.
		/// </summary>
		private int itemWidthOfOwnerDraw;
		
		/// <summary>
		/// Optional caption for the layer row in Colors, Widths and Patterns modes; when null or
		/// empty, the helper overloads without a caption are called.
		/// </summary>
		public string ByLayerText = null;

//#region コンストラクタ
		//概要:コンストラクタ
		public DropDownFormListBox()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			
			DpiHelper.SetupDefaultFont(this);
			// 300 logical pixels are converted to device pixels so the height cap scales with DPI.
			maximumHeight = DpiHelper.ToDevice(300);
			itemWidthOfOwnerDraw = 0;
		}
//#endregion コンストラクタ
		
		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.SuspendLayout();
			
			this.listBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listBox.Dock = DockStyle.Fill;
			this.listBox.Location = new System.Drawing.Point(0, 0);
			this.listBox.Name = "listBox";
			this.listBox.OwnerDrawItem = true;
			this.listBox.SelectedByMouseMove = true;
			this.listBox.Size = new System.Drawing.Size(159, 153);
			this.listBox.TabIndex = 0;
			this.listBox.ItemClick += new System.EventHandler(this.ListBox_ItemClick);
			this.listBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);
			
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			
			this.ClientSize = new System.Drawing.Size(159, 153);
			this.ControlBox = false;
			this.Controls.Add(this.listBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DropDownFormListBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
		}
		#endregion Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// Translates between list rows and caller values. In Patterns and HatchStyles modes the
		/// getter returns the number stored in the selected row, and the setter searches for that
		/// number. In Colors and Widths without a layer row, caller values run one above rows: row
		/// 2 reads as 3, and setting 3 selects row 2. A -1 passes through unchanged; other modes
		/// use the row index as-is.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				int selectedIndex = listBox.SelectedIndex;
				switch(itemsMode)
				{
					case ItemsMode.Patterns:
					case ItemsMode.HatchStyles:
						if(selectedIndex >= 0 && selectedIndex < listBox.Items.Count)
						{
							// Rows hold boxed shorts, so the unboxing cast must name short exactly
							// before widening to int.
							selectedIndex = (short)listBox.Items[selectedIndex];
						}
						break;
					case ItemsMode.Colors:
					case ItemsMode.Widths:
						if(isByLayer == false && selectedIndex != -1)
						{
							selectedIndex++; //ByLayerを含んでいるAdd()した時、Insert(0,)しているのでIndexが1ズレる
						}
						break;
				}
				return selectedIndex;
			}
			
			set
			{
				switch(itemsMode)
				{
					case ItemsMode.Patterns:
					case ItemsMode.HatchStyles:
						// Starts at 0, so a number not found in any row selects the first row.
						int rv = 0;
						for(int i = 0;i < listBox.Items.Count;i++)
						{
							short id = (short)listBox.Items[i];
							if(id == value)
							{
								rv = i;
								break;
							}
						}
						value = rv;
						break;
					case ItemsMode.Colors:
					case ItemsMode.Widths:
						// With a layer row, row and caller value already match, so no shift is
						// applied.
						if(isByLayer == false && value != -1) //-1はCustom用に加算できないので、簡単においておく
						{
							value--; //ByLayerを含んでいるAdd()した時、Insert(0,)しているのでIndexが1ズレるので、ここではズラす
						}
						break;
				}
				// A value at or beyond the row count is dropped and the current selection stays.
				if(value < listBox.Items.Count)
				{
					listBox.SelectedIndex = value;
				}
			}
		}
		
		/// <summary>
		/// Read only by CalcBounds, so it must be set before that call.
		/// </summary>
		public int MinimumHeight
		{
			get
			{
				return minimumHeight;
			}
			set
			{
				minimumHeight = value;
			}
		}
		
		/// <summary>
		/// Read by CalcBounds to cap the height; rows beyond it scroll.
		/// </summary>
		public int MaximumHeight
		{
			get
			{
				return maximumHeight;
			}
			set
			{
				maximumHeight = value;
			}
		}
		
		
		/// <summary>
		/// Exposes the list's font, for example so an OwnerDraw caller can measure its rows the
		/// same way they are drawn.
		/// </summary>
		public Font ListFont
		{
			get
			{
				return listBox.Font;
			}
		}

		public void SetDropDownItems(ConstructDivisionSetting setting, PatternsEx patterns)
		{
			// Rows are the ConstructDivisionInfo objects themselves; the patterns are kept to draw
			// each row's pattern by PatternID. None of the overloads clear existing rows, so a
			// second fill appends.
			itemsMode = ItemsMode.ConstructDivision;
			items = patterns;

			foreach (ConstructDivisionInfo info in setting.GetInfoList())
			{
				listBox.Items.Add(info);
			}
		}

		
		//概要:Iconsをドロップダウンリストに登録する
		public void SetDropDownItems(string[] imageKeys, string[] texts)
		{
			itemsMode = ItemsMode.Icons;
			// The captions form an array parallel to the image-key rows; measuring and drawing
			// index it by row, so it needs at least as many entries.
			items = texts;
			
			listBox.Items.AddRange(imageKeys);
		}
		
		
		//概要:Fontsをドロップダウンリストに登録する
		public void SetDropDownItems(FontFamily[] fontFamilies)
		{
			itemsMode = ItemsMode.Font;
			items = fontFamilies;
			
			// Rows are the families themselves, and ListBox_DrawItem reads the same array by row
			// index.
			listBox.Items.AddRange(fontFamilies);
		}
		
		
		//概要:HatchStylesをドロップダウンリストに登録する
		public void SetDropDownItems(HatchStyles hatchStyles)
		{
			itemsMode = ItemsMode.HatchStyles;
			items = hatchStyles;
			
			// A leading 0 row comes before the style keys, which follow in the collection's
			// enumeration order.
			listBox.Items.Add((short)0);
			
			foreach(short number in hatchStyles.Keys)
			{
				listBox.Items.Add(number);
			}
		}
		
		
		//概要:PrimitivePatternsをドロップダウンリストに登録する
		public void SetDropDownItems(PatternsEx patterns, int layerPatternNo)
		{
			itemsMode = ItemsMode.Patterns;
			items = patterns;
			isByLayer = true;
			// The layer value is later passed to DrawPatternItem together with each row's number.
			byLayerNo = layerPatternNo;
			
			// Row 0 holds the number 0 as the layer entry. Enabled standard numbers follow in
			// sorted order, then custom pattern IDs, all boxed as short.
			listBox.Items.Add((short)0);
			
			short[] numbers = patterns.Patterns.GetSortedNumbers();
			for(int i = 0;i < numbers.Length;i++)
			{
				short number = numbers[i];
				if(patterns.Patterns.IsEnableIndex(number))
				{
					listBox.Items.Add(number);
				}
			}
			
			foreach(CustomPatterns.Item item in patterns.CustomPatterns.Values)
			{
				short number = item.ID;
				listBox.Items.Add(number);
			}
		}
		
		
		//概要:PrimitivePatternsをドロップダウンリストに登録する
		public void SetDropDownItems(PatternsEx patterns)
		{
			itemsMode = ItemsMode.Patterns;
			items = patterns;
			// Same filling as the by-layer overload without the leading 0 row, so the first
			// enabled pattern is row 0.
			isByLayer = false;
			
			short[] numbers = patterns.Patterns.GetSortedNumbers();
			for(int i = 0;i < numbers.Length;i++)
			{
				short number = numbers[i];
				if(patterns.Patterns.IsEnableIndex(number))
				{
					listBox.Items.Add(number);
				}
			}
			
			foreach(CustomPatterns.Item item in patterns.CustomPatterns.Values)
			{
				short number = item.ID;
				listBox.Items.Add(number);
			}
		}
		

		//概要:Widthsをドロップダウンリストに登録する
		public void SetDropDownItems(Widths widths, int layerWidthNo)
		{
			itemsMode = ItemsMode.Widths;
			items = widths;
			isByLayer = true;
			byLayerNo = layerWidthNo;
			
			// Adds one empty placeholder per width plus one for the layer row, so 5 widths give 6
			// rows. The strings are never shown, because drawing reads widths by row index.
			string[] texts = new string[widths.Count + 1];
			
			for(int i = 0;i < texts.Length;i++)
			{
				texts[i] = string.Empty;
			}
			
			listBox.Items.AddRange(texts);
		}
		
		
		//概要:Widthsをドロップダウンリストに登録する
		public void SetDropDownItems(Widths widths)
		{
			itemsMode = ItemsMode.Widths;
			items = widths;
			isByLayer = false;
			
			// Without a layer row, row 0 is drawn as width number 1 (ListBox_DrawItem passes
			// e.Index + 1).
			string[] text = new string[widths.Count];
			
			for(int i = 0;i < text.Length;i++)
			{
				text[i] = string.Empty;
			}
			
			listBox.Items.AddRange(text);
		}
		
		
		public void SetDropDownItems(Colors colors, int layerColorNo)
		{
			itemsMode = ItemsMode.Colors;
			items = colors;
			isByLayer = true;
			byLayerNo = layerColorNo;
			
			// Same layout as the by-layer widths: Count colors plus a first layer row, all as
			// empty placeholders.
			string[] text = new string[colors.Count + 1];
			
			for(int i = 0; i < text.Length; i++)
			{
				text[i] = string.Empty;
			}
			
			listBox.Items.AddRange(text);
		}
		
		
		public void SetDropDownItems(Colors colors)
		{
			itemsMode = ItemsMode.Colors;
			items = colors;
			isByLayer = false;
			
			// Row n is drawn as color number n + 1, matching the SelectedIndex shift.
			string[] text = new string[colors.Count];
			
			for(int i = 0; i < text.Length; i++)
			{
				text[i] = string.Empty;
			}
			
			listBox.Items.AddRange(text);
		}
		
		
		//概要:CGColorsをドロップダウンリストに登録する
		//備考:CGColorsからcgColors,layerCGColor
		public void SetDropDownItems(uint[] cgColors, bool byLayer, bool byLayerColor, uint layerCGColor)
		{
			itemsMode = ItemsMode.CGColors;
			items = cgColors;
			isByLayer = byLayer;
			isByLayerColor = byLayerColor;
			// The uint is stored in the int field; in the default unchecked context the bits
			// survive and are cast back to uint when measured or drawn.
			byLayerNo = (int)layerCGColor;
			
			// Counts rows as one custom row, plus one layer row when byLayer is set, plus one per
			// color. With byLayer and 3 colors there are 5 rows: row 0 is the layer entry, rows 1
			// to 3 are the colors, and row 4 is custom. A null array leaves only the custom and
			// layer rows.
			int length = 1;  // {カスタム}
			
			if(byLayer == true)
			{
				length++; // {レイヤ：色}
			}
			
			if(cgColors != null)
			{
				length += cgColors.Length;
			}
			
			string[] texts = new string[length];
			for(int i = 0;i < texts.Length;i++)
			{
				texts[i] = string.Empty;
			}
			
			listBox.Items.AddRange(texts);
		}
		
		
		public void SetDropDownItems(object dataSource, string displayMember)
		{
			itemsMode = ItemsMode.DataSource;
			
			// Rows come from the binding, and drawing uses the display member's text for each row.
			listBox.DataSource = dataSource;
			listBox.DisplayMember = displayMember;
		}
		
		
		public void SetDropDownItems(string propertyID, object dataSource)
		{
			itemsMode = ItemsMode.DataSource;
			
			listBox.DataSource = dataSource;
			// The property ID switches DataSource rows to image rows keyed by propertyID and the
			// row's ValueList value.
			this.propertyID = propertyID;
		}
		
		
		public void SetDropDownItems(object dataSource)
		{
			itemsMode = ItemsMode.DataSource;
			
			// propertyID keeps whatever it held before, so rows are plain text unless it was set
			// earlier.
			listBox.DataSource = dataSource;
		}
		
		
		//概要:EdgeMarksをドロップダウンリストに登録する
		public void SetDropDownEdgeMarkItems(string[] edgeMarkNames, string[] texts)
		{
			itemsMode = ItemsMode.EdgeMark;
			items = texts;
			
			// Rows are the mark names; the captions array is read in parallel by row index when
			// measuring and drawing.
			listBox.Items.AddRange(edgeMarkNames);
		}
		
		
		//概要:OwnerDrawでドロップダウンリストに登録する
		public void SetDropDownOwnerDrawItems(int count, int itemWidth, int itemHeight)
		{
			itemsMode = ItemsMode.OwnerDraw;
			
			// Adds count empty rows; their content comes only from the DrawItem subscriber.
			string[] texts = new string[count];
			for(int i = 0;i < texts.Length;i++)
			{
				texts[i] = string.Empty;
			}
			
			listBox.Items.AddRange(texts);
			
			// A non-positive height keeps the list's current item height.
			if(itemHeight > 0)
			{
				listBox.ItemHeight = itemHeight;
			}
			
			// A non-positive width leaves the width at 0, so CalcBounds falls back to the cell's
			// width.
			if(itemWidth > 0)
			{
				itemWidthOfOwnerDraw = itemWidth;
			}
		}
		

		//概要:ドロップダウンアイテムのサイズを計算する
		//備考:引数cellBoundsは直すな
		public void CalcBounds(Rectangle cellBounds, bool dropup)
		{
			// Must run after a SetDropDownItems call, since it reads items and the row count. The
			// content width comes from a mode-specific measure plus both borders. Height is rows
			// times ItemHeight plus borders, capped to whole rows within maximumHeight, then
			// raised to minimumHeight. Width is at least the cell's width, and the result is
			// placed below or above the cell.
			int width = 0;
			
			switch(itemsMode)
			{
				case ItemsMode.DataSource:
					Size textSize = new Size();
					if(string.IsNullOrEmpty(propertyID))
					{
						// Plain rows are measured by their display text with TextRenderer.
						for(int i = 0; i < listBox.Items.Count; i++)
						{
							textSize = TextRenderer.MeasureText(listBox.GetItemText(listBox.Items[i]), listBox.Font);
							
							if(width < textSize.Width)
							{
								width = textSize.Width;
							}
						}
					}
					else
					{
						for(int i = 0; i < listBox.Items.Count; i++)
						{
							// The image key is the propertyID, a valvavan, and the row's ValueList
							// value.
							Image image = Application.OtherImages[propertyID + "." + GetValueListValue(i)];
							textSize = ControlPaint.MeasureImageItem(image, listBox.GetItemText(listBox.Items[i]), listBox.Font);
							
							if(width < textSize.Width)
							{
								width = textSize.Width;
							}
							
							// ItemHeight grows to the tallest image plus 4 logical pixels. This
							// runs before the height sum below, so the taller rows count: if
							// ToDevice(4) is 4, a 16-pixel image makes rows at least 20 high.
							if(image != null && listBox.ItemHeight < image.Height + DpiHelper.ToDevice(4))
							{
								int imageItemHeight = image.Height + DpiHelper.ToDevice(4);
								listBox.ItemHeight = imageItemHeight;
							}
						}
					}
					break;
				
				case ItemsMode.CGColors:
					uint[] cgColors = (uint[])items;
					// The same layer flags and value that the draw handler uses are passed, so the
					// layer and custom rows are measured too.
					width = ControlPaint.MeasureCGColorItemMaxWidth(cgColors, isByLayer, isByLayerColor, (uint)byLayerNo, listBox.Font);
					break;
				
				case ItemsMode.Colors:
					Colors colors = (Colors)items;
					
					// Without a layer row, -1 and an empty caption are passed; the Widths and
					// Patterns branches below follow the same scheme.
					if(isByLayer == false)
					{
						width = ControlPaint.MeasureColorItemMaxWidth(colors, -1, listBox.Font, string.Empty);
					}
					else
					{
						if(string.IsNullOrEmpty(ByLayerText) == false)
						{
							string byLayerText = ByLayerText;
							int byLayerColor = this.byLayerNo;
							width = ControlPaint.MeasureColorItemMaxWidth(colors, byLayerColor, listBox.Font, byLayerText);
						}
						else
						{
							int byLayerColor = this.byLayerNo;
							width = ControlPaint.MeasureColorItemMaxWidth(colors, byLayerColor, listBox.Font);
						}
					}
					break;
				
				case ItemsMode.Widths:
					Widths widths = (Widths)items;
					
					if(isByLayer == false)
					{
						width = ControlPaint.MeasureWidthItemMaxWidth(widths, -1, listBox.Font, string.Empty);
					}
					else
					{
						if(string.IsNullOrEmpty(ByLayerText) == false)
						{
							string byLayerText = ByLayerText;
							int byLayerWidth = this.byLayerNo;
							width = ControlPaint.MeasureWidthItemMaxWidth(widths, byLayerWidth, listBox.Font, byLayerText);
						}
						else
						{
							int byLayerWidth = this.byLayerNo;
							width = ControlPaint.MeasureWidthItemMaxWidth(widths, byLayerWidth, listBox.Font);
						}
					}
					break;
				
				case ItemsMode.Patterns:
					PatternsEx patterns = (PatternsEx)items;
					
					if(isByLayer == false)
					{
						width = ControlPaint.MeasurePatternItemMaxWidth(patterns, -1, listBox.Font, string.Empty);
					}
					else
					{
						if(string.IsNullOrEmpty(ByLayerText) == false)
						{
							string byLayerText = ByLayerText;
							int byLayerPattern = this.byLayerNo;
							width = ControlPaint.MeasurePatternItemMaxWidth(patterns, byLayerPattern, listBox.Font, byLayerText);
						}
						else
						{
							int byLayerPattern = this.byLayerNo;
							width = ControlPaint.MeasurePatternItemMaxWidth(patterns, byLayerPattern, listBox.Font);
						}
					}
					break;
				
				case ItemsMode.HatchStyles:
					HatchStyles hatchStyles = (HatchStyles)items;
					
					width = ControlPaint.MeasureHatchStyleItemMaxWidth(hatchStyles, listBox.Font);
					break;
				
				case ItemsMode.Font:
					FontFamily[] fontFamilies = (FontFamily[])items;
					
					width = ControlPaint.MeasureFontItemMaxWidth(fontFamilies, listBox.Font.Height);
					break;
				
				case ItemsMode.EdgeMark:
					string[] edgeMarlTexts = (string[])items;
					
					width = ControlPaint.MeasureEdgeMarkItemMaxWidth(edgeMarlTexts, listBox.Font);
					break;
				
				case ItemsMode.Icons:
					string[] texts = (string[])items;
					
					width = ControlPaint.MeasureImageItemMaxWidth(texts, listBox.Font);
					break;
				
				case ItemsMode.ConstructDivision:
					int max = 0;
					// Each row's name is measured and the widest wins; an empty list gives width
					// 0.
					foreach(ConstructDivisionInfo info in listBox.Items)
					{
						Size size = ControlPaint.MeasureTextItem(info.Name, listBox.Font);
						size.Width += DpiHelper.ToDevice(50);   // パターンを描画するスペース(P.50 or R.50 を 4つ合わせ)
						if (size.Width > max)
							max = size.Width;
					}
					width = max;
					break;

				case ItemsMode.OwnerDraw:
					width = this.itemWidthOfOwnerDraw;
					break;
			}
			
			// Example: 30 rows of 16 pixels with 1-pixel borders give 482 high, so with the
			// default 300 cap the branch below applies.
			Size borderSize = SystemInformation.BorderSize;
			Size bounds = new Size();
			bounds.Width = borderSize.Width * 2 + width;
			
			int itemHeight = listBox.ItemHeight;
			int itemsHeight = listBox.Items.Count * itemHeight;
			
			bounds.Height = borderSize.Height * 2 + itemsHeight;
			
			if(bounds.Height > maximumHeight)
			{
				// Continuing the example, 300 / 16 gives 18 whole rows, 288 pixels, plus 2 for
				// borders is 290, and the width gains a vertical scroll bar.
				int visibleItems = maximumHeight / listBox.ItemHeight;
				bounds.Height = listBox.ItemHeight * visibleItems;
				
				int verticalBorderAffectedSpace = borderSize.Height * 2;
				bounds.Height = bounds.Height + verticalBorderAffectedSpace;
				
				bounds.Width = bounds.Width + SystemInformation.VerticalScrollBarWidth;
			}
			
			// Applied after the cap, so a minimum above the maximum wins.
			if(bounds.Height < minimumHeight)
			{
				bounds.Height = minimumHeight;
			}
			
			// The drop-down is never narrower than the cell it opens from.
			if(bounds.Width < cellBounds.Width)
			{
				bounds.Width = cellBounds.Width;
			}
			
			// The helpers turn the cell rectangle and computed size into the form's final screen
			// rectangle.
			if(dropup == true)
			{
				Rectangle dropUpBounds = ControlPaint.GetDropUpBounds(cellBounds, bounds);
				
				this.Bounds = dropUpBounds;
			}
			else
			{
				Rectangle dropDownBounds = ControlPaint.GetDropDownBounds(cellBounds, bounds);
				
				this.Bounds = dropDownBounds;		
			}
		}
		
		//概要:ドロップダウンアイテムのサイズを計算する
		public void CalcBounds(Rectangle cellBounds)
		{
			// Opens downward by default.
			CalcBounds(cellBounds, false);
		}
		

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Return closes the form and then reports the selection; Escape only closes it; other
			// keys go to the base handling.
			if(keyData == Keys.Return)
			{
				this.Close();
				if(Selected != null)
				{
					Selected(this, new SelectedIndexEventArgs(SelectedIndex));
				}
				return true;
			}
			else if(keyData == Keys.Escape)
			{
				this.Close();
				return true;
			}
			
			return base.ProcessDialogKey(keyData);
		}
		
		//概要:フォーム表示
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			
			// The form is registered while visible, and OnClosed removes it, so each shown form is
			// paired with one removal.
			Application.FormManager.AddDropDown(this);
		}
		
		//概要:オブジェクトが解放された場合
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			
			Application.FormManager.Remove(this);
		}

		//概要:GetValueListValue
		string GetValueListValue(int index)
		{
			// Only DataSource mode bound to a ValueList yields a value. Otherwise it returns null,
			// and the image key then ends with the dot, because concatenating null adds nothing.
			switch(itemsMode)
			{
				case ItemsMode.DataSource:
					ValueList valueList = listBox.DataSource as ValueList;
					
					if(valueList != null && index >= 0 && index < valueList.Count)
					{
						return valueList[index].Value;
					}
					break;
			}
			
			return null;
		}
		
		//概要:ListBox_ItemClick
		private void ListBox_ItemClick(object sender, EventArgs e)
		{
			// Behaves like Return: the form closes first, then Selected carries the mapped index.
			this.Close();
			if(Selected != null)
			{
				Selected(this, new SelectedIndexEventArgs(SelectedIndex));
			}
		}
		
		//概要:ListBox_DrawItem
		private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Out-of-range rows get only the background.
			if(e.Index >= 0 && e.Index < listBox.Items.Count)
			{
				switch(itemsMode)
				{
					case ItemsMode.DataSource:
						if(string.IsNullOrEmpty(propertyID))
						{
							ControlPaint.DrawTextItem(e.Graphics, listBox.GetItemText(listBox.Items[e.Index]), e.Font, e.Bounds, e.ForeColor, e.BackColor);
						}
						else
						{
							ControlPaint.DrawImageItem(e.Graphics, Application.OtherImages[propertyID + "." + GetValueListValue(e.Index)], listBox.GetItemText(listBox.Items[e.Index]), e.Font, e.Bounds, e.ForeColor, e.BackColor);
						}
						break;
					
					case ItemsMode.CGColors:
						// With a layer row, row 0 draws the layer entry, and later rows shift down
						// by one into cgColors. Any index past the array is the trailing custom
						// row.
						if(isByLayer == true && e.Index == 0)
						{
							bool isByLayerColor = this.isByLayerColor;
							int byLayerColor = this.byLayerNo;
							
							ControlPaint.DrawCGColorItem(e.Graphics, isByLayerColor, (uint)byLayerColor, e.Font, e.Bounds, e.ForeColor, e.BackColor);
						}
						else
						{
							int index = e.Index;
							if(isByLayer == true)
							{
								index--;
							}
							
							uint[] cgColors = (uint[])items;
							if(cgColors != null && index < cgColors.Length)
							{
								uint cgColor = cgColors[index];
								
								ControlPaint.DrawCGColorItem(e.Graphics, cgColor, e.Font, e.Bounds, e.ForeColor, e.BackColor);
							}
							else
							{
								string colorCustomText = DCLocalization.GetString(DCLocalization.stringResource, "colorCustomText");
								ControlPaint.DrawTextItem(e.Graphics, colorCustomText, e.Font, e.Bounds, e.ForeColor, e.BackColor);
							}
						}
						break;
					
					case ItemsMode.Colors:
						Colors colors = (Colors)items;
						
						if(isByLayer == false)
						{
							// Row n is shown as color number n + 1, matching the SelectedIndex
							// getter's shift.
							ControlPaint.DrawColorItem(e.Graphics, colors, e.Index + 1, -1, e.Font, e.Bounds, e.ForeColor, e.BackColor, string.Empty);
						}
						else
						{
							if(string.IsNullOrEmpty(ByLayerText) == false)
							{
								string byLayerText = ByLayerText;
								int byLayerColor = byLayerNo;
								
								// With a layer row, the row index is passed unchanged, and the
								// helper gets the layer value to draw row 0.
								ControlPaint.DrawColorItem(e.Graphics, colors, e.Index, byLayerColor, e.Font, e.Bounds, e.ForeColor, e.BackColor, byLayerText);
							}
							else
							{
								int byLayerColor = byLayerNo;
								
								ControlPaint.DrawColorItem(e.Graphics, colors, e.Index, byLayerColor, e.Font, e.Bounds, e.ForeColor, e.BackColor);
							}
						}
						break;
					
					case ItemsMode.Widths:
						Widths widths = (Widths)items;
						
						if(isByLayer == false)
						{
							ControlPaint.DrawWidthItem(e.Graphics, widths, e.Index + 1, -1, e.Font, e.Bounds, e.ForeColor, e.BackColor, string.Empty);
						}
						else
						{
							if(string.IsNullOrEmpty(ByLayerText) == false)
							{
								string byLayerText = ByLayerText;
								int byLayerWidth = this.byLayerNo;
								
								ControlPaint.DrawWidthItem(e.Graphics, widths, e.Index, byLayerWidth, e.Font, e.Bounds, e.ForeColor, e.BackColor, byLayerText);
							}
							else
							{
								int byLayerWidth = this.byLayerNo;
								
								ControlPaint.DrawWidthItem(e.Graphics, widths, e.Index, byLayerWidth, e.Font, e.Bounds, e.ForeColor, e.BackColor);
							}
						}
						break;
					
					case ItemsMode.Patterns:
						PatternsEx patterns = (PatternsEx)items;
						
						// Each row's own stored number is drawn, including the leading 0 row in
						// by-layer mode.
						short number = (short)listBox.Items[e.Index];
						
						if(isByLayer == false)
						{
							ControlPaint.DrawPatternItem(e.Graphics, patterns, number, -1, e.Font, e.Bounds, e.ForeColor, e.BackColor, string.Empty);
						}
						else
						{
							if(string.IsNullOrEmpty(ByLayerText) == false)
							{
								string byLayerText = ByLayerText;
								int byLayerPattern = this.byLayerNo;
								
								ControlPaint.DrawPatternItem(e.Graphics, patterns, number, byLayerPattern, e.Font, e.Bounds, e.ForeColor, e.BackColor, byLayerText);
							}
							else
							{
								int byLayerPattern = byLayerNo;
								
								ControlPaint.DrawPatternItem(e.Graphics, patterns, number, byLayerPattern, e.Font, e.Bounds, e.ForeColor, e.BackColor);
							}
						}
						break;
					
					case ItemsMode.HatchStyles:
						HatchStyles hatchStyles = (HatchStyles)items;
						
						short hatchNumber = (short)listBox.Items[e.Index];
						
						// The hatch number comes from the row, so the leading 0 row is drawn as
						// style 0.
						ControlPaint.DrawHatchStyleItem(e.Graphics, hatchStyles, (int)hatchNumber, e.Font, e.Bounds, e.ForeColor, e.BackColor);
						break;
					
					case ItemsMode.Font:
						FontFamily[] fontFamilies = (FontFamily[])items;
						
						ControlPaint.DrawFontItem(e.Graphics, fontFamilies[e.Index], e.Font.Height, e.Bounds, e.ForeColor, e.BackColor);
						break;
					
					case ItemsMode.EdgeMark:
						string[] edgeMarkTexts = (string[])items;
						
						// The mark name comes from the row, and its caption comes from the
						// parallel captions array.
						ControlPaint.DrawEdgeMarkItem(e.Graphics, listBox.GetItemText(listBox.Items[e.Index]), false, edgeMarkTexts[e.Index], e.Font, e.Bounds, e.ForeColor, e.BackColor);
						break;
					
					case ItemsMode.Icons:
						string[] texts = (string[])items;
						
						ControlPaint.DrawImageItem(e.Graphics, listBox.GetItemText(listBox.Items[e.Index]), texts[e.Index], e.Font, e.Bounds, e.ForeColor, e.BackColor);
						break;
					
					case ItemsMode.ConstructDivision:
						PatternsEx patternsEx = (PatternsEx)items;
						ConstructDivisionInfo info = (ConstructDivisionInfo)listBox.Items[e.Index];

						float[] phatterns = null;
						// A PatternID missing from the patterns draws with a null pattern array;
						// the name and LinesFlag are still passed.
						if (patternsEx.Contains(info.PatternID))
							phatterns = patternsEx[info.PatternID].Pattern;
						ControlPaint.DrawPatternItem(e.Graphics, phatterns, info.Name, false, e.Font, e.Bounds, e.ForeColor, e.BackColor, info.LinesFlag);     // パターンの描画
						break;
					
					case ItemsMode.OwnerDraw:
						if(DrawItem != null)
						{
							// With no subscriber, owner-drawn rows stay unpainted.
							DrawItem(this, e);
						}
						break;
				}
			}
			else
			{
				e.DrawBackground();
			}
		}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2123:OverrideLinkDemandsShouldBeIdenticalToBase")]
		protected override void Dispose(bool disposing)
		{
			// The designer container is disposed only on explicit disposal; base disposal runs in
			// both branches.
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}
			else
			{
				base.Dispose(disposing);
			}
		}
		
		/// <summary>
		/// Stored as short; DataSource is first and so is the default value of itemsMode.
		/// </summary>
		enum ItemsMode : short
		{	/// <summary>
			/// DataSource
			/// </summary>
			DataSource, 
			/// <summary>
			/// CGColors
			/// </summary>
			CGColors, 
			/// <summary>
			/// Colors
			/// </summary>
			Colors, 
			/// <summary>
			/// Widths
			/// </summary>
			Widths, 
			/// <summary>
			/// Patterns
			/// </summary>
			Patterns, 
			/// <summary>
			/// HatchStyles
			/// </summary>
			HatchStyles, 
			/// <summary>
			/// Font
			/// </summary>
			Font, 
			/// <summary>
			/// EdgeMark
			/// </summary>
			EdgeMark,
			/// <summary>
			/// Icons
			/// </summary>
			Icons,
			/// <summary>
			/// ConstructDivision
			/// </summary>
			ConstructDivision, 
			/// <summary>
			/// OwnerDraw
			/// </summary>
			OwnerDraw
		}
	}
}
