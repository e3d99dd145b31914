/*
 * Property-grid cell that stores a construct division as its ID text and shows the matching
 * division's name from Database. FindInfo resolves that text against the database's construct
 * division list, both for the shown text and for the drop-down's starting selection.
 * StartEditValue opens the list and writes back the chosen division's ID, raising ChangedValue
 * only when the ID differs.
 */
using System;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// Cell for the construct division of an entity: the value is the division's ID in the
	/// drawing's construct division setting, shown by its name and picked from the drawing's
	/// divisions (each drawn with its line pattern). An empty value shows nothing.
	/// </summary>
	public class PropertyDataGridViewConstructDivisionValueCell : PropertyDataGridViewValueCell
	{
		private string value;

		/// <summary>
		/// Without a Database the cell shows the raw value and its button opens nothing.
		/// </summary>
		public Database Database;

		public override int ButtonCount
		{
			get { return 1; }
		}

		public override int ButtonIndexOnValue
		{
			get { return 0; }
		}

		public override string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		/// <summary>
		/// Returns null when Database is null, when the text is not an unsigned integer or when no
		/// division has that ID. For example, "12" finds the division whose ID is 12.
		/// </summary>
		private ConstructDivisionInfo FindInfo()
		{
			uint id;
			if (this.Database == null || !uint.TryParse(this.value, out id))
			{
				return null;
			}
			return this.Database.ConstructDivisionSetting.GetInfoList().Find(info => info.ID == id);
		}

		public override string DisplayText
		{
			get
			{
				ConstructDivisionInfo info = FindInfo();
				// Falls back to the stored text, so an unknown ID is shown as it is.
				return info != null ? info.Name : (this.value ?? string.Empty);
			}
		}

		protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font)
		{
			ValleLia.Forms.ControlPaint.DrawTextItem(graphics, this.DisplayText, font, bounds, foreColor, backColor);
		}

		protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, ValleLia.Forms.ButtonState state)
		{
			ValleLia.Forms.ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
		}

		public override object Clone()
		{
			object obj = base.Clone();
			if (obj is PropertyDataGridViewConstructDivisionValueCell cell)
			{
				cell.value = this.value;
				// The clone shares the same Database reference.
				cell.Database = this.Database;
			}
			return obj;
		}

		public override void StartEditValue(int buttonNo)
		{
			if (buttonNo != 0 || this.Database == null)
			{
				return;
			}
			var infos = this.Database.ConstructDivisionSetting.GetInfoList();
			DropDownFormListBox dropDownFormListBox = new DropDownFormListBox();
			dropDownFormListBox.SetDropDownItems(this.Database.ConstructDivisionSetting, this.Database.Patterns);
			ConstructDivisionInfo current = FindInfo();
			// -1 when the current value names no division.
			dropDownFormListBox.SelectedIndex = current == null ? -1 : infos.IndexOf(current);
			dropDownFormListBox.CalcBounds(this.GetValueAndButtonsBoundsOnScreen());
			dropDownFormListBox.Selected += (sender, e) =>
			{
				// e.Index indexes infos, the list read before the drop-down was filled, so the
				// drop-down must list the divisions in GetInfoList's order.
				if (e.Index >= 0 && e.Index < infos.Count)
				{
					string id = infos[e.Index].ID.ToString();
					if (this.value != id)
					{
						this.value = id;
						this.ChangedValue();
					}
				}
			};
			dropDownFormListBox.Show(this.DataGridView);
		}
	}
}
