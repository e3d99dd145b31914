/*
 * Plain argument bundle made of public fields only, with no behavior, defaults or checks.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
	public class ModifyNearPointArg
	{
		public Point Point;
		public double Value;
		public Point OldVector;
		public Point Vector;
		public bool ModifyOnLineMode;
	}
}
