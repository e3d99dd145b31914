/*
 * Plain argument bundle of public fields; nothing here sets or validates them.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
	public class ModifySideArg
	{
		public string Name;
		public double Value;
		public Point Vector;
		public bool IsKeepAngle;
	}
}
