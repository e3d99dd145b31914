/*
 * Plain argument bundle of public fields; nothing here sets or validates them.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
	public class ModifyOnAxisArg
	{
		public string Name;
		public double Value;
		public bool basePointIsCenter;
		public Point Vector;
	}
}
