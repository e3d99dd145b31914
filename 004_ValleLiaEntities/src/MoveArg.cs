/*
 * Plain argument bundle whose empty constructor leaves every field at its default.
 */
using ValleLia.Math;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	public class MoveArg
	{
		public Point MoveVector;
		public DbEntities Entities;
		public bool AllowMoveByOffset;
		public MoveArg()
		{
		}
	}
}
