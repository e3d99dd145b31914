using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Edits the name and the length of a fitting of a pipe interval (its resistance as an
	/// equivalent pipe length). UpdateAllValue: the values go to every such fitting of the system.
	/// </summary>
	public class SimulationEditJointDialog : InputDialogBase
	{
		private readonly TextBox nameBox;
		private readonly TextBox lengthBox;
		private readonly CheckBox allCheckBox;
		private readonly double defaultLength;

		public SimulationEditJointDialog(string displayName, string objectName, double length, double defaultLength, int count, double pressureLossUnit, PartsID partsID)
			: base("継手の編集")
		{
			this.defaultLength = defaultLength;
			PartsID = partsID;
			AddTextRow("部品", objectName, true);
			nameBox = AddTextRow("名称", displayName, false);
			lengthBox = AddNumberRow("相当長 (m)", length, false);
			AddNumberRow("既定の相当長 (m)", defaultLength, true);
			AddNumberRow("個数", count, true);
			AddNumberRow("単位抵抗 (kPa/m)", pressureLossUnit, true);
			allCheckBox = AddRow("", new CheckBox { Text = "同じ部品すべてに反映", AutoSize = true });
		}

		public PartsID PartsID { get; }

		public string DisplayName => nameBox.Text;

		/// <summary>
		/// An empty box gives the default length back.
		/// </summary>
		public double Length => ReadNumber(lengthBox) ?? defaultLength;

		public bool UpdateAllValue => allCheckBox.Checked;

		protected override bool IsValidInput()
		{
			return lengthBox.Text.Length == 0 || (ReadNumber(lengthBox) ?? -1) >= 0;
		}
	}
}
