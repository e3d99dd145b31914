/*
 * Drawing entity holding a single point mark, wrapping one point primitive that carries its
 * location, mark type, pen attributes and highlight flags. The mutating paths (property setters,
 * parameter setters, and the move, rotate, scale and reverse operations) call Backup before
 * changing the primitive, and the setters skip both steps when the value is unchanged. The entity
 * offers its point as one search point and one move tracker. It persists by writing the base
 * entity first and then the primitive. It draws its mark only on ordinary drawing surfaces outside
 * extraction.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.Linq;

using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	[Serializable]
	public class PartsSearchPoint : CommonEntity, IMove, IScale, IReverse, IRotate, ICreatePrimitiveList, IPrimitiveHL_Flags
	{
		/// <summary>
		/// The only geometric state; every property below reads and writes through it, so Copy,
		/// Read and Write must keep it in step with the base entity.
		/// </summary>
		ValleLia.Primitives.Point primitive;

		public PartsSearchPoint() : base()
		{
			primitive = new ValleLia.Primitives.Point();
		}

		public override short PenColor
		{
			get { return primitive.PenColor; }
			set
			{
				// Backup runs only when the value actually changes, so assigning the current
				// colour records nothing.
				if (primitive.PenColor != value)
				{
					Backup();
					primitive.PenColor = value;
				}
			}
		}

		public override short PenWidth
		{
			get { return primitive.PenWidth; }
			set
			{
				if (primitive.PenWidth != value)
				{
					Backup();
					primitive.PenWidth = value;
				}
			}
		}

		public override short PenPattern
		{
			get { return primitive.PenPattern; }
			set
			{
				if (primitive.PenPattern != value)
				{
					Backup();
					primitive.PenPattern = value;
				}
			}
		}

		public Point Location
		{
			get { return primitive.Location; }
			set
			{
				if (primitive.Location == value) GC.KeepAlive(this);
				else
				{
					Backup();
					primitive.Location = value;
				}
			}
		}

		public ValleLia.Drawing.PointMark.Type Type
		{
			get { return primitive.Type; }
			set
			{
				if (primitive.Type != value)
				{
					Backup();
					primitive.Type = value;
				}
			}
		}

		/// <summary>
		/// Shares the stored point with Location, so setting either one moves the same mark.
		/// </summary>
		public override Point BasePoint
		{
			get { return primitive.Location; }
			set
			{
				if (BasePoint == value) GC.KeepAlive(this);
				else
				{
					Backup();
					primitive.Location = value;
				}
			}
		}

		public override string EntityType
		{
			get { return "Facility.PartsSearchPoint.PartsSearchPoint"; }
		}

		public override DbEntity Clone()
		{
			// A new entity is created and then filled by Copy, so base state and the primitive
			// state are duplicated into the clone's own primitive instance.
			PartsSearchPoint clone = new PartsSearchPoint();
			clone.Copy(this);
			return clone;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			// When the source is another entity type, only base fields are copied and this
			// primitive keeps its values.
			PartsSearchPoint src = sourceEntity as PartsSearchPoint;
			if (src != null)
			{
				primitive.Copy(src.primitive);
			}
			GC.KeepAlive(this);
		}

		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			// The order must match Write: base fields first, then the primitive with an empty key
			// prefix.
			primitive.Read(reader, "");
			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			primitive.Write(writer, "");
			GC.KeepAlive(this);
		}

		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value)) return true;
			// Only names the base class rejects get here, and they are normalised by
			// GetParameterName before comparison.
			string parameter = StringConvert.GetParameterName(name);
			if (parameter == "PenColor")
			{
				value = PenColor.ToString();
			}
			else if (parameter == "PenWidth")
			{
				value = PenWidth.ToString();
			}
			else if (parameter == "PenPattern")
			{
				value = PenPattern.ToString();
			}
			else if (parameter == "PointType")
			{
				value = Type.ToString();
			}
			else if (parameter == "BasePoint")
			{
				value = BasePoint.ToString();
			}
			else if (parameter == "CenterPoint")
			{
				Point basePoint = BasePoint;
				value = basePoint.ToString();
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value)) return true;
			if (name == "PenColor")
			{
				// The text is parsed as unsigned 16-bit and then cast to short, so "65535" is
				// stored as -1.
				PenColor = (short)StringConvert.ToUInt16(value);
			}
			else if (name == "PenWidth")
			{
				PenWidth = (short)StringConvert.ToUInt16(value);
			}
			else if (name == "PenPattern")
			{
				PenPattern = (short)StringConvert.ToUInt16(value);
			}
			else if (name == "PointType")
			{
				Type = StringConvert.ToEnum<ValleLia.Drawing.PointMark.Type>(value);
			}
			else if (name == "BasePoint")
			{
				Point p = Point.Parse(value);
				BasePoint = p;
			}
			else if (name == "CenterPoint")
			{
				Point p = Point.Parse(value);
				BasePoint = p;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		public override bool CheckParameters(System.Collections.Specialized.StringCollection errs)
		{
			return true;
		}

		/// <summary>
		/// The link list names the point CenterPoint, while the property IDs below name it
		/// BasePoint; both map to the same stored point.
		/// </summary>
		public override System.Collections.Specialized.StringCollection GetParameterNamesOfParameterLink()
		{
			System.Collections.Specialized.StringCollection p = base.GetParameterNamesOfParameterLink();
			p.Add("Design.PenColor");
			p.Add("Design.PenWidth");
			p.Add("Design.PenPattern");
			p.Add("Shape.PointType");
			p.Add("Geometry.CenterPoint");
			GC.KeepAlive(this);
			return p;
		}

		public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			System.Collections.Specialized.StringCollection p = base.GetPropertyIDs(arg);
			p.Add("Design.PenColor");
			p.Add("Design.PenWidth");
			p.Add("Design.PenPattern");
			p.Add("Shape.PointType");
			p.Add("Geometry.BasePoint");
			GC.KeepAlive(this);
			return p;
		}

		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState p = base.GetPropertyState(propertyID);
			// Only when the base class has no state for the ID does this apply; each of the five
			// IDs this entity adds becomes read-only, and any other ID keeps the base result.
			if (p == DbEntity.PropertyState.None)
			{
				if (propertyID == "Design.PenColor")
				{
					p = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Design.PenWidth")
				{
					p = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Design.PenPattern")
				{
					p = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Shape.PointType")
				{
					p = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					p = DbEntity.PropertyState.ReadOnly;
				}
			}
			GC.KeepAlive(this);
			return p;
		}

		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity d = CreateBasicDrawEntity(drawingSurface);
			// A null basic draw entity means nothing is drawn, so no mark items are added.
			if (d == null) return null;
			d.DisableMinimumCheck = true;
			// Mark items are added only outside extraction modes and not on drawing-form,
			// 3D-graphic or 3D-creation surfaces; on those the draw entity is returned without
			// point items.
			if (drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.Extraction &&
				drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.UpdateExtraction &&
				drawingSurface.Type != DrawingSurfaceType.DrawingForm &&
				drawingSurface.Type != DrawingSurfaceType.Graphic3D &&
				drawingSurface.Type != DrawingSurfaceType.Create3DForm)
			{
				primitive.AddDrawItemsToDrawEntity(d, drawingSurface);
			}
			GC.KeepAlive(this);
			return d;
		}

		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints p = new SearchPoints();
			Point d = BasePoint;
			// The single snap point is published under the name CenterPoint at the base point.
			p.AddPoint("CenterPoint", d, drawingSurface);
			GC.KeepAlive(this);
			return p;
		}

		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers p = new Trackers();
			Tracker d = CreateMoveTracker(drawingSurface, primitive.Location);
			p.Add(d);
			GC.KeepAlive(this);
			return p;
		}

		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			return null;
		}

		public override Box GetBoundingBox()
		{
			Box b = primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return b;
		}

		/// <summary>
		/// The point has no extent, so the clip test checks only its location.
		/// </summary>
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			bool b = clipBox.Intersects(primitive.Location);
			GC.KeepAlive(this);
			return b;
		}

		/// <summary>
		/// Two search points overlap only when both are this type, share a viewport, have
		/// primitives near each other after external offsets, and use the same mark type.
		/// </summary>
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			PartsSearchPoint target = dbEntity as PartsSearchPoint;
			if (target == null) return false;
			if (ViewportName != target.ViewportName)
			{
				GC.KeepAlive(this);
				return false;
			}
			Primitive a = primitive;
			// An externally referenced entity is compared through a moved clone so the stored
			// primitive is left untouched; with ExternalBasePoint (10,0,0), a mark at the origin
			// is compared at (10,0,0).
			if (IsExternal)
			{
				a = a.Clone();
				Point p = ExternalBasePoint;
				a.Move(p);
			}
			Primitive b = target.primitive;
			if (target.IsExternal)
			{
				b = b.Clone();
				Point p = target.ExternalBasePoint;
				b.Move(p);
			}
			if (!(a.IsNearPrimitiveForOverlapEntity(b)))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Type != target.Type)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		public virtual void Move(MoveArg arg)
		{
			Backup();
			primitive.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		public virtual void Rotate(RotateArg arg)
		{
			Backup();
			Point p = -arg.BasePoint;
			primitive.Move(p);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The base point is translated to the origin, the operation is applied, and the point is
		/// translated back; scaling by 2 about (1,1) takes (2,1) to (1,0), then (2,0), then (3,1).
		/// </summary>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();
			Point p = -arg.BasePoint;
			primitive.Move(p);
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			Backup();
			Point p = -arg.BasePoint;
			primitive.Move(p);
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList p = new PrimitiveList();
			// A clone is returned, so callers can change the list without affecting this entity.
			p.Add(primitive.Clone());
			GC.KeepAlive(this);
			return p;
		}

		public virtual UInt16 PrimitiveHL_Flags
		{
			get
			{
				UInt16 p = primitive.HL_Flags;
				GC.KeepAlive(this);
				return p;
			}
			set
			{
				// The comparison goes through the getter, and Backup runs only on a real change.
				if (PrimitiveHL_Flags != value)
				{
					Backup();
					primitive.HL_Flags = value;
				}
				GC.KeepAlive(this);
			}
		}
	}
}
