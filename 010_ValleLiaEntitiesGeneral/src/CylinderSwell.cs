/*
 * Wraps a cylinder-swell primitive as an editable database entity. The primitive holds a lower
 * circle with its own normal and in-plane vector, an upper radius and a depth. Every setter
 * compares against the current value and calls base.Backup() only before a real change, so
 * repeated or rounding-equal writes leave no undo step. Geometry edits (BasePoint, Depth, stretch,
 * measure, grips) work by shifting ShapeOfLower.Center and rewriting Depth or the radii, while the
 * upper circle is only read back from the primitive. Parameters are read and written by string
 * name, and MeasureMove reuses GetParameter to resolve snap-point names produced by
 * CreateSearchPoints. Draw, hidden-line and shading outputs come from the primitive, which is
 * cloned whenever a check or comparison style must be applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// All shape and style state except arrangeBaseID lives in the primitive field. Copy, Read and
	/// Write therefore each handle the primitive and arrangeBaseID together, and a new field must
	/// be added to all three to survive cloning and saving.
	/// </summary>
	[Serializable]
	public class CylinderSwell : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyOnAxis, IModifyRadiusOfCircle, IMeasure, ICreatePrimitiveList, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch
	{
		/// <summary>
		/// Creates an empty primitive so every property can read through it at once; Copy or Read
		/// later fill it with real values.
		/// </summary>
		public CylinderSwell()
		{
			this.primitive = new ValleLia.Primitives.CylinderSwell();
		}

		/// <summary>
		/// In-plane X direction of the lower circle; trackers use it for the left and right radius
		/// grips, and YVector is derived from it.
		/// </summary>
		public ValleLia.Math.Point Vector
		{
			get
			{
				return this.primitive.ShapeOfLower.Vector;
			}
			set
			{
				// Backup runs only when the value differs, so assigning the current vector records
				// no undo step.
				if (this.Vector != value)
				{
					base.Backup();
					this.primitive.ShapeOfLower.Vector = value;
				}
				// GC.KeepAlive keeps this entity reachable until this point of the call; the same
				// call closes most members below.
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Computed on each read from Normal and Vector, never stored, so it always follows changes
		/// to either; the tracker code uses it for the top and bottom radius grips.
		/// </summary>
		public ValleLia.Math.Point YVector
		{
			get
			{
				ValleLia.Math.Point vector = this.Vector;
				ValleLia.Math.Point result = ValleLia.Math.Point.Cross(this.Normal, vector);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Axis of the shape; depth offsets in stretching, measuring and axis grips are all applied
		/// along this vector.
		/// </summary>
		public ValleLia.Math.Point Normal
		{
			get
			{
				return this.primitive.ShapeOfLower.Normal;
			}
			set
			{
				if (this.Normal != value)
				{
					base.Backup();
					this.primitive.ShapeOfLower.Normal = value;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The pen and paint setters below share one pattern: compare with the primitive, back up
		/// once, then write the primitive.
		/// </summary>
		public override short PenColor
		{
			get
			{
				return this.primitive.PenColor;
			}
			set
			{
				if (this.primitive.PenColor != value)
				{
					base.Backup();
					this.primitive.PenColor = value;
				}
				GC.KeepAlive(this);
			}
		}

		public override short PenWidth
		{
			get
			{
				return this.primitive.PenWidth;
			}
			set
			{
				if (this.primitive.PenWidth != value)
				{
					base.Backup();
					this.primitive.PenWidth = value;
				}
				GC.KeepAlive(this);
			}
		}

		public override short PenPattern
		{
			get
			{
				return this.primitive.PenPattern;
			}
			set
			{
				if (this.primitive.PenPattern != value)
				{
					base.Backup();
					this.primitive.PenPattern = value;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Changing the style also resets HatchPitch to that style's default pitch, so any custom
		/// pitch is discarded.
		/// </summary>
		public override short HatchStyle
		{
			get
			{
				return this.primitive.HatchStyle;
			}
			set
			{
				if (this.primitive.HatchStyle != value)
				{
					base.Backup();
					this.primitive.HatchStyle = value;
					this.primitive.HatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
				}
				GC.KeepAlive(this);
			}
		}

		public override short HatchStyleType
		{
			get
			{
				// The type is not stored; it is derived from the stored style ID on every read.
				short result = ValleLia.Application.HatchStyles.GetHatchStyleType(this.primitive.HatchStyle);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// The requested type is combined with the current pitch to pick the nearest style
				// ID, because the single HatchStyle ID encodes both.
				short nearID = ValleLia.Application.HatchStyles.GetNearID(value, this.HatchPitch);
				if (this.primitive.HatchStyle != nearID)
				{
					base.Backup();
					this.primitive.HatchStyle = nearID;
					ValleLia.Primitives.CylinderSwell cylinderSwell = this.primitive;
					short hatchStyle = cylinderSwell.HatchStyle;
					// A stored pitch below 0.1 counts as unset; for a positive style the default
					// pitch is then written so later reads see a real value.
					if (hatchStyle > 0 && cylinderSwell.HatchPitch < 0.1f)
					{
						float hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
						this.primitive.HatchPitch = hatchPitch;
					}
				}
				GC.KeepAlive(this);
			}
		}

		public override float HatchPitch
		{
			get
			{
				float pitch = this.primitive.HatchPitch;
				// Pitches below 0.1 are treated as unset and replaced by the style's default for
				// this read only; nothing is written back.
				if (pitch < 0.1f)
				{
					short hatchStyle = this.primitive.HatchStyle;
					pitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
				}
				GC.KeepAlive(this);
				return pitch;
			}
			set
			{
				// Values below 0.1 are ignored, so the unset marker can't be stored through this
				// setter.
				if ((double)this.primitive.HatchPitch != (double)value && !(value < 0.1f))
				{
					base.Backup();
					this.primitive.HatchPitch = value;
					// After the new pitch is stored, the style ID is re-chosen for the current
					// type and that pitch; HatchPitch here reads back the value just written.
					this.primitive.HatchStyle = ValleLia.Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
				}
				GC.KeepAlive(this);
			}
		}

		public override short HatchWidth
		{
			get
			{
				// A stored 0 reads as 1 and the setter ignores 0, so callers never see or set a
				// zero width.
				short width = this.primitive.HatchWidth;
				if (width == 0)
				{
					width = 1;
				}
				return width;
			}
			set
			{
				if (this.primitive.HatchWidth != value && value != 0)
				{
					base.Backup();
					this.primitive.HatchWidth = value;
				}
			}
		}

		public override ValleLia.Drawing.PaintFlags Paint
		{
			get
			{
				ValleLia.Drawing.PaintFlags paint = this.primitive.Paint;
				GC.KeepAlive(this);
				return paint;
			}
			set
			{
				if (this.primitive.Paint != value)
				{
					base.Backup();
					this.primitive.Paint = value;
				}
				GC.KeepAlive(this);
			}
		}

		public override uint CGColor
		{
			get
			{
				return this.primitive.CGColor;
			}
			set
			{
				if (this.primitive.CGColor != value)
				{
					base.Backup();
					this.primitive.CGColor = value;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Reports the IsModel flag of the entity.
		/// </summary>
		public override bool UsedBaseFloor
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.IsModel;
			}
		}

		public bool HideShapeOfUpper
		{
			// The U1 marshalling attributes make these bools cross to unmanaged callers as
			// one-byte values.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.primitive.HideShapeOfUpper;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (this.HideShapeOfUpper != value)
				{
					base.Backup();
					this.primitive.HideShapeOfUpper = value;
				}
			}
		}

		public bool HideShapeOfLower
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.primitive.HideShapeOfLower;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (this.HideShapeOfLower != value)
				{
					base.Backup();
					this.primitive.HideShapeOfLower = value;
				}
			}
		}

		public double RadiusOfUpper
		{
			get
			{
				return this.primitive.RadiusOfUpper;
			}
			set
			{
				// Input is rounded with RoundEntity before the comparison, so a value that rounds
				// to the current radius causes no backup.
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (this.primitive.RadiusOfUpper != value)
				{
					base.Backup();
					this.primitive.RadiusOfUpper = value;
				}
			}
		}

		public double RadiusOfLower
		{
			get
			{
				// The lower radius is held on the ShapeOfLower circle, while the upper radius is a
				// separate primitive field.
				return this.primitive.ShapeOfLower.Radius;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (this.RadiusOfLower != value)
				{
					base.Backup();
					this.primitive.ShapeOfLower.Radius = value;
				}
			}
		}

		public double DiameterOfUpper
		{
			get
			{
				return this.primitive.RadiusOfUpper * 2.0;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				// The diameter is rounded first and then halved: a diameter of 10.0 stores radius
				// 5.0.
				double newRadius = value * 0.5;
				if (this.primitive.RadiusOfUpper != newRadius)
				{
					base.Backup();
					this.primitive.RadiusOfUpper = newRadius;
				}
			}
		}

		public double DiameterOfLower
		{
			get
			{
				return this.RadiusOfLower * 2.0;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				double newRadius = value * 0.5;
				if (this.RadiusOfLower != newRadius)
				{
					base.Backup();
					// Routed through the RadiusOfLower setter, which rounds the halved value with
					// RoundEntity and compares again before writing.
					this.RadiusOfLower = newRadius;
				}
			}
		}

		public double Depth
		{
			get
			{
				return this.primitive.Depth;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (this.primitive.Depth != value)
				{
					base.Backup();
					// The base point is saved before and restored after the depth change, so the
					// point chosen by ArrangeBaseID stays where it was and the shape grows or
					// shrinks around it; with ArrangeBaseID 0 the lower centre stays and the upper
					// end moves.
					ValleLia.Math.Point basePoint = this.BasePoint;
					this.primitive.Depth = value;
					this.BasePoint = basePoint;
				}
			}
		}

		/// <summary>
		/// Selects the point BasePoint reports and moves: 0 lower centre, 1 upper centre, 2
		/// midpoint of the two centres; the getter treats any other value like 0.
		/// </summary>
		public int ArrangeBaseID
		{
			get
			{
				return this.arrangeBaseID;
			}
			set
			{
				if (this.arrangeBaseID != value)
				{
					base.Backup();
					this.arrangeBaseID = value;
				}
			}
		}

		public override ValleLia.Math.Point BasePoint
		{
			get
			{
				int arrangeBaseID = this.ArrangeBaseID;
				if (arrangeBaseID == 0)
				{
					return this.CenterPointOfLower;
				}
				if (arrangeBaseID == 1)
				{
					return this.CenterPointOfUpper;
				}
				// Any ID other than 0, 1 or 2 falls back to the lower centre.
				if (arrangeBaseID != 2)
				{
					return this.CenterPointOfLower;
				}
				ValleLia.Math.Point centerPointOfUpper = this.CenterPointOfUpper;
				// Midpoint of the two centres: lower (0,0,0) and upper (0,0,10) give (0,0,5).
				ValleLia.Math.Point result = (this.CenterPointOfLower + centerPointOfUpper) / 2.0;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// The setter only ever writes ShapeOfLower.Center and keeps the current
				// lower-to-upper offset, so the whole shape translates; for an ID outside 0 to 2
				// no case matches and nothing moves.
				if (this.BasePoint != value)
				{
					base.Backup();
					switch (this.ArrangeBaseID)
					{
					case 0:
						this.primitive.ShapeOfLower.Center = value;
						break;
					case 1:
					{
						// Case 1 places the lower centre at the requested upper centre minus the
						// current axis offset: lower (0,0,0), upper (0,0,10) and value (5,0,10)
						// give a lower centre of (5,0,0).
						ValleLia.Math.Point centerPointOfLower = this.CenterPointOfLower;
						ValleLia.Math.Point scale = this.CenterPointOfUpper - centerPointOfLower;
						ValleLia.Math.Point center = value - scale;
						this.primitive.ShapeOfLower.Center = center;
						break;
					}
					case 2:
					{
						// Case 2 subtracts half the axis offset: with the same shape, value
						// (5,0,5) gives a lower centre of (5,0,0).
						ValleLia.Math.Point centerPointOfLower = this.CenterPointOfLower;
						ValleLia.Math.Point scale = (this.CenterPointOfUpper - centerPointOfLower) / 2.0;
						ValleLia.Math.Point center = value - scale;
						this.primitive.ShapeOfLower.Center = center;
						break;
					}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Midpoint of both centres regardless of ArrangeBaseID; offered as the CenterPoint snap
		/// point and used as the middle reference in MeasureMove.
		/// </summary>
		public ValleLia.Math.Point CenterPoint
		{
			get
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point result = (this.primitive.ShapeOfLower.Center + shapeOfUpper.Center) * 0.5;
				GC.KeepAlive(this);
				return result;
			}
		}

		public ValleLia.Math.Point CenterPointOfLower
		{
			get
			{
				return this.primitive.ShapeOfLower.Center;
			}
			set
			{
				ValleLia.Math.Point point = this.CenterPointOfLower;
				// Requests within IsNear of the current centre are ignored and make no backup.
				if (point.IsNear(value))
				{
					GC.KeepAlive(this);
					return;
				}
				base.Backup();
				ValleLia.Math.Point oldCenter = this.CenterPointOfLower;
				// The shape is translated by the difference between the new and old lower centre,
				// applied through BasePoint so depth and the lower-to-upper offset are kept and
				// the upper centre moves by the same amount.
				ValleLia.Math.Point scale = value - oldCenter;
				ValleLia.Math.Point basePoint = this.BasePoint + scale;
				this.BasePoint = basePoint;
				GC.KeepAlive(this);
			}
		}

		public ValleLia.Math.Point RightPointOfLower
		{
			get
			{
				// These four properties read edges 0 to 3 of the lower circle; CreateSearchPoints
				// and the trackers use them as the right, top, left and bottom points.
				ValleLia.Math.Point point = this.primitive.ShapeOfLower.get_Edge(0);
				GC.KeepAlive(this);
				return point;
			}
		}

		public ValleLia.Math.Point TopPointOfLower
		{
			get
			{
				ValleLia.Math.Point point = this.primitive.ShapeOfLower.get_Edge(1);
				GC.KeepAlive(this);
				return point;
			}
		}

		public ValleLia.Math.Point LeftPointOfLower
		{
			get
			{
				ValleLia.Math.Point point = this.primitive.ShapeOfLower.get_Edge(2);
				GC.KeepAlive(this);
				return point;
			}
		}

		public ValleLia.Math.Point BottomPointOfLower
		{
			get
			{
				ValleLia.Math.Point point = this.primitive.ShapeOfLower.get_Edge(3);
				GC.KeepAlive(this);
				return point;
			}
		}

		public ValleLia.Math.Point RightTopPointOfLower
		{
			get
			{
				// The four diagonal points lie at 45, 135, 225 and 315 on the lower circumference,
				// the same angle scale the OnLineOfLower parameter passes in.
				ValleLia.Math.Point pointInCircumference = this.primitive.ShapeOfLower.GetPointInCircumference(45.0);
				GC.KeepAlive(this);
				return pointInCircumference;
			}
		}

		public ValleLia.Math.Point LeftTopPointOfLower
		{
			get
			{
				ValleLia.Math.Point pointInCircumference = this.primitive.ShapeOfLower.GetPointInCircumference(135.0);
				GC.KeepAlive(this);
				return pointInCircumference;
			}
		}

		public ValleLia.Math.Point LeftBottomPointOfLower
		{
			get
			{
				ValleLia.Math.Point pointInCircumference = this.primitive.ShapeOfLower.GetPointInCircumference(225.0);
				GC.KeepAlive(this);
				return pointInCircumference;
			}
		}

		public ValleLia.Math.Point RightBottomPointOfLower
		{
			get
			{
				ValleLia.Math.Point pointInCircumference = this.primitive.ShapeOfLower.GetPointInCircumference(315.0);
				GC.KeepAlive(this);
				return pointInCircumference;
			}
		}

		public ValleLia.Math.Point CenterPointOfUpper
		{
			get
			{
				// The upper circle is only obtained from the primitive and read; moving it is done
				// through BasePoint below.
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point center = shapeOfUpper.Center;
				GC.KeepAlive(this);
				return center;
			}
			set
			{
				ValleLia.Math.Point point = this.CenterPointOfUpper;
				// Same rule as the lower centre: near-equal requests are ignored, otherwise the
				// whole shape translates so the upper centre lands on the value, leaving depth and
				// axis unchanged.
				if (point.IsNear(value))
				{
					GC.KeepAlive(this);
					return;
				}
				base.Backup();
				ValleLia.Math.Point oldCenter = this.CenterPointOfUpper;
				ValleLia.Math.Point scale = value - oldCenter;
				ValleLia.Math.Point basePoint = this.BasePoint + scale;
				this.BasePoint = basePoint;
				GC.KeepAlive(this);
			}
		}

		public ValleLia.Math.Point RightPointOfUpper
		{
			get
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point edge = shapeOfUpper.get_Edge(0);
				GC.KeepAlive(this);
				return edge;
			}
		}

		public ValleLia.Math.Point TopPointOfUpper
		{
			get
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point edge = shapeOfUpper.get_Edge(1);
				GC.KeepAlive(this);
				return edge;
			}
		}

		public ValleLia.Math.Point LeftPointOfUpper
		{
			get
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point edge = shapeOfUpper.get_Edge(2);
				GC.KeepAlive(this);
				return edge;
			}
		}

		public ValleLia.Math.Point BottomPointOfUpper
		{
			get
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point edge = shapeOfUpper.get_Edge(3);
				GC.KeepAlive(this);
				return edge;
			}
		}

		public ValleLia.Math.Point RightTopPointOfUpper
		{
			get
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference(45.0);
				GC.KeepAlive(this);
				return pointInCircumference;
			}
		}

		public ValleLia.Math.Point LeftTopPointOfUpper
		{
			get
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference(135.0);
				GC.KeepAlive(this);
				return pointInCircumference;
			}
		}

		public ValleLia.Math.Point LeftBottomPointOfUpper
		{
			get
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference(225.0);
				GC.KeepAlive(this);
				return pointInCircumference;
			}
		}

		public ValleLia.Math.Point RightBottomPointOfUpper
		{
			get
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference(315.0);
				GC.KeepAlive(this);
				return pointInCircumference;
			}
		}

		/// <summary>
		/// IndexerName gives this indexer the metadata name OnLineCircumOfUpper instead of Item; it
		/// returns the upper-circumference point at the given angle and backs the OnLineOfUpper
		/// parameter.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OnLineCircumOfUpper")]
		public ValleLia.Math.Point this[double angle]
		{
			get
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference(angle);
				GC.KeepAlive(this);
				return pointInCircumference;
			}
		}

		/// <summary>
		/// Lower-circle counterpart of the indexer, written as a method because a second indexer
		/// with the same double parameter cannot coexist.
		/// </summary>
		public ValleLia.Math.Point get_OnLineCircumOfLower(double angle)
		{
			ValleLia.Math.Point pointInCircumference = this.primitive.ShapeOfLower.GetPointInCircumference(angle);
			GC.KeepAlive(this);
			return pointInCircumference;
		}

		/// <summary>
		/// Builds the eight outline points a stretch selection is tested against: indexes 0 to 3 on
		/// the lower circle and 4 to 7 on the upper one in matching order, which GetStretchType and
		/// CylinderSwellStretch both rely on.
		/// </summary>
		private PointArray GetCylinderSwellEdgePoints(ValleLia.Drawing.Viewport viewport)
		{
			PointArray pointArray = new PointArray();
			// The normal is taken into view space, turned to a perpendicular there and brought
			// back, giving a model-space direction that appears sideways on screen.
			ValleLia.Math.Point side = this.primitive.ShapeOfLower.Normal * viewport.TransformMatrix;
			side = side.Vertical();
			side *= viewport.TransformReverseMatrix;
			ValleLia.Math.Point lowerOffset = side * this.RadiusOfLower;
			ValleLia.Math.Point upperOffset = side * this.RadiusOfUpper;
			ValleLia.Math.Point lowerMinus = this.CenterPointOfLower - lowerOffset;
			ValleLia.Math.Point upperMinus = this.CenterPointOfUpper - upperOffset;
			ValleLia.Math.Point lowerPlus = this.CenterPointOfLower + lowerOffset;
			ValleLia.Math.Point upperPlus = this.CenterPointOfUpper + upperOffset;
			// The second in-plane axis is the side direction rotated 90 about the lower normal.
			ValleLia.Math.Point perpendicular = side;
			perpendicular.RotateV(this.primitive.ShapeOfLower.Normal, 90.0);
			ValleLia.Math.Point lowerPerpendicularOffset = perpendicular * this.RadiusOfLower;
			ValleLia.Math.Point upperPerpendicularOffset = perpendicular * this.RadiusOfUpper;
			ValleLia.Math.Point lowerPerpendicularPlus = this.CenterPointOfLower + lowerPerpendicularOffset;
			ValleLia.Math.Point upperPerpendicularPlus = this.CenterPointOfUpper + upperPerpendicularOffset;
			ValleLia.Math.Point lowerPerpendicularMinus = this.CenterPointOfLower - lowerPerpendicularOffset;
			ValleLia.Math.Point upperPerpendicularMinus = this.CenterPointOfUpper - upperPerpendicularOffset;
			// Per circle the order is +perpendicular, -side, -perpendicular, +side, so indexes 1
			// and 3 are the two side points that the radial stretch reads.
			pointArray.Add(lowerPerpendicularPlus);
			pointArray.Add(lowerMinus);
			pointArray.Add(lowerPerpendicularMinus);
			pointArray.Add(lowerPlus);
			pointArray.Add(upperPerpendicularPlus);
			pointArray.Add(upperMinus);
			pointArray.Add(upperPerpendicularMinus);
			pointArray.Add(upperPlus);
			GC.KeepAlive(this);
			return pointArray;
		}

		/// <summary>
		/// Turns inside flags into stretch codes: 2 when the whole lower circle is selected, 3 when
		/// the whole upper one is (checked only if the lower isn't), and 0 or 1 when one side point
		/// of the lower circle is inside. Fewer than eight flags gives an empty list, and Stretch
		/// then does nothing.
		/// </summary>
		private Int32Collection GetStretchType(ValleLia.Drawing.Viewport viewport, bool[] cornerFlag)
		{
			Int32Collection stretchTypes = new Int32Collection();
			if (cornerFlag.Length >= 8)
			{
				if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
				{
					stretchTypes.Add(2);
				}
				else if (cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7])
				{
					stretchTypes.Add(3);
				}
				if (stretchTypes.Count == 0)
				{
					ValleLia.Math.Point normal = this.Normal;
					ValleLia.Math.Point viewNormal = viewport.Normal;
					// This is 90 minus the angle between view direction and axis. Viewing along Z
					// with the axis along X gives 90 - 90 = 0, so side points count; with the axis
					// along Z it gives 90 and radial stretch is skipped.
					double angle = 90.0 - viewNormal.Angle(normal);
					if (angle > -45.0 && angle < 45.0)
					{
						if (cornerFlag[1])
						{
							stretchTypes.Add(0);
						}
						if (cornerFlag[3])
						{
							stretchTypes.Add(1);
						}
					}
				}
				// When both side points are inside, the whole width is selected, so neither radial
				// code is kept and the selection changes no radius.
				if (stretchTypes.Contains(0) && stretchTypes.Contains(1))
				{
					stretchTypes.Remove(0);
					stretchTypes.Remove(1);
				}
			}
			GC.KeepAlive(this);
			return stretchTypes;
		}

		private void CylinderSwellStretch(StretchArg arg, PointArray solid, Int32Collection stretchTypes)
		{
			foreach (int stretchType in stretchTypes)
			{
				if (stretchType != 0 && stretchType != 1)
				{
					if (stretchType == 2 || stretchType == 3)
					{
						ValleLia.Math.Point centerPointOfUpper = this.CenterPointOfUpper;
						// The axis runs from the upper centre to the lower centre, and the stretch
						// amount is measured along it; type 3 flips the sign so a move away from
						// the lower end also lengthens the shape.
						ValleLia.Math.Point axis = (this.CenterPointOfLower - centerPointOfUpper).UnitVector();
						double stretchValue = arg.GetStretchValue(axis);
						if (stretchType == 3)
						{
							stretchValue = -stretchValue;
						}
						double depth = this.Depth + stretchValue;
						// Depth may not fall below the radius difference: radii 10 and 4 give a
						// floor of 6, so a stretch that would leave depth 3 ends at 6.
						if (System.Math.Abs(this.RadiusOfUpper - this.RadiusOfLower) > depth)
						{
							depth = System.Math.Abs(this.RadiusOfUpper - this.RadiusOfLower);
						}
						if (stretchType == 2)
						{
							// For type 2 the lower centre moves along the normal by old minus new
							// depth so the upper end stays put: depth 20 to 25 moves it by -5
							// times the normal.
							ValleLia.Math.Point offset = this.Normal * (this.Depth - depth);
							offset.Round();
							this.primitive.ShapeOfLower.Center += offset;
						}
						depth = ValleLia.Math.Calc.Round(depth);
						this.primitive.Depth = depth;
					}
				}
				else
				{
					// Radial case: the direction runs from side point 3 to side point 1 of the
					// lower circle, and half the stretch goes to the radius because the centre
					// also moves by that half, leaving the opposite side fixed.
					ValleLia.Math.Point edgePoint = solid[3];
					ValleLia.Math.Point direction = (solid[1] - edgePoint).UnitVector();
					double halfStretch = arg.GetStretchValue(direction) * 0.5;
					if (stretchType == 1)
					{
						halfStretch = -halfStretch;
					}
					double radius = this.RadiusOfLower + halfStretch;
					double difference = radius - this.RadiusOfLower;
					double aboveMinimumValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.RadiusOfUpper, difference);
					if (aboveMinimumValue == 0.01)
					{
						ValleLia.Primitives.CylinderSwell cylinderSwell = this.primitive;
						radius = System.Math.Abs(cylinderSwell.RadiusOfUpper - cylinderSwell.ShapeOfLower.Radius) + 0.01;
					}
					ValleLia.Math.Point movement = direction * (radius - this.RadiusOfLower);
					ValleLia.Math.Point offset = movement;
					// The component along the normal is removed so the centre shifts only within
					// the circle's plane.
					ValleLia.Math.Point normalPart = this.primitive.ShapeOfLower.Normal * ValleLia.Math.Point.Valvavan(this.primitive.ShapeOfLower.Normal, movement);
					offset -= normalPart;
					offset.Round();
					if (stretchType == 1)
					{
						// For type 1 the selected side is the opposite one, so the centre moves
						// the other way.
						offset = -offset;
					}
					this.primitive.ShapeOfLower.Center += offset;
					radius = ValleLia.Math.Calc.Round(radius);
					this.primitive.RadiusOfUpper = aboveMinimumValue;
					this.primitive.ShapeOfLower.Radius = radius;
				}
			}
			GC.KeepAlive(this);
		}

		public override string EntityType
		{
			get
			{
				// Fixed type key for this entity class.
				return "General.CylinderSwell.CylinderSwell";
			}
		}

		/// <summary>
		/// Clone goes through Copy, so base state, the primitive and arrangeBaseID are all
		/// duplicated into a fresh entity with its own primitive.
		/// </summary>
		public override DbEntity Clone()
		{
			CylinderSwell cylinderSwell = new CylinderSwell();
			cylinderSwell.Copy(this);
			return cylinderSwell;
		}

		/// <summary>
		/// Base state is copied from any entity; the primitive and arrangeBaseID only when the
		/// source is a CylinderSwell, otherwise they keep their current values.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			CylinderSwell cylinderSwell = sourceEntity as CylinderSwell;
			if (cylinderSwell != null)
			{
				this.primitive.Copy(cylinderSwell.primitive);
				this.arrangeBaseID = cylinderSwell.arrangeBaseID;
			}
		}

		public override void Read(DictionaryReader reader)
		{
			string value = null;
			// Read takes BaseFloorName before the base data while Write emits it after the
			// primitive; both address it by the same key.
			reader.ReadString("BaseFloorName", ref value);
			this.baseFloor = value;
			base.Read(reader);
			this.primitive.Read(reader, "");
			// Read straight into the field, bypassing the setter, so loading makes no backup.
			reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);
			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			this.primitive.Write(writer, "");
			writer.WriteString("BaseFloorName", this.baseFloor);
			writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			// Names the base class recognises win; the rest are reduced by GetParameterName before
			// matching, and false is returned for anything unmatched.
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			string parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "Normal")
			{
				value = this.Normal.ToString();
			}
			else if (parameterName == "Vector")
			{
				value = this.Vector.ToString();
			}
			else if (parameterName == "YVector")
			{
				value = this.YVector.ToString();
			}
			else if (parameterName == "PenColor")
			{
				value = this.PenColor.ToString();
			}
			else if (parameterName == "PenWidth")
			{
				value = this.PenWidth.ToString();
			}
			else if (parameterName == "PenPattern")
			{
				value = this.PenPattern.ToString();
			}
			else if (parameterName == "HatchStyleType")
			{
				value = this.HatchStyleType.ToString();
			}
			else if (parameterName == "HatchPitch")
			{
				value = this.HatchPitch.ToString();
			}
			else if (parameterName == "HatchWidth")
			{
				value = this.HatchWidth.ToString();
			}
			else if (parameterName == "Paint")
			{
				value = this.Paint.ToString();
			}
			else if (parameterName == "CGColor")
			{
				value = this.CGColor.ToString();
			}
			else if (parameterName == "RadiusOfUpper")
			{
				// Length values are rounded with RoundEntity again before formatting.
				double rounded = ValleLia.Math.Calc.RoundEntity(this.RadiusOfUpper);
				value = rounded.ToString();
			}
			else if (parameterName == "RadiusOfLower")
			{
				double rounded = ValleLia.Math.Calc.RoundEntity(this.RadiusOfLower);
				value = rounded.ToString();
			}
			else if (parameterName == "DiameterOfUpper")
			{
				double rounded = ValleLia.Math.Calc.RoundEntity(this.DiameterOfUpper);
				value = rounded.ToString();
			}
			else if (parameterName == "DiameterOfLower")
			{
				double rounded = ValleLia.Math.Calc.RoundEntity(this.DiameterOfLower);
				value = rounded.ToString();
			}
			else if (parameterName == "Depth")
			{
				double rounded = ValleLia.Math.Calc.RoundEntity(this.Depth);
				value = rounded.ToString();
			}
			else if (parameterName == "HideShapeOfLower")
			{
				value = this.HideShapeOfLower.ToString();
			}
			else if (parameterName == "HideShapeOfUpper")
			{
				value = this.HideShapeOfUpper.ToString();
			}
			else if (parameterName == "ArrangeBaseOfCylinder")
			{
				value = this.ArrangeBaseID.ToString();
			}
			else if (parameterName == "BasePoint")
			{
				value = this.BasePoint.ToString();
			}
			else if (parameterName == "CenterPoint")
			{
				value = this.CenterPoint.ToString();
			}
			else if (parameterName == "CenterPointOfLower")
			{
				value = this.CenterPointOfLower.ToString();
			}
			else if (parameterName == "RightPointOfLower")
			{
				value = this.RightPointOfLower.ToString();
			}
			else if (parameterName == "TopPointOfLower")
			{
				value = this.TopPointOfLower.ToString();
			}
			else if (parameterName == "LeftPointOfLower")
			{
				value = this.LeftPointOfLower.ToString();
			}
			else if (parameterName == "BottomPointOfLower")
			{
				value = this.BottomPointOfLower.ToString();
			}
			else if (parameterName == "RightTopPointOfLower")
			{
				value = this.RightTopPointOfLower.ToString();
			}
			else if (parameterName == "LeftTopPointOfLower")
			{
				value = this.LeftTopPointOfLower.ToString();
			}
			else if (parameterName == "LeftBottomPointOfLower")
			{
				value = this.LeftBottomPointOfLower.ToString();
			}
			else if (parameterName == "RightBottomPointOfLower")
			{
				value = this.RightBottomPointOfLower.ToString();
			}
			else if (parameterName == "CenterPointOfUpper")
			{
				value = this.CenterPointOfUpper.ToString();
			}
			else if (parameterName == "RightPointOfUpper")
			{
				value = this.RightPointOfUpper.ToString();
			}
			else if (parameterName == "TopPointOfUpper")
			{
				value = this.TopPointOfUpper.ToString();
			}
			else if (parameterName == "LeftPointOfUpper")
			{
				value = this.LeftPointOfUpper.ToString();
			}
			else if (parameterName == "BottomPointOfUpper")
			{
				value = this.BottomPointOfUpper.ToString();
			}
			else if (parameterName == "RightTopPointOfUpper")
			{
				value = this.RightTopPointOfUpper.ToString();
			}
			else if (parameterName == "LeftTopPointOfUpper")
			{
				value = this.LeftTopPointOfUpper.ToString();
			}
			else if (parameterName == "LeftBottomPointOfUpper")
			{
				value = this.LeftBottomPointOfUpper.ToString();
			}
			else if (parameterName == "RightBottomPointOfUpper")
			{
				value = this.RightBottomPointOfUpper.ToString();
			}
			else
			{
				// Names carrying a bracketed number take the first bracketed value as an angle, so
				// an OnLineOfLower or OnLineOfUpper name yields the circumference point at that
				// angle.
				double angle = StringConvert.GetParameterBracketToDouble(name, 0);
				if (parameterName == "OnLineOfLower")
				{
					ValleLia.Math.Point point = this.get_OnLineCircumOfLower(angle);
					value = point.ToString();
				}
				else if (parameterName == "OnLineOfUpper")
				{
					ValleLia.Math.Point point = this[angle];
					value = point.ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value)
		{
			// Unlike GetParameter, names are matched as given without GetParameterName, and only
			// this subset is writable; each assignment goes through the property setter, so
			// rounding, backup and hatch rules still apply.
			if (base.SetParameter(name, value))
			{
				return true;
			}
			if (name == "Normal")
			{
				ValleLia.Math.Point normal = ValleLia.Math.Point.Parse(value);
				this.Normal = normal;
			}
			else if (name == "PenColor")
			{
				this.PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				this.PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				this.PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyleType")
			{
				this.HatchStyleType = StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				this.HatchPitch = StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				this.HatchWidth = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				this.Paint = StringConvert.ToEnum<ValleLia.Drawing.PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				this.CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "RadiusOfUpper")
			{
				this.RadiusOfUpper = StringConvert.ToDouble(value);
			}
			else if (name == "DiameterOfUpper")
			{
				this.DiameterOfUpper = StringConvert.ToDouble(value);
			}
			else if (name == "RadiusOfLower")
			{
				this.RadiusOfLower = StringConvert.ToDouble(value);
			}
			else if (name == "DiameterOfLower")
			{
				this.DiameterOfLower = StringConvert.ToDouble(value);
			}
			else if (name == "Depth")
			{
				this.Depth = StringConvert.ToDouble(value);
			}
			else if (name == "HideShapeOfLower")
			{
				this.HideShapeOfLower = StringConvert.ToBoolean(value);
			}
			else if (name == "HideShapeOfUpper")
			{
				this.HideShapeOfUpper = StringConvert.ToBoolean(value);
			}
			else if (name == "ArrangeBaseOfCylinder")
			{
				this.ArrangeBaseID = StringConvert.ToInt32(value);
			}
			else if (name == "BasePoint")
			{
				ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse(value);
				this.BasePoint = basePoint;
			}
			else if (name == "CenterPointOfLower")
			{
				ValleLia.Math.Point centerPointOfLower = ValleLia.Math.Point.Parse(value);
				this.CenterPointOfLower = centerPointOfLower;
			}
			else if (name == "CenterPointOfUpper")
			{
				ValleLia.Math.Point centerPointOfUpper = ValleLia.Math.Point.Parse(value);
				this.CenterPointOfUpper = centerPointOfUpper;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(StringCollection errs)
		{
			// Both radii and the depth must be at least 0.01; all three are checked so every
			// failure adds its own message when errs is non-null.
			bool valid = true;
			if (this.RadiusOfLower < 0.01)
			{
				valid = false;
				if (errs != null)
				{
					errs.Add("下面の直径、もしくは下面の半径に0以下の数値は指定できません");
				}
			}
			if (this.RadiusOfUpper < 0.01)
			{
				valid = false;
				if (errs != null)
				{
					errs.Add("上面の直径、もしくは上面の半径に0以下の数値は指定できません");
				}
			}
			if (this.Depth < 0.01)
			{
				valid = false;
				if (errs != null)
				{
					errs.Add("高さに0以下の数値は指定できません");
				}
			}
			// In debug mode with the CheckParametersPass switch, a failed check is logged, the pen
			// colour is set to 1 and the result is forced to true.
			if (Application.Debug && Application.get_Debug("CheckParametersPass") && !valid)
			{
				Application.Message.Debug("CheckParametersPass", "CheckParametersErr:CylinderSwell");
				this.PenColor = 1;
				valid = true;
			}
			return valid;
		}

		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// The Geometry link names here are the two centres and the base arrangement, whereas
			// GetPropertyIDs lists BasePoint, Normal and Vector instead of the centres.
			StringCollection parameterNamesOfParameterLink = base.GetParameterNamesOfParameterLink();
			parameterNamesOfParameterLink.Add("Design.PenColor");
			parameterNamesOfParameterLink.Add("Design.PenWidth");
			parameterNamesOfParameterLink.Add("Design.PenPattern");
			parameterNamesOfParameterLink.Add("Design.HatchStyleType");
			parameterNamesOfParameterLink.Add("Design.HatchPitch");
			parameterNamesOfParameterLink.Add("Design.HatchWidth");
			parameterNamesOfParameterLink.Add("Design.Paint");
			parameterNamesOfParameterLink.Add("Design.CGColor");
			parameterNamesOfParameterLink.Add("Shape.DiameterOfUpper");
			parameterNamesOfParameterLink.Add("Shape.RadiusOfUpper");
			parameterNamesOfParameterLink.Add("Shape.DiameterOfLower");
			parameterNamesOfParameterLink.Add("Shape.RadiusOfLower");
			parameterNamesOfParameterLink.Add("Shape.Depth");
			parameterNamesOfParameterLink.Add("Display.HideShapeOfLower");
			parameterNamesOfParameterLink.Add("Display.HideShapeOfUpper");
			parameterNamesOfParameterLink.Add("Geometry.ArrangeBaseOfCylinder");
			parameterNamesOfParameterLink.Add("Geometry.CenterPointOfLower");
			parameterNamesOfParameterLink.Add("Geometry.CenterPointOfUpper");
			GC.KeepAlive(this);
			return parameterNamesOfParameterLink;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection propertyIDs = base.GetPropertyIDs(arg);
			propertyIDs.Add("Design.PenColor");
			propertyIDs.Add("Design.PenWidth");
			propertyIDs.Add("Design.PenPattern");
			propertyIDs.Add("Design.HatchStyleType");
			propertyIDs.Add("Design.HatchPitch");
			propertyIDs.Add("Design.HatchWidth");
			propertyIDs.Add("Design.Paint");
			propertyIDs.Add("Design.CGColor");
			propertyIDs.Add("Shape.DiameterOfUpper");
			propertyIDs.Add("Shape.RadiusOfUpper");
			propertyIDs.Add("Shape.DiameterOfLower");
			propertyIDs.Add("Shape.RadiusOfLower");
			propertyIDs.Add("Shape.Depth");
			propertyIDs.Add("Display.HideShapeOfLower");
			propertyIDs.Add("Display.HideShapeOfUpper");
			propertyIDs.Add("Geometry.ArrangeBaseOfCylinder");
			propertyIDs.Add("Geometry.BasePoint");
			propertyIDs.Add("Geometry.Normal");
			propertyIDs.Add("Geometry.Vector");
			GC.KeepAlive(this);
			return propertyIDs;
		}

		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState propertyState = base.GetPropertyState(propertyID);
			// Only IDs the base left as None are decided here; hatch pitch and width become
			// read-only while HatchStyleType is 0 or below, and Normal and Vector are always
			// read-only.
			if (propertyState == DbEntity.PropertyState.None)
			{
				if (propertyID == "Design.PenColor")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.PenWidth")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.PenPattern")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchStyleType")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchPitch")
				{
					propertyState = ((this.HatchStyleType <= 0) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
				}
				else if (propertyID == "Design.HatchWidth")
				{
					propertyState = ((this.HatchStyleType <= 0) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
				}
				else if (propertyID == "Design.Paint")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.CGColor")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.DiameterOfUpper")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.DiameterOfLower")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.RadiusOfUpper")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.RadiusOfLower")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.Depth")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Display.HideShapeOfLower")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Display.HideShapeOfUpper")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Geometry.ArrangeBaseOfCylinder")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Geometry.Normal")
				{
					propertyState = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.Vector")
				{
					propertyState = DbEntity.PropertyState.ReadOnly;
				}
			}
			GC.KeepAlive(this);
			return propertyState;
		}

		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}
			ValleLia.Primitives.Primitive primitive = this.primitive;
			bool cloned = false;
			// The stored primitive is never restyled for display: a Default paint in
			// drawings-comparison mode becomes Draw on a clone, and check mode sets the pen colour
			// on a clone, reusing the first clone when both apply.
			if (this.DrawingsComparison && primitive.Paint == ValleLia.Drawing.PaintFlags.Default)
			{
				cloned = true;
				primitive = primitive.Clone();
				primitive.Paint = ValleLia.Drawing.PaintFlags.Draw;
			}
			if (base.CheckMode)
			{
				if (!cloned)
				{
					primitive = primitive.Clone();
				}
				System.Drawing.Color displayCheckColor = base.GetDisplayCheckColor();
				primitive.SetPenColor(displayCheckColor);
			}
			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			GC.KeepAlive(this);
			return drawEntity;
		}

		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Snap points are the centre, four edge points and four diagonals of each circle plus
			// the overall centre, and both circumferences as on-line targets; the names match
			// GetParameter cases so MeasureMove can resolve them.
			SearchPoints searchPoints = new SearchPoints();
			ValleLia.Math.Point centerPointOfLower = this.CenterPointOfLower;
			searchPoints.AddPoint("CenterPointOfLower", centerPointOfLower, drawingSurface);
			ValleLia.Math.Point rightPointOfLower = this.RightPointOfLower;
			searchPoints.AddPoint("RightPointOfLower", rightPointOfLower, drawingSurface);
			ValleLia.Math.Point leftPointOfLower = this.LeftPointOfLower;
			searchPoints.AddPoint("LeftPointOfLower", leftPointOfLower, drawingSurface);
			ValleLia.Math.Point topPointOfLower = this.TopPointOfLower;
			searchPoints.AddPoint("TopPointOfLower", topPointOfLower, drawingSurface);
			ValleLia.Math.Point bottomPointOfLower = this.BottomPointOfLower;
			searchPoints.AddPoint("BottomPointOfLower", bottomPointOfLower, drawingSurface);
			ValleLia.Math.Point rightTopPointOfLower = this.RightTopPointOfLower;
			searchPoints.AddPoint("RightTopPointOfLower", rightTopPointOfLower, drawingSurface);
			ValleLia.Math.Point leftTopPointOfLower = this.LeftTopPointOfLower;
			searchPoints.AddPoint("LeftTopPointOfLower", leftTopPointOfLower, drawingSurface);
			ValleLia.Math.Point leftBottomPointOfLower = this.LeftBottomPointOfLower;
			searchPoints.AddPoint("LeftBottomPointOfLower", leftBottomPointOfLower, drawingSurface);
			ValleLia.Math.Point rightBottomPointOfLower = this.RightBottomPointOfLower;
			searchPoints.AddPoint("RightBottomPointOfLower", rightBottomPointOfLower, drawingSurface);
			ValleLia.Math.Point centerPointOfUpper = this.CenterPointOfUpper;
			searchPoints.AddPoint("CenterPointOfUpper", centerPointOfUpper, drawingSurface);
			ValleLia.Math.Point rightPointOfUpper = this.RightPointOfUpper;
			searchPoints.AddPoint("RightPointOfUpper", rightPointOfUpper, drawingSurface);
			ValleLia.Math.Point leftPointOfUpper = this.LeftPointOfUpper;
			searchPoints.AddPoint("LeftPointOfUpper", leftPointOfUpper, drawingSurface);
			ValleLia.Math.Point topPointOfUpper = this.TopPointOfUpper;
			searchPoints.AddPoint("TopPointOfUpper", topPointOfUpper, drawingSurface);
			ValleLia.Math.Point bottomPointOfUpper = this.BottomPointOfUpper;
			searchPoints.AddPoint("BottomPointOfUpper", bottomPointOfUpper, drawingSurface);
			ValleLia.Math.Point rightTopPointOfUpper = this.RightTopPointOfUpper;
			searchPoints.AddPoint("RightTopPointOfUpper", rightTopPointOfUpper, drawingSurface);
			ValleLia.Math.Point leftTopPointOfUpper = this.LeftTopPointOfUpper;
			searchPoints.AddPoint("LeftTopPointOfUpper", leftTopPointOfUpper, drawingSurface);
			ValleLia.Math.Point leftBottomPointOfUpper = this.LeftBottomPointOfUpper;
			searchPoints.AddPoint("LeftBottomPointOfUpper", leftBottomPointOfUpper, drawingSurface);
			ValleLia.Math.Point rightBottomPointOfUpper = this.RightBottomPointOfUpper;
			searchPoints.AddPoint("RightBottomPointOfUpper", rightBottomPointOfUpper, drawingSurface);
			ValleLia.Math.Point centerPoint = this.CenterPoint;
			searchPoints.AddPoint("CenterPoint", centerPoint, drawingSurface);
			searchPoints.AddOnLine("OnLineOfLower", this.primitive.ShapeOfLower, drawingSurface);
			ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
			searchPoints.AddOnLine("OnLineOfUpper", shapeOfUpper, drawingSurface);
			GC.KeepAlive(this);
			return searchPoints;
		}

		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();
			Tracker tracker;
			ValleLia.Math.Point viewNormal = this.Normal * drawingSurface.TransformMatrix;
			// A near-zero view-space Z of the normal means the axis lies in the screen plane, so
			// the circles are seen edge-on and only left and right radius grips are made along a
			// screen-sideways direction.
			if (ValleLia.Math.Calc.IsNearZero(viewNormal.Z))
			{
				ValleLia.Math.Point side = viewNormal.Vertical() * drawingSurface.TransformReverseMatrix;
				// Left and right grips sit one radius along -side and +side from each centre,
				// using the same view-derived side vector as the stretch outline.
				ValleLia.Math.Point leftOffsetOfLower = side * this.RadiusOfLower;
				ValleLia.Math.Point leftPointOfLower = this.CenterPointOfLower - leftOffsetOfLower;
				ValleLia.Math.Point rightOffsetOfLower = side * this.RadiusOfLower;
				ValleLia.Math.Point rightPointOfLower = this.CenterPointOfLower + rightOffsetOfLower;
				ValleLia.Math.Point leftOffsetOfUpper = side * this.RadiusOfUpper;
				ValleLia.Math.Point leftPointOfUpper = this.CenterPointOfUpper - leftOffsetOfUpper;
				ValleLia.Math.Point rightOffsetOfUpper = side * this.RadiusOfUpper;
				ValleLia.Math.Point rightPointOfUpper = this.CenterPointOfUpper + rightOffsetOfUpper;
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPointOfLower", leftPointOfLower, this.CenterPointOfLower, this.Normal, -side, this.RadiusOfLower, true, false);
				trackers.Add(tracker);
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPointOfLower", rightPointOfLower, this.CenterPointOfLower, this.Normal, side, this.RadiusOfLower, true, false);
				trackers.Add(tracker);
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPointOfUpper", leftPointOfUpper, this.CenterPointOfUpper, this.Normal, -side, this.RadiusOfUpper, true, false);
				trackers.Add(tracker);
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPointOfUpper", rightPointOfUpper, this.CenterPointOfUpper, this.Normal, side, this.RadiusOfUpper, true, false);
				trackers.Add(tracker);
			}
			else
			{
				// Otherwise the circles show as faces and each gets four radius grips along plus
				// and minus Vector and YVector.
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "TopPointOfLower", this.TopPointOfLower, this.CenterPointOfLower, this.Normal, this.YVector, this.RadiusOfLower);
				trackers.Add(tracker);
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "BottomPointOfLower", this.BottomPointOfLower, this.CenterPointOfLower, this.Normal, -this.YVector, this.RadiusOfLower);
				trackers.Add(tracker);
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPointOfLower", this.LeftPointOfLower, this.CenterPointOfLower, this.Normal, -this.Vector, this.RadiusOfLower);
				trackers.Add(tracker);
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPointOfLower", this.RightPointOfLower, this.CenterPointOfLower, this.Normal, this.Vector, this.RadiusOfLower);
				trackers.Add(tracker);
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "TopPointOfUpper", this.TopPointOfUpper, this.CenterPointOfUpper, this.Normal, this.YVector, this.RadiusOfUpper);
				trackers.Add(tracker);
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "BottomPointOfUpper", this.BottomPointOfUpper, this.CenterPointOfUpper, this.Normal, -this.YVector, this.RadiusOfUpper);
				trackers.Add(tracker);
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPointOfUpper", this.LeftPointOfUpper, this.CenterPointOfUpper, this.Normal, -this.Vector, this.RadiusOfUpper);
				trackers.Add(tracker);
				tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPointOfUpper", this.RightPointOfUpper, this.CenterPointOfUpper, this.Normal, this.Vector, this.RadiusOfUpper);
				trackers.Add(tracker);
			}
			ValleLia.Math.Point centerPointOfUpper = this.CenterPointOfUpper;
			// Axis grips: the upper centre drags along +Normal and the lower centre along -Normal;
			// ModifyOnAxis handles them by these names.
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", centerPointOfUpper, centerPointOfUpper, this.Normal);
			trackers.Add(tracker);
			ValleLia.Math.Point downward = this.Normal * -1.0;
			ValleLia.Math.Point centerPointOfLower = this.CenterPointOfLower;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", centerPointOfLower, centerPointOfLower, downward);
			trackers.Add(tracker);
			ValleLia.Math.Point vector = this.Vector;
			ValleLia.Math.Point normal = this.Normal;
			ValleLia.Math.Point basePoint = this.BasePoint;
			// Rotate and move grips both sit at BasePoint, so they follow the ArrangeBaseID
			// choice.
			tracker = base.CreateRotateTracker(drawingSurface, basePoint, base.GetRotateTrackerAngle(normal, vector, null));
			trackers.Add(tracker);
			tracker = base.CreateMoveTracker(drawingSurface, this.BasePoint);
			trackers.Add(tracker);
			GC.KeepAlive(this);
			return trackers;
		}

		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
			if (hiddenEntity == null)
			{
				return null;
			}
			this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			GC.KeepAlive(this);
			return hiddenEntity;
		}

		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
			{
				return null;
			}
			if (base.CheckMode)
			{
				// In check mode a clone receives the check colour as its CG colour, leaving the
				// stored primitive unchanged.
				ValleLia.Primitives.Primitive primitive = this.primitive.Clone();
				System.Drawing.Color displayCheckColor = base.GetDisplayCheckColor();
				primitive.SetCGColor(displayCheckColor);
				primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
			}
			else
			{
				this.primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
			}
			GC.KeepAlive(this);
			return shadingEntity;
		}

		public override ValleLia.Math.Box GetBoundingBox()
		{
			ValleLia.Math.Box boundingBox = this.primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return boundingBox;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// Only the base point is tested against the clip box, so the result depends on where
			// BasePoint lies, not on the shape's extent.
			ValleLia.Math.Point basePoint = this.BasePoint;
			bool result = clipBox.Intersects(basePoint);
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShape(Entity entity)
		{
			// Compares with another CylinderSwell within 0.001; an external entity is first
			// shifted by its ExternalBasePoint on a clone, so both are compared in the same
			// coordinates without moving either original.
			CylinderSwell other = entity as CylinderSwell;
			if (other == null)
			{
				return false;
			}
			ValleLia.Primitives.CylinderSwell ownPrimitive = this.primitive;
			ValleLia.Primitives.CylinderSwell otherPrimitive = other.primitive;
			if (this.IsExternal)
			{
				ownPrimitive = (ValleLia.Primitives.CylinderSwell)ownPrimitive.Clone();
				ValleLia.Math.Point externalBasePoint = base.ExternalBasePoint;
				ownPrimitive.Move(externalBasePoint);
			}
			if (other.IsExternal)
			{
				otherPrimitive = (ValleLia.Primitives.CylinderSwell)otherPrimitive.Clone();
				ValleLia.Math.Point otherExternalBasePoint = other.ExternalBasePoint;
				otherPrimitive.Move(otherExternalBasePoint);
			}
			bool result = ownPrimitive.IsNear(otherPrimitive, 0.001);
			GC.KeepAlive(this);
			return result;
		}

		public override ValleLia.Math.Point GetInterferenceNormal()
		{
			return this.Normal;
		}

		public override ValleLia.Math.Point GetInterferenceVector()
		{
			return this.Vector;
		}

		public virtual void Move(MoveArg arg)
		{
			base.Backup();
			this.primitive.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		public virtual void Rotate(RotateArg arg)
		{
			base.Backup();
			// Transform about arg.BasePoint: translate the base point to the origin, apply the
			// matrix, then translate back; Scale and Reverse below use the same three steps.
			ValleLia.Math.Point scale = -arg.BasePoint;
			this.primitive.Move(scale);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual void Scale(ScaleArg arg)
		{
			base.Backup();
			ValleLia.Math.Point scale = -arg.BasePoint;
			this.primitive.Move(scale);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			base.Backup();
			ValleLia.Math.Point scale = -arg.BasePoint;
			this.primitive.Move(scale);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Resolves two named points through GetParameter, then picks an edit from their labels:
		/// both on the lower circle reshapes it, both on the upper changes its radius and shifts
		/// the shape, one on each end changes depth, and the overall centre paired with an end
		/// centre changes depth from a half-length measure.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Measuring a point against itself changes nothing and returns false.
			if (arg.BasePointName == arg.MovePointName)
			{
				GC.KeepAlive(this);
				return false;
			}
			base.Backup();
			string value = null;
			if (!this.GetParameter(arg.BasePointName, ref value))
			{
				GC.KeepAlive(this);
				return false;
			}
			ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse(value);
			if (!this.GetParameter(arg.MovePointName, ref value))
			{
				GC.KeepAlive(this);
				return false;
			}
			ValleLia.Math.Point movePoint = ValleLia.Math.Point.Parse(value);
			if (arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfLower"))
			{
				ValleLia.Math.Circle shapeOfLower = this.primitive.ShapeOfLower;
				if (!arg.MeasureMoveCircle(ref shapeOfLower, basePoint, movePoint))
				{
					GC.KeepAlive(this);
					return false;
				}
				// Only radius and centre of the measured circle are copied back into the lower
				// circle.
				this.primitive.ShapeOfLower.Radius = shapeOfLower.Radius;
				this.primitive.ShapeOfLower.Center = shapeOfLower.Center;
			}
			else if (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfUpper"))
			{
				ValleLia.Math.Circle shapeOfUpper = this.primitive.ShapeOfUpper;
				if (!arg.MeasureMoveCircle(ref shapeOfUpper, basePoint, movePoint))
				{
					GC.KeepAlive(this);
					return false;
				}
				// The upper circle can't be written directly, so its new radius is stored and its
				// centre shift is applied to the lower centre, moving the whole shape.
				this.primitive.RadiusOfUpper = shapeOfUpper.Radius;
				ValleLia.Math.Circle currentShapeOfUpper = this.primitive.ShapeOfUpper;
				ValleLia.Math.Point scale = shapeOfUpper.Center - currentShapeOfUpper.Center;
				this.primitive.ShapeOfLower.Center += scale;
			}
			else if ((arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfUpper")) || (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower")))
			{
				double depth = 0.0;
				if (!arg.MeasureMoveDepth(this.primitive.ShapeOfLower, ref depth, basePoint, movePoint, false))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (arg.MovePointLabel.EndsWith("OfLower"))
				{
					// When the moved point is on the lower end, the lower centre shifts by the
					// depth change so the upper end stays; otherwise only depth changes and the
					// upper end moves.
					ValleLia.Math.Point scale = this.Normal * (this.Depth - depth);
					this.primitive.ShapeOfLower.Center += scale;
				}
				this.primitive.Depth = depth;
			}
			else if ((arg.BasePointLabel.EndsWith("CenterPoint") && arg.MovePointLabel.StartsWith("CenterPointO")) || (arg.BasePointLabel.StartsWith("CenterPointO") && arg.MovePointLabel.EndsWith("CenterPoint")))
			{
				double halfDepth = 0.0;
				if (!arg.MeasureMoveDepth(this.primitive.ShapeOfLower, ref halfDepth, basePoint, movePoint, false))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (arg.BasePointLabel.EndsWith("CenterPoint"))
				{
					// The measured distance runs from the middle to one end, so the new depth is
					// twice it; anchored at CenterPoint the lower centre moves by half the change,
					// keeping the middle fixed. Depth 10 with a measure of 7 gives depth 14 and
					// moves the lower centre by -2 times the normal.
					ValleLia.Math.Point scale = this.Normal * (this.Depth - halfDepth * 2.0) / 2.0;
					this.primitive.ShapeOfLower.Center += scale;
				}
				else if (arg.BasePointLabel.EndsWith("OfUpper"))
				{
					// Anchored on the upper centre, the lower centre moves by the full change,
					// keeping the upper end fixed.
					ValleLia.Math.Point scale = this.Normal * (this.Depth - halfDepth * 2.0);
					this.primitive.ShapeOfLower.Center += scale;
				}
				this.primitive.Depth = halfDepth * 2.0;
			}
			else
			{
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			base.Backup();
			// arg.Value is the new depth, or half of it when the drag is measured from the centre;
			// the result passes GetAboveMinimumValue and is then raised to at least the radius
			// difference.
			if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
			{
				double aboveMinimumValue;
				if (arg.basePointIsCenter)
				{
					double depth = arg.Value * 2.0;
					aboveMinimumValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Depth, depth);
				}
				else
				{
					double depth = arg.Value;
					aboveMinimumValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Depth, depth);
				}
				if (System.Math.Abs(this.RadiusOfUpper - this.RadiusOfLower) > aboveMinimumValue)
				{
					aboveMinimumValue = System.Math.Abs(this.RadiusOfUpper - this.RadiusOfLower);
				}
				// From the centre the lower centre moves by half the depth change so the middle
				// stays; dragging the lower centre moves it by the full change so the upper end
				// stays; dragging the upper centre only changes depth.
				if (arg.basePointIsCenter)
				{
					ValleLia.Math.Point offset = this.Normal * ((this.Depth - aboveMinimumValue) * 0.5);
					this.primitive.ShapeOfLower.Center += offset;
				}
				else if (arg.Name == "CenterPointOfLower")
				{
					ValleLia.Math.Point offset = this.Normal * (this.Depth - aboveMinimumValue);
					this.primitive.ShapeOfLower.Center += offset;
				}
				this.primitive.Depth = aboveMinimumValue;
			}
		}

		public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
		{
			base.Backup();
			double newRadius = ValleLia.Math.Calc.RoundEntity(arg.Radius);
			if (arg.Name.EndsWith("Lower"))
			{
				ValleLia.Primitives.CylinderSwell cylinderSwell = this.primitive;
				double radiusOfLower = cylinderSwell.ShapeOfLower.Radius;
				double radiusOfUpper = cylinderSwell.RadiusOfUpper;
				// If giving the upper radius the same change would leave it at 0.01 or less, the
				// new lower radius is raised to the radius difference plus 0.01: lower 10, upper 4
				// and a request of 5 becomes 6.01, leaving the upper radius at 0.01.
				if (newRadius - radiusOfLower + radiusOfUpper <= 0.01)
				{
					newRadius = System.Math.Abs(radiusOfUpper - radiusOfLower) + 0.01;
				}
				if (arg.IsBaseOppositePoint)
				{
					// With the opposite point as anchor, the centre moves by the radius change
					// along the drag direction, in-plane only, so the opposite edge stays put.
					ValleLia.Math.Point offset = arg.Vector * (newRadius - this.primitive.ShapeOfLower.Radius);
					ValleLia.Math.Point normalPart = this.primitive.ShapeOfLower.Normal * ValleLia.Math.Point.Valvavan(this.primitive.ShapeOfLower.Normal, offset);
					offset -= normalPart;
					this.primitive.ShapeOfLower.Center += offset;
				}
				// Both radii change by the same amount, keeping their difference: lower 10 to 12
				// with upper 4 gives upper 6.
				cylinderSwell.RadiusOfUpper = newRadius - cylinderSwell.ShapeOfLower.Radius + cylinderSwell.RadiusOfUpper;
				this.primitive.ShapeOfLower.Radius = newRadius;
			}
			else if (arg.Name.EndsWith("Upper"))
			{
				ValleLia.Primitives.CylinderSwell cylinderSwell = this.primitive;
				double depth = cylinderSwell.Depth;
				// The upper radius is kept within depth of the lower radius: lower 10 and depth 5
				// allow 5 to 15, so a request of 3 becomes 5.
				if (System.Math.Abs(newRadius - this.primitive.ShapeOfLower.Radius) > depth)
				{
					double radiusOfLower = cylinderSwell.ShapeOfLower.Radius;
					if (newRadius < radiusOfLower)
					{
						newRadius = radiusOfLower - depth;
					}
					else
					{
						newRadius = depth + radiusOfLower;
					}
				}
				if (arg.IsBaseOppositePoint)
				{
					ValleLia.Math.Point offset = arg.Vector * (newRadius - cylinderSwell.RadiusOfUpper);
					ValleLia.Math.Point normalPart = this.primitive.ShapeOfLower.Normal * ValleLia.Math.Point.Valvavan(this.primitive.ShapeOfLower.Normal, offset);
					offset -= normalPart;
					this.primitive.ShapeOfLower.Center += offset;
				}
				this.primitive.RadiusOfUpper = newRadius;
			}
		}

		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();
			// The list holds a clone, so callers can change it without affecting the entity.
			primitiveList.Add(this.primitive.Clone());
			GC.KeepAlive(this);
			return primitiveList;
		}

		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				ushort hl_Flags = this.primitive.HL_Flags;
				GC.KeepAlive(this);
				return hl_Flags;
			}
			set
			{
				if (this.PrimitiveHL_Flags != value)
				{
					base.Backup();
					this.primitive.HL_Flags = value;
				}
				GC.KeepAlive(this);
			}
		}

		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get
			{
				ShadingSettings.AlphaTypes shadingAlphaType = this.primitive.ShadingAlphaType;
				GC.KeepAlive(this);
				return shadingAlphaType;
			}
			set
			{
				if (this.primitive.ShadingAlphaType != value)
				{
					base.Backup();
					this.primitive.ShadingAlphaType = value;
				}
				GC.KeepAlive(this);
			}
		}

		public virtual void Stretch(StretchArg arg)
		{
			// The as cast gives null when the surface is not a Viewport.
			ValleLia.Drawing.Viewport viewport = arg.DrawingSurface as ValleLia.Drawing.Viewport;
			// Stretch pipeline: outline points for this viewport, inside flags from the selection,
			// stretch codes from those flags; backup and the edit happen only when at least one
			// code results.
			PointArray cylinderSwellEdgePoints = this.GetCylinderSwellEdgePoints(viewport);
			bool[] indexOfInsideEdgePoints = arg.SelectRange.GetIndexOfInsideEdgePoints(cylinderSwellEdgePoints);
			Int32Collection stretchType = this.GetStretchType(viewport, indexOfInsideEdgePoints);
			if (stretchType.Count > 0)
			{
				base.Backup();
				this.CylinderSwellStretch(arg, cylinderSwellEdgePoints, stretchType);
			}
		}

		/// <summary>
		/// Holds all geometry and style; assigned in the constructor and afterwards only changed in
		/// place.
		/// </summary>
		private ValleLia.Primitives.CylinderSwell primitive;

		/// <summary>
		/// BasePoint selector, kept outside the primitive and therefore copied and serialized
		/// separately.
		/// </summary>
		private int arrangeBaseID;
	}
}
