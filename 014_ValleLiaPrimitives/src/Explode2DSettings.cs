using ValleLia.Math;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Options for exploding a primitive into 2D primitives (export): the range to clip to and what
	/// is painted. Range is a field so callers can widen it in place.
	/// </summary>
	public class Explode2DSettings
	{
		public Math.Rectangle Range;
		public bool NonePaint;
		public bool PaintOnly;
		public bool NotExplodeMeasure;
		public bool FinishedHiddenLine;
		public bool DivideSplineInPaintArea;
	}
}
