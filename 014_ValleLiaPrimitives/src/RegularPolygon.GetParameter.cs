/*
 * Copies the polygon's pen, hatch and shading-color settings and its center, normal, in-plane
 * vector, radius and corner count into a SettingsProvider, and exposes the style fields through
 * typed getters; SetParameter reads the same keys back.
 */
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	partial class RegularPolygon
	{
		/// <summary>
		/// Each key is targetName followed by the field name, so a targetName of "P1" yields keys
		/// such as "P1PenColor" and "P1Radius".
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.SetValue(targetName + "PenColor", PenColor);
			parameter.SetValue(targetName + "PenWidth", PenWidth);
			parameter.SetValue(targetName + "PenPattern", PenPattern);

			parameter.SetValue(targetName + "HatchStyle", HatchStyle);
			parameter.SetValue(targetName + "HatchPitch", HatchPitch);
			parameter.SetValue(targetName + "HatchWidth", HatchWidth);

			parameter.SetValue(targetName + "CGColor", CGColor);

			parameter.SetValue(targetName + "Center", Shape.Center);
			parameter.SetValue(targetName + "Normal", Shape.Normal);
			parameter.SetValue(targetName + "Vector", Shape.Vector);
			parameter.SetValue(targetName + "Radius", Shape.Radius);
			parameter.SetValue(targetName + "Corners", Shape.Corners);
		}

		public override short GetPenColor() { return PenColor; }
		public override short GetPenWidth() { return PenWidth; }
		public override short GetPenPattern() { return PenPattern; }

		public override short GetHatchStyle() { return HatchStyle; }
		public override float GetHatchPitch() { return HatchPitch; }
		public override short GetHatchWidth() { return HatchWidth; }

		public override uint GetCGColor() { return CGColor; }
	}
}
