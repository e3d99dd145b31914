/*
 * Bundles a view, its scale, the bitmap size, background color and display flags into one argument
 * object.
 */
using System.Drawing;

using ValleLia.Math;

namespace ValleLia.Databases
{
	public class CreateBitmapArg
	{
		public View View;
		public double ViewScale;
		public double MinSize;
		public Size BitmapSize;
		public Color BackColor;
		public bool Hidden;
		public bool ShowChainNo;
		public bool ShowBasepoint;
	}
}
