/*
 * Puts a group selector above the article mark list inherited from the base class.
 * SetDropDownItems loads the groups and shows the first one, and SetSelectedID opens the group
 * that holds a given mark. When the user changes the group, the list is refilled and GroupChanged
 * is raised. The skipEvent flag marks group changes made by the program, so only user changes
 * raise GroupChanged. The base list's selection is passed on through this class's own Selected
 * event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 条数記号の選択リスト（記号グループ付き）。上のコンボで記号グループを選ぶと、そのグループの
	/// 条数記号が下のリストに並ぶ。リストは DropDownArticleMarkComboBox のもの（描画、寸法の保存、
	/// Enter かクリックで選んで閉じる）。
	/// </summary>
	public class DropDownArticleMark : DropDownArticleMarkComboBox
	{
		public delegate void DropDownArticleMarkSelectedEventHandler(uint id);
		public delegate void DropDownArticleMarkGroupChangedEventHandler(uint groupId, bool isUnsetGroup);

		/// <summary>条数記号が選ばれた（閉じたとき）</summary>
		public new event DropDownArticleMarkSelectedEventHandler Selected;

		/// <summary>
		/// 記号グループが変えられた。isUnsetGroup は条数記号が一つもないグループ（選べる記号がない）。
		/// </summary>
		public event DropDownArticleMarkGroupChangedEventHandler GroupChanged;

		private ComboBox groupComboBox;
		private ValleLia.Tools.ArticleMarkSetting setting;
		private bool skipEvent;

		public DropDownArticleMark()
			: base(250, 20)
		{
			groupComboBox = new ComboBox();
			groupComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			groupComboBox.DisplayMember = "DisplayName";
			groupComboBox.Dock = DockStyle.Top;
			groupComboBox.SelectedIndexChanged += new EventHandler(GroupComboBox_SelectedIndexChanged);
			// The inherited list box fills the space left under the group selector.
			foreach (Control control in Controls)
			{
				if (control is ListBox)
				{
					control.Dock = DockStyle.Fill;
				}
			}
			Controls.Add(groupComboBox);
			// The base's Selected delegate forwards to this class's event; the null-conditional
			// call means no listener is needed.
			base.Selected = id => Selected?.Invoke(id);
		}

		/// <summary>施工区分の設定（記号の線の描画に使う）</summary>
		public ValleLia.Tools.ConstructDivisionSetting ConstructSetting
		{
			set { ConstructDivisionSetting = value; }
		}

		/// <summary>記号グループと、先頭のグループの条数記号を並べる</summary>
		public void SetDropDownItems(ValleLia.Tools.ArticleMarkSetting setting)
		{
			this.setting = setting;
			skipEvent = true;
			groupComboBox.Items.Clear();
			if (setting != null)
			{
				foreach (ArticleMarkGroup group in setting.GetGroupList())
				{
					groupComboBox.Items.Add(group);
				}
			}
			skipEvent = false;
			ShowGroup(0);
		}

		/// <summary>id の条数記号のグループを開いて、その記号を選ぶ（0 は未設定: 先頭のグループ）</summary>
		public new void SetSelectedID(uint id)
		{
			// An id of 0, or no setting, keeps index 0, the first group. A mark whose group is not
			// in the list also falls back to it.
			ArticleMarkInfo info = (setting != null && id != 0) ? setting.Infos[id] : null;
			int index = 0;
			if (info != null)
			{
				for (int i = 0; i < groupComboBox.Items.Count; i++)
				{
					if (((ArticleMarkGroup)groupComboBox.Items[i]).ID == info.GroupID)
					{
						index = i;
						break;
					}
				}
			}
			ShowGroup(index);
			// The group is shown first so the list already holds the mark when the base selects
			// it.
			base.SetSelectedID(id);
		}

		private void ShowGroup(int index)
		{
			skipEvent = true;
			// An index past the end, as when there are no groups, selects nothing and leaves the
			// list empty.
			groupComboBox.SelectedIndex = (index < groupComboBox.Items.Count) ? index : -1;
			skipEvent = false;
			base.SetDropDownItems(GetGroupInfos());
		}

		/// <summary>選んでいるグループの条数記号（グループがなければ空）</summary>
		private List<ArticleMarkInfo> GetGroupInfos()
		{
			var result = new List<ArticleMarkInfo>();
			ArticleMarkGroup group = groupComboBox.SelectedItem as ArticleMarkGroup;
			if (group != null)
			{
				// Null lists and null entries are skipped, so the base always gets a list.
				List<ArticleMarkInfo> infos = setting.GetInfoList(group.ID);
				if (infos != null)
				{
					foreach (ArticleMarkInfo info in infos)
					{
						if (info != null)
						{
							result.Add(info);
						}
					}
				}
			}
			return result;
		}

		private void GroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (skipEvent)
			{
				return;
			}
			List<ArticleMarkInfo> infos = GetGroupInfos();
			base.SetDropDownItems(infos);
			ArticleMarkGroup group = groupComboBox.SelectedItem as ArticleMarkGroup;
			if (group != null)
			{
				// For example, a group with no marks reports true. No event goes out when nothing
				// is selected.
				GroupChanged?.Invoke(group.ID, infos.Count == 0);
			}
		}
	}
}
