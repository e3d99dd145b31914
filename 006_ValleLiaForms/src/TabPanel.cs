/*
 * Draws and runs a strip of tabs docked to one edge of its parent. The tabs are held in a list
 * whose order is the display order, and items marked FixTail are kept at the end. Each tab's
 * length along the strip is measured from its text and image, and CalcAreaRectangle sums these
 * lengths to decide whether three square buttons (menu, scroll back, scroll forward) must take the
 * start of the strip, leaving the rest as the tab area. The mouse handlers share the index fields
 * clickItem, overItem, dragPosition, topItem and selectItem, where values below -1 stand for the
 * buttons or for points outside the tab area. Scrolling moves topItem one tab at a time with a
 * short painted slide, dragging a pressed tab reorders the list, and selection, reordering, tail
 * clicks, right presses and double clicks are reported through events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Tools;
using System.Drawing;
using Message = System.Windows.Forms.Message;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms
{
	//
	// タブパネル
	//
	public class TabPanel : Panel, IMouseEnterPanel
	{
		/// <summary>
		/// Tabs in display order, so an index here is both the list position and the on-screen
		/// position. AddItem places new non-tail items before the first FixTail item and moves
		/// re-added tail items to the end.
		/// </summary>
		private List<TabPanelItem> list;
		private ContextMenuStrip contextMenu;
		/// <summary>
		/// Index of the pressed tab, or -2, -3, -4 for the back-scroll, forward-scroll and menu
		/// buttons (the codes GetMousePosition returns), or -1 when nothing is pressed. During a
		/// drag it follows the dragged tab.
		/// </summary>
		private int clickItem;
		/// <summary>
		/// Hover target, in the same codes. OnMouseDown keeps a press only if it matches this
		/// value, so hover must already have been tracked by OnMouseMove.
		/// </summary>
		private int overItem;
		/// <summary>
		/// Index of the first tab drawn at the start of the tab area; tabs before it are scrolled
		/// out of view.
		/// </summary>
		private int topItem;
		private int selectItem;
		/// <summary>
		/// Pixels by which OnPaint shifts the tabs back along the strip during the scroll slide; 0
		/// when the strip is still.
		/// </summary>
		private int animationOffset;
		/// <summary>
		/// Result of GetDragPosition at the last move during a press: a tab index, -1 past the last
		/// tab, -2 before the tab area or -3 after it. The drag timer reads this value.
		/// </summary>
		private int dragPosition;
		/// <summary>
		/// Set once the pointer of a pressed tab leaves its own slot. OnMouseUp then treats the
		/// press as a drag rather than a click.
		/// </summary>
		private bool orderChanging;
		/// <summary>
		/// Set by MoveItem; OrderChanged is raised once for it when the press ends.
		/// </summary>
		private bool orderChanged;
		private bool orderEnabled;
		/// <summary>
		/// Pointer position at the previous drag move, used to tell the direction of travel.
		/// </summary>
		private Point lastMouseLocation;
		/// <summary>
		/// Button0 opens the tab menu, button1 scrolls back to earlier tabs and button2 scrolls
		/// forward. All three are Empty when the tabs fit, which OnPaint and CalcTopItemPos test.
		/// </summary>
		private Rectangle button0Rectangle;
		private Rectangle button1Rectangle;
		private Rectangle button2Rectangle;
		/// <summary>
		/// Part of the client area where tabs are drawn and hit-tested, set by CalcAreaRectangle.
		/// </summary>
		private Rectangle tabAreaRectangle;
		/// <summary>
		/// Repeats scrolling every 300 ms while a dragged tab is held outside the tab area.
		/// </summary>
		private Timer dragScrollTimer;
		/// <summary>
		/// Repeats scrolling every 100 ms while a scroll button stays pressed under the pointer.
		/// </summary>
		private Timer clickScrollTimer;
		/// <summary>
		/// When set, ShowContextMenu gives menu entries that have no image an icon built from the
		/// item's color.
		/// </summary>
		public bool LayoutMode;

		//
		// デストラクタ処理
		//
		private void OnDestructor()
		{
			// Only the context menu is released here; the control itself is released by
			// base.Dispose in Dispose.
			this.contextMenu?.Dispose();
			// GC.KeepAlive(this), repeated throughout the class, keeps this object reachable up to
			// that point of the method.
			GC.KeepAlive(this);
		}

		//
		// コンストラクタ
		//
		public TabPanel()
		{
			// If any step below throws, the finally block disposes the partly built control before
			// the exception leaves the constructor.
			var success = false;
			try
			{
				this.list = new List<TabPanelItem>();
				// -1 means no pressed, hovered or selected tab.
				this.clickItem = -1;
				this.overItem = -1;
				this.topItem = 0;
				this.selectItem = -1;
				this.orderEnabled = true;
				// OnPaint repaints the whole client area itself, so double buffering avoids
				// flicker, and ResizeRedraw repaints after every size change.
				this.DoubleBuffered = true;
				this.ResizeRedraw = true;
				this.dragScrollTimer = new Timer();
				// Both timer handlers stop their timer and restart it only while scrolling still
				// moves. Each tick therefore acts once, and the chain ends at the end of the list.
				this.dragScrollTimer.Interval = 300;
				this.dragScrollTimer.Tick += new System.EventHandler(this.DragScrollTimerEvent);
				this.clickScrollTimer = new Timer();
				this.clickScrollTimer.Interval = 100;
				this.clickScrollTimer.Tick += new System.EventHandler(this.ClickScrollTimerEvent);
				this.contextMenu = new ContextMenuStrip();
				// ShowContextMenu rebuilds the menu each time it opens, and this handler empties
				// it when it closes.
				this.contextMenu.Closed += (sender, e) => this.ContextMenuClosedEvent(sender, e);
				GC.KeepAlive(this);
				success = true;
			}
			finally
			{
				if (!success)
					base.Dispose(true);
			}
		}

		//
		// パネルのサイズ
		//
		public int PanelSize
		{
			get
			{
				// Thickness across the strip: the system scroll bar width for side docking and the
				// scroll bar height otherwise. OnDockChanged applies it.
				if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
				{
					var value = SystemInformation.VerticalScrollBarWidth;
					GC.KeepAlive(this);
					return value;
				}
				else
				{
					var value = SystemInformation.HorizontalScrollBarHeight;
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		//
		// テキストサイズ
		//
		public int TextSize
		{
			get
			{
				var value = this.Font.Height;
				GC.KeepAlive(this);
				return value;
			}
		}

		//
		// アイコンサイズ
		//
		public int ImageSize
		{
			get
			{
				// Icon edge length: 16 converted by DpiHelper.ToDevice.
				var value = DpiHelper.ToDevice(16);
				GC.KeepAlive(this);
				return value;
			}
		}

		//
		// ボタンサイズ
		//
		public int ButtonSize
		{
			get
			{
				// Two pixels less than PanelSize, so the square buttons fit inside the strip.
				if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
				{
					var value = SystemInformation.VerticalScrollBarWidth - 2;
					GC.KeepAlive(this);
					return value;
				}
				else
				{
					var value = SystemInformation.HorizontalScrollBarHeight - 2;
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		//
		// アイテムの数
		//
		public int ItemCount
		{
			get
			{
				var value = this.list.Count;
				GC.KeepAlive(this);
				return value;
			}
		}

		//
		// タブの一番上のアイテム位置
		//
		public int TopItemPos
		{
			get { return this.topItem; }

			// Negative values become 0. CalcTopItemPos then lowers the value if it would leave
			// empty space after the last tab, and resets it to 0 when no scroll buttons exist.
			set
			{
				this.topItem = value;
				if (value < 0)
					this.topItem = 0;
				this.CalcTopItemPos();
			}
		}

		//
		// 選択した位置
		//
		public int SelectItemPos
		{
			get { return this.selectItem; }
			// Stored without a range check or repaint; readers such as SelectItemID check the
			// range themselves.
			set { this.selectItem = value; }
		}

		//
		// 選択したID
		//
		public uint SelectItemID
		{
			get
			{
				// Returns 0 when nothing is selected or the stored index is out of range.
				if (this.selectItem >= 0 && this.selectItem < this.list.Count)
				{
					var value = this.list[this.selectItem].ID;
					GC.KeepAlive(this);
					return value;
				}
				else
				{
					GC.KeepAlive(this);
					return 0;
				}
			}
			// An ID that is not in the list sets the selection to -1.
			set { this.selectItem = this.FindItem(value); }
		}

		//
		// アイテムID
		//
		public uint get_ItemID(int pos)
		{
			// No range check here: an invalid pos throws from the List indexer.
			var value = this.list[pos].ID;
			GC.KeepAlive(this);
			return value;
		}

		//
		// アイテムテキスト
		//
		public string get_ItemText(int pos)
		{
			if (pos >= 0 && pos < this.list.Count)
			{
				var value = this.list[pos].Text;
				GC.KeepAlive(this);
				return value;
			}
			else
			{
				GC.KeepAlive(this);
				return string.Empty;
			}
		}

		//
		// アイテムテキスト
		//
		public void set_ItemText(int pos, string text)
		{
			if (pos >= 0 && pos < this.list.Count)
			{
				// The tab is remeasured only when the text really changes; the strip layout and
				// painting are not redone here.
				if (this.list[pos].Text == text)
				{
					GC.KeepAlive(this);
				}
				else
				{
					this.list[pos].Text = text;
					this.CalcTabItemSize(this.list[pos]);
					GC.KeepAlive(this);
				}
			}
			else
			{
				GC.KeepAlive(this);
			}

		}

		//
		// アイテムアイコン
		//
		[IndexerName("ItemImage")]
		public Image this[int pos]
		{
			get
			{
				if (pos >= 0 && pos < this.list.Count)
				{
					var value = this.list[pos].Image;
					GC.KeepAlive(this);
					return value;
				}
				else
				{
					GC.KeepAlive(this);
					return null;
				}
			}

			set
			{
				if (pos >= 0 && pos < this.list.Count)
				{
					// A new image changes the tab length, since an image adds ImageSize plus one
					// spacing unit.
					this.list[pos].Image = value;
					this.CalcTabItemSize(this.list[pos]);
					GC.KeepAlive(this);
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		//
		// アイテムの並び変えを許可する
		//
		public bool OrderEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this.orderEnabled; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { this.orderEnabled = value; }
		}

		//
		// アイテムの追加
		//
		public void AddItem(uint id, string text)
		{
			// These overloads supply no image, color 0 (system colors in PaintTab) and fixTail
			// false.
			this.AddItem(id, text, null, 0);
		}
		public void AddItem(uint id, string text, uint color)
		{
			this.AddItem(id, text, null, color);
		}
		public void AddItem(uint id, string text, Image image)
		{
			this.AddItem(id, text, image, 0);
		}
		public void AddItem(uint id, string text, Image image, uint color)
		{
			this.AddItem(id, text, image, color, false);
		}
		/// <summary>
		/// An existing ID is updated in place rather than added twice, and with fixTail it is also
		/// moved to the end. A new non-tail item goes just before the first FixTail item: with A,
		/// B, T where T is a tail tab, a new C gives A, B, C, T. A new tail item, or any new item
		/// when no tail exists, is appended.
		/// </summary>
		public void AddItem(uint id, string text, Image image, uint color, [MarshalAs(UnmanagedType.U1)] bool fixTail)
		{
			TabPanelItem item;

			var pos = this.FindItem(id);
			if (pos >= 0)
			{
				item = this.list[pos];
				if (fixTail)
				{
					this.list.RemoveAt(pos);
					this.list.Add(item);
				}
			}
			else
			{
				item = new TabPanelItem();

				if (!fixTail)
				{
					for (var i = 0; i < this.list.Count; i++)
					{
						if (this.list[i].FixTail)
						{
							if (i >= 0)
							{
								// The insert path fills in and measures the item itself and
								// returns, because it skips the Add below.
								this.list.Insert(i, item);
								item.ID = id;
								item.Text = text;
								item.Image = image;
								item.Color = color;
								item.FixTail = fixTail;
								this.CalcTabItemSize(item);
								this.CalcAreaRectangle();
								return;
							}

							break;
						}
					}
				}

				this.list.Add(item);
			}

			item.ID = id;
			item.Text = text;
			item.Image = image;
			item.Color = color;
			item.FixTail = fixTail;
			// The item must be measured before CalcAreaRectangle, which sums every item's Size to
			// decide whether scroll buttons are needed.
			this.CalcTabItemSize(item);
			this.CalcAreaRectangle();
		}

		//
		// アイテムの削除
		//
		public void RemoveItem(uint id)
		{
			// Removes the first item with the ID and shifts the indices after it. A selection
			// after the removed item moves back by one, and a selection on it becomes -1. An
			// unknown ID changes nothing.
			for (var i = 0; i < this.list.Count; i++)
			{
				if (this.list[i].ID == id)
				{
					this.list.RemoveAt(i);
					if (this.selectItem == i)
						this.selectItem = -1;
					else if (this.selectItem > i)
						this.selectItem--;
					// topItem is pulled back to the new last index when it falls past the end. It
					// is left as is when the list becomes empty.
					if (this.topItem >= this.list.Count && this.list.Count > 0)
						this.topItem = this.list.Count - 1;
					return;
				}
			}

			GC.KeepAlive(this);
		}

		//
		// アイテムのクリア
		//
		public void ClearItem()
		{
			// Resets scrolling, selection and press state, then recomputes the area for the empty
			// list.
			this.list.Clear();
			this.topItem = 0;
			this.selectItem = -1;
			this.clickItem = -1;
			this.CalcAreaRectangle();
		}

		//
		// アイテムの検索
		//
		public int FindItem(uint id)
		{
			// Linear search that returns the index of the first match, or -1.
			for (var i = 0; i < this.list.Count; i++)
			{
				if (this.list[i].ID == id)
					return i;
			}

			GC.KeepAlive(this);
			return -1;
		}

		//
		// 選択
		//
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Select(uint id)
		{
			// An unknown ID returns false and changes nothing. A found tab is selected and
			// Selected is raised even if it was already selected; the tab is not scrolled into
			// view.
			var item = this.FindItem(id);
			if (item < 0)
				return false;
			this.selectItem = item;
			this.Refresh();
			this.OnSelected(EventArgs.Empty);
			return true;
		}

		//
		// 選択
		//
		public void SelectPos(int topPos, int selectPos)
		{
			// Out-of-range values fall back to topItem 0 and no selection. Selected is raised in
			// every case.
			if (topPos >= 0 && topPos < this.list.Count)
				this.topItem = topPos;
			else
				this.topItem = 0;
			if (selectPos >= 0 && selectPos < this.list.Count)
				this.selectItem = selectPos;
			else
				this.selectItem = -1;
			this.Refresh();
			this.OnSelected(EventArgs.Empty);
		}

		//
		// 次の位置を選択
		//
		public void SelectNextPos()
		{
			// With no selection (-1) the next position is 0, so this selects the first tab.
			// Stepping onto a FixTail tab or past the end does nothing.
			var item = this.selectItem + 1;
			if (item >= 0 && item < this.list.Count)
			{
				if (this.list[item].FixTail)
				{
					GC.KeepAlive(this);
					return;
				}

				// The new tab is scrolled into view without the slide before it becomes selected.
				this.ScrollInItem(item, false);
				this.selectItem = item;
				this.Refresh();
				this.OnSelected(EventArgs.Empty);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		//
		// 前の位置を選択
		//
		public void SelectPrevPos()
		{
			// From no selection the previous position is -2, which is out of range, so nothing
			// happens.
			var item = this.selectItem - 1;
			if (item >= 0 && item < this.list.Count)
			{
				if (this.list[item].FixTail)
				{
					GC.KeepAlive(this);
					return;
				}

				this.ScrollInItem(item, false);
				this.selectItem = item;
				this.Refresh();
				this.OnSelected(EventArgs.Empty);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		//
		// 次の位置に存在する
		//
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEnabledNextPos()
		{
			// Gives true exactly when SelectNextPos would change the selection.
			var item = this.selectItem + 1;
			if (item >= 0 && item < this.list.Count)
			{
				if (this.list[item].FixTail)
				{
					GC.KeepAlive(this);
					return false;
				}

				return true;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
		}

		//
		// 前の位置に存在する
		//
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEnabledPrevPos()
		{
			// Gives true exactly when SelectPrevPos would change the selection.
			var item = this.selectItem - 1;
			if (item >= 0 && item < this.list.Count)
			{
				if (this.list[item].FixTail)
				{
					GC.KeepAlive(this);
					return false;
				}

				return true;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
		}

		//
		// 選択位置までスクロール
		//
		public void ScrollingSelectPos()
		{
			// With no selection (-1), ScrollInItem ignores the call.
			this.ScrollInItem(this.selectItem, false);
		}
		public uint[] GetItemOrder()
		{
			// Returns the IDs in the current display order, index 0 first.
			var array = new uint[this.list.Count];
			for (int i = 0; i < this.list.Count; i++)
			{
				uint itemID = this.list[i].ID;
				array[i] = itemID;
			}
			GC.KeepAlive(this);
			return array;
		}
		public virtual void OnMouseWheel(Point location, int delta)
		{
			// A positive delta shows earlier tabs and a negative one later tabs, one tab per call
			// whatever the magnitude. A delta of 0 does nothing.
			if (delta > 0)
				this.ScrollDownTabItem();
			else if (delta < 0)
				this.ScrollUpTabItem();
		}

		//
		// マウスホイールイベント処理
		//
		public virtual void OnMouseWheel(ref Message m)
		{
			var wParam = m.WParam;
			// The wheel delta is the signed high 16 bits of WParam: 0x00780000 gives 120 and
			// 0xFF880000 gives -120.
			var delta = (short)((long)wParam.ToInt64() >> 16);
			var mousePosition = Control.MousePosition;
			// The pointer position is taken from the current cursor and converted to client
			// coordinates; the overload above does not use it.
			var location = this.PointToClient(mousePosition);
			this.OnMouseWheel(location, delta);
		}

		//
		// サイズの計算
		//
		protected void CalcAllTabItemSize()
		{
			// Remeasures every tab with one Graphics object and the current Font, then recomputes
			// the area.
			var graphics = this.CreateGraphics();
			var textFormat = new StringFormat();
			foreach (var item in this.list)
				this.CalcTabItemSize(graphics, this.Font, textFormat, item);
			graphics?.Dispose();
			this.CalcAreaRectangle();
		}
		protected void CalcTabItemSize(Graphics graphics, Font textFont, StringFormat textFormat, TabPanelItem item)
		{
			// DpiHelper.ToDevice(1) is the spacing unit for all tab padding.
			var overSpace = DpiHelper.ToDevice(1);
			item.Size = 0;
			if (!item.FixTail)
			{
				var rect = new PointF(0, 0);
				var size = graphics.MeasureString(item.Text, textFont, rect, textFormat);
				// The text width is rounded up, so 40.2 becomes 41. FixTail tabs skip the text
				// measurement because their text is never drawn.
				item.Size = (int)(size.Width + 0.999);
			}
			// Three spacing units of padding are added, and an image adds ImageSize plus one more
			// unit. With a unit of 1, ImageSize 16 and a text width of 41, Size is 41+3+16+1 = 61.
			item.Size += overSpace * 3;
			if (item.Image != null)
			{
				var sizeA = item.Size;
				item.Size = this.ImageSize + sizeA + overSpace;
			}
		}
		protected void CalcTabItemSize(TabPanelItem item)
		{
			// This overload makes its own Graphics from the control. Only this item's Size
			// changes; the area is not recomputed.
			var graphics = this.CreateGraphics();
			var strings = new StringFormat();
			this.CalcTabItemSize(graphics, this.Font, strings, item);
			graphics?.Dispose();
			GC.KeepAlive(this);
		}

		//
		// エリアのサイズの計算
		//
		protected void CalcAreaRectangle()
		{
			// Starts with no buttons and the full client area, then compares 1 plus the sum of all
			// Sizes with the strip's length. If the tabs overflow, three ButtonSize squares are
			// placed at the start 1 pixel apart, and the tab area starts 3*ButtonSize+4 later (49
			// for ButtonSize 15). Otherwise topItem returns to 0, since nothing can scroll.
			this.button0Rectangle = Rectangle.Empty;
			this.button1Rectangle = Rectangle.Empty;
			this.button2Rectangle = Rectangle.Empty;
			var clientRect = this.ClientRectangle;
			this.tabAreaRectangle = clientRect;
			var area = 1;
			foreach (var item in this.list)
				area += item.Size;
			// Each docking side leaves one pixel line of the tab area free on the panel's outer
			// edge: the first column for Left, the last column for Right, the first row for Top
			// and the last row for Bottom.
			if (this.Dock == DockStyle.Left)
			{
				var rect = this.ClientRectangle;
				if (area > rect.Height)
				{
					this.button0Rectangle.X = 2;
					this.button0Rectangle.Y = 1;
					this.button0Rectangle.Width = this.ButtonSize;
					this.button0Rectangle.Height = this.ButtonSize;
					this.button1Rectangle = this.button0Rectangle;
					this.button1Rectangle.Y += this.ButtonSize + 1;
					this.button2Rectangle = this.button1Rectangle;
					this.button2Rectangle.Y += this.ButtonSize + 1;
					this.tabAreaRectangle.X++;
					var sizeA = this.ButtonSize * 3;
					this.tabAreaRectangle.Y += sizeA + 4;
					this.tabAreaRectangle.Width--;
					var sizeB = -4 - this.ButtonSize * 3;
					this.tabAreaRectangle.Height += sizeB;
				}
				else
				{
					this.tabAreaRectangle.X++;
					this.tabAreaRectangle.Width--;
					this.topItem = 0;
				}
			}
			else if (this.Dock == DockStyle.Right)
			{
				var rect = this.ClientRectangle;
				if (area > rect.Height)
				{
					this.button0Rectangle.X = 1;
					this.button0Rectangle.Y = 1;
					this.button0Rectangle.Width = this.ButtonSize;
					this.button0Rectangle.Height = this.ButtonSize;
					this.button1Rectangle = this.button0Rectangle;
					this.button1Rectangle.Y += this.ButtonSize + 1;
					this.button2Rectangle = this.button1Rectangle;
					this.button2Rectangle.Y += this.ButtonSize + 1;
					var sizeA = this.ButtonSize * 3;
					this.tabAreaRectangle.Y += sizeA + 4;
					this.tabAreaRectangle.Width--;
					var sizeB = -4 - this.ButtonSize * 3;
					this.tabAreaRectangle.Height += sizeB;
				}
				else
				{
					this.tabAreaRectangle.Width--;
					this.topItem = 0;
				}
			}
			else if (this.Dock == DockStyle.Top)
			{
				var rect = this.ClientRectangle;
				if (area > rect.Width)
				{
					this.button0Rectangle.Y = 2;
					this.button0Rectangle.X = 1;
					this.button0Rectangle.Width = this.ButtonSize;
					this.button0Rectangle.Height = this.ButtonSize;
					this.button1Rectangle = this.button0Rectangle;
					this.button1Rectangle.X += this.ButtonSize + 1;
					this.button2Rectangle = this.button1Rectangle;
					this.button2Rectangle.X += this.ButtonSize + 1;
					var sizeA = this.ButtonSize * 3;
					this.tabAreaRectangle.X += sizeA + 4;
					this.tabAreaRectangle.Y++;
					var sizeB = -4 - this.ButtonSize * 3;
					this.tabAreaRectangle.Width += sizeB;
					this.tabAreaRectangle.Height--;
				}
				else
				{
					this.tabAreaRectangle.Y++;
					this.tabAreaRectangle.Height--;
					this.topItem = 0;
				}
			}
			else
			{
				var rect = this.ClientRectangle;
				if (area > rect.Width)
				{
					this.button0Rectangle.Y = 1;
					this.button0Rectangle.X = 1;
					this.button0Rectangle.Width = this.ButtonSize;
					this.button0Rectangle.Height = this.ButtonSize;
					this.button1Rectangle = this.button0Rectangle;
					this.button1Rectangle.X += this.ButtonSize + 1;
					this.button2Rectangle = this.button1Rectangle;
					this.button2Rectangle.X += this.ButtonSize + 1;
					var sizeA = this.ButtonSize * 3;
					this.tabAreaRectangle.X += sizeA + 4;
					var sizeB = -4 - this.ButtonSize * 3;
					this.tabAreaRectangle.Width += sizeB;
					this.tabAreaRectangle.Height--;
				}
				else
				{
					this.tabAreaRectangle.Height--;
					this.topItem = 0;
				}
			}
		}

		//
		// 表示位置の計算
		//
		protected void CalcTopItemPos()
		{
			// topItem can be nonzero only when the scroll buttons exist. Walking back from the
			// last tab, the loop finds the smallest index from which all tabs to the end still fit
			// the area, and caps topItem there. Sizes 30, 40, 50 in a 100-pixel area give a cap of
			// 1: 1+50+40 = 91 fits, but adding 30 gives 121, which does not.
			if (!this.button0Rectangle.IsEmpty && !this.button1Rectangle.IsEmpty && !this.button2Rectangle.IsEmpty)
			{
				var topItem = this.list.Count - 1;
				var areaSize = 1;
				for (var i = this.list.Count - 1; i >= 0; i--)
				{
					areaSize += this.list[i].Size;
					if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
					{
						if (areaSize > this.tabAreaRectangle.Height)
							break;
					}
					else
					{
						if (areaSize > this.tabAreaRectangle.Width)
							break;
					}

					topItem = i;
				}

				// An empty list leaves the cap at -1, which becomes 0.
				if (topItem < 0)
					this.topItem = 0;
				else if (this.topItem > topItem)
					this.topItem = topItem;
			}
			else
			{
				this.topItem = 0;
			}
		}

		//
		// タブアイテムを上にスクロール
		//
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool ScrollUpTabItem()
		{
			// Returns true only when it scrolled. Nothing happens on an empty list, at the last
			// tab, or when the tabs from topItem to the end already fit the area.
			if (this.list.Count != 0)
			{
				var lastPos = this.list.Count - 1;
				if (this.topItem != lastPos)
				{
					var areaSize = 1;
					for (var i = this.topItem; i < this.list.Count; i++)
						areaSize += this.list[i].Size;
					var span = false;
					if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
					{
						if (areaSize <= this.tabAreaRectangle.Height)
							return span;
						span = true;
					}
					else
					{
						if (areaSize <= this.tabAreaRectangle.Width)
							return span;
						span = true;
					}
					// Slides the first visible tab out in steps of five device units before
					// topItem advances. Each frame is repainted synchronously, then the loop spins
					// until about 10 ms have passed. A 23-pixel tab is painted at offsets 5, 10,
					// 15 and 20.
					var top = this.list[this.topItem].Size;
					var offset = DpiHelper.ToDevice(5);
					var timer = Environment.TickCount;
					this.animationOffset = offset;
					if (offset < top)
					{
						int a;
						do
						{
							this.Refresh();
							var d = timer + 10;
							while (d > Environment.TickCount)
							{
							}
							timer = Environment.TickCount;
							a = this.animationOffset + offset;
							this.animationOffset = a;
						}
						while (a < top);
					}
					// The offset is reset before topItem changes and before the final Refresh, so
					// the next tab is drawn in place.
					this.animationOffset = 0;
					this.topItem++;
					this.Refresh();
					return span;
				}
			}

			GC.KeepAlive(this);
			return false;
		}

		//
		// タブアイテムを下にスクロール
		//
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool ScrollDownTabItem()
		{
			if (this.list.Count != 0)
			{
				if (this.topItem > 0)
				{
					// topItem steps back first, then the newly revealed tab starts almost hidden
					// and slides in. For a 23-pixel tab the offsets are 18, 13, 8 and 3, then 0.
					var c = --this.topItem;
					var top = this.list[c].Size;
					var offset = DpiHelper.ToDevice(5);
					int start = Environment.TickCount;
					var a = top - offset;
					this.animationOffset = a;
					if (a > 0)
					{
						int a1;
						do
						{
							this.Refresh();
							int waitUntil = start + 10;
							while (waitUntil > Environment.TickCount)
							{
							}
							start = Environment.TickCount;
							a1 = this.animationOffset - offset;
							this.animationOffset = a1;
						}
						while (a1 > 0);
					}
					this.animationOffset = 0;
					this.Refresh();
					// Returns true whenever topItem could step back, and false at the first tab or
					// on an empty list.
					return true;
				}
			}
			return false;
		}

		//
		// 指定されたアイテムが表示される位置までスクロール
		//
		protected void ScrollInItem(int item, [MarshalAs(UnmanagedType.U1)] bool animation)
		{
			// Invalid indices such as -1 are ignored. An item before topItem becomes the new first
			// tab directly, without the slide.
			if (item >= 0 && item < this.list.Count)
			{
				int span;
				var top = this.topItem;
				if (item < top)
				{
					this.topItem = item;
					this.Refresh();
				}
				else if (item != top)
				{
					// An area with no length cannot show any tab, so no scrolling is done.
					if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
						span = this.tabAreaRectangle.Height;
					else
						span = this.tabAreaRectangle.Width;
					if (span <= 0)
					{
						GC.KeepAlive(this);
					}
					else
					{
						// Walks from topItem adding sizes; whenever the sum passes the area
						// length, tabs are dropped from the front. frontend is therefore the
						// lowest index from which the tabs up to i fit, and at the target it is
						// the topItem needed. Sizes 30, 40, 50 in 100 pixels with target 2 give
						// 121, dropping 30 gives 91, so topItem becomes 1.
						var areaSize = 1;
						var backend = this.topItem;
						var frontend = this.topItem;
						for (var i = backend; i < this.list.Count; i++)
						{
							areaSize += this.list[i].Size;
							if (span < areaSize)
							{
								do
								{
									areaSize -= this.list[frontend].Size;
									frontend++;
								}
								while (span < areaSize);
							}
							if (i == item)
							{
								// A target longer than the whole area pushes frontend past it, so
								// frontend is clamped back and the target at least starts the
								// area.
								frontend = item < frontend ? item : frontend;
								var areaPos = this.topItem;
								if (areaPos != frontend)
								{
									// With animation, the view slides one tab at a time until
									// topItem reaches frontend, stopping early if ScrollUpTabItem
									// can go no further. On this path frontend is not below
									// topItem.
									if (animation)
									{
										if (frontend > areaPos)
										{
											do
											{
												if (!this.ScrollUpTabItem())
													break;
											}
											while (frontend > this.topItem);
										}
									}
									else
									{
										this.topItem = frontend;
										this.Refresh();
									}
								}
								break;
							}
						}
					}
				}
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		//
		// マウス位置のアイテムの取得
		//
		protected int GetMousePosition(Point location)
		{
			// Returns -2, -3 or -4 for the back, forward and menu buttons, a tab index for a tab
			// in the tab area, or -1 otherwise. The buttons are tested first; they are Empty when
			// hidden, so they cannot match then.
			var position = -1;
			if (this.button1Rectangle.Contains(location))
				position = -2;
			else if (this.button2Rectangle.Contains(location))
				position = -3;
			else if (this.button0Rectangle.Contains(location))
				position = -4;
			else if (this.tabAreaRectangle.Contains(location))
			{
				if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
				{
					// Slots start one pixel into the area and are laid end to end from topItem
					// using each Size. The walk stops at the area's end.
					var rect = new Rectangle();
					rect = this.tabAreaRectangle;
					rect.Y++;
					for (var i = this.topItem; i < this.list.Count; i++)
					{
						rect.Height = this.list[i].Size;
						if (rect.Contains(location))
						{
							position = i;
							break;
						}
						rect.Y = rect.Bottom;
						if (rect.Y >= this.tabAreaRectangle.Bottom)
							break;
					}
				}
				else
				{
					var rect = new Rectangle();
					rect = this.tabAreaRectangle;
					rect.X++;
					for (var i = this.topItem; i < this.list.Count; i++)
					{
						rect.Width = this.list[i].Size;
						if (rect.Contains(location))
						{
							position = i;
							break;
						}
						rect.X = rect.Right;
						if (rect.X >= this.tabAreaRectangle.Right)
							break;
					}
				}
			}

			GC.KeepAlive(this);
			return position;
		}

		//
		// ドラッグ位置のアイテムの取得
		//
		protected int GetDragPosition(Point location)
		{
			// Unlike GetMousePosition, this looks only at the coordinate along the strip, so a
			// drag can stray sideways. Before the tab area gives -2, at or past its end gives -3,
			// and past the last tab inside the area gives -1. Otherwise the result is the tab
			// whose end lies beyond the pointer.
			var position = -1;
			if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
			{
				if (location.Y < this.tabAreaRectangle.Top)
					position = -2;
				else if (location.Y >= this.tabAreaRectangle.Bottom)
					position = -3;
				else
				{
					var pos = this.tabAreaRectangle.Top + 1;
					for (var i = this.topItem; i < this.list.Count; i++)
					{
						pos += this.list[i].Size;
						if (pos > location.Y)
						{
							position = i;
							break;
						}
					}
				}
			}
			else
			{
				if (location.X < this.tabAreaRectangle.Left)
					position = -2;
				else if (location.X >= this.tabAreaRectangle.Right)
					position = -3;
				else
				{
					var pos = this.tabAreaRectangle.Left + 1;
					for (var i = this.topItem; i < this.list.Count; i++)
					{
						pos += this.list[i].Size;
						if (pos > location.X)
						{
							position = i;
							break;
						}
					}
				}
			}

			GC.KeepAlive(this);
			return position;
		}

		//
		// アイテムの位置を取得
		//
		protected Rectangle GetItemRect(int item)
		{
			// Walks the same slots as GetMousePosition but does not stop at the area's end, so a
			// tab beyond the visible part still gets a rectangle. Tabs before topItem, or indices
			// past the list, give Rectangle.Empty.
			if (item >= this.topItem)
			{
				if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
				{
					var rect = new Rectangle();
					rect = this.tabAreaRectangle;
					rect.Y++;
					for (var i = this.topItem; i < this.list.Count; i++)
					{
						rect.Height = this.list[i].Size;
						if (item == i)
						{
							GC.KeepAlive(this);
							return rect;
						}
						rect.Y = rect.Bottom;
					}
				}
				else
				{
					var rect = new Rectangle();
					rect = this.tabAreaRectangle;
					rect.X++;
					for (var i = this.topItem; i < this.list.Count; i++)
					{
						rect.Width = this.list[i].Size;
						if (item == i)
						{
							GC.KeepAlive(this);
							return rect;
						}
						rect.X = rect.Right;
					}
				}
			}

			GC.KeepAlive(this);
			return Rectangle.Empty;
		}

		//
		// タブの移動
		//
		protected void MoveItem(int before, int after)
		{
			// Nothing happens for out-of-range or equal indices, or when the target slot holds a
			// FixTail tab; this keeps tail tabs at the end.
			if (before >= 0 && before < this.list.Count && after >= 0 && after < this.list.Count && before != after)
			{
				if (this.list[after].FixTail)
				{
					GC.KeepAlive(this);
					return;
				}

				var item = this.list[before];
				this.list.Remove(item);
				this.list.Insert(after, item);
				// The selection follows the shift of the list. With A, B, C, D and C (index 2)
				// selected, moving 0 to 2 gives B, C, A, D and selection 1. An item moved from
				// after the selection to before it pushes the selection up by one.
				var pos = this.selectItem;
				if (pos == before)
					this.selectItem = after;
				else if (pos > before && pos <= after)
					this.selectItem = pos - 1;
				else if (pos < before && pos >= after)
					this.selectItem = pos + 1;
				// OrderChanged is not raised here; OnMouseUp or OnMouseLeave raises it once when
				// the drag ends.
				this.orderChanged = true;
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		//
		// コンテキストメニュー表示
		//
		protected void ShowContextMenu()
		{
			// Rebuilds the menu with one entry per tab and checks the selected one. Each entry's
			// Name holds its list index, which ContextMenuItemClickEvent parses back.
			this.contextMenu.Items.Clear();
			ToolStripMenuItem item;
			for (var i = 0; i < this.list.Count; i++)
			{
				item = new ToolStripMenuItem();
				item.Name = i.ToString();
				item.Text = this.list[i].Text;
				if (this.list[i].Image != null)
				{
					item.Image = this.list[i].Image;
				}
				else if (this.LayoutMode)
				{
					var color = this.list[i].Color;
					// Only in LayoutMode do entries without an image get an icon from SmallImages
					// for the item's color.
					item.Image = SmallImages.get_LayoutIcon(color);
				}
				var isSelected = ((i == this.selectItem) ? 1 : 0);
				item.Checked = isSelected != 0;
				item.Click += this.ContextMenuItemClickEvent;
				this.contextMenu.Items.Add(item);
			}
			var pos = new Point();
			ToolStripDropDownDirection direction;
			// The menu opens from the panel's inner edge: to the right of a left strip, to the
			// left of a right strip, below a top strip and above a bottom strip.
			if (this.Dock == DockStyle.Left)
			{
				var rect = this.ClientRectangle;
				pos.X = rect.Right;
				rect = this.ClientRectangle;
				pos.Y = rect.Top;
				direction = ToolStripDropDownDirection.BelowRight;
			}
			else if (this.Dock == DockStyle.Right)
			{
				var rect = this.ClientRectangle;
				pos.X = rect.Left;
				rect = this.ClientRectangle;
				pos.Y = rect.Top;
				direction = ToolStripDropDownDirection.BelowLeft;
			}
			else if (this.Dock == DockStyle.Top)
			{
				var rect = this.ClientRectangle;
				pos.X = rect.Left;
				rect = this.ClientRectangle;
				pos.Y = rect.Bottom;
				direction = ToolStripDropDownDirection.BelowRight;
			}
			else
			{
				var rect = this.ClientRectangle;
				pos.X = rect.Left;
				rect = this.ClientRectangle;
				pos.Y = rect.Top;
				direction = ToolStripDropDownDirection.AboveRight;
			}
			// Show takes screen coordinates, so the client point is converted first.
			var location = this.PointToScreen(pos);
			this.contextMenu.Show(location, direction);
			GC.KeepAlive(this);
		}

		//
		// タブアイテムの描画
		//
		protected void PaintTab(Graphics graphics, Rectangle rect, TabAlignment alignment, uint color, Image image, Font textFont, StringFormat textFormat, string text, [MarshalAs(UnmanagedType.U1)] bool select)
		{
			var darkColor = SystemColors.ControlDark;
			Color lightColor;
			Color backColor;
			Color textColor;
			// Color 0 means system colors, lighter when the tab is selected. A selected colored
			// tab keeps the system highlight and uses the color as its background. An unselected
			// colored tab uses the color for both, with black or white text chosen by weighted
			// brightness.
			if (color == 0)
			{
				if (select)
				{
					textColor = SystemColors.ControlText;
					lightColor = SystemColors.ControlLightLight;
				}
				else
				{
					textColor = SystemColors.ControlDarkDark;
					lightColor = SystemColors.Control;
				}
				backColor = lightColor;
			}
			else if (select)
			{
				textColor = SystemColors.ControlText;
				lightColor = SystemColors.ControlLightLight;
				backColor = Color.FromArgb((int)color);
			}
			else
			{
				// The value is read as ARGB, so a is green, b red and c blue. Weights of 587, 299
				// and 114 per thousand with a threshold of 125000 pick black text on bright
				// colors: pure green gives 255*587 = 149685, so black; pure blue gives 255*114 =
				// 29070, so white.
				var a = (color >> 8) & 0xFF;
				var b = (color >> 16) & 0xFF;
				var c = color & 0xFF;
				if ((a * 587 + b * 299 + c * 114) >= 125000)
					textColor = Color.Black;
				else
					textColor = Color.White;
				lightColor = Color.FromArgb((int)color);
				backColor = lightColor;
			}
			ControlPaint.DrawTabItem(graphics, rect, lightColor, backColor, darkColor, alignment);
			var overSpace = DpiHelper.ToDevice(1);
			var drawRect = new Rectangle();
			// Horizontal tabs inset the text by two units at the start and two at the end. They
			// also inset it by two units across the strip, and for Top alignment that inset is
			// taken from the top.
			if (alignment != TabAlignment.Left && alignment != TabAlignment.Right)
			{
				var size = overSpace * 2;
				drawRect.X = rect.X + size;
				drawRect.Y = rect.Y;
				drawRect.Width = rect.Width - overSpace * 4;
				drawRect.Height = rect.Height - size;
				if (alignment == TabAlignment.Top)
					drawRect.Y += size;
			}
			else
			{
				// Vertical text is drawn under a 90-degree rotation, where a world point (x, y)
				// appears at device (-y, x). X therefore runs down the tab, and Y is the negated
				// right edge. For Left the text spans from rect.X plus two units to the right
				// edge; for Right it spans from rect.X to two units short of that edge.
				var size = overSpace * 2;
				drawRect.X = rect.Y + size;
				drawRect.Y = -(rect.X + rect.Width);
				drawRect.Width = rect.Height - overSpace * 4;
				drawRect.Height = rect.Width - size;
				if (alignment == TabAlignment.Right)
					drawRect.Y += size;
			}
			// The image sits two units from the tab's start and is centred across the strip. The
			// text box is then moved past it by ImageSize plus one unit.
			if (image != null)
			{
				if (alignment != TabAlignment.Left && alignment != TabAlignment.Right)
				{
					var sizeA = (rect.Height - this.ImageSize) / 2;
					var sizeB = rect.Y + sizeA;
					var size = rect.X + overSpace * 2;
					var imageRect = new Rectangle(size, sizeB, this.ImageSize, this.ImageSize);
					graphics.DrawImage(image, imageRect);
				}
				else
				{
					var size = rect.Y + overSpace * 2;
					var sizeA = (rect.Width - this.ImageSize) / 2;
					var sizeB = rect.X + sizeA;
					var imageRect = new Rectangle(sizeB, size, this.ImageSize, this.ImageSize);
					graphics.DrawImage(image, imageRect);
				}
				drawRect.X = this.ImageSize + drawRect.X + overSpace;
				var sizeC = drawRect.Width - overSpace;
				drawRect.Width = sizeC - this.ImageSize;
			}
			var textBrush = new SolidBrush(textColor);
			if (alignment == TabAlignment.Left || alignment == TabAlignment.Right)
			{
				// The rotation is undone right after drawing so the tabs drawn next use the normal
				// transform.
				graphics.RotateTransform(90f);
				RectangleF drawRectF = drawRect;
				graphics.DrawString(text, textFont, textBrush, drawRectF, textFormat);
				graphics.RotateTransform(-90f);
			}
			else
			{
				RectangleF drawRectF = drawRect;
				graphics.DrawString(text, textFont, textBrush, drawRectF, textFormat);
			}
			textBrush?.Dispose();
			GC.KeepAlive(this);
		}

		//
		// 背景の描画
		//
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		//
		// 描画
		//
		protected override void OnPaint(PaintEventArgs e)
		{
			// The background is filled here rather than in OnPaintBackground, which is left empty,
			// so each frame is drawn in one pass.
			var backRect = this.ClientRectangle;
			e.Graphics.FillRectangle(SystemBrushes.Control, backRect);
			if (!this.button0Rectangle.IsEmpty && !this.button1Rectangle.IsEmpty && !this.button2Rectangle.IsEmpty)
			{
				// Hover marks a button Hot, and a press marks it Pushed, which overrides Hot for
				// the same button.
				var state0 = ButtonState.Normal;
				var state1 = ButtonState.Normal;
				var state2 = ButtonState.Normal;
				switch (this.overItem)
				{
				case -2:
					state1 = ButtonState.Hot;
					break;
				case -3:
					state2 = ButtonState.Hot;
					break;
				case -4:
					state0 = ButtonState.Hot;
					break;
				}
				switch (this.clickItem)
				{
				case -2:
					state1 = ButtonState.Pushed;
					break;
				case -3:
					state2 = ButtonState.Pushed;
					break;
				case -4:
					state0 = ButtonState.Pushed;
					break;
				}
				var backColor = SystemColors.Control;
				var spinupArrowColor = SystemColors.ControlText;
				ControlPaint.DrawDropDownIconButton(e.Graphics, this.button0Rectangle, spinupArrowColor, backColor, state0);
				if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
				{
					var backColorA = SystemColors.Control;
					var spinupArrowColorA = SystemColors.ControlText;
					ControlPaint.DrawScrollIconButton(e.Graphics, this.button1Rectangle, spinupArrowColorA, backColorA, ScrollButton.Up, state1);
					var backColorB = SystemColors.Control;
					var spinupArrowColorB = SystemColors.ControlText;
					ControlPaint.DrawScrollIconButton(e.Graphics, this.button2Rectangle, spinupArrowColorB, backColorB, ScrollButton.Down, state2);
				}
				else
				{
					var backColorA = SystemColors.Control;
					var spinupArrowColorA = SystemColors.ControlText;
					ControlPaint.DrawScrollIconButton(e.Graphics, this.button1Rectangle, spinupArrowColorA, backColorA, ScrollButton.Left, state1);
					var backColorB = SystemColors.Control;
					var spinupArrowColorB = SystemColors.ControlText;
					ControlPaint.DrawScrollIconButton(e.Graphics, this.button2Rectangle, spinupArrowColorB, backColorB, ScrollButton.Right, state2);
				}
			}
			// Drawing is clipped to the tab area, so tabs shifted by the slide or cut at the end
			// do not cover the buttons.
			var textFormat = new StringFormat();
			textFormat.LineAlignment = StringAlignment.Center;
			e.Graphics.IntersectClip(this.tabAreaRectangle);
			if (this.Dock != DockStyle.Left && this.Dock != DockStyle.Right)
			{
				var alignment = ((this.Dock == DockStyle.Top) ? TabAlignment.Top : TabAlignment.Bottom);
				var divSpace = DpiHelper.ToDevice(1);
				var rect = new Rectangle();
				rect = this.tabAreaRectangle;
				// Tabs start animationOffset back from the area start. Each rectangle is one
				// divSpace longer than its tab so neighbours share a border line, and the loop
				// stops once the next start reaches the area's end.
				rect.X -= this.animationOffset;
				for (var i = this.topItem; i < this.list.Count; i++)
				{
					rect.Width = this.list[i].Size + divSpace;
					string text = this.list[i].Text;
					// Tail tabs are drawn without text, matching their measured size.
					if (this.list[i].FixTail)
						text = string.Empty;
					var isSelected = ((i == this.selectItem) ? 1 : 0);
					var image = this.list[i].Image;
					var color = this.list[i].Color;
					this.PaintTab(e.Graphics, rect, alignment, color, image, this.Font, textFormat, text, isSelected != 0);
					rect.X = rect.Right - divSpace;
					if (rect.X >= this.tabAreaRectangle.Right)
						break;
				}
			}
			else
			{
				var alignment = ((this.Dock == DockStyle.Left) ? TabAlignment.Left : TabAlignment.Right);
				var divSpace = DpiHelper.ToDevice(1);
				var rect = new Rectangle();
				rect = this.tabAreaRectangle;
				rect.Y -= this.animationOffset;
				for (var i = this.topItem; i < this.list.Count; i++)
				{
					rect.Height = this.list[i].Size + divSpace;
					string text = this.list[i].Text;
					if (this.list[i].FixTail)
						text = string.Empty;
					var isSelected = ((i == this.selectItem) ? 1 : 0);
					var image = this.list[i].Image;
					var color = this.list[i].Color;
					this.PaintTab(e.Graphics, rect, alignment, color, image, this.Font, textFormat, text, isSelected != 0);
					rect.Y = rect.Bottom - divSpace;
					if (rect.Y >= this.tabAreaRectangle.Bottom)
						break;
				}
			}
			GC.KeepAlive(this);
		}

		//
		// マウスボタンが押された
		//
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// A press in an unfocused form first moves focus into that form.
			var form = this.FindForm();
			if (form != null && !form.ContainsFocus)
			{
				form.SelectNextControl(form, true, true, true, true);
			}
			if (e.Button == MouseButtons.Left)
			{
				var item = this.GetMousePosition(e.Location);
				// A double click on a tab raises LeftDoubleClick with the tab's ID and screen
				// rectangle instead of starting a press.
				if (e.Clicks == 2 && item >= 0)
				{
					var rect = this.GetItemRect(item);
					uint id = 0;
					if (!rect.IsEmpty)
						id = this.list[item].ID;
					rect = this.RectangleToScreen(rect);
					this.OnLeftDoubleClick(new TabPanelEventArgs("RightButtonDown", id, rect));
				}
				else
				{
					// The press counts only where OnMouseMove has already seen the pointer;
					// otherwise it is dropped.
					this.clickItem = item;
					if (this.overItem != item)
						this.clickItem = -1;
					switch (this.clickItem)
					{
					// A scroll button acts once on press and starts the 100 ms repeat only if that
					// scrolled; otherwise it just repaints as pushed.
					case -2:
						if (this.ScrollDownTabItem())
						{
							this.clickScrollTimer.Start();
							break;
						}
						this.Invalidate();
						break;
					case -3:
						if (this.ScrollUpTabItem())
						{
							this.clickScrollTimer.Start();
							break;
						}
						this.Invalidate();
						break;
					// The menu button only repaints as pushed here; OnMouseUp opens the menu.
					case -4:
						this.Invalidate();
						break;
					default:
						if (this.clickItem >= 0)
						{
							// A tab press records the start point and slot for a possible drag.
							this.lastMouseLocation = e.Location;
							this.dragPosition = this.clickItem;
						}
						break;
					}
				}
			}
			else if (e.Button == MouseButtons.Right && this.clickItem == -1)
			{
				Rectangle rect;
				// Hover is cleared. The strip before the tab area is the client rectangle
				// shortened by the tab area's length: it is the button strip when buttons exist
				// and has no size otherwise. A right press there opens the menu. Elsewhere,
				// RightButtonDown gets the tab's ID and screen rectangle, or ID 0 and a zero-size
				// rectangle when the press is off any tab.
				this.overItem = -1;
				var rect1 = this.ClientRectangle;
				if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
					rect1.Height -= this.tabAreaRectangle.Height;
				else
					rect1.Width -= this.tabAreaRectangle.Width;
				if (rect1.Contains(e.Location))
				{
					this.ShowContextMenu();
				}
				else
				{
					var item = this.GetMousePosition(e.Location);
					rect = this.GetItemRect(item);
					uint id = 0;
					if (!rect.IsEmpty)
						id = this.list[item].ID;
					rect = this.RectangleToScreen(rect);
					this.OnRightButtonDown(new TabPanelEventArgs("RightButtonDown", id, rect));
				}
			}
		}

		//
		// マウスボタンが離された
		//
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left)
			{
				// Releasing always ends the press and the drag, and button presses repaint to drop
				// the pushed look.
				var clickPos = this.clickItem;
				this.clickItem = -1;
				this.dragPosition = -1;
				if (clickPos < -1)
					this.Invalidate();
				// A press that became a drag ends here without any selection. OrderChanged is
				// raised only if MoveItem actually moved a tab.
				if (this.orderChanging)
				{
					this.orderChanging = false;
					if (this.orderChanged)
					{
						this.orderChanged = false;
						this.OnOrderChanged(EventArgs.Empty);
					}
				}
				else
				{
					// The menu opens only if the pointer is still on the menu button at release.
					if (clickPos == -4)
					{
						if (this.overItem == -4)
						{
							this.overItem = -1;
							this.ShowContextMenu();
						}
					}
					else if (clickPos >= 0 && clickPos != this.selectItem)
					{
						// Releasing on the already selected tab does nothing. A tail tab raises
						// ClickedFixTail and is not selected.
						if (this.list[clickPos].FixTail)
						{
							this.OnClickedFixTail(EventArgs.Empty);
						}
						else
						{
							this.ScrollInItem(clickPos, false);
							this.selectItem = clickPos;
							this.Refresh();
							this.OnSelected(EventArgs.Empty);
						}
					}
				}
			}
		}

		//
		// マウスが移動
		//
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// While a tab is pressed, mouse moves drive reordering; otherwise they only track
			// hover.
			if (this.clickItem >= 0)
			{
				var clickPos = this.clickItem;
				if (clickPos < this.list.Count && !this.list[clickPos].FixTail)
				{
					var lastPos = this.dragPosition;
					var nowPos = this.GetDragPosition(e.Location);
					this.dragPosition = nowPos;
					// Leaving the pressed slot turns the press into a drag for OnMouseUp.
					if (!this.orderChanging && this.clickItem != nowPos)
						this.orderChanging = true;
					// Moving into the space before or after the tab area starts the drag-scroll
					// timer; -1 (past the last tab) starts nothing.
					if (nowPos < 0)
					{
						if (lastPos != nowPos && nowPos != -1)
							this.dragScrollTimer.Start();
					}
					else
					{
						// Returning into the area from outside stops the drag-scroll timer.
						if (lastPos < 0)
							this.dragScrollTimer.Stop();
						var newPos = this.dragPosition;
						if (newPos != this.clickItem && !this.list[newPos].FixTail)
						{
							// move is true unless the pointer went back toward earlier tabs since
							// the last move. A forward swap needs forward travel and a backward
							// swap needs backward travel. After a swap with a longer neighbour,
							// the tab therefore does not swap back while the pointer stays still.
							// A pointer just back from outside the area can swap in either
							// direction.
							var move = true;
							if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
							{
								if (this.lastMouseLocation.Y > e.Location.Y)
									move = false;
							}
							else
							{
								if (this.lastMouseLocation.X > e.Location.X)
									move = false;
							}
							if (this.OrderEnabled)
							{
								var click = this.clickItem;
								newPos = this.dragPosition;
								if (click < newPos)
								{
									if (move || lastPos < 0)
									{
										this.MoveItem(click, newPos);
										// The pressed index follows the dragged tab to its new
										// slot, and the view slides to keep that tab visible.
										this.clickItem = this.dragPosition;
										this.Refresh();
										this.ScrollInItem(this.dragPosition, true);
									}
								}
								else if (click > newPos)
								{
									if (!move || lastPos < 0)
									{
										this.MoveItem(click, newPos);
										this.clickItem = this.dragPosition;
										this.Refresh();
										this.ScrollInItem(this.dragPosition, true);
									}
								}
							}
						}
					}
					var mouse = e.Location;
					this.lastMouseLocation = mouse;
				}
				else
				{
					// A pressed tail tab cannot move, but leaving its slot still marks a drag, so
					// the release does not raise ClickedFixTail.
					var mouse = e.Location;
					var clickLast = this.clickItem;
					var pos = this.GetDragPosition(mouse);
					if (pos != clickLast)
						this.orderChanging = true;
				}
			}
			else
			{
				var lastPos = this.overItem;
				var mouse = e.Location;
				var in_position = this.GetMousePosition(mouse);
				this.overItem = in_position;
				// A scroll button that is pressed and then left loses its hover and stops
				// repeating; moving back onto it restarts the repeat.
				switch (this.clickItem)
				{
				case -2:
				case -3:
					if (this.clickItem != in_position)
					{
						this.overItem = -1;
						if (lastPos == this.clickItem)
							this.clickScrollTimer.Stop();
					}
					else if (lastPos != this.clickItem)
						this.clickScrollTimer.Start();
					break;
				}
				// Only buttons show hover, so the panel repaints only when a button gains or loses
				// it.
				if (this.overItem != lastPos)
				{
					if (this.overItem < -1 || lastPos < -1)
						this.Invalidate();
				}
			}
		}

		//
		// マウスが入ってきた
		//
		protected override void OnMouseEnter(System.EventArgs e)
		{
			// Registers this panel with the main form as the one under the pointer; OnMouseLeave
			// clears this.
			ValleLia.Application.MainForm.MouseEnterPanel = this;
		}

		//
		// マウスが出ていった
		//
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Leaving cancels any press or hover as OnMouseUp would, including raising
			// OrderChanged once for a moved tab.
			if (this.overItem != -1 || this.clickItem != -1)
			{
				this.overItem = -1;
				this.clickItem = -1;
				this.dragPosition = -1;
				this.Invalidate();
				if (this.orderChanging)
				{
					this.orderChanging = false;
					if (this.orderChanged)
					{
						this.orderChanged = false;
						this.OnOrderChanged(EventArgs.Empty);
					}
				}
			}
			ValleLia.Application.MainForm.MouseEnterPanel = null;
			GC.KeepAlive(this);
		}

		//
		// ドッキングが変更された
		//
		protected override void OnDockChanged(EventArgs e)
		{
			base.OnDockChanged(e);
			// Only the thickness across the new edge changes. The tabs are remeasured before the
			// resize, and CalcAllTabItemSize also recomputes the area.
			var size = this.Size;
			if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Right)
			{
				size.Width = this.PanelSize;
			}
			else
			{
				size.Height = this.PanelSize;
			}
			this.CalcAllTabItemSize();
			this.Size = size;
		}

		//
		// レイアウト
		//
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// The area must be recomputed before CalcTopItemPos, which reads the button rectangles
			// and the tab area's length.
			this.CalcAreaRectangle();
			this.CalcTopItemPos();
		}

		//
		// ドラッグのときのスクロールタイマーイベント
		//
		private void DragScrollTimerEvent(object sender, System.EventArgs e)
		{
			// The timer is stopped first so each tick scrolls one tab. It restarts only while the
			// pointer stays outside the area and scrolling still moves. -2 (before the area) shows
			// earlier tabs and -3 shows later ones.
			this.dragScrollTimer.Stop();
			var pos = this.dragPosition;
			switch (pos)
			{
			case -2:
				if (this.ScrollDownTabItem())
					this.dragScrollTimer.Start();
				break;
			case -3:
				if (this.ScrollUpTabItem())
					this.dragScrollTimer.Start();
				break;
			}
			GC.KeepAlive(this);
		}

		//
		// クリックのときのスクロールタイマーイベント
		//
		private void ClickScrollTimerEvent(object sender, System.EventArgs e)
		{
			// Scrolling continues only while the same scroll button is both pressed and hovered,
			// and it stops at the end of the list.
			this.clickScrollTimer.Stop();
			var pos = this.clickItem;
			if (pos == -2 && this.overItem == -2)
			{
				if (this.ScrollDownTabItem())
					this.clickScrollTimer.Start();
			}
			else if (pos == -3 && this.overItem == -3 && this.ScrollUpTabItem())
				this.clickScrollTimer.Start();
			GC.KeepAlive(this);
		}

		//
		// コンテキストメニュークローズ
		//
		private void ContextMenuClosedEvent(
			object sender,
			System.Windows.Forms.ToolStripDropDownClosedEventArgs e
		)
		{
			// The entries are dropped after the menu closes; ShowContextMenu rebuilds them.
			this.contextMenu.Items.Clear();
			GC.KeepAlive(this);
		}

		//
		// コンテキストメニュークリック
		//
		private void ContextMenuItemClickEvent(object sender, System.EventArgs e)
		{
			var item = sender as ToolStripMenuItem;
			if (item != null)
			{
				// The main form is repainted before the chosen entry is acted on.
				ValleLia.Application.MainForm.Refresh();
				var itemIndex = 0;
				// The entry's Name is its list index from ShowContextMenu. A name that does not
				// parse, or an index out of range, does nothing.
				if (int.TryParse(item.Name, out itemIndex) && itemIndex >= 0 && itemIndex < this.list.Count)
				{
					if (this.list[itemIndex].FixTail)
					{
						this.OnClickedFixTail(EventArgs.Empty);
					}
					else
					{
						this.ScrollInItem(itemIndex, false);
						// Choosing the already selected tab only scrolls it into view and does not
						// raise Selected.
						if (this.selectItem != itemIndex)
						{
							this.selectItem = itemIndex;
							this.Refresh();
							this.OnSelected(EventArgs.Empty);
						}
					}
				}
			}
		}

		//
		// タブパネルで選択した時に呼ばれる
		//
		public event System.EventHandler Selected;
		protected void raise_Selected(object value0, System.EventArgs value1)
		{
			// The delegate is copied to a local before the null check and call, so a handler
			// removed in between cannot cause a call on null.
			var handler = this.Selected;
			handler?.Invoke(value0, value1);
		}

		//
		// タブが最後尾に固定しているコントロールをクリックされたときに呼ばれる
		//
		public event System.EventHandler ClickedFixTail;
		protected void raise_ClickedFixTail(object value0, System.EventArgs value1)
		{
			var handler = this.ClickedFixTail;
			handler?.Invoke(value0, value1);
		}

		//
		// マウスの右ボタンが押されたときに呼ばれる
		//
		public event TabPanelEventHandler RightButtonDown;
		protected void raise_RightButtonDown(object value0, TabPanelEventArgs value1)
		{
			var handler = this.RightButtonDown;
			handler?.Invoke(value0, value1);
		}

		//
		// タブの順番が変更されたときに呼ばれる
		//
		public event System.EventHandler OrderChanged;
		protected void raise_OrderChanged(object value0, System.EventArgs value1)
		{
			var handler = this.OrderChanged;
			handler?.Invoke(value0, value1);
		}

		//
		// タブが左ダブルクリックされたときに呼ばれる
		//
		public event TabPanelEventHandler LeftDoubleClick;
		protected void raise_LeftDoubleClick(object value0, TabPanelEventArgs value1)
		{
			var handler = this.LeftDoubleClick;
			handler?.Invoke(value0, value1);
		}

		//
		// [イベント]タブパネルで選択した時に呼ばれる
		//
		protected virtual void OnSelected(System.EventArgs e)
		{
			this.raise_Selected(this, e);
		}

		//
		// [イベント]タブが最後尾に固定しているコントロールをクリックされたときに呼ばれる
		//
		protected virtual void OnClickedFixTail(System.EventArgs e)
		{
			this.raise_ClickedFixTail(this, e);
		}

		//
		// [イベント]マウスの右ボタンが押されたときに呼ばれる
		//
		protected virtual void OnRightButtonDown(TabPanelEventArgs e)
		{
			this.raise_RightButtonDown(this, e);
		}

		//
		// [イベント]タブの順番が変更されたときに呼ばれる
		//
		protected virtual void OnOrderChanged(System.EventArgs e)
		{
			this.raise_OrderChanged(this, e);
		}

		//
		// [イベント]タブが左ダブルクリックされたときに呼ばれる
		//
		protected virtual void OnLeftDoubleClick(TabPanelEventArgs e)
		{
			this.raise_LeftDoubleClick(this, e);
		}

		//
		// 破棄
		//
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Managed disposal releases the context menu before the base control, and
			// base.Dispose(true) still runs if that throws.
			if (disposing)
			{
				try
				{
					this.OnDestructor();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}

}
