/*
 * Argument bundle whose constructor sets an identity rotation matrix and TextLock off, leaving the
 * other fields at their defaults.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
	public class RotateArg
	{
		public double			RotateAngle;
		public Point			BasePoint;
		public Matrix 			RotateMatrix;
		public bool				TextLock;
		public Point 			TextNormal;
		public Point 			TextVector;
		public bool				EnabledTextLockMatrix;
		public Matrix			TextLockMatrix;
		public ValleLia.Databases.DbEntities Entities;
		public bool				RotateDesignSymbolChainedItem;
		/// <summary>
		/// Nullable, so null is a third state apart from true and false.
		/// </summary>
		public bool?			IsSoloRotate;
		
		public RotateArg()
		{
			Matrix mat = Matrix.Identity;
			RotateMatrix = mat;
			TextLock = false;
		}
	}
}
