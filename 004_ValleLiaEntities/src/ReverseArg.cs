/*
 * Argument bundle of a base point and flags; the constructor sets only the three option flags, and
 * leaves the point and axis flags as they are.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
	public class ReverseArg
	{
		public Point BasePoint;
		public bool ReverseX;
		public bool ReverseY;
		public bool ReverseZ;
		public bool TextLock;
		public bool PartsReverse;
		public bool NoContainerCheck;
		public ReverseArg()
		{
			this.TextLock = false;
			this.PartsReverse = false;
			this.NoContainerCheck = false;
		}
	}
}
