using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
	/// エンターキーでフォーカスが移動する順序を、グループごとに登録順で保持します。
	/// </summary>
	public class MoveFocusByEnterKeyGroupList
	{
		private readonly SortedDictionary<int, List<Control>> groups = new SortedDictionary<int, List<Control>>();
		private Control endFocusControl;

		/// <summary>
		/// コントロールをグループ0の末尾に登録します。
		/// </summary>
		public void Add(Control control)
		{
			Add(control, 0);
		}

		/// <summary>
		/// コントロールを指定したグループの末尾に登録します。
		/// </summary>
		public void Add(Control control, int group)
		{
			if (control == null) return;
			List<Control> list;
			if (!groups.TryGetValue(group, out list))
			{
				list = new List<Control>();
				groups.Add(group, list);
			}
			list.Add(control);
		}

		/// <summary>
		/// 最後のコントロールでエンターキーが押された時にフォーカスを移すコントロールを設定します。
		/// </summary>
		public void SetEndFocusControl(Control control)
		{
			endFocusControl = control;
		}

		/// <summary>
		/// 最後のコントロールでエンターキーが押された時にフォーカスを移すコントロールを取得します。
		/// </summary>
		public Control GetEndFocusControl()
		{
			return endFocusControl;
		}

		/// <summary>
		/// control と同じグループで、その後に登録された使用可能なコントロールを返します。
		/// control が登録されていなければ null を返し、num は変えません。
		/// control がグループの最後で、終了時のコントロールもなければ、num を -1 にして null を返します。
		/// num が -1 の時は何もせずに null を返します。
		/// </summary>
		public Control GetNext(Control control, ref int num)
		{
			if (num == -1 || control == null) return null;
			foreach (List<Control> list in groups.Values)
			{
				int index = list.IndexOf(control);
				if (index < 0) continue;
				for (int i = index + 1; i < list.Count; i++)
				{
					if (list[i].Enabled && list[i].Visible) return list[i];
				}
				if (endFocusControl == null) num = -1;
				return null;
			}
			return null;
		}
	}
}
