/*
 * A TextBox that starts multiline with a vertical scroll bar.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 複数行を入力するテキストボックス。縦のスクロールバーを持ちます。
	/// </summary>
	public class MultilineTextBox : System.Windows.Forms.TextBox
	{
		public MultilineTextBox()
		{
			Multiline = true;
			ScrollBars = ScrollBars.Vertical;
		}

		/// <summary>
		/// Matches the constructor's value, so the designer does not write Multiline out as a
		/// change.
		/// </summary>
		[DefaultValue(true)]
		public override bool Multiline
		{
			get { return base.Multiline; }
			set { base.Multiline = value; }
		}
	}
}
