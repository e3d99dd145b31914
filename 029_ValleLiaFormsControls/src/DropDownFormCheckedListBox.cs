/*
 * Hosts a checked list box in a tool-window form that drops down under a cell and reports the
 * checked items when it closes. A caller fills it with SetItems, which also stores the separator,
 * and places it with SetCellData before showing it. Showing registers the form with
 * Application.FormManager and closing removes it. Unless Escape closed the form,
 * CheckedItemsChanged fires once with text built from the checked items and the stored separator.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	public class DropDownFormCheckedListBox : Form
	{
		private CheckedListBox checkedListBox;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Set on the first OnClosed pass, so CheckedItemsChanged is raised at most once for this
		/// form.
		/// </summary>
		private bool closed;

		/// <summary>
		/// Set only by the Escape key, and it makes OnClosed skip the event.
		/// </summary>
		private bool escape;

		private string separator;

		/// <summary>
		/// Width and height limits are in device pixels: the constructor scales 1000 and 300
		/// through DpiHelper, while minimumHeight stays 0 unless it is set.
		/// </summary>
		private int maximumWidth;

		private int minimumHeight;

		private int maximumHeight;

		public DropDownFormCheckedListBox()
		{
			// If any step below throws, the finally block disposes the half-built form before the
			// exception leaves.
			bool initialized = false;
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				this.maximumHeight = Application.DpiHelper.ToDevice(300);
				this.maximumWidth = Application.DpiHelper.ToDevice(1000);
				GC.KeepAlive(this);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			this.checkedListBox = new CheckedListBox();
			base.SuspendLayout();
			this.checkedListBox.BorderStyle = BorderStyle.None;
			this.checkedListBox.Dock = DockStyle.Fill;
			Point location = new Point(0, 0);
			this.checkedListBox.Location = location;
			this.checkedListBox.MultiSelectMode = false;
			this.checkedListBox.Name = "checkedListBox";
			Size size = new Size(118, 82);
			this.checkedListBox.Size = size;
			this.checkedListBox.TabIndex = 0;
			SizeF sizeF = new SizeF(96f, 96f);
			base.AutoScaleDimensions = sizeF;
			base.AutoScaleMode = AutoScaleMode.Dpi;
			Color window = SystemColors.Window;
			base.BackColor = window;
			Size size2 = new Size(118, 82);
			base.ClientSize = size2;
			base.ControlBox = false;
			CheckedListBox item = this.checkedListBox;
			base.Controls.Add(item);
			base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			base.Name = "DropDownFormCheckedListBox";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.Manual;
			base.ResumeLayout(false);
		}

		public int MinimumHeight
		{
			get
			{
				return this.minimumHeight;
			}
			set
			{
				this.minimumHeight = value;
			}
		}

		public int MaximumHeight
		{
			get
			{
				return this.maximumHeight;
			}
			set
			{
				this.maximumHeight = value;
			}
		}

		public event SelectedValueEventHandler CheckedItemsChanged;

		/// <summary>
		/// Items are only appended, and nothing is cleared first.
		/// </summary>
		public void SetItems(List<string> items, string itemsText, string separator)
		{
			foreach (string item in items)
			{
				this.checkedListBox.Add(item);
			}
			this.checkedListBox.SetChecked(itemsText, separator, true);
			this.separator = separator;
		}

		/// <summary>
		/// Example: the widest item is 80, plus ToDevice(20) (say 20) gives 100, and 1 px borders
		/// give 102; 20 rows of 16 give 322, which is over a 300 limit, so it becomes 18 whole
		/// rows, 288 + 2 = 290, and the width gains a scroll bar.
		/// </summary>
		public void SetCellData(Rectangle cellBounds)
		{
			int itemWidth = 0;
			for (int i = 0; i < this.checkedListBox.Items.Count; i++)
			{
				Size size = ControlPaint.MeasureTextItem(this.checkedListBox.get_ItemText(i), this.checkedListBox.Font);
				if (itemWidth < size.Width)
				{
					itemWidth = size.Width;
				}
			}
			itemWidth = itemWidth + Application.DpiHelper.ToDevice(20);
			Size borderSize = SystemInformation.BorderSize;
			Size size2 = default(Size);
			size2.Width = borderSize.Width * 2 + itemWidth;
			size2.Height = borderSize.Height * 2 + this.checkedListBox.Items.Count * this.checkedListBox.ItemHeight;
			if (size2.Height > this.maximumHeight)
			{
				int rowCount = this.maximumHeight / this.checkedListBox.ItemHeight;
				size2.Height = this.checkedListBox.ItemHeight * rowCount;
				int borderHeight = borderSize.Height * 2;
				size2.Height += borderHeight;
				size2.Width += SystemInformation.VerticalScrollBarWidth;
			}
			if (size2.Height < this.minimumHeight)
			{
				size2.Height = this.minimumHeight;
			}
			// The cell-width floor comes before the maximum-width cap, so a cell wider than
			// maximumWidth still gets maximumWidth.
			if (size2.Width < cellBounds.Width)
			{
				size2.Width = cellBounds.Width;
			}
			if (size2.Width > this.maximumWidth)
			{
				size2.Width = this.maximumWidth;
			}
			Rectangle bounds = ControlPaint.GetDropDownBounds(cellBounds, size2);
			base.Bounds = bounds;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Enter closes the form and lets OnClosed report the checks; Escape sets escape first, so
		/// that close reports nothing.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				this.Close();
				return true;
			}
			if (keyData == Keys.Escape)
			{
				this.escape = true;
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Application.FormManager.AddDropDown(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Application.FormManager.Remove(this);
			if (!this.closed)
			{
				this.closed = true;
				if (!this.escape)
				{
					SelectedValueEventHandler checkedItemsChanged = this.CheckedItemsChanged;
					if (checkedItemsChanged != null)
					{
						DropDownFormCheckedListBox dropDownFormCheckedListBox = this;
						string checkedItemsText = this.checkedListBox.GetCheckedItemsText(this.separator);
						string args = checkedItemsText;
						SelectedValueEventArgs e2 = new SelectedValueEventArgs(args);
						checkedItemsChanged(dropDownFormCheckedListBox, e2);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The finally block makes sure the base form is disposed even if disposing the components
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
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
