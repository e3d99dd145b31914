/*
 * Stores a parts search point with its own three axis vectors and six parametric size names, and
 * carries them through undo, copy, serialisation and rotation. Every property setter goes through
 * Set, which calls Backup before a real change. Copy, Read and Write each cover the same nine
 * fields, with Read and Write using the same keys, so a field added to one must be added to all
 * three.
 */
using System;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 部材パラメトリック点: a parts search point with its own axes (X/Y/ZVector) and, for each axis,
	/// the parametric size the point follows (ParametricPointX/Y/Z) and the one the shape follows
	/// (ParametricX/Y/Z), as the names the create panels offer.
	/// </summary>
	[Serializable]
	public class PartsParametricPoint : PartsSearchPoint
	{
		/// <summary>
		/// The axes default to the unit X, Y and Z vectors, and the parametric names default to
		/// empty.
		/// </summary>
		private Math.Point xVector = Math.Point.XVector, yVector = Math.Point.YVector, zVector = Math.Point.ZVector;
		private string parametricPointX = "", parametricPointY = "", parametricPointZ = "";
		private string parametricX = "", parametricY = "", parametricZ = "";

		/// <summary>
		/// Compares with object.Equals and calls Backup only when the value actually changes, so
		/// setting an equal value does not call Backup.
		/// </summary>
		private void Set<T>(ref T field, T value)
		{
			if (Equals(field, value)) return;
			Backup();
			field = value;
		}

		public Math.Point XVector { get { return xVector; } set { Set(ref xVector, value); } }
		public Math.Point YVector { get { return yVector; } set { Set(ref yVector, value); } }
		public Math.Point ZVector { get { return zVector; } set { Set(ref zVector, value); } }
		public string ParametricPointX { get { return parametricPointX; } set { Set(ref parametricPointX, value); } }
		public string ParametricPointY { get { return parametricPointY; } set { Set(ref parametricPointY, value); } }
		public string ParametricPointZ { get { return parametricPointZ; } set { Set(ref parametricPointZ, value); } }
		public string ParametricX { get { return parametricX; } set { Set(ref parametricX, value); } }
		public string ParametricY { get { return parametricY; } set { Set(ref parametricY, value); } }
		public string ParametricZ { get { return parametricZ; } set { Set(ref parametricZ, value); } }

		public override string EntityType
		{
			get { return "General.PartsParametricPoint.PartsParametricPoint"; }
		}

		public override DbEntity Clone()
		{
			PartsParametricPoint entity = new PartsParametricPoint();
			entity.Copy(this);
			return entity;
		}

		/// <summary>
		/// Fields are assigned directly rather than through Set, so Backup is never called for
		/// them; a source of another type copies only the base part.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			PartsParametricPoint source = sourceEntity as PartsParametricPoint;
			if (source == null) return;
			xVector = source.xVector; yVector = source.yVector; zVector = source.zVector;
			parametricPointX = source.parametricPointX; parametricPointY = source.parametricPointY; parametricPointZ = source.parametricPointZ;
			parametricX = source.parametricX; parametricY = source.parametricY; parametricZ = source.parametricZ;
		}

		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			reader.ReadVector("XVector", ref xVector);
			reader.ReadVector("YVector", ref yVector);
			reader.ReadVector("ZVector", ref zVector);
			reader.ReadString("ParametricPointX", ref parametricPointX);
			reader.ReadString("ParametricPointY", ref parametricPointY);
			reader.ReadString("ParametricPointZ", ref parametricPointZ);
			reader.ReadString("ParametricX", ref parametricX);
			reader.ReadString("ParametricY", ref parametricY);
			reader.ReadString("ParametricZ", ref parametricZ);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			writer.WriteVector("XVector", xVector);
			writer.WriteVector("YVector", yVector);
			writer.WriteVector("ZVector", zVector);
			writer.WriteString("ParametricPointX", parametricPointX);
			writer.WriteString("ParametricPointY", parametricPointY);
			writer.WriteString("ParametricPointZ", parametricPointZ);
			writer.WriteString("ParametricX", parametricX);
			writer.WriteString("ParametricY", parametricY);
			writer.WriteString("ParametricZ", parametricZ);
		}

		/// <summary>
		/// 回転: the point turns about arg.BasePoint and its axes turn with it.
		/// </summary>
		public override void Rotate(RotateArg arg)
		{
			// The axes are only multiplied by the rotation matrix, with no shift to BasePoint,
			// because they are directions; the point's position is left to the base class.
			base.Rotate(arg);
			xVector *= arg.RotateMatrix;
			yVector *= arg.RotateMatrix;
			zVector *= arg.RotateMatrix;
		}
	}
}
