/*
 * Shows tags as a box of wrapped rows, with a typing TextBox after the last tag and a drop-down
 * button on the right. Tag widths are measured lazily into sizeCache, which TagCollection keeps
 * aligned by index with Tags, where -1 means the width must be measured again. CalculateHeight,
 * UpdateTextBoxBounds, HitTest and OnPaint each repeat the same row-wrapping walk over those
 * widths, so layout, hit testing and drawing agree only while those loops match. Pressing Enter
 * raises TagAdding and then adds a tag. Clicking a tag raises TagRemoving and then removes it, and
 * clicking the button raises DropDown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using static ValleLia.Application;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms.Controls
{
	public class TagEdit : UserControl
	{
		private TextBox textBox;
		private Container components = null;
		/// <summary>
		/// These sizes are in logical pixels and are scaled with DpiHelper.ToDevice wherever they
		/// are used.
		/// </summary>
		internal static int DEFAULT_HEIGHT = 22;
		internal static int BOX_MARGIN = 1;
		internal static int BOX_PADDING = 1;
		internal static int TAG_MARGIN = 1;
		private string prompt;
		private TagCollection tags;
		/// <summary>
		/// Holds the measured pixel width of the tag at the same index in tags, or -1 when that tag
		/// must be measured again by CalculateSizeCache.
		/// </summary>
		private List<int> sizeCache;
		private bool buttonHover;
		/// <summary>
		/// buttonPress is set only by a mouse-down while buttonHover is true, and both flags are
		/// cleared when the mouse leaves.
		/// </summary>
		private bool buttonPress;

		[DllImport("user32.dll", EntryPoint = "SendMessageW")]
		private static extern IntPtr SendMessageW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		public TagEdit() {
			try {
				prompt = string.Empty;
				// Tags and sizeCache must exist before InitializeComponent, because setting Size
				// there goes through SetBoundsCore and CalculateHeight, which read both.
				tags = new TagCollection(this);
				sizeCache = new List<int>();
				buttonHover = false;
				buttonPress = false;
				InitializeComponent();
			}
			catch {
				// If setup fails partway, the control is disposed before the exception is passed
				// on.
				base.Dispose(true);
				throw;
			}
		}

		private void InitializeComponent() {
			textBox = new TextBox();
			SuspendLayout();
			textBox.AcceptsReturn = true;
			textBox.BorderStyle = BorderStyle.None;
			textBox.Location = new System.Drawing.Point(0, 5);
			textBox.Name = "textBox";
			textBox.Size = new System.Drawing.Size(100, 12);
			textBox.TabIndex = 0;
			textBox.HandleCreated += OnTextBoxHandleCreated;
			textBox.KeyPress += OnTextBoxKeyPress;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(textBox);
			DoubleBuffered = true;
			Name = "TagEdit";
			Size = new System.Drawing.Size(100, 22);
			ResumeLayout(false);
			PerformLayout();

		}

		[Localizable(true)]
		[DefaultValue("")]
		public string Prompt {
			get { return prompt; }
			set {
				if (value == null)     // Defensive programming
					value = string.Empty;
				// An unchanged value skips the native message.
				if (value == prompt)
					return;

				// Send the message to the textbox
				prompt = value;
				// When the inner text box has no handle yet, nothing is sent, and
				// OnTextBoxHandleCreated applies the stored prompt later.
				SetCueBanner(value);
			}
		}
		public TagCollection Tags {
			get { return tags; }
		}
		protected override Size DefaultSize {
			get { return new Size(200, 22); }
		}

		public event EventHandler DropDown;
		public event EventHandler<TagAddingEventArgs> TagAdding;
		public event EventHandler<TagEventArgs> TagAdded;
		public event EventHandler<TagRemovingEventArgs> TagRemoving;
		public event EventHandler<TagEventArgs> TagRemoved;

		/// <summary>
		/// Shrinks the control's rectangle by the device margin on each side. For example, a margin
		/// of 1 on a 200×22 control gives (1, 1, 198, 20).
		/// </summary>
		private Rectangle GetBoxOuterBounds(int width, int height) {
			int DEVICE_BOX_MARGIN = DpiHelper.ToDevice(BOX_MARGIN);
			int DEVICE_BOX_MARGIN_2 = DEVICE_BOX_MARGIN * 2;
			return new Rectangle(DEVICE_BOX_MARGIN, DEVICE_BOX_MARGIN,
				width - DEVICE_BOX_MARGIN_2, height - DEVICE_BOX_MARGIN_2);
		}
		private Rectangle GetBoxInnerBounds(int width, int height) {
			return ControlPaint.GetComboBoxItemBounds(GetBoxOuterBounds(width, height));
		}
		/// <summary>
		/// The tag area is the combo box's item area inset by the device padding on every side.
		/// </summary>
		private Rectangle GetTagAreaBounds(int width, int height) {
			int DEVICE_BOX_PADDING = DpiHelper.ToDevice(BOX_PADDING);
			var box = GetBoxInnerBounds(width, height);
			int DEVICE_BOX_PADDING_2 = DEVICE_BOX_PADDING * 2;
			int H = box.Height - DEVICE_BOX_PADDING_2;
			int W = box.Width - DEVICE_BOX_PADDING_2;
			int Y = box.Y + DEVICE_BOX_PADDING;
			return new Rectangle(box.X + DEVICE_BOX_PADDING, Y, W, H);
		}
		/// <summary>
		/// Counts the rows the tags need at this width, plus a possible extra row when the text box
		/// does not fit after the last tag. Example with usable width 150, margin 1 and tags of 60,
		/// 60 and 60: the running width goes 61 and then 122. Then 122+60 &gt; 150, so the third
		/// tag wraps and the row width becomes 61. Then 61+100 &gt; 150, so the text box wraps as
		/// well, which gives 3 rows and a height of 2*1 + 3*rowHeight + chrome.
		/// </summary>
		private int CalculateHeight(int width) {
			CalculateSizeCache();

			int DEVICE_TAG_MARGIN = DpiHelper.ToDevice(TAG_MARGIN);
			int DEVICE_TAG_HEIGHT = DpiHelper.ToDevice(DEFAULT_HEIGHT);

			// Measuring at single-row height means the chrome (totalHeight) does not depend on the
			// current height.
			var tagAreaBounds = GetTagAreaBounds(width, DEVICE_TAG_HEIGHT);
			int usableWidth = tagAreaBounds.Width;
			// A row is at least as tall as the font, so a large font makes every row taller than
			// the default box.
			int actualTagHeight = System.Math.Max(tagAreaBounds.Height, FontHeight);
			int totalHeight = DEVICE_TAG_HEIGHT - tagAreaBounds.Height;
			int rows = 1;
			if (sizeCache.Count >= 1) {
				int textboxWidth = System.Math.Min(usableWidth, DpiHelper.ToDevice(100));
				int totalWidth = 0;
				foreach (int tagWidth in sizeCache) {
					// The totalWidth check lets a tag wider than the row take a row by itself
					// instead of leaving an empty row before it.
					if (totalWidth != 0 && ((tagWidth + totalWidth) > usableWidth)) {
						rows++;
						totalWidth = 0;
					}
					totalWidth += tagWidth + DEVICE_TAG_MARGIN;
				}
				if ((totalWidth + textboxWidth) > usableWidth)
					rows++;
			}

			return (rows - 1) * DEVICE_TAG_MARGIN + rows * actualTagHeight + totalHeight;
		}

		/// <summary>
		/// Repeats the wrap walk so the text box fills the space left on the last row. If less than
		/// the minimum width is left, the text box moves to a new row and takes its full width, and
		/// it is centred vertically within its row.
		/// </summary>
		private void UpdateTextBoxBounds() {
			CalculateSizeCache();

			int DEVICE_TAG_MARGIN = DpiHelper.ToDevice(TAG_MARGIN);
			int DEVICE_TAG_HEIGHT = DpiHelper.ToDevice(DEFAULT_HEIGHT);

			var area = GetTagAreaBounds(Width, DEVICE_TAG_HEIGHT);
			int usableWidth = area.Width;
			int actualTagHeight = System.Math.Max(area.Height, FontHeight);
			int row = 1;
			int totalWidth = 0;
			if (sizeCache.Count >= 1) {
				int textboxWidth = System.Math.Min(usableWidth, DpiHelper.ToDevice(100));
				foreach (int tagWidth in sizeCache) {
					if (totalWidth != 0 && ((tagWidth + totalWidth) > usableWidth)) {
						row++;
						totalWidth = 0;
					}
					totalWidth += tagWidth + DEVICE_TAG_MARGIN;
				}
				if ((totalWidth + textboxWidth) > usableWidth) {
					row++;
					totalWidth = 0;
				}
			}

			int textboxWidthFinal = usableWidth - totalWidth;
			int textboxHeight = textBox.Height;
			// This is area.X plus the width already used by tags on that row.
			int textboxX = area.X + (usableWidth - textboxWidthFinal);
			int textboxY = area.Y + ((actualTagHeight + DEVICE_TAG_MARGIN) * (row - 1)) + (actualTagHeight - textboxHeight) / 2;
			Rectangle textboxBounds = new Rectangle(textboxX, textboxY, textboxWidthFinal, textboxHeight);
			textBox.Bounds = textboxBounds;
		}

		/// <summary>
		/// Returns -2 for the drop-down button, the index of the tag under the point, or -1 for
		/// anything else. The button is tested first, so it wins over any tag under it.
		/// </summary>
		private int HitTest(Point p) {
			var comboBounds = ControlPaint.GetComboBoxButtonBounds(GetBoxOuterBounds(Width, Height));
			if (comboBounds.Contains(p))
				return -2;

			CalculateSizeCache();

			int DEVICE_TAG_MARGIN = DpiHelper.ToDevice(TAG_MARGIN);
			int DEVICE_TAG_HEIGHT = DpiHelper.ToDevice(DEFAULT_HEIGHT);
			var area = GetTagAreaBounds(Width, DEVICE_TAG_HEIGHT);
			int totalWidth = 0;
			int height = System.Math.Max(area.Height, FontHeight);
			int index = 0;
			if (index < Tags.Count) {
				int advanceY = height + DEVICE_TAG_MARGIN;
				int totalHeight = 0;
				do {
					if (totalWidth != 0 && ((sizeCache[index] + totalWidth) > area.Width)) {
						totalHeight += advanceY;
						totalWidth = 0;
					}
					var tag = sizeCache[index];
					Rectangle bounds = new Rectangle(area.X + totalWidth, area.Y + totalHeight, tag, height);
					if (bounds.Contains(p))
						return index;
					totalWidth += sizeCache[index] + DEVICE_TAG_MARGIN;
				}
				while (++index < Tags.Count);
			}
			return -1;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void DoDispose() {
			if (components != null)
				components.Dispose();
		}
		/// <summary>
		/// The base dispose runs in finally, so it happens even if disposing the components throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				if (disposing)
					DoDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		/// <summary>
		/// The prompt is copied to unmanaged memory for the message and freed right after it,
		/// because SendMessage returns only once the message has been handled.
		/// </summary>
		private void SetCueBanner(string cue) {
			const uint EM_SETCUEBANNER = 0x1501;
			if (textBox.IsHandleCreated) {
				var cueString = Marshal.StringToHGlobalAuto(cue);
				// Send the message to the inner textbox
				SendMessageW(textBox.Handle, EM_SETCUEBANNER, (IntPtr)1, cueString);
				// Free memory
				Marshal.FreeHGlobal(cueString);
			}
		}

		/// <summary>
		/// Measures only the entries marked -1, using the current Font. This relies on sizeCache
		/// having one entry per tag.
		/// </summary>
		internal void CalculateSizeCache() {
			var font = Font;
			int index = 0;
			if (index < Tags.Count) {
				do {
					if (sizeCache[index] < 0) {
						var tag = TagRender.MeasureTag(Tags[index], font);
						sizeCache[index] = tag.Width;
					}
				}
				while (++index < Tags.Count);
			}
		}
		internal void ResetSizeCache(int index) {
			sizeCache[index] = -1;
		}
		internal void ResetSizeCache() {
			int index = 0;
			if (index < sizeCache.Count) {
				do {
					sizeCache[index] = -1;
				}
				while (++index < sizeCache.Count);
			}
		}
		/// <summary>
		/// A new entry starts at -1, so the tag is measured on the next layout or paint.
		/// </summary>
		internal void InsertSizeCache(int index) {
			sizeCache.Insert(index, -1);
		}
		internal void RemoveSizeCache(int index) {
			sizeCache.RemoveAt(index);
		}
		internal void ClearSizeCache() {
			sizeCache.Clear();
		}

		/// <summary>
		/// A change of height goes through SetBounds, whose resize then lays out the text box. When
		/// the height stays the same, the text box is placed directly.
		/// </summary>
		internal void UpdateLayout() {
			int newHeight = CalculateHeight(Width);
			if (newHeight != Height)
				SetBounds(Left, Top, Width, newHeight);
			else
				// Align the textbox
				UpdateTextBoxBounds();
		}
		/// <summary>
		/// Any requested height is replaced by the computed one, so callers and the designer can
		/// set only position and width.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			base.SetBoundsCore(x, y, width, CalculateHeight(width), specified);
		}
		private void OnTagAdding(TagAddingEventArgs e) {
			if (TagAdding != null)
				TagAdding(this, e);
		}
		private void OnTagAdded(TagEventArgs e) {
			if (TagAdded != null)
				TagAdded(this, e);
		}
		private void OnTagRemoving(TagRemovingEventArgs e) {
			if (TagRemoving != null)
				TagRemoving(this, e);
		}
		private void OnTagRemoved(TagEventArgs e) {
			if (TagRemoved != null)
				TagRemoved(this, e);
		}
		private void OnDropDown(EventArgs e) {
			if (DropDown != null)
				DropDown(this, e);
		}

		protected override void OnLayout(LayoutEventArgs e) {
			base.OnLayout(e);
			UpdateTextBoxBounds();
			Invalidate();
		}
		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			ResetSizeCache();
			// The zero height is ignored by SetBoundsCore, which computes the height again from
			// the tags once their widths are remeasured.
			SetBounds(Left, Top, Width, 0);
		}
		/// <summary>
		/// Draws the background within the clip, the border in its focus or disabled state, the
		/// drop-down button and then the tags. The tags follow the same wrapping walk as HitTest,
		/// so what is drawn matches what is clicked.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			var backColor = BackColor;
			var bounds = e.ClipRectangle;
			ControlPaint.FillRectangle(e.Graphics, bounds, backColor);

			TextBoxState textState;
			if (!Enabled)
				textState = TextBoxState.Disabled;
			else
				textState = ContainsFocus ? TextBoxState.Selected : TextBoxState.Normal;
			var innerBounds = GetBoxOuterBounds(Width, Height);
			ControlPaint.DrawTextBox(e.Graphics, innerBounds, textState);
			if (!Enabled) {
				var innerInnerBounds = GetBoxInnerBounds(Width, Height);
				var fillColor = SystemColors.Control;
				ControlPaint.FillRectangle(e.Graphics, innerInnerBounds, fillColor);
			}

			ButtonState buttonState;
			if (Enabled) {
				if (buttonPress)
					buttonState = ButtonState.Pressed;
				else
					buttonState = buttonHover ? ButtonState.Hot : ButtonState.Normal;
			}
			else
				buttonState = ButtonState.Disabled;
			var buttonBounds = ControlPaint.GetComboBoxButtonBounds(innerBounds);
			ControlPaint.DrawComboBoxButton(e.Graphics, buttonBounds, buttonState);

			int DEVICE_TAG_HEIGHT = DpiHelper.ToDevice(DEFAULT_HEIGHT);
			int DEVICE_TAG_MARGIN = DpiHelper.ToDevice(TAG_MARGIN);
			var area = GetTagAreaBounds(Width, DEVICE_TAG_HEIGHT);
			int usableWidth = area.Width;
			int actualHeight = System.Math.Max(area.Height, FontHeight);
			CalculateSizeCache();
			int totalWidth = 0;
			Font normalFont = Font;
			// Disabled tags are drawn in grey text.
			Color foreColor = Enabled ? ForeColor : SystemColors.GrayText;
			int index = 0;
			if (index < Tags.Count) {
				int advanceY = actualHeight + DEVICE_TAG_MARGIN;
				int totalHeight = 0;
				do {
					if (totalWidth != 0 && ((sizeCache[index] + totalWidth) > usableWidth)) {
						totalHeight += advanceY;
						totalWidth = 0;
					}
					var tag = sizeCache;
					Rectangle bounds2 = new Rectangle(area.X + totalWidth, area.Y + totalHeight, tag[index], actualHeight);
					TagRender.DrawTag(e.Graphics, bounds2, Tags[index], normalFont, foreColor, Color.Transparent);
					totalWidth += sizeCache[index] + DEVICE_TAG_MARGIN;
				}
				while (++index < Tags.Count);
			}

			base.OnPaint(e);
		}

		/// <summary>
		/// Repaints only when the pointer moves onto or off the button, not on every move.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) {
			var point = e.Location;
			var result = HitTest(point);
			if (result == -2) {
				if (!buttonHover) {
					buttonHover = true;
					Invalidate();
				}
			}
			else {
				if (buttonHover) {
					buttonHover = false;
					Invalidate();
				}
			}

			base.OnMouseMove(e);
		}
		protected override void OnMouseLeave(EventArgs e) {
			if (buttonHover || buttonPress) {
				buttonHover = false;
				buttonPress = false;
				Invalidate();
			}

			base.OnMouseLeave(e);
		}
		/// <summary>
		/// A press registers only while the pointer is already over the button.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			if (buttonHover && !buttonPress) {
				buttonPress = true;
				Invalidate();
			}

			base.OnMouseDown(e);
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			if (buttonPress) {
				buttonPress = false;
				Invalidate();
			}

			base.OnMouseUp(e);
		}
		/// <summary>
		/// A click on empty space focuses the text box, and a click on the button raises DropDown.
		/// A click on a tag offers a cancellable TagRemoving, then removes the tag and reports it
		/// through TagRemoved.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e) {
			base.OnMouseClick(e);

			var point = e.Location;
			var index = HitTest(point);
			if (index == -1)
				textBox.Focus();
			else if (index == -2)
				OnDropDown(EventArgs.Empty);
			else {
				var tag = Tags[index];
				var removing = new TagRemovingEventArgs(tag);
				OnTagRemoving(removing);
				if (removing.Cancel)
					return;
				// Removal goes through TagCollection, which drops the cached width and lays the
				// control out again.
				Tags.RemoveAt(index);
				OnTagRemoved(new TagEventArgs(tag));
			}
		}

		/// <summary>
		/// Called when the underlying text box has been created. At this point,
		/// we can set the cue banner.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected void OnTextBoxHandleCreated(object sender, EventArgs e) {
			SetCueBanner(prompt);
		}

		/// <summary>
		/// Adds the typed text as a tag when Enter is pressed in the underlying text box.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">A <see cref="T:System.Windows.Forms.KeyPressEventArgs"/> that contains the event data.</param>
		protected void OnTextBoxKeyPress(object sender, KeyPressEventArgs e) {
			// Only Enter is acted on, and key presses already handled elsewhere are skipped. Empty
			// text returns before e.Handled is set.
			if (e.Handled || e.KeyChar != '\r')
				return;

			var text = textBox.Text;
			if (string.IsNullOrEmpty(text))
				return;

			// The key press has been handled
			e.Handled = true;

			// Ask the handlers if we can go ahead and add this tag
			TagAddingEventArgs args = new TagAddingEventArgs(text);
			OnTagAdding(args);
			if (args.Cancel)
				return;

			// The text is cleared before the duplicate check, so a duplicate entry vanishes
			// without a tag being added.
			textBox.Text = string.Empty;

			// A handler can supply its own tag through CustomTag, which skips the duplicate check.
			// Otherwise, text that exactly matches an existing TextTag (case-sensitive) is
			// dropped.
			ITag tag = args.CustomTag;
			if (tag == null) {
				foreach (object item in this.Tags)
					if (item is TextTag) {
						var textTag = ((TextTag)item);
						if (textTag.Text == text)
							return;
					}
				tag = new TextTag(text);
			}

			this.tags.Add(tag);
			OnTagAdded(new TagEventArgs(tag));
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear() {
			// Clearing goes through TagCollection.ClearItems, and no TagRemoving or TagRemoved
			// events are raised.
			Tags.Clear();
			textBox.Text = string.Empty;
		}
	}
}
