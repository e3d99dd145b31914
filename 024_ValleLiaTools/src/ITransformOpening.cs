/*
 * Declares a vertex translation of an Opening under a DivideSetting, plus an expand threshold.
 */
using ValleLia.Math;

namespace ValleLia.Tools {
	public interface ITransformOpening
	{
		Point2DArray TranslateVertices(Opening opening, DivideSetting divideSetting);

		double GetExpandThreshold();
	}
}
