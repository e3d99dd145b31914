/*
 * Wraps a single solid primitive as an entity, passing every geometry, pen, drawing and shading
 * request on to that primitive; the entity keeps no position of its own. SetPrimitive, Copy and
 * CreatePrimitiveList all clone, so outside code never holds the stored instance. Every change
 * calls Backup first. Serialisation stores the primitive's class name so Read can recreate the
 * right subclass.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 特殊形状: one solid primitive that the 3D figure commands build (rounded rectangle solids,
	/// steel brackets, tank tops, sides and bottoms) placed as an entity. BasePoint is the centre of
	/// the root face of the primitive's bounding box; moving it moves the whole shape.
	/// </summary>
	[Serializable]
	public class SpecialShape : CommonEntity, IMove, IRotate, ICreatePrimitiveList
	{
		private Primitive primitive;

		/// <summary>形状を設定する (a copy is kept)</summary>
		public void SetPrimitive(Primitive shape)
		{
			Backup();
			primitive = shape.Clone();
		}

		public bool IsTankTopside { get { return primitive is TankTopside; } }
		public bool IsTankSide { get { return primitive is TankSide; } }
		public bool IsTankBottom { get { return primitive is TankBottom; } }
		public bool IsTankBottomEdge { get { return primitive is TankBottomEdge; } }
		public bool IsTankBottomRib { get { return primitive is TankBottomRib; } }

		public override Math.Point BasePoint
		{
			// Taken from the centre of the primitive's bounding box; the zero point when there is
			// no primitive.
			get { return primitive == null ? new Math.Point() : primitive.GetBoundingBox().Center; }
			set
			{
				// With no primitive, or an equal point, nothing changes and Backup is not called.
				if (primitive == null || BasePoint == value) return;
				Backup();
				// The shape moves by the difference: a centre of (10,0,0) set to (15,2,0) moves
				// every part by (5,2,0).
				primitive.Move(value - BasePoint);
			}
		}
		public override short PenColor
		{
			get { return primitive == null ? (short)0 : primitive.GetPenColor(); }
			set { if (PenColor == value) return; Backup(); primitive.SetPenColor(value); }
		}
		public override short PenWidth
		{
			get { return primitive == null ? (short)0 : primitive.GetPenWidth(); }
			set { if (PenWidth == value) return; Backup(); primitive.SetPenWidth(value); }
		}
		public override short PenPattern
		{
			get { return primitive == null ? (short)0 : primitive.GetPenPattern(); }
			set { if (PenPattern == value) return; Backup(); primitive.SetPenPattern(value); }
		}

		public override string EntityType
		{
			get { return "General.SpecialShape.SpecialShape"; }
		}

		public override DbEntity Clone()
		{
			SpecialShape entity = new SpecialShape();
			entity.Copy(this);
			return entity;
		}
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			SpecialShape source = sourceEntity as SpecialShape;
			if (source != null)
				primitive = source.primitive == null ? null : source.primitive.Clone();
		}
		/// <summary>
		/// The primitive's class name is written before its values, so Read can make it again.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			string className = "";
			reader.ReadString("PrimitiveType", ref className);
			// When CreateInstance gives null, the entity is left without a primitive, and it then
			// draws nothing of its own and has an empty bounding box.
			primitive = Primitive.CreateInstance(className);
			if (primitive != null) primitive.Read(reader, "");
		}
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			// With no primitive, no PrimitiveType entry is written.
			if (primitive == null) return;
			writer.WriteString("PrimitiveType", primitive.GetType().Name);
			primitive.Write(writer, "");
		}

		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity ret = CreateBasicDrawEntity(drawingSurface);
			// Without a primitive, only the basic draw entity is returned.
			if (ret == null || primitive == null) return ret;
			primitive.AddDrawItemsToDrawEntity(ret, drawingSurface);
			return ret;
		}
		public override ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
		{
			ValleLia.Shading.ShadingEntity ret = CreateBasicShadingEntity(shadingDocument);
			if (ret == null || primitive == null) return ret;
			primitive.AddShadingItemsToShadingEntity(ret, shadingDocument.Settings);
			return ret;
		}
		public override Box GetBoundingBox()
		{
			return primitive == null ? new Box() : primitive.GetBoundingBox();
		}

		/// <summary>移動</summary>
		public virtual void Move(MoveArg arg)
		{
			Backup();
			primitive.Move(arg.MoveVector);
		}
		/// <summary>回転: about arg.BasePoint</summary>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();
			// Moving arg.BasePoint to the origin before rotating, and back afterwards, makes the
			// rotation act about arg.BasePoint; changing this order would turn the shape about
			// another point.
			primitive.Move(-arg.BasePoint);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);
		}
		/// <summary>プリミティブリストを作成 (a copy)</summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList list = new PrimitiveList();
			if (primitive != null) list.Add(primitive.Clone());
			return list;
		}
	}
}
