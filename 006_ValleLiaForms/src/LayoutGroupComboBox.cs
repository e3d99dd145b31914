/*
 * Holds the list of layout tab groups, mirrors it in a drop-down list, and reports every group
 * change to the owning LayoutTabPanel through OnGroupChanged. Add and Clear keep the items list
 * and the combo box items in step. currentIndex records the group the owner has last been told
 * about. User choices, whether from the drop-down or from PrevItem and NextItem, go through
 * SelectByUser. That lets the owner record the outgoing group's default layout before the switch
 * and receive the incoming group's default layout after it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
	/// レイアウト・タブの 1 項目
	/// </summary>
	public class LayoutTabItem
	{
		public uint ID;
		public string Name;
		public uint Color;
		public bool Hide;
	}

	/// <summary>
	/// レイアウト・タブのグループ（グループ名と、その中の項目）
	/// </summary>
	public class LayoutTabItems
	{
		public string Group;
		public uint DefaultLayoutID;
		public readonly List<LayoutTabItem> Items = new List<LayoutTabItem>();

		public override string ToString()
		{
			return Group;
		}
	}

	/// <summary>
	/// レイアウト・タブのグループを選ぶコンボボックス。選択が変わると LayoutTabPanel に知らせる。
	/// 利用者が選んだ時は、切り替える前に既定レイアウトの更新を求め、切り替えた後にそのグループの既定レイアウトを選ぶ。
	/// </summary>
	public class LayoutGroupComboBox : UserControl
	{
		private readonly LayoutTabPanel owner;
		private readonly ComboBox comboBox;
		private readonly List<LayoutTabItems> items = new List<LayoutTabItems>();
		/// <summary>
		/// True while this code itself sets comboBox.SelectedIndex, so that change is not handled
		/// as a user choice.
		/// </summary>
		private bool changing;
		/// <summary>
		/// Index last reported to the owner; -1 when the list is empty or nothing is chosen.
		/// </summary>
		private int currentIndex = -1;

		public LayoutGroupComboBox(LayoutTabPanel owner)
		{
			this.owner = owner;
			comboBox = new ComboBox();
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox.Dock = DockStyle.Fill;
			comboBox.AccessibleName = LanguageText.LayoutTabPanel.LayoutGroupComboBox.Text01;
			comboBox.SelectionChangeCommitted += new EventHandler(ComboBox_SelectionChangeCommitted);
			Height = comboBox.Height;
			Controls.Add(comboBox);
		}

		/// <summary>
		/// グループの一覧
		/// </summary>
		public List<LayoutTabItems> Items
		{
			get { return items; }
		}

		public int SelectedIndex
		{
			get { return currentIndex; }
			set
			{
				// Setting the same index again sends no notification to the owner.
				if (currentIndex == value)
					return;
				currentIndex = value;
				changing = true;
				comboBox.SelectedIndex = value;
				changing = false;
				owner.OnGroupChanged();
			}
		}

		public LayoutTabItems SelectedItem
		{
			get
			{
				int index = comboBox.SelectedIndex;
				// Reads the combo box, not currentIndex. An index of -1 or one out of range gives
				// null.
				return (0 <= index && index < items.Count) ? items[index] : null;
			}
			// An item not in the list gives index -1, which clears the selection.
			set { SelectedIndex = items.IndexOf(value); }
		}

		public void Add(LayoutTabItems item)
		{
			items.Add(item);
			comboBox.Items.Add(item);
		}

		public void Clear()
		{
			items.Clear();
			comboBox.Items.Clear();
			currentIndex = -1;
			owner.OnGroupChanged();
		}

		/// <summary>
		/// グループ名の位置（無ければ -1）
		/// </summary>
		public int Find(string group)
		{
			return items.FindIndex(item => item.Group == group);
		}

		public bool IsEnabledPrevItem()
		{
			return 0 < SelectedIndex;
		}

		public bool IsEnabledNextItem()
		{
			// With nothing selected (-1), this is true whenever at least one group exists, so
			// NextItem then picks the first group.
			return SelectedIndex + 1 < items.Count;
		}

		public void PrevItem()
		{
			if (IsEnabledPrevItem())
				SelectByUser(SelectedIndex - 1);
		}

		public void NextItem()
		{
			if (IsEnabledNextItem())
				SelectByUser(SelectedIndex + 1);
		}

		private void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			if (changing)
				return;
			// コンボボックスは既に切り替わっているので、一度戻してから利用者の選択として切り替える
			int index = comboBox.SelectedIndex;
			changing = true;
			// Example: group 2 is shown and the user picks 0. The box is set back to 2 so that
			// OnUpdateDefaultLayoutID still sees group 2 as SelectedItem, and then SelectByUser(0)
			// makes the switch.
			comboBox.SelectedIndex = currentIndex;
			changing = false;
			SelectByUser(index);
		}

		/// <summary>
		/// 利用者の操作でグループを切り替える
		/// </summary>
		private void SelectByUser(int index)
		{
			// Must run before the index changes, because SelectedItem is read from the combo box
			// and here still names the outgoing group.
			owner.OnUpdateDefaultLayoutID();
			SelectedIndex = index;
			LayoutTabItems item = SelectedItem;
			// A DefaultLayoutID of 0 means the group has no default layout, so the current layout
			// is left as it is.
			if (item != null && item.DefaultLayoutID != 0)
				owner.OnSelectLayout((int)item.DefaultLayoutID);
		}
	}
}
