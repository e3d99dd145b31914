/*
 * A WinForms panel with a group selector on the left and a tab strip on the right, separated by a
 * draggable splitter bar. Groups are LayoutTabItems entries held by the combo box, each with its
 * own item list; when OnGroupChanged runs, ResetTabPanel refills the strip with the selected
 * group's non-hidden items. The selected tab is tracked by ID in selectedID and kept in step with
 * the strip through SelectedID, TabSelected and DisplaySelectedTab. The noGroupChanged flag wraps
 * programmatic group switches so the tabs are rebuilt without raising GroupChanged. The splitter
 * position is loaded from application parameters and saved back after each drag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	public class LayoutTabPanel : Panel
	{
		private const int ButtonSizeBase = 6;

		private Panel panel1;

		private Panel panel2;

		private LayoutGroupComboBox comboBox;

		private TabPanel tabPanel;

		/// <summary>
		/// True from a mouse-down on the splitter bar until mouse-up or mouse-leave; while set,
		/// mouse moves resize the group area.
		/// </summary>
		private bool moving;

		/// <summary>
		/// Set only around programmatic combo changes, so OnGroupChanged still rebuilds the tabs
		/// but skips raising GroupChanged.
		/// </summary>
		private bool noGroupChanged;

		private uint selectedID;

		public int GroupWidth
		{
			get
			{
				return this.panel1.Width;
			}
			set
			{
				// Splits the client area into panel1, the splitter bar and panel2; e.g. client
				// width 400, value 120, ButtonSize 6 gives panel1 width 120 and panel2 at X 126
				// with width 274.
				Rectangle clientRectangle = this.ClientRectangle;
				if (value < 0)
				{
					value = 0;
				}
				Rectangle width = clientRectangle;
				Rectangle rectangle = clientRectangle;
				width.Width = value;
				rectangle.X = width.Width + LayoutTabPanel.ButtonSize;
				rectangle.Width = rectangle.Width - LayoutTabPanel.ButtonSize - width.Width;
				// Bounds are assigned only when they differ, so the OnLayout call back into this
				// setter does not reassign unchanged bounds.
				if (this.panel1.Bounds != width)
				{
					this.panel1.Bounds = width;
				}
				if (this.panel2.Bounds != rectangle)
				{
					this.panel2.Bounds = rectangle;
				}
				this.Invalidate();
			}
		}

		public bool OrderEnabled
		{
			get
			{
				return this.tabPanel.OrderEnabled;
			}
			set
			{
				this.tabPanel.OrderEnabled = value;
			}
		}

		public string SelectedGroup
		{
			get
			{
				LayoutTabItems selectedItem = this.comboBox.SelectedItem;
				if (selectedItem == null)
				{
					return null;
				}
				return selectedItem.Group;
			}
			set
			{
				// The group's index is looked up by name, and the combo's selection changes only
				// when that index differs from the current one.
				int groupIndex = this.comboBox.Find(value);
				if (this.comboBox.SelectedIndex != groupIndex)
				{
					this.noGroupChanged = true;
					this.comboBox.SelectedIndex = groupIndex;
					this.noGroupChanged = false;
				}
			}
		}

		public uint SelectedID
		{
			get
			{
				return this.selectedID;
			}
			set
			{
				// Assigning the current ID does nothing; otherwise the strip repaints,
				// DisplaySelectedTab may switch to the group holding the ID, and Selected is
				// raised.
				if (this.selectedID != value)
				{
					this.selectedID = value;
					this.tabPanel.Invalidate();
					this.DisplaySelectedTab();
					this.Selected?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public int SelectedTabIndex
		{
			get
			{
				return this.tabPanel.SelectItemPos;
			}
		}

		private static int ButtonSize
		{
			get
			{
				// The splitter bar is 6 logical units wide, scaled to device pixels for the
				// current DPI.
				return Application.DpiHelper.ToDevice(6);
			}
		}

		public int FirstDisplayedTabIndex
		{
			get
			{
				return this.tabPanel.TopItemPos;
			}
			set
			{
				// Values at or beyond ItemCount are ignored.
				if (value < this.tabPanel.ItemCount)
				{
					this.tabPanel.TopItemPos = value;
					this.tabPanel.Invalidate();
				}
			}
		}

		public LayoutTabPanel()
		{
			this.ResizeRedraw = true;
			this.Height = SystemInformation.HorizontalScrollBarHeight;
			this.comboBox = new LayoutGroupComboBox(this);
			this.comboBox.Dock = DockStyle.Fill;
			this.comboBox.Name = "comboBox";
			this.comboBox.TabIndex = 1;
			this.tabPanel = new TabPanel();
			this.tabPanel.LayoutMode = true;
			this.tabPanel.Dock = DockStyle.Bottom;
			this.tabPanel.Selected += new EventHandler(this.TabSelected);
			this.tabPanel.ClickedFixTail += new EventHandler(this.TabClickedCreateLayout);
			this.tabPanel.RightButtonDown += new TabPanelEventHandler(this.TabRightButtonDown);
			this.tabPanel.OrderChanged += new EventHandler(this.TabOrderChanged);
			this.tabPanel.LeftDoubleClick += new TabPanelEventHandler(this.TabLeftDoubleClick);
			this.panel1 = new Panel();
			this.panel1.Controls.Add(this.comboBox);
			this.panel2 = new Panel();
			this.panel2.Controls.Add(this.tabPanel);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			// The stored width, 120 by default, runs through the GroupWidth setter so both panels
			// get their bounds right away.
			this.GroupWidth = Application.Parameters.GetDots("LayoutTabPanel.GroupWidth", 120, true);
		}

		public void AddGroup(string[] groups)
		{
			for (int i = 0; i < groups.Length; i++)
			{
				this.AddGroup(groups[i]);
			}
		}

		public int AddGroup(string group)
		{
			if (string.IsNullOrEmpty(group))
			{
				// Null or empty names all go into one fixed placeholder group.
				group = "未設定";
			}
			// An existing group's index is returned as is; a new group is appended, so its index
			// is the last one.
			int groupIndex = this.comboBox.Find(group);
			if (groupIndex < 0)
			{
				this.comboBox.Add(new LayoutTabItems()
				{
					Group = group
				});
				groupIndex = this.comboBox.Items.Count - 1;
			}
			return groupIndex;
		}

		public void AddItem(uint id, string group, string name, uint color, bool hide)
		{
			// The item is stored in its group's list only; the tab strip shows it after
			// ResetTabPanel runs for that group.
			this.GetTabItems(group).Items.Add(new LayoutTabItem()
			{
				ID = id,
				Name = name,
				Color = color,
				Hide = hide
			});
		}

		public void Clear()
		{
			this.noGroupChanged = true;
			this.comboBox.Clear();
			this.noGroupChanged = false;
		}

		public int FindGroup(string group)
		{
			return this.comboBox.Find(group);
		}

		public string[] GetGroups()
		{
			string[] group = new string[this.comboBox.Items.Count];
			for (int i = 0; i < this.comboBox.Items.Count; i++)
			{
				group[i] = this.comboBox.Items[i].Group;
			}
			return group;
		}

		public uint[] GetItemOrder()
		{
			// Unselected groups contribute their stored order; the selected group contributes the
			// strip's current order, which may have been reordered by the user, followed by its
			// hidden items, since the strip holds only visible ones.
			List<uint> nums = new List<uint>();
			foreach (LayoutTabItems items in this.comboBox.Items)
			{
				if (this.comboBox.SelectedItem != items)
				{
					foreach (LayoutTabItem item in items.Items)
					{
						nums.Add(item.ID);
					}
				}
				else
				{
					uint[] itemOrder = this.tabPanel.GetItemOrder();
					for (int i = 0; i < itemOrder.Length; i++)
					{
						nums.Add(itemOrder[i]);
					}
					foreach (LayoutTabItem layoutTabItem in items.Items)
					{
						if (!layoutTabItem.Hide)
						{
							continue;
						}
						nums.Add(layoutTabItem.ID);
					}
				}
			}
			return nums.ToArray();
		}

		private LayoutTabItems GetTabItems(string group)
		{
			int groupIndex = this.AddGroup(group);
			return this.comboBox.Items[groupIndex];
		}

		public void NextGroup()
		{
			this.comboBox.NextItem();
		}

		public void NextTab()
		{
			this.tabPanel.SelectNextPos();
		}

		internal void OnGroupChanged()
		{
			// Tabs are rebuilt on every group change, whether or not the event is suppressed.
			this.ResetTabPanel();
			if (!this.noGroupChanged)
			{
				this.GroupChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			if (this.panel1 != null)
			{
				// Reapplying the current width lets panel2 take up any new client width while the
				// group area keeps its size.
				this.GroupWidth = this.panel1.Width;
			}
		}

		internal void OnSelectLayout(int layoutID)
		{
			this.SelectedID = (uint)layoutID;
		}

		internal void OnUpdateDefaultLayoutID()
		{
			this.UpdateDefaultLayoutID?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// A drag starts only when both panels are visible and the press falls inside the bar
			// between them.
			if (!this.panel1.Visible || !this.panel2.Visible || !(new Rectangle(this.panel1.Width, 0, LayoutTabPanel.ButtonSize, this.Height).Contains(e.Location)))
			{
				return;
			}
			this.moving = true;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			this.moving = false;
			// Leaving the control ends a drag without saving the width.
			this.Cursor = Application.Cursors["Default"];
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (this.moving)
			{
				// Keeps the bar centred under the cursor: X 200 with ButtonSize 6 gives a group
				// width of 197; Update repaints at once so the bar follows the mouse.
				this.GroupWidth = e.Location.X - LayoutTabPanel.ButtonSize / 2;
				this.Update();
				this.Cursor = Application.Cursors["VSplit"];
				return;
			}
			if (new Rectangle(this.panel1.Width, 0, LayoutTabPanel.ButtonSize, this.Height).Contains(e.Location))
			{
				this.Cursor = Application.Cursors["VSplit"];
				return;
			}
			this.Cursor = Application.Cursors["Default"];
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (this.moving)
			{
				// The width is persisted only when a drag actually ended here.
				Application.Parameters.SetDots("LayoutTabPanel.GroupWidth", this.GroupWidth);
				this.moving = false;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!this.panel1.Visible || !this.panel2.Visible)
			{
				return;
			}
			Rectangle rectangle = new Rectangle(this.panel1.Width, 0, LayoutTabPanel.ButtonSize, this.Height);
			e.Graphics.FillRectangle(SystemBrushes.Control, rectangle);
			ControlPaint.DrawBorder3D(e.Graphics, rectangle, Border3DStyle.Raised);
		}

		/// <summary>
		/// Background painting is skipped; the child panels cover the area and OnPaint fills the
		/// splitter bar.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected void TabClickedCreateLayout(object sender, EventArgs e)
		{
			this.ClickedCreateLayout?.Invoke(this, e);
		}

		protected void TabLeftDoubleClick(object sender, TabPanelEventArgs e)
		{
			this.LeftDoubleClick?.Invoke(this, e);
		}

		protected void TabOrderChanged(object sender, EventArgs e)
		{
			this.OrderChanged?.Invoke(this, e);
		}

		protected void TabRightButtonDown(object sender, TabPanelEventArgs e)
		{
			this.RightButtonDown?.Invoke(this, e);
		}

		protected void TabSelected(object sender, EventArgs e)
		{
			// The field is written directly rather than through SelectedID, so DisplaySelectedTab
			// is not rerun; Selected fires only when the ID really changed.
			uint selectItemID = this.tabPanel.SelectItemID;
			if (this.selectedID != selectItemID)
			{
				this.selectedID = selectItemID;
				this.Selected?.Invoke(this, e);
			}
		}

		public void PrevGroup()
		{
			this.comboBox.PrevItem();
		}

		public void PrevTab()
		{
			this.tabPanel.SelectPrevPos();
		}

		public void ReSelectedTab(uint id)
		{
			// Updates the ID and strip position without raising Selected or switching groups.
			this.selectedID = id;
			this.tabPanel.SelectItemPos = this.tabPanel.FindItem(id);
			this.tabPanel.Invalidate();
		}

		public void DisplaySelectedTab()
		{
			// If the ID is not among the current tabs, every group is searched, hidden items
			// included, and the first group holding it is selected silently; the ID is then set on
			// the strip again, and the strip scrolls to the selected position. When no group holds
			// it, no scrolling happens.
			this.tabPanel.SelectItemID = this.selectedID;
			if (this.tabPanel.SelectItemPos < 0)
			{
				foreach (LayoutTabItems item in this.comboBox.Items)
				{
					foreach (LayoutTabItem item1 in item.Items)
					{
						if (item1.ID != this.selectedID)
						{
							continue;
						}
						this.noGroupChanged = true;
						this.comboBox.SelectedItem = item;
						this.noGroupChanged = false;
						this.tabPanel.SelectItemID = this.selectedID;
						this.tabPanel.ScrollingSelectPos();
						return;
					}
				}
			}
			else
			{
				this.tabPanel.ScrollingSelectPos();
				return;
			}
		}

		private void ResetTabPanel()
		{
			// The strip is cleared first so it holds only visible items of the selected group, or
			// nothing when no group is selected.
			this.tabPanel.ClearItem();
			LayoutTabItems selectedItem = this.comboBox.SelectedItem;
			if (selectedItem != null)
			{
				foreach (LayoutTabItem item in selectedItem.Items)
				{
					if (item.Hide)
					{
						continue;
					}
					this.tabPanel.AddItem(item.ID, item.Name, item.Color);
				}
			}
			this.tabPanel.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (this.tabPanel != null)
					{
						this.tabPanel.Dispose();
					}
					if (this.comboBox != null)
					{
						this.comboBox.Dispose();
					}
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

		public event EventHandler UpdateDefaultLayoutID;

		public event EventHandler GroupChanged;

		public event EventHandler Selected;

		public event EventHandler ClickedCreateLayout;

		public event TabPanelEventHandler RightButtonDown;

		public event EventHandler OrderChanged;

		public event TabPanelEventHandler LeftDoubleClick;

		public void SetDefaultLayoutID(uint[] ids)
		{
			// ids is matched to groups by position, and extra entries are ignored. The selected
			// group takes the current SelectedID; any other group takes ids[i] when it is a
			// visible item of that group, else its first visible item, else 0. E.g. ids[1] = 7
			// with item 7 hidden in group 1 falls back to that group's first visible ID.
			for (int i = 0; i < ids.Length; i++)
			{
				if (i < this.comboBox.Items.Count)
				{
					LayoutTabItems item = this.comboBox.Items[i];
					if (this.comboBox.SelectedIndex == i)
					{
						item.DefaultLayoutID = this.SelectedID;
					}
					else
					{
						item.DefaultLayoutID = 0;
						foreach (LayoutTabItem item1 in item.Items)
						{
							if (item1.Hide || item1.ID != ids[i])
							{
								continue;
							}
							item.DefaultLayoutID = item1.ID;
							break;
						}
						if (item.DefaultLayoutID == 0)
						{
							foreach (LayoutTabItem layoutTabItem in item.Items)
							{
								if (!layoutTabItem.Hide)
								{
									item.DefaultLayoutID = layoutTabItem.ID;
									break;
								}
							}
						}
					}
				}
			}
		}

		public uint TabIndexToID(int tabIndex)
		{
			// The last strip position is excluded: with ItemCount 5, indices 0 to 3 return an ID
			// and 4 returns 0.
			if (tabIndex >= 0 && tabIndex < this.tabPanel.ItemCount - 1)
			{
				return this.tabPanel.get_ItemID(tabIndex);
			}
			return 0;
		}

		public bool ContainsTab(uint id)
		{
			return this.tabPanel.FindItem(id) >= 0;
		}

		public void SelectTopTab()
		{
			uint firstID = 0;
			if (this.tabPanel.ItemCount > 0)
			{
				firstID = this.tabPanel.get_ItemID(0);
				// An ID of uint.MaxValue at the first position is treated like an empty strip, so
				// 0 is selected.
				if (firstID == uint.MaxValue)
				{
					firstID = 0;
				}
			}
			this.SelectedID = firstID;
		}

		public bool IsEnabledPrevTab()
		{
			return this.tabPanel.IsEnabledPrevPos();
		}

		public bool IsEnabledNextTab()
		{
			return this.tabPanel.IsEnabledNextPos();
		}

		public bool IsEnabledPrevGroup()
		{
			return this.comboBox.IsEnabledPrevItem();
		}

		public bool IsEnabledNextGroup()
		{
			return this.comboBox.IsEnabledNextItem();
		}
	}
}
