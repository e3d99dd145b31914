/*
 * A text-box ValueBox with a title width of 50. Its LabelText and HeadlineWidth pass straight
 * through to Title and TitleWidth and are kept out of the property grid.
 */
using System.ComponentModel;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ヘッドライン付きテキストボックスです。
	/// </summary>
	[Designer(typeof(ValueBoxDesigner))]
	public class TextBoxWithHeadline : ValleLia.Forms.Controls.ValueBox
	{
		/// <summary>
		/// テキストボックスのスタイルで、タイトルの幅は50です。
		/// </summary>
		public TextBoxWithHeadline()
			: base()
		{
			this.Style = ValueBoxStyle.TextBox;
			this.TitleWidth = 50;
		}

		/// <summary>
		/// Titleを使用してください。
		/// </summary>
		[Browsable(false)]
		public string LabelText { get { return Title; } set { Title = value; } }

		/// <summary>
		/// TitleWidthを使用してください。
		/// </summary>
		[Browsable(false)]
		public int HeadlineWidth { get { return TitleWidth; } set { TitleWidth = value; } }
	}
}
