/*
 * Exposes the center as the parametric point, and the radius only when GetNearAxis matches the
 * requested axis to the local XY plane built from Vector, YVector and Normal.
 */
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	partial class RegularPolygon
	{
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			parameter.SetValue(targetName + "Center", Shape.Center);
		}
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			Math.Point[] axesXYZ = new Math.Point[3] { Shape.Vector, Shape.YVector, Shape.Normal };

			if (this.GetNearAxis(axis, vectorBaseAxis, axesXYZ) == ParameterAxis.XY)
			{
				double _Radius;

				_Radius = Shape.Radius;
				parameter.SetValue(targetName + "Radius", _Radius);
			}
		}
	}
}
