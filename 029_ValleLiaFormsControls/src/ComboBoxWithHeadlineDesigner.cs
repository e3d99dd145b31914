using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ヘッドライン付きコンボボックスのデザイナ。
	/// </summary>
	public class ComboBoxWithHeadlineDesigner : ValueBoxDesigner
	{
	}
}
