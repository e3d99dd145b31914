/*
 * Argument bundle; the constructor does not set Scale, so it stays 0 until a caller assigns it.
 */
using ValleLia.Math;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	public class ScaleArg
	{
		public Point BasePoint;
		public double Scale;
		public bool MeasureTextScaling;
		public bool PartsScale;
		public bool SymbolScale;
		public ScaleArg()
		{
			this.PartsScale = false;
		}
	}
}
