/*
 * Drop-down form with a category combo box above a list box. AddItem fills one string collection
 * per category, kept in step with the combo box entries by index, and choosing a category refills
 * the list box from its collection. SelectedIndex converts between the category and list positions
 * and one flat index across all categories. Return or an item click closes the form and raises
 * Selected with that flat index, while Escape closes the form without raising it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Forms.Controls
{
	public class DropDownFormListBoxWithCategory : Form
	{
		private ListBox listBox;
		private ValueBox valueBox;
		private System.ComponentModel.Container components;

		/// <summary>
		/// One collection per category, in the same order as valueBox.Items.
		/// </summary>
		private List<StringCollection> itemsList;
		/// <summary>
		/// Starts at 0, so CalcBounds applies no lower height limit until it is set.
		/// </summary>
		private int minimumHeight;
		private int maximumHeight;
		private int maximumWidth;

		public DropDownFormListBoxWithCategory()
		{
			InitializeComponent();
			FormBorderStyle = FormBorderStyle.FixedToolWindow;

			itemsList = new List<StringCollection>();
			maximumHeight = Application.DpiHelper.ToDevice(300);
			maximumWidth = Application.DpiHelper.ToDevice(1000);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing == true)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void InitializeComponent()
		{
			this.listBox = new ListBox();
			this.valueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// listBox
			// 
			this.listBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listBox.Location = new System.Drawing.Point(1, 23);
			this.listBox.Name = "listBox";
			this.listBox.SelectedByMouseMove = true;
			this.listBox.Size = new System.Drawing.Size(198, 276);
			this.listBox.TabIndex = 0;
			this.listBox.ItemClick += new System.EventHandler(this.ListBox_ItemClick);
			this.listBox.MouseEnter += new System.EventHandler(this.ListBox_MouseEnter);
			// 
			// valueBox
			// 
			this.valueBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.valueBox.Location = new System.Drawing.Point(0, 0);
			this.valueBox.Name = "valueBox";
			this.valueBox.Size = new System.Drawing.Size(200, 22);
			this.valueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ListComboBox;
			this.valueBox.TabIndex = 1;
			this.valueBox.SelectedIndexChanged += new System.EventHandler(this.ValueBox_SelectedIndexChanged);
			// 
			// DropDownFormListBoxWithCategory
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(200, 300);
			this.ControlBox = false;
			this.Controls.Add(this.valueBox);
			this.Controls.Add(this.listBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "DropDownFormListBoxWithCategory";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Selectして選択アイテム確定時
		/// </summary>
		public event SelectedIndexEventHandler Selected;

		public int SelectedIndex
		{
			get
			{
				int valueBoxIndex = valueBox.SelectedIndex;
				int listBoxIndex = listBox.SelectedIndex;

				if (valueBoxIndex >= 0 && valueBoxIndex < valueBox.Items.Count)
				{
					if (listBoxIndex >= 0 && listBoxIndex < listBox.Items.Count)
					{
						// Adds the counts of all earlier categories: with counts 3, 2 and 4, the
						// third category and its second item give 1 + 3 + 2 = 6; the getter
						// returns -1 if either box has no valid selection.
						for (int i = 0; i < valueBoxIndex; i++)
						{
							listBoxIndex += itemsList[i].Count;
						}
						return listBoxIndex;
					}
				}
				return -1;
			}
			set
			{
				int index = -1;

				// Subtracts each category's count until value fits, so 6 with counts 3, 2 and 4
				// gives category 2 and item 1; a value past the total leaves the category at -1.
				for (int i = 0; i < itemsList.Count; i++)
				{
					if (value < itemsList[i].Count)
					{
						index = i;
						break;
					}
					value -= itemsList[i].Count;
				}
				valueBox.SelectedIndex = index;

				// The list box holds the chosen category's items only after
				// ValueBox_SelectedIndexChanged has refilled it; a negative value leaves the list
				// selection unchanged.
				if (value >= 0 && value < listBox.Items.Count)
				{
					listBox.SelectedIndex = value;
				}
			}
		}

		/// <summary>
		/// 最小高さ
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
		/// 最大高さ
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

		public void AddItem(string category, string item)
		{
			// A new category starts only when it differs from the last one added, so items must
			// arrive grouped by category; a category repeated later becomes a separate combo
			// entry.
			if (valueBox.Items.Count > 0)
			{
				if (valueBox.get_ItemValue(valueBox.Items.Count - 1) != category)
				{
					valueBox.Items.Add(category);
					itemsList.Add(new StringCollection());
				}
			}
			else
			{
				valueBox.Items.Add(category);
				itemsList.Add(new StringCollection());
			}
			int index = itemsList.Count - 1;
			itemsList[index].Add(item);
		}

		public void CalcBounds(Rectangle cellBounds, bool dropup)
		{
			int maxWidth = 0;
			int maxItemCount = 0;
			for (int i = 0; i < itemsList.Count; i++)
			{
				foreach (string item in itemsList[i])
				{
					Size itemSize = ControlPaint.MeasureTextItem(item, listBox.Font);
					if (maxWidth < itemSize.Width)
					{
						maxWidth = itemSize.Width;
					}
				}
				if (maxItemCount < itemsList[i].Count)
				{
					maxItemCount = itemsList[i].Count;
				}
			}

			Size t = SystemInformation.BorderSize;
			Size newSize = new Size();
			// Keeps the form's extra size around the list box and sizes the list for the widest
			// item and the largest category, so the form size does not depend on which category is
			// shown.
			newSize.Width = this.Width + maxWidth - listBox.ClientSize.Width;
			newSize.Height = this.Height + listBox.ItemHeight * maxItemCount - listBox.ClientSize.Height;

			if (newSize.Height > maximumHeight)
			{
				// For example, maximumHeight 300 and ItemHeight 16 keep 18 rows, which is 288
				// pixels plus two border heights, and room is added for a vertical scroll bar.
				int newCount = maximumHeight / listBox.ItemHeight;
				newSize.Height = listBox.ItemHeight * newCount;
				newSize.Height += t.Height * 2;
				newSize.Width += SystemInformation.VerticalScrollBarWidth;
			}

			int minHeight = minimumHeight;
			if (newSize.Height < minHeight)
			{
				newSize.Height = minHeight;
			}
			if (newSize.Width < cellBounds.Width)
			{
				newSize.Width = cellBounds.Width;
			}

			// The maximum width is applied last, so it wins over the cell width.
			int maxWidth2 = maximumWidth;
			if (newSize.Width > maxWidth2)
			{
				newSize.Width = maxWidth2;
			}

			if (dropup == true)
			{
				Rectangle bounds = ControlPaint.GetDropUpBounds(cellBounds, newSize);
				Bounds = bounds;
			}
			else
			{
				Rectangle bounds = ControlPaint.GetDropDownBounds(cellBounds, newSize);
				Bounds = bounds;
			}
		}

		public void CalcBounds(Rectangle cellBounds)
		{
			CalcBounds(cellBounds, false);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (keyData)
			{
			case Keys.Return:
				Close();
				if (Selected != null)
				{
					// The form is closed before Selected is raised, and the flat index passed on
					// can be -1 when nothing is selected.
					Selected(this, new SelectedIndexEventArgs(SelectedIndex));
				}
				return true;
			case Keys.Escape:
				Close();
				return true;
			default:
				return base.ProcessDialogKey(keyData);
			}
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
		}

		private void ValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			listBox.Items.Clear();
			int index = valueBox.SelectedIndex;
			if (index >= 0 && index < itemsList.Count)
			{
				foreach (string item in itemsList[index])
				{
					listBox.Items.Add(item);
				}
			}
		}

		private void ListBox_ItemClick(object sender, EventArgs e)
		{
			Close();
			if (Selected != null)
			{
				Selected(this, new SelectedIndexEventArgs(SelectedIndex));
			}
		}

		private void ListBox_MouseEnter(object sender, EventArgs e)
		{
			listBox.Select();
		}
	}
}
