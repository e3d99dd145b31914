using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// コンボボックスのデザイナ。
	/// </summary>
	public class ComboBoxDesigner : ValueBoxDesigner
	{
	}
}
