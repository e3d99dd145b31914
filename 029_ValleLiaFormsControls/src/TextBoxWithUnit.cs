/*
 * A title-less text-box ValueBox that forwards its inner controls' key presses as its own KeyDown
 * and reports the length of Value.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 単位(mm、cm、m)を付けて値を入力するテキストボックス。タイトルは表示しません。
	/// </summary>
	[Designer(typeof(ValueBoxDesigner))]
	public class TextBoxWithUnit : ValleLia.Forms.Controls.ValueBox
	{
		public TextBoxWithUnit()
			: base()
		{
			this.Style = ValueBoxStyle.TextBox;
			this.BoxOnly = true;
			// 編集中のキー入力は内部のテキストボックスが受けるので、このコントロールのKeyDownとして通知します。
			foreach (Control control in Controls)
			{
				// Only the children present after the base constructor are hooked; controls added
				// later are not.
				control.KeyDown += (sender, e) => OnKeyDown(e);
			}
		}

		/// <summary>
		/// 値の文字数を取得します。
		/// </summary>
		[Browsable(false)]
		public int TextLength
		{
			get { return Value.Length; }
		}
	}
}
