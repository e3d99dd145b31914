/*
 * Wraps a primitive arc as a drawing entity: every property reads from or writes to the one
 * primitive's shape, and setters that change a value call base.Backup() before mutating.
 * StartAngle and EndAngle changes are routed through SweepAngle so the three stay consistent.
 * GetParameter and SetParameter expose the same properties by string name for linking and editing.
 * DeleteRangeCutEntity uses GetParameter to split the arc where a rectangle crosses it and to move
 * linked items onto the new pieces. Drawing, hidden-line, shading, search-point and tracker
 * builders all read from the same primitive.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// Arc entity whose geometry and pen state all live in the single primitive field, so Copy,
	/// Read and Write only forward to it after the base class has handled common data.
	/// </summary>
	[Serializable]
	public class Arc : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyRadiusOfCircle, IModifyAngle, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType
	{
		/// <summary>
		/// Assigned only in the constructor; Copy copies into this instance instead of replacing
		/// it.
		/// </summary>
		private ValleLia.Primitives.Arc primitive;

		public Arc()
		{
			primitive = new ValleLia.Primitives.Arc();
		}

		/// <summary>
		/// True when the arc is not in model space; UsedBaseFloor returns the opposite value.
		/// </summary>
		public bool PaperModel
		{
			get
			{
				return !base.IsModel;
			}
			set
			{
				if (this.PaperModel != value)
				{
					base.Backup();
					// Moving to paper maps the shape through the owning surface's matrix, then
					// scale, then offset, and binds it to the current layout. The layout is
					// assigned even when there is no surface.
					if (value)
					{
						IDrawingSurface drawingSurface = base.OwnerDrawingSurface;
						if (drawingSurface != null)
						{
							primitive.Shape *= drawingSurface.TransformMatrix;
							primitive.Shape *= drawingSurface.TransformScale;
							primitive.Shape.Move(drawingSurface.TransformOffset);
						}
						base.LayoutID = base.CurrentLayoutID;
					}
					else
					{
						Viewport viewport = base.CurrentViewport;
						if (viewport != null)
						{
							// Undoes a viewport's mapping in reverse order: remove the offset,
							// undo the rotation, then divide by the scale (scale 0.5 multiplies by
							// 2). With no current viewport nothing changes except the backup.
							primitive.Shape.Move(-viewport.TransformOffset);
							primitive.Shape *= viewport.TransformReverseMatrix;
							primitive.Shape *= 1.0 / viewport.Scale;
							base.LayoutID = 0u;
							base.ViewportName = viewport.Name;
						}
					}
				}
			}
		}

		public Math.Point Normal
		{
			get
			{
				return primitive.Shape.Normal;
			}
			set
			{
				// Equal values return without a backup; every setter in this class uses the same
				// guard.
				if (!(primitive.Shape.Normal == value))
				{
					base.Backup();
					primitive.Shape.Normal = value;
				}
			}
		}

		public Math.Point Vector
		{
			get
			{
				return primitive.Shape.Vector;
			}
			set
			{
				if (!(primitive.Shape.Vector == value))
				{
					base.Backup();
					primitive.Shape.Vector = value;
				}
			}
		}

		/// <summary>
		/// Read-only, so SetParameter has no case for it.
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				return primitive.Shape.YVector;
			}
		}

		public override short PenColor
		{
			get
			{
				return primitive.PenColor;
			}
			set
			{
				if (primitive.PenColor != value)
				{
					base.Backup();
					primitive.PenColor = value;
				}
			}
		}

		public override short PenWidth
		{
			get
			{
				return primitive.PenWidth;
			}
			set
			{
				if (primitive.PenWidth != value)
				{
					base.Backup();
					primitive.PenWidth = value;
				}
			}
		}

		public override short PenPattern
		{
			get
			{
				return primitive.PenPattern;
			}
			set
			{
				if (primitive.PenPattern != value)
				{
					base.Backup();
					primitive.PenPattern = value;
				}
			}
		}

		public override uint CGColor
		{
			get
			{
				return primitive.CGColor;
			}
			set
			{
				if (primitive.CGColor != value)
				{
					base.Backup();
					primitive.CGColor = value;
				}
			}
		}

		public override bool UsedBaseFloor
		{
			get
			{
				return base.IsModel;
			}
		}

		public double Length
		{
			get
			{
				return primitive.Shape.Length();
			}
		}

		/// <summary>
		/// Stored as a radius. The setter rounds the diameter first and then halves it, so 10.0
		/// stores a radius of 5.0.
		/// </summary>
		public double Diameter
		{
			get
			{
				return primitive.Shape.Radius * 2.0;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (Diameter != value)
				{
					base.Backup();
					primitive.Shape.Radius = value * 0.5;
				}
			}
		}

		public double Radius
		{
			get
			{
				return primitive.Shape.Radius;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (primitive.Shape.Radius != value)
				{
					base.Backup();
					primitive.Shape.Radius = value;
				}
			}
		}

		/// <summary>
		/// The getter normalizes through Angle.Revise360, so readers may see a different value from
		/// the stored start angle.
		/// </summary>
		public double StartAngle
		{
			get
			{
				return Angle.Revise360(primitive.Shape.StartAngle);
			}
			set
			{
				// Holds the end fixed while moving the start. With start 30 and sweep 60 (end 90),
				// setting 50 gives sweep 40, provided Angle.Revise leaves 50 as is.
				value = Calc.RoundEntity(value);
				if (primitive.Shape.StartAngle != value)
				{
					base.Backup();
					// Must be read before the start changes, because EndAngle is derived from the
					// start.
					double endAngle = EndAngle;
					primitive.Shape.StartAngle = Angle.Revise(value);
					EndAngle = endAngle;
				}
			}
		}

		public double SweepAngle
		{
			get
			{
				return primitive.Shape.SweepAngle;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (primitive.Shape.SweepAngle != value)
				{
					base.Backup();
					primitive.Shape.SweepAngle = value;
				}
			}
		}

		public double EndAngle
		{
			get
			{
				// Only sums above 360 are wrapped, so a full circle starting at 0 reports 360
				// rather than 0.
				double endAngle = StartAngle + SweepAngle;
				if (endAngle > 360.0)
				{
					return Angle.Revise360(endAngle);
				}
				return endAngle;
			}
			set
			{
				value = Calc.RoundEntity(value);
				// Out-of-range values are normalized first. If the end then lies before the start,
				// one turn is added so the sweep stays positive. Example: start 300 and end 30
				// give 30 + 360 − 300 = 90.
				double endAngle = value;
				if (value > 360.0 || value < 0.0)
				{
					endAngle = Angle.Revise360(value);
				}
				if (StartAngle > endAngle)
				{
					endAngle += 360.0;
				}
				SweepAngle = endAngle - StartAngle;
			}
		}

		public Math.Point StartPoint
		{
			get
			{
				return primitive.Shape.S;
			}
		}

		public Math.Point EndPoint
		{
			get
			{
				return primitive.Shape.E;
			}
		}

		/// <summary>
		/// Same point as CenterPoint. The property list exposes BasePoint, while parameter links
		/// use CenterPoint.
		/// </summary>
		public override Math.Point BasePoint
		{
			get
			{
				return primitive.Shape.Center;
			}
			set
			{
				if (!(BasePoint == value))
				{
					base.Backup();
					primitive.Shape.Center = value;
				}
			}
		}

		public Math.Point CenterPoint
		{
			get
			{
				return primitive.Shape.Center;
			}
			set
			{
				if (!(CenterPoint == value))
				{
					base.Backup();
					primitive.Shape.Center = value;
				}
			}
		}

		public Math.Point MiddlePoint
		{
			get
			{
				return primitive.Shape.Middle;
			}
		}

		/// <summary>
		/// Edge indices 0 to 3 give the right, top, left and bottom points of the shape.
		/// </summary>
		public Math.Point RightPoint
		{
			get
			{
				return primitive.Shape.get_Edge(0);
			}
		}

		public Math.Point TopPoint
		{
			get
			{
				return primitive.Shape.get_Edge(1);
			}
		}

		public Math.Point LeftPoint
		{
			get
			{
				return primitive.Shape.get_Edge(2);
			}
		}

		public Math.Point BottomPoint
		{
			get
			{
				return primitive.Shape.get_Edge(3);
			}
		}

		/// <summary>
		/// Backs the "OnLine[angle]" parameter in GetParameter; the angle in brackets is passed
		/// straight to the shape.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OnLineCircumPoint")]
		public Math.Point this[double angle]
		{
			get
			{
				return primitive.Shape.GetPointInCircumference(angle);
			}
		}

		/// <summary>
		/// After the arc is cut, moves links that pointed at this arc's named points onto the new
		/// piece that has a matching point. Each link name is resolved on this arc and compared
		/// within 0.0001 against each piece's start, middle and end points. The comparison also
		/// covers quadrant points inside the piece's sweep and the link's own bracketed angle.
		/// </summary>
		private void DeleteRangeChangeLinkedItem(List<Arc> entities)
		{
			List<uint> linkedIds = new List<uint>();
			StringCollection linkedNames = new StringCollection();
			base.GetLinkedItemParameters(linkedIds, linkedNames);
			int count = linkedIds.Count;
			for (int index = 0; index < count; index++)
			{
				uint linkedId = linkedIds[index];
				string linkedName = linkedNames[index];
				// Links with no name cannot be matched and are left as they are.
				if (string.IsNullOrEmpty(linkedName))
				{
					continue;
				}
				string value = null;
				// Skips names this arc cannot resolve, since there is no point to compare.
				if (!GetParameter(linkedName, ref value))
				{
					continue;
				}
				Math.Point linkedPoint = Math.Point.Parse(value);
				for (int entityIndex = 0; entityIndex < entities.Count; entityIndex++)
				{
					bool changed = false;
					Arc entity = entities[entityIndex];
					StringCollection candidates = new StringCollection();
					candidates.Add("StartPoint");
					candidates.Add("MiddlePoint");
					candidates.Add("EndPoint");
					if (entity.IsRangeAngle(0.0))
					{
						candidates.Add("OnLine[0.0]");
					}
					if (entity.IsRangeAngle(90.0))
					{
						candidates.Add("OnLine[90.0]");
					}
					if (entity.IsRangeAngle(180.0))
					{
						candidates.Add("OnLine[180.0]");
					}
					if (entity.IsRangeAngle(270.0))
					{
						candidates.Add("OnLine[270.0]");
					}
					if (entity.IsRangeAngle(360.0))
					{
						candidates.Add("OnLine[360.0]");
					}
					// Reuses the link's own angle, so a link at "OnLine[-90]" is tested at 270 on
					// each piece.
					double angle = StringConvert.GetParameterBracketToDouble(linkedName, 0);
					if (angle < 0.0)
					{
						angle += 360.0;
					}
					if (entity.IsRangeAngle(angle))
					{
						candidates.Add("OnLine[" + angle + "]");
					}
					foreach (string candidate in candidates)
					{
						if (!entity.GetParameter(candidate, ref value))
						{
							continue;
						}
						if (linkedPoint.IsNear(Math.Point.Parse(value), 0.0001))
						{
							base.ChangeLinkedItem(linkedName, entity.ID, candidate);
							changed = true;
							break;
						}
					}
					// A link moves to the first matching piece only. Center links that share its
					// linked ID follow it to the same piece.
					if (changed)
					{
						for (int i = 0; i < count; i++)
						{
							if (linkedId == linkedIds[i] && linkedNames[i] == "CenterPoint")
							{
								base.ChangeLinkedItem(linkedId, "CenterPoint", entity.ID, "CenterPoint");
							}
						}
						break;
					}
				}
			}
			// Afterwards, every CenterPoint link is pointed at the first piece, overriding the
			// per-link moves above.
			if (entities.Count > 0)
			{
				for (int index = 0; index < count; index++)
				{
					if (linkedNames[index] == "CenterPoint")
					{
						base.ChangeLinkedItem(linkedIds[index], "CenterPoint", entities[0].ID, "CenterPoint");
					}
				}
			}
		}

		/// <summary>
		/// Returns false unless the rectangle reports an intersection with the shape. Otherwise it
		/// cuts the arc at the crossing points and creates new Arcs for the kept pieces. When
		/// inside is true, pieces whose midpoint lies outside the rectangle are kept; when false,
		/// the inside pieces are kept.
		/// </summary>
		private bool DeleteRangeCutEntity(Math.Rectangle range, bool inside)
		{
			PointArray crossPoints = new PointArray();
			if (range.Intersect3D(primitive.Shape, crossPoints) != Math.Rectangle.ContainsRes.Intersects)
			{
				return false;
			}
			// Start and end are stored in ascending order so the crossing angles can be inserted
			// into a sorted list.
			List<double> angles = new List<double>();
			if (StartAngle < EndAngle)
			{
				angles.Add(StartAngle);
				angles.Add(EndAngle);
			}
			else
			{
				angles.Add(EndAngle);
				angles.Add(StartAngle);
			}
			ValleLia.Math.Arc shape = primitive.Shape;
			for (int index = 0; index < crossPoints.Count; index++)
			{
				Math.Point crossPoint = crossPoints[index];
				Math.Point rightVector = RightPoint - BasePoint;
				// The angle from the right vector does not say which side the crossing is on.
				// Testing the point at that angle chooses between angle and 360 − angle.
				double angle = Math.Point.Angle(crossPoint - BasePoint, rightVector);
				double crossAngle;
				if (shape.GetPointInCircumference(angle).IsNear(crossPoint))
				{
					crossAngle = angle;
				}
				else
				{
					crossAngle = 360.0 - angle;
				}
				// Insertion sort: each angle goes before the first larger value, and equal values
				// go after it.
				int insertIndex = 0;
				while (insertIndex < angles.Count && !(crossAngle < angles[insertIndex]))
				{
					insertIndex++;
				}
				angles.Insert(insertIndex, crossAngle);
			}
			List<Arc> createdArcs = new List<Arc>();
			for (int index = 0; index < angles.Count; index++)
			{
				// Each pair of neighbouring angles forms one piece, and the last piece wraps
				// around by 360. Example: start 0, end 90, crossing at 30 gives [0, 30, 90] and
				// pieces 0–30, 30–90 and 90–360.
				if (index < angles.Count - 1)
				{
					shape.StartAngle = angles[index];
					shape.SweepAngle = angles[index + 1] - shape.StartAngle;
				}
				else
				{
					shape.StartAngle = angles[index];
					shape.SweepAngle = angles[0] + 360.0 - shape.StartAngle;
				}
				// A piece that starts at EndAngle is the gap outside the arc (90–360 above) and is
				// skipped. For a wrapping arc with start 300 and end 30, the skipped piece is
				// 30–300.
				if (shape.StartAngle == EndAngle)
				{
					continue;
				}
				// Projects the piece's midpoint into the rectangle's plane and tests it strictly
				// between edge 2 and edge 0, so a midpoint exactly on the border counts as
				// outside.
				Matrix toPlane = Matrix.ToPlane(range.Normal, range.Vector);
				Math.Point middle = Plane.Project(range.Center, range.Normal, shape.Middle) * toPlane;
				Math.Point upperEdge = range.get_Edge(0) * toPlane;
				Math.Point lowerEdge = range.get_Edge(2) * toPlane;
				bool isInRange = upperEdge.X > middle.X && upperEdge.Y > middle.Y && lowerEdge.X < middle.X && lowerEdge.Y < middle.Y;
				if (isInRange != inside)
				{
					// The new piece inherits layout, layer, pen, CG color, base floor and viewport
					// from this arc.
					Arc arc = (Arc)base.CreateEntity(typeof(Arc));
					arc.LayoutID = base.LayoutID;
					arc.LayerID = this.LayerID;
					arc.PenColor = PenColor;
					arc.PenWidth = PenWidth;
					arc.PenPattern = PenPattern;
					arc.CGColor = CGColor;
					arc.BaseFloor = this.BaseFloor;
					arc.ViewportName = base.ViewportName;
					arc.Normal = shape.Normal;
					arc.Vector = shape.Vector;
					arc.BasePoint = shape.Center;
					arc.Radius = shape.Radius;
					arc.StartAngle = shape.StartAngle;
					// Passed through the EndAngle setter, so it is normalized against the start
					// just set.
					arc.EndAngle = shape.SweepAngle + shape.StartAngle;
					createdArcs.Add(arc);
				}
			}
			// Links are moved only after all pieces exist, so every candidate piece is available
			// for matching.
			DeleteRangeChangeLinkedItem(createdArcs);
			return true;
		}

		public bool IsRangeAngle(double angle)
		{
			return primitive.IsRangeAngle(angle);
		}

		public PointArray GetCrossPoint(Math.Point sp, Math.Point ep)
		{
			return primitive.Shape.GetCrossPoint(sp, ep);
		}

		/// <summary>
		/// Skips rounding, and backs up even when the radius is unchanged.
		/// </summary>
		public void SetRadiusWithoutRound(double radius)
		{
			base.Backup();
			primitive.Shape.Radius = radius;
		}

		/// <summary>
		/// Applies the rounding that the Radius setter would, to a radius set with
		/// SetRadiusWithoutRound.
		/// </summary>
		public void NormalizationRadius()
		{
			base.Backup();
			primitive.Shape.Radius = Calc.RoundEntity(primitive.Shape.Radius);
		}

		/// <summary>
		/// Skips rounding. The start moves with the end held fixed, as in StartAngle, and then the
		/// sweep is overwritten with the given value.
		/// </summary>
		public void SetAngleWithoutRound(double start, double sweep)
		{
			if (primitive.Shape.StartAngle != start || primitive.Shape.SweepAngle != sweep)
			{
				base.Backup();
				double endAngle = EndAngle;
				primitive.Shape.StartAngle = Angle.Revise(start);
				EndAngle = endAngle;
				primitive.Shape.SweepAngle = sweep;
			}
		}

		public override string EntityType
		{
			get
			{
				return "General.Arc.Arc";
			}
		}

		/// <summary>
		/// A new instance filled through Copy, so cloning and copying stay in step.
		/// </summary>
		public override DbEntity Clone()
		{
			Arc arc = new Arc();
			arc.Copy(this);
			return arc;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			Arc source = sourceEntity as Arc;
			if (source != null)
			{
				primitive.Copy(source.primitive);
			}
		}

		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			primitive.Read(reader, "");
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			primitive.Write(writer, "");
		}

		/// <summary>
		/// The base class is tried first. The name is reduced by StringConvert.GetParameterName, so
		/// "OnLine[45]" reaches the OnLine case and 45 is read from the brackets. Angles and
		/// lengths are rounded on output.
		/// </summary>
		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			switch (StringConvert.GetParameterName(name))
			{
				case "Normal":
					value = Normal.ToString();
					return true;
				case "Vector":
					value = Vector.ToString();
					return true;
				case "YVector":
					value = YVector.ToString();
					return true;
				case "PaperModel":
					value = PaperModel.ToString();
					return true;
				case "PenColor":
					value = PenColor.ToString();
					return true;
				case "PenWidth":
					value = PenWidth.ToString();
					return true;
				case "PenPattern":
					value = PenPattern.ToString();
					return true;
				case "CGColor":
					value = CGColor.ToString();
					return true;
				case "StartAngle":
					value = Calc.RoundEntity(StartAngle).ToString();
					return true;
				case "EndAngle":
					value = Calc.RoundEntity(EndAngle).ToString();
					return true;
				case "Diameter":
					value = Calc.RoundEntity(Diameter).ToString();
					return true;
				case "Radius":
					value = Calc.RoundEntity(Radius).ToString();
					return true;
				case "BasePoint":
					value = BasePoint.ToString();
					return true;
				case "CenterPoint":
					value = CenterPoint.ToString();
					return true;
				case "StartPoint":
					value = StartPoint.ToString();
					return true;
				case "EndPoint":
					value = EndPoint.ToString();
					return true;
				case "RightPoint":
					value = RightPoint.ToString();
					return true;
				case "TopPoint":
					value = TopPoint.ToString();
					return true;
				case "LeftPoint":
					value = LeftPoint.ToString();
					return true;
				case "BottomPoint":
					value = BottomPoint.ToString();
					return true;
				case "MiddlePoint":
					value = MiddlePoint.ToString();
					return true;
				case "OnLine":
					value = this[StringConvert.GetParameterBracketToDouble(name, 0)].ToString();
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Matches the raw name without reducing it. Vector, YVector and the computed points on the
		/// arc have no case here and return false.
		/// </summary>
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
			{
				return true;
			}
			switch (name)
			{
				case "PaperModel":
					PaperModel = StringConvert.ToBoolean(value);
					return true;
				case "Normal":
					Normal = Math.Point.Parse(value);
					return true;
				case "PenColor":
					PenColor = StringConvert.ToInt16(value);
					return true;
				case "PenWidth":
					PenWidth = StringConvert.ToInt16(value);
					return true;
				case "PenPattern":
					PenPattern = StringConvert.ToInt16(value);
					return true;
				case "CGColor":
					CGColor = StringConvert.ToUInt32(value);
					return true;
				case "StartAngle":
					StartAngle = StringConvert.ToDouble(value);
					return true;
				case "EndAngle":
					EndAngle = StringConvert.ToDouble(value);
					return true;
				case "Diameter":
					Diameter = StringConvert.ToDouble(value);
					return true;
				case "Radius":
					Radius = StringConvert.ToDouble(value);
					return true;
				case "BasePoint":
					BasePoint = Math.Point.Parse(value);
					return true;
				case "CenterPoint":
					CenterPoint = Math.Point.Parse(value);
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// errs may be null. Both checks always run, so both messages can be added.
		/// </summary>
		public override bool CheckParameters(StringCollection errs)
		{
			bool result = true;
			if (Radius <= 0.0)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}
			if (SweepAngle <= 0.0)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("開き角度に0以下の数値は指定できません");
				}
			}
			return result;
		}

		public override StringCollection GetParameterNamesOfParameterLink()
		{
			StringCollection names = base.GetParameterNamesOfParameterLink();
			names.Add("Common.PaperModel");
			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("Design.CGColor");
			names.Add("Shape.Diameter");
			names.Add("Shape.Radius");
			names.Add("Shape.StartAngle");
			names.Add("Shape.EndAngle");
			names.Add("Geometry.CenterPoint");
			return names;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection ids = base.GetPropertyIDs(arg);
			ids.Add("Common.PaperModel");
			ids.Add("Design.PenColor");
			ids.Add("Design.PenWidth");
			ids.Add("Design.PenPattern");
			ids.Add("Design.CGColor");
			ids.Add("Shape.Diameter");
			ids.Add("Shape.Radius");
			ids.Add("Shape.StartAngle");
			ids.Add("Shape.EndAngle");
			ids.Add("Geometry.BasePoint");
			ids.Add("Geometry.Normal");
			ids.Add("Geometry.Vector");
			return ids;
		}

		/// <summary>
		/// Only fills in a state when the base returned None; Normal and Vector are shown
		/// read-only.
		/// </summary>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState state = base.GetPropertyState(propertyID);
			if (state == DbEntity.PropertyState.None)
			{
				switch (propertyID)
				{
					case "Common.PaperModel":
					case "Design.PenColor":
					case "Design.PenWidth":
					case "Design.PenPattern":
					case "Design.CGColor":
					case "Shape.Diameter":
					case "Shape.Radius":
					case "Shape.StartAngle":
					case "Shape.EndAngle":
					case "Geometry.BasePoint":
						state = DbEntity.PropertyState.Normal;
						break;
					case "Geometry.Normal":
					case "Geometry.Vector":
						state = DbEntity.PropertyState.ReadOnly;
						break;
				}
			}
			return state;
		}

		public override System.Drawing.RectangleF GetDrawRange(IDrawingSurface drawingSurface)
		{
			return primitive.GetDrawRange(drawingSurface);
		}

		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}
			// In check mode a clone is drawn in the check color, so the stored pen color is left
			// unchanged.
			if (CheckMode)
			{
				Primitive checkPrimitive = primitive.Clone();
				checkPrimitive.SetPenColor(base.GetDisplayCheckColor());
				checkPrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			else
			{
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			// The center is mapped by matrix and scale only, not offset, and is added as an extra
			// search anchor.
			Math.Point center = CenterPoint;
			if (drawingSurface != null)
			{
				center *= drawingSurface.TransformMatrix;
				center *= drawingSurface.TransformScale;
			}
			drawEntity.AddSearchRange((System.Drawing.PointF)center);
			return drawEntity;
		}

		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints searchPoints = new SearchPoints();
			searchPoints.AddPoint("CenterPoint", CenterPoint, drawingSurface);
			searchPoints.AddPoint("StartPoint", StartPoint, drawingSurface);
			searchPoints.AddPoint("MiddlePoint", MiddlePoint, drawingSurface);
			searchPoints.AddPoint("EndPoint", EndPoint, drawingSurface);
			searchPoints.AddOnLine("OnLine", primitive.Shape, drawingSurface);
			return searchPoints;
		}

		/// <summary>
		/// drawingSurface is dereferenced, so it must not be null here.
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();
			Math.Point viewNormal = Normal * drawingSurface.TransformMatrix;
			// When the transformed normal has no depth component, two radius trackers are placed
			// at opposite ends of the in-view perpendicular direction. Otherwise a single tracker
			// sits at the middle point.
			if (Calc.IsNearZero(viewNormal.Z))
			{
				Math.Point direction = viewNormal.Vertical() * drawingSurface.TransformReverseMatrix;
				Math.Point leftPoint = CenterPoint - direction * Radius;
				Math.Point rightPoint = CenterPoint + direction * Radius;
				trackers.Add(base.CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPoint", leftPoint, CenterPoint, Normal, -direction, Radius, true, false));
				trackers.Add(base.CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPoint", rightPoint, CenterPoint, Normal, direction, Radius, true, false));
			}
			else
			{
				Math.Point direction = (MiddlePoint - BasePoint).UnitVector();
				trackers.Add(base.CreateModifyRadiusOfCircleTracker(drawingSurface, "MiddlePoint", MiddlePoint, BasePoint, Normal, direction, Radius));
			}
			trackers.Add(base.CreateModifyAngleTracker(drawingSurface, "StartPoint", StartPoint, BasePoint, Normal, (StartPoint - BasePoint).UnitVector(), 0.0));
			trackers.Add(base.CreateModifyAngleTracker(drawingSurface, "EndPoint", EndPoint, BasePoint, Normal, (EndPoint - BasePoint).UnitVector(), 0.0));
			trackers.Add(base.CreateRotateTracker(drawingSurface, BasePoint, base.GetRotateTrackerAngle(Normal, Vector, null)));
			trackers.Add(base.CreateMoveTracker(drawingSurface, BasePoint));
			return trackers;
		}

		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
		{
			HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, 0f);
			if (hiddenEntity == null)
			{
				return null;
			}
			primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			return hiddenEntity;
		}

		/// <summary>
		/// Returns null when the settings do not ask for lines. Settings are assumed to be
		/// ShadingCreateSettings, because the cast throws for any other type.
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingCreateSettings settings = (ShadingCreateSettings)shadingDocument.Settings;
			if (!settings.CreateLine)
			{
				return null;
			}
			ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
			{
				return null;
			}
			if (CheckMode)
			{
				Primitive checkPrimitive = primitive.Clone();
				checkPrimitive.SetCGColor(base.GetDisplayCheckColor());
				checkPrimitive.AddShadingItemsToShadingEntity(shadingEntity, settings);
			}
			else
			{
				primitive.AddShadingItemsToShadingEntity(shadingEntity, settings);
			}
			return shadingEntity;
		}

		public override Box GetBoundingBox()
		{
			return primitive.GetBoundingBox();
		}

		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			return clipBox.Intersects(primitive.Shape);
		}

		/// <summary>
		/// Arcs in different viewports never count as overlapping.
		/// </summary>
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			Arc other = dbEntity as Arc;
			if (other == null)
			{
				return false;
			}
			if (base.ViewportName != other.ViewportName)
			{
				return false;
			}
			ValleLia.Primitives.Arc ownPrimitive = primitive;
			ValleLia.Primitives.Arc otherPrimitive = other.primitive;
			// External arcs are compared at their external base point, using moved clones so the
			// stored primitives stay untouched.
			if (this.IsExternal)
			{
				ownPrimitive = (ValleLia.Primitives.Arc)ownPrimitive.Clone();
				ownPrimitive.Move(base.ExternalBasePoint);
			}
			if (other.IsExternal)
			{
				otherPrimitive = (ValleLia.Primitives.Arc)otherPrimitive.Clone();
				otherPrimitive.Move(other.ExternalBasePoint);
			}
			return ownPrimitive.IsNear(otherPrimitive, 0.001);
		}

		public virtual void Move(MoveArg arg)
		{
			base.Backup();
			primitive.Move(arg.MoveVector);
		}

		/// <summary>
		/// Rotate, Scale and Reverse all act about arg.BasePoint by moving it to the origin,
		/// applying the transform and moving back.
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			base.Backup();
			primitive.Move(-arg.BasePoint);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);
		}

		public virtual void Scale(ScaleArg arg)
		{
			base.Backup();
			primitive.Move(-arg.BasePoint);
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			base.Backup();
			primitive.Move(-arg.BasePoint);
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);
		}

		/// <summary>
		/// Returns false when both names are equal, before any backup. After that, Backup runs
		/// before the parameter lookups. The result is applied through the Radius setter (rounded)
		/// and the BasePoint setter.
		/// </summary>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			if (arg.BasePointName == arg.MovePointName)
			{
				return false;
			}
			base.Backup();
			string value = null;
			if (!GetParameter(arg.BasePointName, ref value))
			{
				return false;
			}
			Math.Point basePoint = Math.Point.Parse(value);
			if (!GetParameter(arg.MovePointName, ref value))
			{
				return false;
			}
			Math.Point movePoint = Math.Point.Parse(value);
			ValleLia.Math.Arc shape = primitive.Shape;
			if (!arg.MeasureMoveArc(ref shape, basePoint, movePoint))
			{
				return false;
			}
			Radius = shape.Radius;
			BasePoint = shape.Center;
			return true;
		}

		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();
			primitiveList.Add(primitive.Clone());
			return primitiveList;
		}

		/// <summary>
		/// Acts only for the middle and quadrant point names. Backup is called even for other
		/// names.
		/// </summary>
		public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
		{
			base.Backup();
			double radius = Calc.RoundEntity(arg.Radius);
			if (arg.Name == "MiddlePoint" || arg.Name == "TopPoint" || arg.Name == "BottomPoint" || arg.Name == "LeftPoint" || arg.Name == "RightPoint")
			{
				// Keeps the opposite point fixed by moving the center by the radius change along
				// arg.Vector, with its normal component removed using Math.Point.Valvavan. Growing
				// from 5 to 7 along (1,0,0) moves the center by 2.
				if (arg.IsBaseOppositePoint)
				{
					Math.Point offset = arg.Vector * (radius - primitive.Shape.Radius);
					offset -= primitive.Shape.Normal * Math.Point.Valvavan(primitive.Shape.Normal, offset);
					primitive.Shape.Center += offset;
				}
				primitive.Shape.Radius = radius;
			}
		}

		public virtual void ModifyAngle(ModifyAngleArg arg)
		{
			// Dragging the start by arg.Angle moves the start and shrinks the sweep by the same
			// amount, so a sweep of 90 dragged by 30 becomes 60. If wrapping leaves a sweep near
			// zero, a full 360 is used instead of an empty arc.
			if (arg.Name == "StartPoint")
			{
				double sweepAngle = Angle.Revise360(SweepAngle - arg.Angle);
				if (Calc.IsNearZero(sweepAngle))
				{
					sweepAngle = 360.0;
				}
				StartAngle = StartAngle + arg.Angle;
				SweepAngle = sweepAngle;
			}
			else if (arg.Name == "EndPoint")
			{
				// Dragging the end only changes the sweep. The same near-zero case becomes a full
				// circle.
				double sweepAngle = Angle.Revise360(SweepAngle + arg.Angle);
				if (Calc.IsNearZero(sweepAngle))
				{
					sweepAngle = 360.0;
				}
				SweepAngle = sweepAngle;
			}
		}

		/// <summary>
		/// Hidden-line flags stored on the primitive, with the same backup-on-change guard.
		/// </summary>
		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				return primitive.HL_Flags;
			}
			set
			{
				if (PrimitiveHL_Flags != value)
				{
					base.Backup();
					primitive.HL_Flags = value;
				}
			}
		}

		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get
			{
				return primitive.ShadingAlphaType;
			}
			set
			{
				if (primitive.ShadingAlphaType != value)
				{
					base.Backup();
					primitive.ShadingAlphaType = value;
				}
			}
		}
	}
}
