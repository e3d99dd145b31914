/*
 * Reads each style and shape value back by reference from the SettingsProvider, under the same
 * targetName-prefixed keys GetParameter writes. The values go straight into the fields and into
 * Shape. Typed setters are also provided for the style fields.
 */
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	partial class RegularPolygon
	{
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);

			parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);

			parameter.GetValue(targetName + "CGColor", ref CGColor);

			// Values land directly in Shape's members; CreateMesh builds a flat mesh only for
			// three or more corners, so Corners should stay at least 3.
			parameter.GetValue(targetName + "Center", ref Shape.Center);
			parameter.GetValue(targetName + "Normal", ref Shape.Normal);
			parameter.GetValue(targetName + "Vector", ref Shape.Vector);
			parameter.GetValue(targetName + "Radius", ref Shape.Radius);
			parameter.GetValue(targetName + "Corners", ref Shape.Corners);
		}

		public override void SetPenColor(short penColor) { PenColor = penColor; }
		public override void SetPenWidth(short penWidth) { PenWidth = penWidth; }
		public override void SetPenPattern(short penPattern) { PenPattern = penPattern; }

		public override void SetHatchStyle(short hatchStyle) { HatchStyle = hatchStyle; }
		public override void SetHatchPitch(float hatchPitch) { HatchPitch = hatchPitch; }
		public override void SetHatchWidth(short hatchWidth) { HatchWidth = hatchWidth; }

		public override void SetCGColor(uint cgColor) { CGColor = cgColor; }
	}
}
