/*
 * Keeps a set of points as one drawing entity. The coordinates and pen settings live in an inner
 * primitive, and a shading color is stored on the entity itself. Each setter and geometry
 * operation calls Backup before it changes anything, and setters skip the change when the new
 * value equals the old one. Rotate, scale and reverse first move the points so the argument's base
 * point is at the origin, apply the change, then move them back. Named string parameters and
 * property IDs expose the same values to editing code. The primitive also produces the draw,
 * hidden, shading, search and tracker forms, and PaperModel converts every point between model and
 * paper coordinates.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	[Serializable]
	public class Points : CommonEntity, IMove, IRotate, IReverse, IScale, ICreatePrimitiveList, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType
	{
		/// <summary>
		/// Holds every point coordinate plus pen color, width, pattern, mark type, highlight flags
		/// and alpha type. It is created in the constructor, and Copy and SetPrimitive change its
		/// contents without replacing the object.
		/// </summary>
		private ValleLia.Primitives.Points primitive;

		/// <summary>
		/// The shading color is kept here rather than in the primitive. It is serialized under
		/// "CGColor", passed to the shading output, and must match for two entities to count as
		/// overlapping.
		/// </summary>
		private uint cgColor;

		public Points()
		{
			this.primitive = new ValleLia.Primitives.Points();
		}

		public override bool UsedBaseFloor
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// This is true exactly when PaperModel is false, since both read IsModel.
				return base.IsModel;
			}
		}

		public override short PenColor
		{
			get
			{
				return this.primitive.PenColor;
			}
			set
			{
				ValleLia.Primitives.Points points = this.primitive;
				short oldPenColor = points.PenColor;
				if (oldPenColor != value)
				{
					// Backup runs before the primitive changes, so the old value is what gets
					// saved; assigning the same value creates no backup.
					base.Backup();
					points.PenColor = value;
				}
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
				ValleLia.Primitives.Points points = this.primitive;
				short oldPenWidth = points.PenWidth;
				if (oldPenWidth != value)
				{
					base.Backup();
					points.PenWidth = value;
				}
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
				ValleLia.Primitives.Points points = this.primitive;
				short oldPenPattern = points.PenPattern;
				if (oldPenPattern != value)
				{
					base.Backup();
					points.PenPattern = value;
				}
			}
		}

		public override uint CGColor
		{
			get
			{
				return this.cgColor;
			}
			set
			{
				uint oldCgColor = this.cgColor;
				if (oldCgColor != value)
				{
					base.Backup();
					this.cgColor = value;
				}
			}
		}

		public int Count
		{
			get
			{
				ValleLia.Primitives.Points points = this.primitive;
				int count = points.Count;
				// KeepAlive keeps this entity reachable until the primitive call has returned.
				GC.KeepAlive(this);
				return count;
			}
		}

		public override ValleLia.Math.Point BasePoint
		{
			get
			{
				ValleLia.Primitives.Points points = this.primitive;
				ValleLia.Math.Point point = points.BasePoint;
				GC.KeepAlive(this);
				return point;
			}
			set
			{
				ValleLia.Primitives.Points points = this.primitive;
				ValleLia.Math.Point point = points.BasePoint;
				// Setting the base point moves the whole set by the difference. For example, a
				// base of (1,1) set to (4,5) moves every point by (3,4).
				if (point != value)
				{
					base.Backup();
					ValleLia.Math.Point point2 = point;
					ValleLia.Math.Point point3 = value - point2;
					points.Move(point3);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The index goes straight to GetPoint with no range check here; GetParameter reaches the
		/// same indexer through "PassPoint" names.
		/// </summary>
		[IndexerName("PassPoint")]
		public ValleLia.Math.Point this[int index]
		{
			get
			{
				ValleLia.Primitives.Points points = this.primitive;
				ValleLia.Math.Point point = points.GetPoint(index);
				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// Splits the set against a rectangle and returns true when it acted. Nothing happens
		/// unless ContainRange reports Intersect, meaning some points are in the range and some are
		/// not. Each point is kept or dropped by its side of the range. If none are kept, it
		/// returns true without creating anything. If some are kept and some dropped, it creates an
		/// entity from this one, clears its points and fills it with the kept ones. Otherwise it
		/// returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool DeleteRangeCutEntity(ValleLia.Math.Rectangle range, [MarshalAs(UnmanagedType.U1)] bool inside)
		{
			if (this.ContainRange(range) != ValleLia.Math.Rectangle.ContainsRes.Intersect)
			{
				return false;
			}
			// Edges 0 and 2 and each point are brought into the rectangle's plane with the same
			// matrix, so the inside test below is a 2D box check.
			ValleLia.Math.Matrix matrix = ValleLia.Math.Matrix.ToPlane(range.Normal, range.Vector);
			ValleLia.Math.Point point = range.get_Edge(0) * matrix;
			ValleLia.Math.Point point2 = range.get_Edge(2) * matrix;
			List<ValleLia.Math.Point> list = new List<ValleLia.Math.Point>();
			bool anyDropped = false;
			// The loop runs from the last point to the first, so the kept list and the new entity
			// hold the points in reverse order.
			int pointIndex = this.Count - 1;
			if (pointIndex >= 0)
			{
				double x = point.X;
				do
				{
					ValleLia.Primitives.Points points = this.primitive;
					ValleLia.Math.Point point3 = points.GetPoint(pointIndex);
					ValleLia.Math.Point point4 = point3 * matrix;
					bool keepIfInside = !inside;
					double x2 = point4.X;
					int insideRange = 0;
					// The bounds are strict: a point counts as inside only when edge 2 is below it
					// and edge 0 is above it on both X and Y. A point lying exactly on an edge
					// counts as outside.
					if (x > x2)
					{
						double y = point4.Y;
						if (point.Y > y && point2.X < x2 && point2.Y < y)
						{
							insideRange = 1;
						}
					}
					// Keeps the point when its inside state matches keepIfInside, e.g. inside=true and
					// the point is outside, so both sides are false.
					if (keepIfInside == (insideRange != 0))
					{
						list.Add(point3);
					}
					else
					{
						anyDropped = true;
					}
					pointIndex--;
				}
				while (pointIndex >= 0);
			}
			if (list.Count == 0)
			{
				GC.KeepAlive(this);
				return true;
			}
			if (list.Count > 0 && anyDropped)
			{
				Points points2 = (Points)base.CreateEntity(this);
				ValleLia.Primitives.Points points3 = points2.primitive;
				points3.Clear();
				IEnumerator<ValleLia.Math.Point> enumerator = list.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						ValleLia.Math.Point current = enumerator.Current;
						points3.Add(current);
					}
					while (enumerator.MoveNext());
				}
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Classifies the whole set from per-point Intersect3D results. The result is Contains when
		/// every point is contained, and Intersect when at least one point is contained or touching
		/// but not all are contained. For example, 2 contained and 1 outside of 3 gives Intersect.
		/// An empty set, or one where no point is contained or touching, gives NonIntersect.
		/// </summary>
		private ValleLia.Math.Rectangle.ContainsRes ContainRange(ValleLia.Math.Rectangle rect)
		{
			ValleLia.Math.Rectangle.ContainsRes result = ValleLia.Math.Rectangle.ContainsRes.NonIntersect;
			int containedCount = 0;
			int touchingCount = 0;
			int i = 0;
			if (0 < this.Count)
			{
				do
				{
					ValleLia.Primitives.Points points = this.primitive;
					ValleLia.Math.Point point = points.GetPoint(i);
					// A new PointArray is passed for each point; its contents are not read
					// afterwards.
					PointArray passPoints = new PointArray();
					ValleLia.Math.Rectangle.ContainsRes containsRes = rect.Intersect3D(point, passPoints);
					if (containsRes == ValleLia.Math.Rectangle.ContainsRes.Intersect)
					{
						touchingCount++;
					}
					else
					{
						if (containsRes == ValleLia.Math.Rectangle.ContainsRes.Contains)
						{
							containedCount++;
						}
					}
					i++;
				}
				while (i < this.Count);
			}
			if (this.Count > 0 && containedCount == this.Count)
			{
				result = ValleLia.Math.Rectangle.ContainsRes.Contains;
			}
			else
			{
				if (touchingCount <= 0 && containedCount <= 0)
				{
					if (containedCount == 0 && touchingCount == 0)
					{
						result = ValleLia.Math.Rectangle.ContainsRes.NonIntersect;
					}
				}
				else
				{
					result = ValleLia.Math.Rectangle.ContainsRes.Intersect;
				}
			}
			return result;
		}

		/// <summary>
		/// Reports and switches the paper/model state. Setting a new value converts every point in
		/// place before the layout fields change.
		/// </summary>
		public bool PaperModel
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isModel = base.IsModel;
				return !isModel;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (this.PaperModel != value)
				{
					base.Backup();
					if (value)
					{
						// Model to paper: each point is multiplied by the surface matrix, then by
						// its scale, then the offset is added. With an identity matrix, scale 2
						// and offset (10,0), the point (1,1) becomes (2,2) and then (12,2).
						IDrawingSurface ownerDrawingSurface = base.OwnerDrawingSurface;
						if (ownerDrawingSurface != null)
						{
							int i = 0;
							if (0 < this.Count)
							{
								do
								{
									ValleLia.Primitives.Points points = this.primitive;
									ValleLia.Math.Point point = points.GetPoint(i);
									ValleLia.Math.Matrix transformMatrix = ownerDrawingSurface.TransformMatrix;
									point.op_MultiplicationAssignment(transformMatrix);
									point.op_MultiplicationAssignment(ownerDrawingSurface.TransformScale);
									ValleLia.Math.Point transformOffset = ownerDrawingSurface.TransformOffset;
									point.op_AdditionAssignment(transformOffset);
									points.SetAt(i, point);
									i++;
								}
								while (i < this.Count);
							}
						}
						// The layout ID is assigned even when there is no drawing surface and so
						// no point was converted.
						base.LayoutID = base.CurrentLayoutID;
					}
					else
					{
						// Paper to model runs the steps in reverse order: subtract the offset,
						// apply the reverse matrix, then divide by the scale. With offset (10,0),
						// scale 2 and an identity matrix, the point (12,2) becomes (2,2) and then
						// (1,1). Without a current viewport, only the backup takes effect.
						Viewport currentViewport = base.CurrentViewport;
						if (currentViewport != null)
						{
							int j = 0;
							if (0 < this.Count)
							{
								do
								{
									ValleLia.Primitives.Points points = this.primitive;
									ValleLia.Math.Point point = points.GetPoint(j);
									point.op_AdditionAssignment(-currentViewport.TransformOffset);
									ValleLia.Math.Matrix transformReverseMatrix = currentViewport.TransformReverseMatrix;
									point.op_MultiplicationAssignment(transformReverseMatrix);
									point.op_MultiplicationAssignment(1.0 / currentViewport.Scale);
									points.SetAt(j, point);
									j++;
								}
								while (j < this.Count);
							}
							// Layout ID 0 together with the viewport's name records which viewport
							// the model points came from.
							base.LayoutID = 0u;
							base.ViewportName = currentViewport.Name;
						}
					}
				}
			}
		}

		public PointMark.Type Type
		{
			get
			{
				ValleLia.Primitives.Points points = this.primitive;
				return points.Type;
			}
			set
			{
				ValleLia.Primitives.Points points = this.primitive;
				PointMark.Type type = points.Type;
				if (type != value)
				{
					base.Backup();
					points.Type = value;
				}
			}
		}

		public override string EntityType
		{
			get
			{
				return "General.Points.Points";
			}
		}

		/// <summary>
		/// The load is the number of points, so larger sets report a larger load.
		/// </summary>
		public override int LoadFactor
		{
			get
			{
				return this.Count;
			}
		}

		public override bool UseIntersectsInIsSearchPoint
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return true;
			}
		}

		public override DbEntity Clone()
		{
			Points points = new Points();
			points.Copy(this);
			return points;
		}

		/// <summary>
		/// The base data is always copied. The points and shading color are copied only when the
		/// source is also a Points entity, and the primitive receives the source's contents rather
		/// than sharing its object.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			Points points = sourceEntity as Points;
			if (points != null)
			{
				ValleLia.Primitives.Points points2 = this.primitive;
				ValleLia.Primitives.Points points3 = points.primitive;
				points2.Copy(points3);
				this.cgColor = points.cgColor;
			}
		}

		/// <summary>
		/// Reads the primitive's fields with an empty key prefix and then the color under
		/// "CGColor", matching the keys that Write uses.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			ValleLia.Primitives.Points points = this.primitive;
			points.Read(reader, "");
			reader.ReadUInt32("CGColor", ref this.cgColor);
			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			ValleLia.Primitives.Points points = this.primitive;
			points.Write(writer, "");
			writer.WriteUInt32("CGColor", this.cgColor);
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			if (name == "PaperModel")
			{
				bool paperModel = this.PaperModel;
				value = paperModel.ToString();
			}
			else if (name == "PointType")
			{
				PointMark.Type type = this.Type;
				value = type.ToString();
			}
			else if (name == "PenColor")
			{
				short colorValue = this.PenColor;
				value = colorValue.ToString();
			}
			else if (name == "PenWidth")
			{
				short widthValue = this.PenWidth;
				value = widthValue.ToString();
			}
			else if (name == "PenPattern")
			{
				short patternValue = this.PenPattern;
				value = patternValue.ToString();
			}
			else if (name == "CGColor")
			{
				uint cgColorValue = this.CGColor;
				value = cgColorValue.ToString();
			}
			else if (name == "BasePoint")
			{
				ValleLia.Math.Point point2 = this.BasePoint;
				value = point2.ToString();
			}
			else if (name == "PrimitiveCount")
			{
				int count = this.Count;
				value = count.ToString();
			}
			else if (StringConvert.GetParameterName(name) == "PassPoint")
			{
				int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(name, 0);
				ValleLia.Math.Point point = this[parameterParenthesisToInt];
				value = point.ToString();
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
			{
				return true;
			}
			if (name == "PaperModel")
			{
				bool paperModel = StringConvert.ToBoolean(value);
				this.PaperModel = paperModel;
			}
			else if (name == "PointType")
			{
				PointMark.Type type = StringConvert.ToEnum<PointMark.Type>(value);
				this.Type = type;
			}
			else if (name == "PenColor")
			{
				// The text is parsed as an unsigned 16-bit value and then cast, so in an unchecked
				// context values above 32767 wrap to negative; for example, 65535 becomes -1.
				ushort rawColor = StringConvert.ToUInt16(value);
				short penColor = (short)rawColor;
				this.PenColor = penColor;
			}
			else if (name == "PenWidth")
			{
				ushort rawWidth = StringConvert.ToUInt16(value);
				short penWidth = (short)rawWidth;
				this.PenWidth = penWidth;
			}
			else if (name == "PenPattern")
			{
				ushort rawPattern = StringConvert.ToUInt16(value);
				short penPattern = (short)rawPattern;
				this.PenPattern = penPattern;
			}
			else if (name == "CGColor")
			{
				uint cgcolor = StringConvert.ToUInt32(value);
				this.CGColor = cgcolor;
			}
			else if (name == "BasePoint")
			{
				ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
				this.BasePoint = point;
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
			return this.Count > 0;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection propertyIDs = base.GetPropertyIDs(arg);
			propertyIDs.Add("Common.PaperModel");
			propertyIDs.Add("Design.PenColor");
			propertyIDs.Add("Design.PenWidth");
			propertyIDs.Add("Design.PenPattern");
			propertyIDs.Add("Design.CGColor");
			propertyIDs.Add("Shape.PointType");
			propertyIDs.Add("Geometry.BasePoint");
			propertyIDs.Add("Geometry.PrimitiveCount");
			GC.KeepAlive(this);
			return propertyIDs;
		}

		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState propertyState = base.GetPropertyState(propertyID);
			if (propertyState == DbEntity.PropertyState.None)
			{
				if (!(propertyID == "Common.PaperModel"))
				{
					if (!(propertyID == "Design.PenColor"))
					{
						if (!(propertyID == "Design.PenWidth"))
						{
							if (!(propertyID == "Design.PenPattern"))
							{
								if (!(propertyID == "Design.CGColor"))
								{
									if (!(propertyID == "Shape.PointType"))
									{
										if (!(propertyID == "Geometry.BasePoint"))
										{
											if (propertyID == "Geometry.PrimitiveCount")
											{
												propertyState = DbEntity.PropertyState.ReadOnly;
											}
										}
										else
										{
											propertyState = DbEntity.PropertyState.Normal;
										}
									}
									else
									{
										propertyState = DbEntity.PropertyState.Normal;
									}
								}
								else
								{
									propertyState = DbEntity.PropertyState.Normal;
								}
							}
							else
							{
								propertyState = DbEntity.PropertyState.Normal;
							}
						}
						else
						{
							propertyState = DbEntity.PropertyState.Normal;
						}
					}
					else
					{
						propertyState = DbEntity.PropertyState.Normal;
					}
				}
				else
				{
					propertyState = DbEntity.PropertyState.Normal;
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
			drawEntity.DisableMinimumCheck = true;
			// Check mode draws a clone colored with the check color, so the stored pen color is
			// not touched.
			if (this.CheckMode)
			{
				ValleLia.Primitives.Points points = (ValleLia.Primitives.Points)this.primitive.Clone();
				Color displayCheckColor = base.GetDisplayCheckColor();
				points.SetPenColor(displayCheckColor);
				points.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			else
			{
				this.primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			GC.KeepAlive(this);
			return drawEntity;
		}

		/// <summary>
		/// Adds one search point per point, named by PrmName.get_PassPoints with the point's index.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints searchPoints = new SearchPoints();
			int pointCount = this.Count;
			int i = 0;
			if (0 < pointCount)
			{
				do
				{
					ValleLia.Math.Point point = this[i];
					searchPoints.AddPoint(PrmName.get_PassPoints(i), point, drawingSurface);
					i++;
				}
				while (i < pointCount);
			}
			GC.KeepAlive(this);
			return searchPoints;
		}

		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();
			ValleLia.Primitives.Points points = this.primitive;
			ValleLia.Math.Point point = points.BasePoint;
			// Both the rotate tracker and the move tracker are placed at the primitive's base
			// point; 90.0 is passed to the rotate tracker.
			Tracker tracker = base.CreateRotateTracker(drawingSurface, point, 90.0);
			trackers.Add(tracker);
			ValleLia.Math.Point point2 = points.BasePoint;
			Tracker tracker2 = base.CreateMoveTracker(drawingSurface, point2);
			trackers.Add(tracker2);
			GC.KeepAlive(this);
			return trackers;
		}

		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
		{
			HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, 0f);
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
			// Check mode shades a clone with the check color set as its shading color. Otherwise
			// the primitive is shaded with the entity's stored CG color.
			if (this.CheckMode)
			{
				ValleLia.Primitives.Points points = (ValleLia.Primitives.Points)this.primitive.Clone();
				Color displayCheckColor = base.GetDisplayCheckColor();
				points.SetCGColor(displayCheckColor);
				ShadingCreateSettings settings = (ShadingCreateSettings)shadingDocument.Settings;
				points.AddShadingItemsToShadingEntity(shadingEntity, settings);
			}
			else
			{
				ShadingSettings settings2 = shadingDocument.Settings;
				uint cItem = this.CGColor;
				this.primitive.AddShadingItemsToCubePoint(shadingEntity, (ShadingCreateSettings)settings2, cItem);
			}
			GC.KeepAlive(this);
			return shadingEntity;
		}

		public override ValleLia.Math.Box GetBoundingBox()
		{
			ValleLia.Primitives.Points points = this.primitive;
			ValleLia.Math.Box boundingBox = points.GetBoundingBox();
			GC.KeepAlive(this);
			return boundingBox;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// Returns true at the first point inside the clip box; an empty set returns false.
			int i = 0;
			if (0 < this.Count)
			{
				do
				{
					ValleLia.Primitives.Points points = this.primitive;
					ValleLia.Math.Point point = points.GetPoint(i);
					if (clipBox.Intersects(point))
					{
						return true;
					}
					i++;
				}
				while (i < this.Count);
			}
			GC.KeepAlive(this);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			Points points = dbEntity as Points;
			if (points == null)
			{
				return false;
			}
			string viewportName = base.ViewportName;
			string viewportName2 = points.ViewportName;
			if (!(viewportName == viewportName2))
			{
				GC.KeepAlive(this);
				return false;
			}
			uint thisColor = this.cgColor;
			uint otherColor = points.cgColor;
			if (thisColor != otherColor)
			{
				return false;
			}
			ValleLia.Primitives.Points points2 = this.primitive;
			ValleLia.Primitives.Points points3 = points.primitive;
			if (base.IsExternal)
			{
				points2 = (ValleLia.Primitives.Points)points2.Clone();
				ValleLia.Math.Point externalBasePoint = this.ExternalBasePoint;
				points2.Move(externalBasePoint);
			}
			if (points.IsExternal)
			{
				points3 = (ValleLia.Primitives.Points)points3.Clone();
				ValleLia.Math.Point externalBasePoint2 = points.ExternalBasePoint;
				points3.Move(externalBasePoint2);
			}
			if (!points2.IsNear(points3, 0.001))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The single reference point is the bounding-box center, shifted by the external base
		/// point when the entity is external.
		/// </summary>
		public override PointArray GetBasePointForOverlapEntity()
		{
			PointArray pointArray = new PointArray();
			ValleLia.Math.Box boundingBox = this.GetBoundingBox();
			ValleLia.Math.Point center = boundingBox.Center;
			pointArray.Add(center);
			if (base.IsExternal)
			{
				ValleLia.Math.Point externalBasePoint = this.ExternalBasePoint;
				pointArray.Move(externalBasePoint);
			}
			GC.KeepAlive(this);
			return pointArray;
		}

		public virtual void Move(MoveArg arg)
		{
			base.Backup();
			ValleLia.Primitives.Points points = this.primitive;
			points.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Moving by the negated base point, transforming, and then moving back makes the base
		/// point the fixed center. For example, a point sitting at the base point ends where it
		/// began.
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			base.Backup();
			ValleLia.Math.Point point = -arg.BasePoint;
			this.primitive.Move(point);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual void Scale(ScaleArg arg)
		{
			base.Backup();
			ValleLia.Math.Point point = -arg.BasePoint;
			this.primitive.Move(point);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			base.Backup();
			ValleLia.Math.Point point = -arg.BasePoint;
			this.primitive.Move(point);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();
			primitiveList.Add(this.primitive.Clone());
			GC.KeepAlive(this);
			return primitiveList;
		}

		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				ushort hL_Flags = this.primitive.HL_Flags;
				GC.KeepAlive(this);
				return hL_Flags;
			}
			set
			{
				// Compares against the current flags so the backup happens only when they actually
				// change.
				ushort primitiveHL_Flags = this.PrimitiveHL_Flags;
				if (primitiveHL_Flags != value)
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
				ShadingSettings.AlphaTypes shadingAlphaType = this.primitive.ShadingAlphaType;
				if (shadingAlphaType != value)
				{
					base.Backup();
					this.primitive.ShadingAlphaType = value;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Appends the location of each Point primitive in the list and skips every other primitive
		/// type. A null or empty list does nothing. Any non-empty list creates a backup, even if it
		/// holds no Point.
		/// </summary>
		public void AddPrimitive(PrimitiveList list)
		{
			if (list != null && list.Count != 0)
			{
				base.Backup();
				int i = 0;
				if (0 < list.Count)
				{
					do
					{
						Primitive primitive = list[i];
						ValleLia.Primitives.Point point = primitive as ValleLia.Primitives.Point;
						if (point != null)
						{
							this.primitive.Add(point.Location);
						}
						i++;
					}
					while (i < list.Count);
				}
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Appends each given point after those already held, in the source's order. A null or
		/// empty source does nothing and creates no backup.
		/// </summary>
		public void SetPrimitive(ValleLia.Primitives.Points lines)
		{
			if (lines != null && lines.Count != 0)
			{
				base.Backup();
				int i = 0;
				if (0 < lines.Count)
				{
					do
					{
						ValleLia.Math.Point point = lines.GetPoint(i);
						this.primitive.Add(point);
						i++;
					}
					while (i < lines.Count);
				}
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}
	}
}
