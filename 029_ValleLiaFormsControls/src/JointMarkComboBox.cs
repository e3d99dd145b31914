using System.ComponentModel;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 継手記号などの記号を画像で選ぶコンボボックス。タイトルはなく、リストから選ぶだけです。
	/// </summary>
	[Designer(typeof(JointMarkComboBoxDesigner))]
	public class JointMarkComboBox : ImageComboBox
	{
		public JointMarkComboBox()
			: base()
		{
			this.BoxOnly = true;
		}
	}
}
