/*
 * A property grid cell stores a fire compartment part as one backslash-separated string
 * (classification, parts name, certification number) and displays only the parts name. Button 0
 * loads the parts infos from the application settings and groups them by parts type. It then opens
 * a drop-down tree view beside the cell, seeded with the current triple. Picking a node rebuilds
 * the stored string from that node's item and calls ChangedValue. Any other button number opens a
 * text box seeded with the parts name alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public class PropertyDataGridViewFireCompartmentPartsTypeValueCell : PropertyDataGridViewValueCell
    {
        /// <summary>
        /// Backing string in the form "Classification\PartsName\CertificationNumber"; the three
        /// getters below read its parts by position.
        /// </summary>
        private string value;

        public PropertyDataGridViewFireCompartmentPartsTypeValueCell()
            : base()
        {
        }

        public override int ButtonCount { get { return 1; } }
        public override int ButtonIndexOnValue { get { return -1; } }
        public override string Value { get { return value; } set { this.value = value; } }
        public override string DisplayText { get { return PartsName; } }
        public string Classification { get { return GetSplitValueAt(0); } }
        public string PartsName { get { return GetSplitValueAt(1); } }
        public string CertificationNumber { get { return GetSplitValueAt(2); } }

        protected override void DrawValue(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, Color foreColor, Color backColor, System.Drawing.Font font)
        {
            ControlPaint.DrawTextItem(graphics, DisplayText, font, bounds, foreColor, backColor);
        }

        protected override void DrawButton(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, Color foreColor, Color backColor, System.Drawing.Font font, int index, ButtonState state)
        {
			ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
        }

        /// <summary>
        /// Handler for the drop-down's Selected event; if the view, the named node or the node's
        /// ThreePairItem tag cannot be found, it returns and the stored value stays as it was.
        /// </summary>
        protected void ValueChangedFromDropDownTreeView(object sender, string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return;
            }
            if (name.Split('\\') == null)
            {
                return;
            }

            var view = sender as DropDownFormTreeView;
            if (view == null)
            {
                return;
            }

            var node = view.NodeFind(name);
            if (node == null)
            {
                return;
            }

            var item = node.Tag as ThreePairItem;
            if (item == null)
            {
                return;
            }

            // Joining with backslashes keeps the order that GetSplitValueAt reads back, so
            // Classification, PartsName and CertificationNumber follow the selection.
            value = item.Item1 + "\\" + item.Item2 + "\\" + item.Item3;
			ChangedValue();
        }

        public override void StartEditValue(int buttonNo)
        {
			if (buttonNo == 0)
			{
				List<object> items = null;
				// Key is the parts type; each list keeps the items of that type in the order the
				// infos were loaded.
				Dictionary<string, List<object>> dict = new Dictionary<string, List<object>>();

				var infos = new FireCompartmentPartsInfos();
				infos.Load(Application.Settings);
				foreach (var e in infos.PartsInfos)
				{
					items = null;
					if (dict.TryGetValue(e.PartsType, out items) == false)
					{
						items = new List<object>();
						dict[e.PartsType] = items;
					}

					var item = new ThreePairItem(e.PartsType, e.PartsName, e.CertificationNumber);
					items.Add(item);
				}

				var view = new DropDownFormTreeView();
                var bounds = GetValueAndButtonsBoundsOnScreen();
                view.CalcBounds(bounds);

                // The current value goes in as a ThreePairItem, whose Equals compares all three
                // fields.
                view.SetTreeViewNodes(dict, new ThreePairItem(Classification, PartsName, CertificationNumber));
				view.ExpandAll();
				view.Selected += ValueChangedFromDropDownTreeView;
				view.Show(this.DataGridView);
			}
			else 
			{
				// Value is swapped to the parts name only while ShowTextBox runs, so the text box
				// starts from the name; the full triple is then put back.
				var value = Value;
				Value = PartsName;
				ShowTextBox(PropertyCellType.Text);
				Value = value;
			}
		}

        public override object Clone()
        {
            var res = base.Clone();

            // The backing field is copied onto the clone when the clone is this cell type.
            var v = res as PropertyDataGridViewFireCompartmentPartsTypeValueCell;
            if (v != null)
            {
                v.value = value;
            }

            return res;
        }

        /// <summary>
        /// Null or empty value gives "". For example, "A\B" gives "A" at index 0, "B" at 1 and ""
        /// at 2, since the split has only two parts.
        /// </summary>
        private string GetSplitValueAt(int index)
        {
            if (String.IsNullOrEmpty(value))
            {
                return "";
            }

            var splitValues = value.Split('\\');
            if (splitValues != null && splitValues.Length > index)
            {
                return splitValues[index];
            }

            return "";
        }

		class ThreePairItem : Tuple<string, string, string>
		{
			public ThreePairItem(string item1, string item2, string item3) : base(item1, item2, item3) { }

			/// <summary>
			/// Text shown in the tree: ("T", "Wall", "C-1") shows "Wall(C-1)", and ("T", "Wall",
			/// "") shows "Wall".
			/// </summary>
			public override	string ToString()
			{
				if (String.IsNullOrEmpty(Item3))
				{
					return Item2;
				}
				
				return Item2 + "(" + Item3 + ")";
			}

			public override bool Equals(Object val)
			{
				var item = val as ThreePairItem;
				if (item == null)
				{
					return false;
				}

				return (Item1 == item.Item1 && Item2 == item.Item2 && Item3 == item.Item3); 
			}
		}
    }
}
