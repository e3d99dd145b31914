/*
 * Plain argument bundle of public fields, with no behavior or validation.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
	public class ModifyPointOfMeasureArg
	{
		public string Name;
		public double Value;
		public Point Vector;
	}
}
