/*
 * Holds the defaults for creating a route information text: a "Duct" label anchored left-bottom,
 * laid along the X axis with a Z normal, in horizontal angle mode and not tentative.
 */
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;

namespace ValleLia.Commands.Parts
{
	public class RouteInfomationTextCreateArg
	{
		public string StringFormat;

		public Point Offset;

		public Point Vector;

		public Point Normal;

		public string FormatType;

		public ValleLia.Drawing.Text.Alignment BaseAlignment;

		public bool Tentative;

		public ValleLia.Entities.Facility.RouteInfomationText.BaseAngleModeType BaseAngleMode;

		public RouteInfomationTextCreateArg()
		{
			string text = "{#/Link#}";
			// The placeholders are reordered so the closing link tag {0} comes last, which gives
			// "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:サイズ{#/Link#}". string.Format
			// inserts the braces inside the arguments as plain text.
			StringFormat = string.Format("{1}:{2}:{3}:{4}:{5}{0}", text, "{#Link#}", "{#EntityID/#}", "FormatedString.FormatedSize", "a", "サイズ");
			BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
			FormatType = "Duct";
			Point xVector = Point.XVector;
			Vector = xVector;
			xVector = Point.ZVector;
			Normal = xVector;
			Tentative = false;
			BaseAngleMode = ValleLia.Entities.Facility.RouteInfomationText.BaseAngleModeType.Horizon;
		}
	}
}
