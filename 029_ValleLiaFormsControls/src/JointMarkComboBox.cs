/*
 * A title-less image combo box for picking marks, with a static helper that draws one or two marks
 * into a single cell.
 */
using System.ComponentModel;
using System.Drawing;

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

		/// <summary>
		/// 二つの記号のどちらか（または両方）を一つのセルに描きます。text が text1 か text2 と同じならその記号を
		/// セル全体に、どちらでもなければ二つを左右に並べて描きます（一覧の継手記号の列などに使います）。
		/// </summary>
		public static void DrawImageItem(Graphics graphics, string text1, Image image1, string text2, Image image2, string text, Font font, Rectangle bounds, Color foreColor, Color backColor)
		{
			// text1 is tested first, so when text1 and text2 are equal the first image is drawn.
			if (text == text1)
			{
				ControlPaint.DrawImageItem(graphics, image1, text1, font, bounds, foreColor, backColor);
			}
			else if (text == text2)
			{
				ControlPaint.DrawImageItem(graphics, image2, text2, font, bounds, foreColor, backColor);
			}
			else
			{
				// Example: bounds at X 10 with width 41 give a left half from 10 to 30 and a right
				// part from 30 to 51, so the odd pixel goes to the right.
				Rectangle left = new Rectangle(bounds.X, bounds.Y, bounds.Width / 2, bounds.Height);
				Rectangle right = new Rectangle(left.Right, bounds.Y, bounds.Right - left.Right, bounds.Height);
				ControlPaint.DrawImageItem(graphics, image1, text1, font, left, foreColor, backColor);
				ControlPaint.DrawImageItem(graphics, image2, text2, font, right, foreColor, backColor);
			}
		}
	}
}
