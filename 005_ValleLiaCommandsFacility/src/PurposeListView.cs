/*
 * An owner-drawn list view that paints some columns graphically: the name column with a colour
 * from each row's purpose pen colour, the pattern and width columns as line samples, and the code
 * column as a mark image when its tag is true. Drawing and width measurement use the same
 * fallbacks. An unknown pattern, width or colour index becomes 1, and a missing or failing image
 * becomes plain text. UpdateColumnMaxWidth sends each of these columns to its own measuring method
 * and keeps the default width when that method returns -1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System.Diagnostics.CodeAnalysis;

namespace ValleLia.Commands.Facility
{
	public class PurposeListView : ValleLia.Forms.Controls.ListView
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// These tables are read without null checks while drawing and measuring, so the owner must
		/// assign them before any item is painted.
		/// </summary>
		public Colors Colors;
		public Widths Widths;
		public PatternsEx Patterns;

		public PurposeListView()
		{
			InitializeComponent();
			// With owner drawing on, painting goes through OnDrawSubItem and OnDrawColumnHeader
			// below.
			this.OwnerDraw = true;
		}

		private void InitializeComponent()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			System.Drawing.Color foreColor = e.SubItem.ForeColor;
			System.Drawing.Color backColor = e.SubItem.BackColor;
			// Selection colours replace the sub-item colours only under full-row selection;
			// otherwise a selected row keeps its own colours.
			if (this.FullRowSelect && this.SelectedIndices.Contains(e.ItemIndex))
			{
				foreColor = System.Drawing.SystemColors.HighlightText;
				backColor = System.Drawing.SystemColors.Highlight;
			}

			if (e.ColumnIndex == (int)ColumnIndex.SinglePattern && e.SubItem.Tag != null)
			{
				// The tag is unboxed straight to short, so it must have been stored as a short; a
				// boxed int would throw here.
				short pattern = (short)e.SubItem.Tag;
				if (!Patterns.Contains(pattern))
				{
					// An unknown pattern is drawn as pattern 1, the same substitution
					// GetSinglePatternColumnMaxWidth makes, so the measured width fits the
					// drawing.
					pattern = 1;
				}
				ValleLia.Forms.ControlPaint.DrawPatternItem(e.Graphics, Patterns, pattern, 0, this.Font, e.Bounds, foreColor, backColor);
			}
			else if (e.ColumnIndex == (int)ColumnIndex.SingleWidth && e.SubItem.Tag != null)
			{
				short width = (short)e.SubItem.Tag;
				if (!Widths.IsEnableIndex(width))
				{
					width = 1;
				}
				ValleLia.Forms.ControlPaint.DrawWidthItem(e.Graphics, Widths, width, 0, this.Font, e.Bounds, foreColor, backColor);
			}
			else if (e.ColumnIndex == (int)ColumnIndex.Name)
			{
				// The colour comes from the row's Tag, which may be a Purpose or a PurposeInfo;
				// any other tag, or none, keeps colour 1.
				short penColor = 1;
				object tag = this.Items[e.ItemIndex].Tag;
				if (tag != null)
				{
					ValleLia.Entities.Facility.Purpose purpose = tag as ValleLia.Entities.Facility.Purpose;
					if (purpose != null)
					{
						penColor = purpose.PenColor;
					}
					else
					{
						PurposeInfo info = tag as PurposeInfo;
						if (info != null)
						{
							penColor = info.PenColor;
						}
					}
				}
				if (!Colors.IsEnableIndex(penColor))
				{
					penColor = 1;
				}
				ValleLia.Forms.ControlPaint.DrawColorItem(e.Graphics, Colors[penColor].Color, e.Item.Text, false, this.Font, e.Bounds, foreColor, backColor);
			}
			else if (e.ColumnIndex == (int)ColumnIndex.Code && e.SubItem.Tag != null && (bool)e.SubItem.Tag)
			{
				// Only the text after the last backslash is shown; "marks\office" gives "office",
				// and text without a backslash stays whole because LastIndexOf returns -1.
				string name = e.SubItem.Text.Substring(e.SubItem.Text.LastIndexOf('\\') + 1);
				try
				{
					System.Drawing.Image image = GetPurposeMarkImage(name);
					if (image != null)
					{
						ValleLia.Forms.ControlPaint.DrawImageItem(e.Graphics, image, name, this.Font, e.Bounds, foreColor, backColor);
					}
					else
					{
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, name, this.Font, e.Bounds, foreColor, backColor);
					}
				}
				catch (Exception)
				{
					// Any exception from the image lookup or drawing falls back to text, so one
					// bad mark does not stop the row from being painted.
					ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, name, this.Font, e.Bounds, foreColor, backColor);
				}
			}
			else
			{
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, e.SubItem.Text, this.Font, e.Bounds, foreColor, backColor);
			}
			base.OnDrawSubItem(e);
		}

		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			// Column headers are left to the default drawing.
			e.DrawDefault = true;
			base.OnDrawColumnHeader(e);
		}

		protected override int UpdateColumnMaxWidth(int index, int defaultMaxWidth)
		{
			int width;
			switch (index)
			{
				case (int)ColumnIndex.SinglePattern:
					width = GetSinglePatternColumnMaxWidth();
					break;
				case (int)ColumnIndex.SingleWidth:
					width = GetSingleWidthColumnMaxWidth();
					break;
				case (int)ColumnIndex.Name:
					width = GetNameColumnMaxWidth();
					break;
				case (int)ColumnIndex.Code:
					width = GetCodeColumnMaxWidth();
					break;
				default:
					return defaultMaxWidth;
			}
			// A negative result means no item had a usable sub-item in that column, so the
			// caller's default is kept.
			if (width >= 0)
			{
				return width;
			}
			return defaultMaxWidth;
		}

		protected int GetSinglePatternColumnMaxWidth()
		{
			// Each distinct pattern is measured once; tags 3, 3 and 7 measure only patterns 3 and
			// 7.
			Int16Collection measured = new Int16Collection();
			int maxWidth = -1;
			foreach (ListViewItem item in this.Items)
			{
				// Items with fewer sub-items than the column position are skipped instead of
				// throwing.
				if ((int)ColumnIndex.SinglePattern >= item.SubItems.Count)
				{
					continue;
				}
				ListViewItem.ListViewSubItem subItem = item.SubItems[(int)ColumnIndex.SinglePattern];
				if (subItem.Tag == null)
				{
					continue;
				}
				short pattern = (short)subItem.Tag;
				if (!Patterns.Contains(pattern))
				{
					pattern = 1;
				}
				if (!measured.Contains(pattern))
				{
					measured.Add(pattern);
					int width = ValleLia.Forms.ControlPaint.MeasurePatternItem(Patterns, pattern, 0, this.Font).Width;
					maxWidth = System.Math.Max(maxWidth, width);
				}
			}
			return maxWidth;
		}

		protected int GetSingleWidthColumnMaxWidth()
		{
			Int16Collection measured = new Int16Collection();
			int maxWidth = -1;
			foreach (ListViewItem item in this.Items)
			{
				if ((int)ColumnIndex.SingleWidth >= item.SubItems.Count)
				{
					continue;
				}
				ListViewItem.ListViewSubItem subItem = item.SubItems[(int)ColumnIndex.SingleWidth];
				if (subItem.Tag == null)
				{
					continue;
				}
				short lineWidth = (short)subItem.Tag;
				if (!Widths.IsEnableIndex(lineWidth))
				{
					lineWidth = 1;
				}
				if (!measured.Contains(lineWidth))
				{
					measured.Add(lineWidth);
					int width = ValleLia.Forms.ControlPaint.MeasureWidthItem(Widths, lineWidth, 0, this.Font).Width;
					maxWidth = System.Math.Max(maxWidth, width);
				}
			}
			return maxWidth;
		}

		protected int GetNameColumnMaxWidth()
		{
			int maxWidth = -1;
			foreach (ListViewItem item in this.Items)
			{
				// Unlike the other measurers, this one ignores Tag and measures every item's text.
				if ((int)ColumnIndex.Name < item.SubItems.Count)
				{
					int width = ValleLia.Forms.ControlPaint.MeasureColorItem(item.SubItems[(int)ColumnIndex.Name].Text, this.Font).Width;
					maxWidth = System.Math.Max(maxWidth, width);
				}
			}
			return maxWidth;
		}

		protected int GetCodeColumnMaxWidth()
		{
			int maxWidth = -1;
			foreach (ListViewItem item in this.Items)
			{
				if ((int)ColumnIndex.Code >= item.SubItems.Count)
				{
					continue;
				}
				ListViewItem.ListViewSubItem subItem = item.SubItems[(int)ColumnIndex.Code];
				if (subItem.Tag == null)
				{
					continue;
				}
				int width;
				// This matches the drawing: a true tag is measured as image plus file name, and a
				// false tag as the full text, which the last drawing branch paints.
				if ((bool)subItem.Tag)
				{
					width = GetCodeColoumnPathWidth(subItem.Text);
				}
				else
				{
					width = ValleLia.Forms.ControlPaint.MeasureTextItem(subItem.Text, this.Font).Width;
				}
				maxWidth = System.Math.Max(maxWidth, width);
			}
			return maxWidth;
		}

		protected int GetCodeColoumnPathWidth(string path)
		{
			// This uses the same path trimming and exception fallback as the code-column drawing,
			// so the width matches what is painted.
			string name = path.Substring(path.LastIndexOf('\\') + 1);
			try
			{
				System.Drawing.Image image = GetPurposeMarkImage(name);
				if (image != null)
				{
					return ValleLia.Forms.ControlPaint.MeasureImageItem(image, name, this.Font).Width;
				}
				return ValleLia.Forms.ControlPaint.MeasureTextItem(name, this.Font).Width;
			}
			catch (Exception)
			{
				return ValleLia.Forms.ControlPaint.MeasureTextItem(name, this.Font).Width;
			}
		}

		private System.Drawing.Image GetPurposeMarkImage(string name)
		{
			// The "PurposeMarkImage" value list, when present, maps the name to an image name;
			// otherwise the name itself is used. The image is then looked up under
			// "Facility.PurposeMark." plus that name, and callers treat null as no image.
			string imageName = name;
			ValueList valueList = ValleLia.Application.ValueLists["PurposeMarkImage"];
			if (valueList != null)
			{
				imageName = valueList.get_ValueOfName(name);
			}
			return ValleLia.Application.OtherImages["Facility.PurposeMark." + imageName];
		}

		/// <summary>
		/// 列の位置
		/// </summary>
		protected enum ColumnIndex : int
		{
			/// <summary>
			/// These are sub-item positions. Only Name, Code, SinglePattern and SingleWidth get
			/// custom drawing and measuring; the others are drawn as plain text.
			/// </summary>
			Name = 0,
			PurposeCode = 1,
			Code = 2,
			SubSet = 3,
			SinglePattern = 4,
			SingleWidth = 5,
			/// <summary>
			/// 断熱材設置
			/// </summary>
			IsAddInsulation=6
		}
	}
}
