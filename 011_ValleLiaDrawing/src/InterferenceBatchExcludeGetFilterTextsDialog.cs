using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Lists the entity names for the batch exclusion filter, each once, to be checked and
	/// taken over as filter texts.
	/// </summary>
	public class InterferenceBatchExcludeGetFilterTextsDialog : InputDialogBase
	{
		private readonly CheckedListBox textsListBox;

		public InterferenceBatchExcludeGetFilterTextsDialog(List<string> texts)
			: base("名称から取得")
		{
			textsListBox = AddRow("名称", new CheckedListBox { CheckOnClick = true, Height = 200, Width = 240 });
			var seen = new HashSet<string>();
			foreach (string text in texts)
			{
				if (!string.IsNullOrEmpty(text) && seen.Add(text))
				{
					textsListBox.Items.Add(text);
				}
			}
		}

		public List<string> GetCheckedFilterTexts()
		{
			var list = new List<string>();
			foreach (object item in textsListBox.CheckedItems)
			{
				list.Add((string)item);
			}
			return list;
		}
	}
}
