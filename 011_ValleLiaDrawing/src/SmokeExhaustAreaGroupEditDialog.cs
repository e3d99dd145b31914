using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The name and the fan code of a smoke exhaust area group. The name may not be empty nor one
	/// of the other groups' names; the default group keeps its name.
	/// </summary>
	public class SmokeExhaustAreaGroupEditDialog : InputDialogBase
	{
		private readonly HashSet<string> otherNames = new HashSet<string>();
		private readonly TextBox nameBox;
		private readonly TextBox fanCodeBox;

		public SmokeExhaustAreaGroupEditDialog(IEnumerable otherGroupNames, bool isDefaultGroup)
			: base("排煙グループの編集")
		{
			foreach (string name in otherGroupNames)
			{
				otherNames.Add(name);
			}
			nameBox = AddTextRow("グループ名", string.Empty, isDefaultGroup);
			fanCodeBox = AddTextRow("排煙機記号", string.Empty, false);
		}

		public string SmokeExhaustAreaGroupName
		{
			get { return nameBox.Text; }
			set { nameBox.Text = value; }
		}

		public string SmokeExhaustAreaFanCode
		{
			get { return fanCodeBox.Text; }
			set { fanCodeBox.Text = value; }
		}

		protected override bool IsValidInput()
		{
			if (nameBox.ReadOnly)
			{
				return true;
			}
			return !string.IsNullOrWhiteSpace(nameBox.Text) && !otherNames.Contains(nameBox.Text);
		}
	}
}
