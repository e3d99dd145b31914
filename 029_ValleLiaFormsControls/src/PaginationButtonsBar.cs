/*
 * Implements a panel of numbered page buttons between two scroll buttons, showing a window of at
 * most MaxVisibleButtonCount consecutive numbered buttons at a time. Every numbered button stays
 * in the buttons list, but only the window's buttons are in Controls, and the code treats
 * membership in Controls as "currently shown". Scrolling and selection rebuild that window with
 * UpdateChildButtons and then position it and enable the scroll buttons with ArrangeButtons, in
 * that order. Selection is the Checked state of a numbered button, and each CheckedChange becomes
 * a SelectChanged event unless noSelectChangedEvent is set. The control's size is pinned to
 * DefaultSize, which is computed from a hidden dummy button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	[Designer(typeof(PaginationButtonsBarDesigner))]
	public class PaginationButtonsBar : Panel, IHelpTopic
	{
		//SelectChanged
		[Description("数字ボタン選択")]
		[Category("PaginationButtonsBar")]
		public event SelectNumberButtonEventHandler SelectChanged;

		/// <summary>
		/// Guards Initialize, which can run from the base constructor through DefaultSize, from
		/// this constructor, or from ButtonCount, so the child buttons are built only once.
		/// </summary>
		private bool initialized;
		private FlatButton lowerScrollButton;
		private FlatButton higherScrollButton;
		/// <summary>
		/// Hidden, disabled button that holds the current number-button size; DefaultSize and
		/// ArrangeButtons measure it instead of a real numbered button, so sizing works even with
		/// zero buttons.
		/// </summary>
		private FlatButton dummyButton;
		private List<FlatButton> buttons;
		private int maxVisibleButtons;
		private int scrbtnWidth;
		private int buttonHeight;
		private int buttonWidth;
		private bool transparent;
		private bool vertical;
		/// <summary>
		/// While true, Button_CheckedChange does not raise SelectChanged; set only inside
		/// SetSelectedButtonIndexWithoutFireEvent.
		/// </summary>
		private bool noSelectChangedEvent;
		private bool selectEventOnSelectButton;

		public PaginationButtonsBar() : base()
		{
			// Control's base constructor reads DefaultSize, which normally runs Initialize
			// already, so this check usually finds initialized true.
			try
			{
				if (!this.initialized)
					this.Initialize();
			}
			catch
			{
				// Releases whatever child controls were created before the exception is passed on.
				this.Dispose(true);
				throw;
			}
		}

		//Vertical
		[DefaultValue(false)]
		[Category("PaginationButtonsBar")]
		[Description("縦向きを設定します")]
		[Browsable(true)]
		public bool Vertical
		{
			get
			{
				return vertical;
			}
			set
			{
				if (this.Vertical != value)
				{
					vertical = value;
					if (value)
					{
						lowerScrollButton.ButtonText = "▲";
						higherScrollButton.ButtonText = "▼";
					}
					else
					{
						lowerScrollButton.ButtonText = "＜";
						higherScrollButton.ButtonText = "＞";
					}
					// Swaps width and height so the bar turns with its orientation; the scroll
					// buttons keep their own width and height.
					this.Size = new Size(this.Size.Height, this.Size.Width);
				}
			}
		}

		//Transparent
		[DefaultValue(false)]
		[Category("PaginationButtonsBar")]
		[Description("背景の透過を設定します")]
		[Browsable(true)]
		public bool Transparent
		{
			get
			{
				return transparent;
			}
			set
			{
				// The transparent style bit is only added in CreateParams; OnPaintBackground also
				// reads this flag to skip background painting.
				transparent = value;
				this.Refresh();
			}
		}

		//MaxVisibleButtonCount
		[DefaultValue(5)]
		[Category("PaginationButtonsBar")]
		[Description("表示するボタンの最大数")]
		[Browsable(true)]
		public int MaxVisibleButtonCount
		{
			get
			{
				return this.maxVisibleButtons;
			}
			set
			{
				if (this.MaxVisibleButtonCount != value)
				{
					// The field is written before the window is rebuilt, so UpdateChildButtons
					// fills the new count starting from the current first shown button.
					maxVisibleButtons = value;

					int firstIndex = this.GetFirstChildButtonIndex();
					if (firstIndex >= 0)
					{
						this.UpdateChildButtons(firstIndex);
					}
					// Min and max size both equal DefaultSize, so assigning it resizes the bar to
					// fit the new count; a real size change reaches OnSizeChanged and so
					// ArrangeButtons.
					this.Size = this.DefaultSize;
				}
			}
		}

		//RaiseSelectEventOnSelectClick
		[DefaultValue(false)]
		[Category("PaginationButtonsBar")]
		[Description("選択ボタンクリックでもSelectChangedイベントが起こるようにします")]
		[Browsable(true)]
		public bool RaiseSelectEventOnSelectClick
		{
			get
			{
				return selectEventOnSelectButton;
			}
			set
			{
				this.selectEventOnSelectButton = value;
			}
		}

		//ButtonCount
		[DefaultValue(0)]
		[Category("PaginationButtonsBar")]
		[Description("ボタン数")]
		[Browsable(true)]
		public int ButtonCount
		{
			get
			{
				if (this.buttons != null)
				{
					return this.buttons.Count;
				}
				return 0;
			}
			set
			{
				if (ButtonCount != value)
				{
					//まだボタンが作っていなければここで作る
					if (!initialized)
					{
						this.Initialize();
					}

					// Index of the first button shown before the change, so the view can stay
					// roughly where it was.
					int targetIndex = -1;

					//現在表示されているボタンを削除、表示開始ボタンインデックスを隠す
					int i = 0;
					foreach (FlatButton button in buttons)
					{
						if (this.Controls.Contains(button))
						{
							targetIndex = targetIndex >= 0 ? targetIndex : i;
							this.Controls.Remove(button);
						}
						i++;
					}

					//隠すボタンが見つからなければ0を代入して表示
					if (targetIndex < 0)
					{
						targetIndex = 0;
					}

					//指定値よりボタン数が大きければボタンを削除
					if (value < this.ButtonCount)
					{
						//delete
						for (int index = this.buttons.Count - 1; index >= value; index--)
						{
							FlatButton button = buttons[index];
							button.ButtonClick -= new EventHandler(Button_ButtonClick);
							button.CheckedChange -= new EventHandler(Button_CheckedChange);
							buttons.RemoveAt(index);
						}
					}

					//指定値よりボタン数が小さければボタンを追加
					int currentCount = buttons.Count;
					if (currentCount < value)
					{
						//ボタン作成
						do
						{
							FlatButton button = new FlatButton();
							InitializeFlatButton(button);
							// The name encodes the list index, which HitTest parses back; the
							// caption is one-based, so index 0 shows "1".
							button.Name = "Button" + Convert.ToString((int)(currentCount));
							button.ButtonText = Convert.ToString(currentCount + 1);
							button.Size = dummyButton.Size;
							button.Visible = true;
							button.ButtonClick += new EventHandler(Button_ButtonClick);
							button.CheckedChange += new EventHandler(Button_CheckedChange);
							buttons.Add(button);
							currentCount++;
						} while (currentCount < value);
					}

					// Keeps the old first index unless that would leave a partly empty window:
					// with 10 buttons, max 5 and old first index 8, Min(8, 10 - 5) gives 5,
					// showing buttons 5 through 9.
					int showIndex = this.buttons.Count > this.MaxVisibleButtonCount ? System.Math.Min(targetIndex, this.buttons.Count - this.MaxVisibleButtonCount) : 0;

					this.UpdateChildButtons(showIndex);

					this.ArrangeButtons();
				}
			}
		}

		//SelectedButtonIndex
		[DefaultValue(-1)]
		[Category("PaginationButtonsBar")]
		[Description("選択ボタンのインデックス")]
		[Browsable(true)]
		public int SelectedButtonIndex
		{
			get
			{
				// Returns the first checked button; -1 when none is checked or there are no
				// buttons.
				for (int i = 0; i < this.buttons.Count; i++)
				{
					if (this.buttons[i].Checked)
					{
						return i;
					}
				}
				return -1;
			}
			set
			{
				if (this.SelectedButtonIndex != value)
				{
					// Unchecks every other button before checking the target, so at most one ends
					// up checked; an out-of-range value, such as -1, just clears the selection.
					for (int i = 0; i < this.buttons.Count; i++)
					{
						if (i != value)
						{
							this.buttons[i].Checked = false;
						}
					}
					if (value >= 0 && value < this.buttons.Count)
					{
						this.buttons[value].Checked = true;
					}
				}
			}
		}

		//ScrollButtonWidth
		[DefaultValue((int)22)]
		[Category("PaginationButtonsBar")]
		[Description("矢印ボタンの幅")]
		[Browsable(true)]
		public int ScrollButtonWidth
		{
			get
			{
				return this.scrbtnWidth;
			}
			set
			{
				if (this.ScrollButtonWidth != value)
				{
					this.scrbtnWidth = value;
					this.lowerScrollButton.Width = value;
					this.higherScrollButton.Width = value;
					this.Size = this.DefaultSize;
				}
			}
		}

		//ButtonWidth
		[DefaultValue((int)30)]
		[Category("PaginationButtonsBar")]
		[Description("数字ボタンの幅")]
		[Browsable(true)]
		public int ButtonWidth
		{
			get
			{
				return this.buttonWidth;
			}
			set
			{
				if (this.ButtonWidth != value)
				{
					this.buttonWidth = value;
					this.dummyButton.Width = value;
					foreach (FlatButton button in this.buttons)
					{
						button.Width = value;
					}
					this.Size = this.DefaultSize;
				}
			}
		}

		//ButtonHeight
		[DefaultValue((int)22)]
		[Category("PaginationButtonsBar")]
		[Description("ボタンの高さ")]
		[Browsable(true)]
		public int ButtonHeight
		{
			get
			{
				return this.buttonHeight;
			}
			set
			{
				if (this.ButtonHeight != value)
				{
					this.buttonHeight = value;
					// Resizes the scroll buttons, the dummy and the shown numbered buttons, then
					// every numbered button, including those not in Controls.
					foreach (Control control in this.Controls)
					{
						if (control is FlatButton)
						{
							control.Height = value;
						}
					}
					foreach (FlatButton button in this.buttons)
					{
						button.Height = value;
					}
					this.Size = this.DefaultSize;
				}
			}
		}

		public virtual string GetHelpTopic()
		{
			return "";
		}

		protected override Size DefaultSize
		{	
			get
			{
				if (!this.initialized)
				{
					this.Initialize();
				}

				if (this.Vertical)
				{
					// Defaults give 22 + 5 * 22 + 22 = 154 pixels high and Max(22, 30) = 30 wide.
					int height = 
						this.higherScrollButton.Height + 
						this.MaxVisibleButtonCount * this.dummyButton.Height + 
						this.lowerScrollButton.Height;
					return new Size(System.Math.Max(this.lowerScrollButton.Width, this.dummyButton.Width), height);
				}
				else
				{
					// Defaults give 22 + 5 * 30 + 22 = 194 pixels wide and 22 high.
					int width =
						this.higherScrollButton.Width +
						this.MaxVisibleButtonCount * this.dummyButton.Width +
						this.lowerScrollButton.Width;
					return new Size(width, this.dummyButton.Height);				
				}
			}
		}

		protected override Size DefaultMinimumSize
		{	
			get
			{
				return this.DefaultSize;
			}
		}

		protected override Size DefaultMaximumSize
		{	
			get
			{
				return this.DefaultSize;
			}
		}

		protected override Padding DefaultMargin
		{
			get
			{
				return new Padding(0);
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				if (this.Transparent)
				{
					// Adds the Win32 WS_EX_TRANSPARENT extended style when Transparent is set.
					cp.ExStyle = cp.ExStyle | 0x00000020;
				}
				return cp;
			}
		}

		protected override void OnPaintBackground(PaintEventArgs args)
		{
			if (!Transparent)
			{
				base.OnPaintBackground(args);
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			this.ArrangeButtons();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			this.ArrangeButtons();
		}

		public void ScrollSelectButtonVisible(int selectIndex)
		{
			// Clamps into range; with no buttons it becomes 0, and the empty visible list below
			// returns early.
			if (selectIndex < 0)
			{
				selectIndex = 0;
			}
			else if (selectIndex >= this.buttons.Count)
			{
				selectIndex = this.buttons.Count - 1;
			}

			List<int> visibleButtonIndices = new List<int>();
			for (int i = 0; i < this.buttons.Count; i++)
			{
				if (this.Controls.Contains(this.buttons[i]))
				{
					visibleButtonIndices.Add(i);
				}
			}
			if (visibleButtonIndices.Count == 0)
			{
				return;
			}

			int maxIndex = visibleButtonIndices[visibleButtonIndices.Count - 1];
			int minIndex = visibleButtonIndices[0];

			// Few enough buttons to fit in one window, so it is shown from the start.
			if (this.buttons.Count < this.MaxVisibleButtonCount)
			{
				this.UpdateChildButtons(0);
				this.ArrangeButtons();
			}
			else
			{
				if (maxIndex <= selectIndex)
				{
					// Selection at or past the last shown button: the window is moved so it ends
					// on the selection, e.g. max 5 and selection 7 show 3 through 7.
					int index = System.Math.Max(0, selectIndex - this.MaxVisibleButtonCount + 1);
					this.UpdateChildButtons(index);
					this.ArrangeButtons();
				}
				else if (minIndex >= selectIndex)
				{
					int index;
					// Selection at or before the first shown button: the window starts on it
					// unless it would run past the end, in which case the last full window is
					// shown.
					if (this.MaxVisibleButtonCount + selectIndex > this.buttons.Count)
					{
						index = this.buttons.Count - this.MaxVisibleButtonCount;
					}
					else
					{
						index = selectIndex;
					}
					this.UpdateChildButtons(index);
					this.ArrangeButtons();
				}
				else if (visibleButtonIndices.Count < this.MaxVisibleButtonCount)
				{
					if (maxIndex - this.MaxVisibleButtonCount + 1 >= 0)
					{
						this.UpdateChildButtons(maxIndex - this.MaxVisibleButtonCount + 1);
						this.ArrangeButtons();
					}
					else
					{
						this.UpdateChildButtons(0);
						this.ArrangeButtons();
					}
				}
			}
			// Clearing first makes the next assignment differ from the current value, so the
			// setter's equality check does not skip re-applying the selection.
			this.SelectedButtonIndex = -1;
			this.SelectedButtonIndex = selectIndex;
		}

		public void SetSelectedButtonIndexWithoutFireEvent(int index)
		{
			this.noSelectChangedEvent = true;
			// A non-negative index also scrolls it into view; a negative one only clears the
			// selection.
			if (index >= 0)
			{
				this.ScrollSelectButtonVisible(index);
			}
			else
			{
				this.SelectedButtonIndex = index;
			}
			this.noSelectChangedEvent = false;
		}

		public System.Drawing.Region GetRegion()
		{
			// Builds a new Region from the scroll buttons and the shown numbered buttons, moved
			// from this control's coordinates into its parent's by Left and Top.
			System.Drawing.Region region = new System.Drawing.Region(this.lowerScrollButton.Bounds);
			foreach (FlatButton button in this.buttons) 
			{
				if (this.Controls.Contains(button))
				{
					System.Drawing.Rectangle r = button.Bounds;
					region.Union(r);
				}
			}
			Rectangle rect = this.higherScrollButton.Bounds;
			region.Union(rect);
			region.Translate(this.Left, this.Top);
			return region;
		}

		public PaginationButtonType HitTest(Point point, ref int buttonIndex)
		{
			// The point is in this control's client coordinates; buttonIndex is left unchanged
			// when the result is not Number.
			Control control = this.GetChildAtPoint(point);

			if (control is FlatButton)
			{
				if (control.Name == "LowerScrollButton")
				{
					buttonIndex = -1;
					return PaginationButtonType.Low;
				}

				if (control.Name == "HigherScrollButton")
				{
					buttonIndex = -1;
					return PaginationButtonType.High;
				}

				for (int index = 0; index < this.buttons.Count; index++)
				{
					// Matches the "Button" + index name given when the button was created in
					// ButtonCount.
					if (control.Name == "Button" + Convert.ToString(index))
					{
						buttonIndex = index;
						return PaginationButtonType.Number;
					}
				}
			}
			return PaginationButtonType.None;
		}

		private void Initialize()
		{
			this.buttons = new List<FlatButton>();

			// Defaults matching the DefaultValue attributes; the fields are set directly because
			// the property setters read child buttons that do not exist yet.
			this.scrbtnWidth = 22;
			this.buttonHeight = 22;
			this.buttonWidth = 30;
			this.maxVisibleButtons = 5;

			this.SuspendLayout();

			//ScrollButton Left
			this.lowerScrollButton = new FlatButton();
			this.InitializeFlatButton(this.lowerScrollButton);
			this.lowerScrollButton.Name = "LowerScrollButton";
			this.lowerScrollButton.ButtonText = "＜";
			this.lowerScrollButton.Location = new Point(0, 0);
			this.lowerScrollButton.Size = new Size(this.ScrollButtonWidth, this.ButtonHeight);
			// Both scroll buttons start disabled; UpdateScrollButtons enables them once there is
			// something to scroll to.
			this.lowerScrollButton.Enabled = false;
			this.lowerScrollButton.ButtonClick += new EventHandler(this.LowerScrollButton_ButtonClick);
			this.Controls.Add(this.lowerScrollButton);

			//ScrollButton Right
			this.higherScrollButton = new FlatButton();
			this.InitializeFlatButton(this.higherScrollButton);
			this.higherScrollButton.Name = "HigherScrollButton";
			this.higherScrollButton.ButtonText = "＞";
			this.higherScrollButton.Size = new Size(this.ScrollButtonWidth, this.ButtonHeight);
			this.higherScrollButton.Enabled = false;
			this.higherScrollButton.ButtonClick += new EventHandler(this.HigherScrollButton_ButtonClick);
			this.Controls.Add(this.higherScrollButton);

			//Dummy
			this.dummyButton = new FlatButton();
			this.InitializeFlatButton(this.dummyButton);
			this.dummyButton.Name = "_DummyButton";
			this.dummyButton.Size = new Size(this.ButtonWidth, this.ButtonHeight);
			this.dummyButton.Enabled = false;
			this.dummyButton.Visible = false;
			this.Controls.Add(this.dummyButton);

			this.ResumeLayout(false);

			this.initialized = true;
		}

		private void InitializeFlatButton(FlatButton button)
		{
			button.FlatStyle = false;
			button.ShowImage = false;
			button.ShowText = true;
			button.Margin = new Padding(0);
			button.Padding = new Padding(0);
			button.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			button.TextVerticalAlignment = FlatButton.TextAlignment.Center;
		}

		private void ArrangeButtons()
		{
			this.SuspendLayout();

			if (this.Vertical)
			{
				int y;
				int x;

				x = 0;
				y = 0;

				// Vertical layout centres the narrower column: with scroll buttons 40 wide and
				// number buttons 30, numbered buttons get x = (40 - 30) / 2 = 5; if number buttons
				// are wider, y holds the horizontal offset of the scroll buttons instead.
				int lowerScrollButtonWidth = (this.lowerScrollButton.Width > this.dummyButton.Width) ? this.dummyButton.Width : this.lowerScrollButton.Width;
				if (this.lowerScrollButton.Width > this.dummyButton.Width)
				{
					x = (int)((this.lowerScrollButton.Width - lowerScrollButtonWidth) * 0.5);
				}
				else if (this.dummyButton.Width > this.lowerScrollButton.Width)
				{
					y = (int)((this.dummyButton.Width - this.lowerScrollButton.Width) * 0.5);
				}

				// Numbered buttons are stacked below the lower scroll button and the higher one is
				// pinned to the bottom edge, relying on the size fixed by DefaultSize.
				int buttonY = this.lowerScrollButton.Height;
				foreach (FlatButton button in this.buttons)
				{
					if (this.Controls.Contains(button))
					{
						button.Location = new Point(x, buttonY);
						buttonY += button.Height;
					}
				}

				this.lowerScrollButton.Location = new Point(y, 0);
				this.higherScrollButton.Location = new Point(y, this.Size.Height - this.higherScrollButton.Height);
			}
			else
			{
				int x;
				int y;

				// Numbered buttons follow the lower scroll button left to right; the higher one is
				// pinned to the right edge.
				x = this.lowerScrollButton.Width;
				y = 0;

				foreach (FlatButton button in this.buttons)
				{
					if (this.Controls.Contains(button))
					{
						button.Location = new Point(x, y);
						x += button.Width;
					}
				}

				this.lowerScrollButton.Location = new Point(0, 0);
				this.higherScrollButton.Location = new Point(this.Size.Width - this.higherScrollButton.Width, 0);
			}

			this.UpdateScrollButtons();

			this.ResumeLayout(false);
		}

		private void UpdateScrollButtons()
		{
			// Scrolling back is possible when the first button is not shown, i.e. the window
			// starts after index 0.
			if (this.buttons.Count >= 1 && !this.Controls.Contains(this.buttons[0]))
			{
				this.lowerScrollButton.Enabled = true;
			}
			else
			{
				this.lowerScrollButton.Enabled = false;
			}

			bool enable = false;
			// Scrolling forward is possible only when there are more buttons than fit and the last
			// one is not shown.
			if (this.ButtonCount > this.MaxVisibleButtonCount)
			{
				int index = this.ButtonCount - 1;
				FlatButton button =  this.buttons[index];
				if (this.Controls.Contains(button))
				{
					enable = false;
				}
				else
				{
					enable = true;
				}
			}
			this.higherScrollButton.Enabled = enable;
		}

		private int GetFirstChildButtonIndex()
		{
			// Returns the list index of the first shown button, or -1 when none is shown.
			int index = 0;

			foreach (FlatButton button in this.buttons)
			{
				if (this.Controls.Contains(button))
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		private void UpdateChildButtons(int startIndex)
		{
			// Hides and removes every numbered button first, so only the new window remains in
			// Controls.
			foreach (FlatButton button in this.buttons)
			{
				button.Visible = false;
				this.Controls.Remove(button);
			}

			// pushCount + count equals count - startIndex, so the loop visits
			// MaxVisibleButtonCount indices from startIndex and adds those that exist.
			for (int count = startIndex, pushCount = -startIndex; pushCount + count < this.MaxVisibleButtonCount; count++)
			{
				if (count < this.buttons.Count)
				{
					FlatButton button = this.buttons[count];
					this.Controls.Add(button);
					if (count < this.ButtonCount)
					{
						button.Visible = true;
					}
				}
			}
		}

		//*****************************************
		//	Events
		//*****************************************

		private void LowerScrollButton_ButtonClick(object sender, EventArgs e)
		{
			// Moves the window one button back and re-lays it out; this button is enabled only
			// when the first button is scrolled out of view.
			int firstIndex = this.GetFirstChildButtonIndex();
			if (firstIndex >= 0)
			{
				this.UpdateChildButtons(firstIndex - 1);
				this.ArrangeButtons();
			}
		}

		private void HigherScrollButton_ButtonClick(object sender, EventArgs e)
		{
			// Moves the window one button forward; enabled only when the last button is not shown.
			int firstIndex = this.GetFirstChildButtonIndex();
			if (firstIndex >= 0)
			{
				this.UpdateChildButtons(firstIndex + 1);
				this.ArrangeButtons();
			}
		}

		private void Button_ButtonClick(object sender, EventArgs e)
		{
			FlatButton button = sender as FlatButton;
			if (button != null)
			{
				for (int index = 0; index < this.buttons.Count; index++)
				{
					if (this.buttons[index] == button)
					{
						// With RaiseSelectEventOnSelectClick, clicking the selected button clears
						// the selection and sets it again, so the setter's equality check does not
						// swallow the click and change events run again.
						if (this.RaiseSelectEventOnSelectClick && this.SelectedButtonIndex == index)
						{
							this.SelectedButtonIndex = -1;
						}
						this.SelectedButtonIndex = index;
						break;
					}
				}
			}		
		}

		private void Button_CheckedChange(object sender, EventArgs e)
		{
			FlatButton button = sender as FlatButton;
			if (button != null && !this.noSelectChangedEvent)
			{
				SelectNumberButtonEventArgs args = new SelectNumberButtonEventArgs();

				args.Selected = button.Checked;
				// Index in the full buttons list, not its position within the shown window.
				args.Index = this.buttons.IndexOf(button);

				SelectNumberButtonEventHandler handler = this.SelectChanged;
				if (handler != null)
				{
					handler(this, args);
				}
			}
		}
	}
}
