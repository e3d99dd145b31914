/*
 * Wraps a geometric circle primitive as a drawing entity that can be edited, saved, drawn,
 * hatched, shaded and trimmed. Almost every property reads from or writes to the single
 * `primitive` field and its `Shape`. Each setter calls `Backup` only when the value really
 * changes. String-named parameters (`GetParameter`, `SetParameter`) route through the same
 * properties, so rounding and backup rules apply there too. Move, rotate, scale and reverse shift
 * the primitive to the argument's base point, transform it, and shift it back. A range delete cuts
 * the circle into `Arc` entities at its crossings with a rectangle, then re-points linked items at
 * the matching arcs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Primitives;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	[Serializable]
	public class Circle : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyRadiusOfCircle, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType
	{
		/// <summary>
		/// Holds all geometry and style state for this entity. Clone, Copy, Read and Write all act
		/// on it, so no other field needs to be kept in step.
		/// </summary>
		private ValleLia.Primitives.Circle primitive;

		public Circle()
			:base()
		{
			this.primitive = new ValleLia.Primitives.Circle();
		}

		/// <summary>
		/// True when the entity is not a model entity. Setting it converts the shape between model
		/// space and paper space.
		/// </summary>
		public bool PaperModel
		{
			get
			{
				return this.IsModel == false;
			}
			set
			{
				if(this.PaperModel != value)
				{
					this.Backup();
					// To paper: apply the surface's matrix, then its scale, then its offset, and
					// take the current layout's ID.
					if(value == true)
					{
						IDrawingSurface drawingSurface = this.OwnerDrawingSurface;
						if(drawingSurface != null)
						{
							this.primitive.Shape *= drawingSurface.TransformMatrix;
							this.primitive.Shape *= drawingSurface.TransformScale;
							ValleLia.Math.Point offset = drawingSurface.TransformOffset;
							this.primitive.Shape.Move(offset);
						}
						this.LayoutID = this.CurrentLayoutID;
					}
					else
					{
						// To model: undo the paper transform in reverse order (subtract the
						// offset, apply the reverse matrix, divide by the scale), clear LayoutID
						// to 0 and record the viewport name. With no current viewport, only the
						// `Backup` happens.
						Viewport currentViewport = this.CurrentViewport;

						if(currentViewport != null)
						{
							ValleLia.Math.Point move = -currentViewport.TransformOffset;
							this.primitive.Shape.Move(move);
							Matrix matrix = currentViewport.TransformReverseMatrix;
							this.primitive.Shape *= matrix;
							this.primitive.Shape *= 1.0 / currentViewport.Scale;

							this.LayoutID = 0;
							this.ViewportName = currentViewport.Name;
						}
					}
				}
			}
		}

		public ValleLia.Math.Point Normal
		{
			get
			{
				return this.primitive.Shape.Normal;
			}
			set
			{
				if(this.primitive.Shape.Normal != value)
				{
					this.Backup();
					this.primitive.Shape.Normal = value;
				}
			}
		}

		public ValleLia.Math.Point Vector
		{
			get
			{
				return this.primitive.Shape.Vector;
			}
			set
			{
				if(this.primitive.Shape.Vector != value)
				{
					this.Backup();
					this.primitive.Shape.Vector = value;
				}
			}
		}

		public ValleLia.Math.Point YVector
		{
			get
			{
				return this.primitive.Shape.YVector;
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
				if(this.primitive.PenColor != value)
				{
					this.Backup();
					this.primitive.PenColor = value;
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
				if(this.primitive.PenWidth != value)
				{
					this.Backup();
					this.primitive.PenWidth = value;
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
				if(this.primitive.PenPattern != value)
				{
					this.Backup();
					this.primitive.PenPattern = value;
				}
			}
		}

		/// <summary>
		/// Changing the style also resets the pitch to that style's own pitch, so an earlier custom
		/// pitch is dropped.
		/// </summary>
		public override short HatchStyle
		{
			get
			{
				return this.primitive.HatchStyle;
			}
			set
			{
				if(this.primitive.HatchStyle != value)
				{
					this.Backup();
					this.primitive.HatchStyle = value;

					short hatchStyle = this.primitive.HatchStyle;
					float hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
					this.primitive.HatchPitch = hatchPitch;
				}
			}
		}

		/// <summary>
		/// Reads as the type of the current style ID. Writing picks the style ID nearest to the
		/// given type and the current effective pitch.
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				short hatchStyle = this.primitive.HatchStyle;
				short hatchStyleType = Application.HatchStyles.GetHatchStyleType(hatchStyle);
				return hatchStyleType;
			}
			set
			{
				short nearID = Application.HatchStyles.GetNearID(value, this.HatchPitch);
				if(this.primitive.HatchStyle != nearID)
				{
					this.Backup();
					this.primitive.HatchStyle = nearID;

					ValleLia.Primitives.Circle circle = this.primitive;
					short hatchStyle = circle.HatchStyle;
					// A stored pitch below 0.1 counts as unset. If the new style is a real one (ID
					// above 0), the style's pitch is filled in so the getter and the stored value
					// agree.
					if(hatchStyle > 0 && circle.HatchPitch < 0.1f)
					{
						float hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
						this.primitive.HatchPitch = hatchPitch;
					}
				}
			}
		}

		/// <summary>
		/// A stored pitch below 0.1 reads as the default pitch of the current style. Writes below
		/// 0.1 are ignored.
		/// </summary>
		public override float HatchPitch
		{
			get
			{
				ValleLia.Primitives.Circle circle = this.primitive;

				float hatchPitch = circle.HatchPitch;
				if(hatchPitch < 0.1f)
				{
					short hatchStyle = circle.HatchStyle;
					hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
				}
				return hatchPitch;
			}
			set
			{
				if(this.primitive.HatchPitch != value)
				{
					if(value >= 0.1f)
					{
						this.Backup();
						this.primitive.HatchPitch = value;
						// Runs after the new pitch is stored. `HatchStyleType` is still derived
						// from the old style ID, while `HatchPitch` now returns the new value. For
						// example, typing pitch 2.0 keeps the type and moves to the style ID
						// nearest that type at 2.0.
						this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
					}
				}
			}
		}

		/// <summary>
		/// A stored width of 0 reads as 1, and setting 0 is ignored, so callers never see a zero
		/// width.
		/// </summary>
		public override short HatchWidth
		{
			get
			{
				short hatchWidth = this.primitive.HatchWidth;
				return (hatchWidth == 0 ? (short)1 : hatchWidth);
			}
			set
			{
				if(this.primitive.HatchWidth != value)
				{
					if(value != 0)
					{
						this.Backup();
						this.primitive.HatchWidth = value;
					}
				}
			}
		}

		public override PaintFlags Paint
		{
			get
			{
				return this.primitive.Paint;
			}
			set
			{
				if(this.primitive.Paint != value)
				{
					this.Backup();
					this.primitive.Paint = value;
				}
			}
		}

		public override bool AlwaysPaint
		{
			get
			{
				return this.primitive.AlwaysPaint;
			}
			set
			{
				if(this.primitive.AlwaysPaint != value)
				{
					this.Backup();
					this.primitive.AlwaysPaint = value;
				}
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
				if(this.primitive.CGColor != value)
				{
					this.Backup();
					this.primitive.CGColor = value;
				}
			}
		}

		public override bool UsedBaseFloor
		{
			get
			{
				return this.IsModel;
			}
		}

		/// <summary>
		/// Derived from the radius. Setting rounds first with `Calc.RoundEntity`, then halves: a
		/// value of 10 stores radius 5.
		/// </summary>
		public double Diameter
		{
			get
			{
				return (this.primitive.Shape.Radius * 2.0);
			}
			set
			{
				value = Calc.RoundEntity(value);
				if(this.Diameter != value)
				{
					this.Backup();
					this.primitive.Shape.Radius = value * 0.5;
				}
			}
		}

		/// <summary>
		/// Rounded with `Calc.RoundEntity` before comparing, so a value that rounds to the current
		/// radius causes no backup. `SetRadiusWithoutRound` skips this rounding.
		/// </summary>
		public double Radius
		{
			get
			{
				return this.primitive.Shape.Radius;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if(this.primitive.Shape.Radius != value)
				{
					this.Backup();
					this.primitive.Shape.Radius = value;
				}
			}
		}

		/// <summary>
		/// `BasePoint` and `CenterPoint` both read and write the same circle center.
		/// </summary>
		public override ValleLia.Math.Point BasePoint
		{
			get
			{
				return this.primitive.Shape.Center;
			}
			set
			{
				if(this.primitive.Shape.Center != value)
				{
					this.Backup();
					this.primitive.Shape.Center = value;
				}
			}
		}

		public ValleLia.Math.Point CenterPoint
		{
			get
			{
				return this.primitive.Shape.Center;
			}
			set
			{
				if(this.CenterPoint != value)
				{
					this.Backup();
					this.primitive.Shape.Center = value;
				}
			}
		}

		/// <summary>
		/// The four quadrant points come from `Shape.get_Edge` with indices 0 to 3: right, top,
		/// left, bottom.
		/// </summary>
		public ValleLia.Math.Point RightPoint
		{
			get
			{
				return this.primitive.Shape.get_Edge(0);
			}
		}

		public ValleLia.Math.Point TopPoint
		{
			get
			{
				return this.primitive.Shape.get_Edge(1);
			}
		}

		public ValleLia.Math.Point LeftPoint
		{
			get
			{
				return this.primitive.Shape.get_Edge(2);
			}
		}

		public ValleLia.Math.Point BottomPoint
		{
			get
			{
				return this.primitive.Shape.get_Edge(3);
			}
		}

		/// <summary>
		/// Each diagonal point is 45 degrees past one quadrant point. If `RightPoint` lies at 0
		/// degrees, this returns the circumference point at 45.
		/// </summary>
		public ValleLia.Math.Point RightTopPoint
		{
			get
			{
				double angle = this.primitive.Shape.GetAngle(this.RightPoint) + 45.0;
				return this.primitive.Shape.GetPointInCircumference(angle);
			}
		}

		public ValleLia.Math.Point LeftTopPoint
		{
			get
			{
				double angle = this.primitive.Shape.GetAngle(this.TopPoint) + 45.0;
				return this.primitive.Shape.GetPointInCircumference(angle);
			}
		}

		public ValleLia.Math.Point LeftBottomPoint
		{
			get
			{
				double angle = this.primitive.Shape.GetAngle(this.LeftPoint) + 45.0;
				return this.primitive.Shape.GetPointInCircumference(angle);
			}
		}

		public ValleLia.Math.Point RightBottomPoint
		{
			get
			{
				double angle = this.primitive.Shape.GetAngle(this.BottomPoint) + 45.0;
				return this.primitive.Shape.GetPointInCircumference(angle);
			}
		}

		/// <summary>
		/// Gives the point on the circumference at `angle`. `GetParameter` answers `OnLine[angle]`
		/// names with it.
		/// </summary>
		[IndexerName("OnLineCircumPoint")]
		public ValleLia.Math.Point this[double angle]
		{
			get
			{
				return this.primitive.Shape.GetPointInCircumference(angle);
			}
		}

		/// <summary>
		/// Builds the convert-to-3D tracker. It returns null for paper entities, and also when the
		/// normal, after the surface matrix, lies near the XY plane. The info string carries the
		/// base point and the untransformed vector.
		/// </summary>
		private Tracker CreateConvertTo3DTracker(IDrawingSurface drawingSurface, ValleLia.Math.Point basePoint, ValleLia.Math.Point vector)
		{
			if(this.IsModel == false)
			{
				return null;
			}
			Tracker tracker;

            ValleLia.Math.Point normal = vector;
            if (drawingSurface != null)
            {
                Matrix matrix = drawingSurface.TransformMatrix;
                normal *= matrix;
            }
            if (normal.IsNearXY() == true)
            {
                return null;
            }
            string trackerInfo = String.Format("TrackerInfo|{0}|{1}", basePoint, vector);

			tracker = this.CreateBasicTracker(
				drawingSurface, 
				basePoint, 
				"Cmd.General.ConvertTo3D.Circle",
				trackerInfo); 
			if(tracker == null)
			{
				return null;
			}
			tracker.ClientColorNo = SystemColorNo.ConstructionLine;
			tracker.Type = TrackerType.Line;
			tracker.CursorName = "Modify";
			tracker.Mode = TrackerMode.OpenLoop;
			return tracker;
		}

		/// <summary>
		/// After a range delete, re-targets this circle's linked items to the new arcs. For each
		/// linked name, it reads this circle's point for that name and looks for an arc parameter
		/// at the same spot within 0.0001.
		/// </summary>
		private void DeleteRangeChangeLinkedItem(List<Arc> entities)
		{
			List<UInt32> ids = new List<uint>();
			StringCollection names = new StringCollection();
			this.GetLinkedItemParameters(ids, names);
			int count = ids.Count;
			ValleLia.Math.Point point;
			Arc entity;
			StringCollection collection;
			int ii, jj, ll;

			for(ii = 0; ii < count; ii++)
			{
				UInt32 id = ids[ii];
				string name = names[ii];
				if(String.IsNullOrEmpty(name) == false)
				{
					string value = null;
					if(this.GetParameter(name, ref value))
					{
						ValleLia.Math.Point position = ValleLia.Math.Point.Parse(value);
						int entityCount = entities.Count;
						for(jj = 0; jj < entityCount; jj++)
						{
							bool isFind = false;
							entity = entities[jj];
							
							// Candidate names for each arc: start, middle and end, plus `OnLine`
							// at each quadrant angle the arc covers. The link's own bracketed
							// angle is added as well, with a negative angle moved into range (e.g.
							// -90 becomes 270).
							collection = new StringCollection();
							collection.Add("StartPoint");
							collection.Add("MiddlePoint");
							collection.Add("EndPoint");
							if(entity.IsRangeAngle(0.0) == true)
							{
								collection.Add("OnLine" + "[0.0]");
							}
							if(entity.IsRangeAngle(90.0) == true)
							{
								collection.Add("OnLine" + "[90.0]");
							}
							if(entity.IsRangeAngle(180.0) == true)
							{
								collection.Add("OnLine" + "[180.0]");
							}		
							if(entity.IsRangeAngle(270.0) == true)
							{
								collection.Add("OnLine" + "[270.0]");
							}			
							if(entity.IsRangeAngle(360.0) == true)
							{
								collection.Add("OnLine" + "[360.0]");
							}
									
							double angle  = name.GetParameterBracketToDouble(0);
							if(angle < 0.0)
							{
								angle += 360.0; 
							}
							if(entity.IsRangeAngle(angle) == true)
							{
								collection.Add("OnLine" + "[" + angle + "]");
							}
							foreach(string tmpName in collection)
							{
								if(entity.GetParameter(tmpName, ref value) == false)
								{
									continue;
								}
								point = ValleLia.Math.Point.Parse(value);
								ValleLia.Math.Point temp = point;
								if(position.IsNear(point, 0.0001) == true)
								{
									this.ChangeLinkedItem(name, entity.ID, tmpName);
									isFind = true;
									break;
								}
							}
							// Once a name matches this arc, every `CenterPoint` link of the same
							// linked ID is moved to this arc's `CenterPoint`. The search then
							// stops for that name, so the first matching arc wins.
							if(isFind == true)
							{
								for(ll = 0; ll < count; ll++)
								{
									UInt32 tmpID = ids[ll];
									string tmpName = names[ll];
									if(id == tmpID && tmpName == "CenterPoint")
									{
										string tmpName2 = "CenterPoint";
										string tmpName4 = "CenterPoint";
										this.ChangeLinkedItem(id, tmpName4, entity.ID, tmpName2);
									}
								}
								break;
							}
						}
					}
				}
			}


			// Then every `CenterPoint` link, found or not, is pointed at the first new arc, so
			// center links survive even when no point matched.
			if(entities.Count > 0)
			{
				for(ii = 0; ii < count; ii++)
				{
					UInt32 id = ids[ii];
					string name = names[ii];
					if(name == "CenterPoint")
					{
						string tmpName1 = "CenterPoint";
						string tmpName2 = "CenterPoint";
						this.ChangeLinkedItem(id, tmpName2, entities[0].ID, tmpName1);
					}
				}
			}
		}
		
		/// <summary>
		/// Splits the circle at its crossings with `range`. The arcs whose middle falls on the
		/// wanted side are kept as new `Arc` entities. Returns false, making nothing, unless the
		/// intersection reports `Overlapped`.
		/// </summary>
		private bool DeleteRangeCutEntity(ValleLia.Math.Rectangle range, bool inside)
		{
			ValleLia.Math.Matrix matrix;
			List<double> indeies = new List<double>();
			List<Arc> entities = new List<Arc>();
			PointArray sections = new PointArray();

			ValleLia.Math.Rectangle.ContainsRes containsRes = range.Intersect3D(this.primitive.Shape, sections);

			if(containsRes == ValleLia.Math.Rectangle.ContainsRes.Overlapped)
			{
				ValleLia.Math.Arc arc = new ValleLia.Math.Arc();
				arc.Normal = this.Normal;
				arc.Vector = this.Vector;
				arc.Center = this.BasePoint;
				arc.Radius = this.Radius;
				for(int ii = 0; ii < sections.Count; ii++)
				{
					ValleLia.Math.Point section = sections[ii];
					ValleLia.Math.Point vector = this.RightPoint - this.BasePoint;
					// `Point.Angle` gives an angle from the right-point direction that alone does
					// not tell which way round the point lies. If the circumference point at that
					// angle is not the crossing, the crossing is on the other side, so 360 minus
					// the angle is used.
					double rawAngle = ValleLia.Math.Point.Angle(section - this.BasePoint, vector);
					double angle;
					ValleLia.Math.Point point = arc.GetPointInCircumference(rawAngle);
					if(point.IsNear(section) == true)
					{
						angle = rawAngle;
					}
					else
					{
						angle = 360.0 - rawAngle;
					}
					// Insertion keeps the crossing angles in ascending order, so consecutive pairs
					// bound the pieces.
					int indexCount = indeies.Count;
					int rr;
					for(rr = 0; rr < indexCount; rr++)
					{
						if(angle < indeies[rr])
						{
							indeies.Insert(rr, angle);
							break;
						}
					}
					if(rr == indexCount)
					{
						indeies.Add(angle);
					}
				}
				int count = indeies.Count;
				int jj;
				for(jj = 0; jj < count; jj++)
				{
					// Each piece runs from one crossing to the next. The last one wraps through
					// 360: crossings at 30, 120 and 250 give sweeps 90, 130 and 140 (250 to 390).
					if(jj < count - 1)
					{
						arc.StartAngle = indeies[jj];
						double angle2 = indeies[jj + 1];
						arc.SweepAngle = angle2 - arc.StartAngle;
					}
					else
					{
						arc.StartAngle = indeies[jj];
						double angle3 = indeies[0] + 360.0;
						arc.SweepAngle = angle3 - arc.StartAngle;
					}

					// The arc's middle is projected onto the range plane and put in plane
					// coordinates with the two corners. It counts as inside only when strictly
					// between the corners on both axes.
					matrix = ValleLia.Math.Matrix.ToPlane(range.Normal, range.Vector) /*=> plan coordinated*/;
					ValleLia.Math.Point points = arc.Middle;	
					ValleLia.Math.Point middle = Plane.Project(range.Center, range.Normal, points) * matrix;
					ValleLia.Math.Point leftTop = range.get_Edge(0) * matrix;
					ValleLia.Math.Point rightBottom = range.get_Edge(2) * matrix;

					// An arc is kept when its middle's side differs from `inside`: with `inside`
					// true, pieces whose middle lies outside the range are kept.
					if(inside != ((leftTop.X > middle.X && leftTop.Y > middle.Y && rightBottom.X < middle.X && rightBottom.Y < middle.Y) ? true : false))
					{
						// New arcs copy layout, layer, pen, CG color, base floor and viewport
						// name. Hatch and paint settings are not copied.
						Arc entity = (Arc)base.CreateEntity(typeof(Arc));
						entity.LayoutID = this.LayoutID;
						entity.LayerID = this.LayerID;
						entity.PenColor = this.PenColor;
						entity.PenWidth = this.PenWidth;
						entity.PenPattern = this.PenPattern;
						entity.CGColor = this.CGColor;
						entity.BaseFloor = this.BaseFloor;
						entity.ViewportName = this.ViewportName;
						entity.Normal = arc.Normal;
						entity.Vector = arc.Vector; 
						entity.BasePoint = arc.Center;
						entity.Radius = arc.Radius;
						entity.StartAngle = arc.StartAngle;
						entity.EndAngle = arc.SweepAngle + arc.StartAngle;
						entities.Add(entity);
					}
				}
				this.DeleteRangeChangeLinkedItem(entities);
				return true;
			}
			return false;
		}
	
		/// <summary>
		/// Stores the radius exactly, unlike the `Radius` setter.
		/// </summary>
		public void SetRadiusWithoutRound(double radius)
		{
			this.Backup();
			this.primitive.Shape.Radius = radius;
		}

		/// <summary>
		/// Re-rounds the stored radius in place, and always calls `Backup` even when nothing
		/// changes.
		/// </summary>
		public void NormalizationRadius()
		{
			this.Backup();
			this.primitive.Shape.Radius = Calc.RoundEntity(this.primitive.Shape.Radius);
		}

		public override string EntityType
		{
			get 
			{
				return "General.Circle.Circle";
			}
		}

		public override DbEntity Clone()
		{
			Circle entity = new Circle();
			entity.Copy(this);
			return entity;
		}

		/// <summary>
		/// The base part is always copied. The primitive is copied only when the source is a
		/// `Circle`.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			Circle entity = sourceEntity as Circle;
			if(entity != null)
			{
				this.primitive.Copy(entity.primitive);
			}
		}

		/// <summary>
		/// Base data is read first, then the primitive with an empty key prefix. `Write` uses the
		/// same order, and both must stay matched.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			this.primitive.Read(reader, "");
			return;
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			this.primitive.Write(writer, "");
			return;
		}

		/// <summary>
		/// Base parameters take priority. The name is reduced by `GetParameterName`, so
		/// `OnLine[45]` matches `OnLine` and its bracket gives 45. Diameter and radius are reported
		/// rounded. Unknown names return false and leave `value` unchanged.
		/// </summary>
		public override bool GetParameter(string name, ref string value)
		{
			if(base.GetParameter(name, ref value) == true)
			{
				return true;
			}
			string realName = name.GetParameterName();
			if(realName == "Normal")
			{
				ValleLia.Math.Point point = this.Normal;
				value = point.ToString();
			}
			else if(realName == "Vector")
			{
				ValleLia.Math.Point point = this.Vector;
				value = point.ToString();
			}
			else if(realName == "YVector")
			{
				ValleLia.Math.Point point = this.YVector;
				value = point.ToString();
			}
			else if(realName == "PaperModel")
			{
				bool isPaper = this.PaperModel;
				value = isPaper.ToString();
			}
			else if(realName == "PenColor")
			{
				short penColor = this.PenColor;
				value = penColor.ToString();
			}
			else if(realName == "PenWidth")
			{
				short penWidth = this.PenWidth;
				value = penWidth.ToString();
			}
			else if(realName == "PenPattern")
			{
				short penPattern = this.PenPattern;
				value = penPattern.ToString();
			}
			else if(realName == "HatchStyleType")
			{
				short hatchStyleType = this.HatchStyleType;
				value = hatchStyleType.ToString();
			}
			else if(realName == "HatchPitch")
			{
				float hatchPitch = this.HatchPitch;
				value = hatchPitch.ToString();
			}
			else if(realName == "HatchWidth")
			{
				short hatchWidth = this.HatchWidth;
				value = hatchWidth.ToString();
			}
			else if(realName == "Paint")
			{
				int paint = (int)this.Paint;
				value = ((PaintFlags)paint).ToString();
			}
			else if(realName == "CGColor")
			{
				uint cgColor = this.CGColor;
				value = cgColor.ToString();
			}
			else if(realName == "Diameter")
			{
				double diameter = Calc.RoundEntity(this.Diameter);
				value = diameter.ToString();
			}
			else if(realName == "Radius")
			{
				double radius = Calc.RoundEntity(this.Radius);
				value = radius.ToString();
			}
			else if(realName == "BasePoint")
			{
				ValleLia.Math.Point point = this.BasePoint;
				value = point.ToString();
			}
			else if(realName == "CenterPoint")
			{
				ValleLia.Math.Point point = this.CenterPoint;
				value = point.ToString();
			}
			else if(realName == "RightPoint")
			{
				ValleLia.Math.Point point = this.RightPoint;
				value = point.ToString();
			}
			else if(realName == "TopPoint")
			{
				ValleLia.Math.Point point = this.TopPoint;
				value = point.ToString();
			}
			else if(realName == "LeftPoint")
			{
				ValleLia.Math.Point point = this.LeftPoint;
				value = point.ToString();
			}
			else if(realName == "BottomPoint")
			{
				ValleLia.Math.Point point = this.BottomPoint;
				value = point.ToString();
			}
			else if(realName == "RightTopPoint")
			{
				ValleLia.Math.Point point = this.RightTopPoint;
				value = point.ToString();
			}
			else if(realName == "LeftTopPoint")
			{
				ValleLia.Math.Point point = this.LeftTopPoint;
				value = point.ToString();
			}
			else if(realName == "LeftBottomPoint")
			{
				ValleLia.Math.Point point = this.LeftBottomPoint;
				value = point.ToString();
			}
			else if(realName == "RightBottomPoint")
			{
				ValleLia.Math.Point point = this.RightBottomPoint;
				value = point.ToString();
			}
			else if(realName == "OnLine")
			{
				double angle = name.GetParameterBracketToDouble(0);
				ValleLia.Math.Point point = this[angle];
				value = point.ToString();
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Matches the full name as given, with no reduction. Only the names listed can be set, and
		/// each goes through its property setter, so rounding and `Backup` still apply.
		/// </summary>
		public override bool SetParameter(string name, string value)
		{
			if(base.SetParameter(name, value) == true)
			{
				return true;
			}
			if(name == "PaperModel")
			{
				this.PaperModel = value.ToBoolean();
			}
			else if(name == "Normal")
			{
				ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
				this.Normal = point;
			}
			else if(name == "PenColor")
			{
				this.PenColor = value.ToInt16();
			}
			else if(name == "PenWidth")
			{
				this.PenWidth = value.ToInt16();
			}
			else if(name == "PenPattern")
			{
				this.PenPattern = value.ToInt16();
			}
			else if(name == "HatchStyleType")
			{
				this.HatchStyleType = value.ToInt16();
			}
			else if(name == "HatchPitch")
			{
				this.HatchPitch = value.ToSingle();
			}
			else if(name == "HatchWidth")
			{
				this.HatchWidth = value.ToInt16();
			}
			else if(name == "Paint")
			{
				this.Paint = value.ToEnum<PaintFlags>();
			}
			else if(name == "CGColor")
			{
				this.CGColor = value.ToUInt32();
			}
			else if(name == "Diameter")
			{
				this.Diameter = value.ToDouble();
			}
			else if(name == "Radius")
			{
				this.Radius = value.ToDouble();
			}
			else if(name == "BasePoint")
			{
				ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
				this.BasePoint = point;
			}
			else if(name == "CenterPoint")
			{
				ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
				this.CenterPoint = point;
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Fails when the radius is zero or negative. The message is added only if `errs` is not
		/// null.
		/// </summary>
		public override bool CheckParameters(StringCollection errs)
		{
			bool isOk = true;
			if(this.Radius <= 0.0)
			{
				isOk = false;
				if(errs != null)
				{
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}
			return isOk;
		}

		/// <summary>
		/// These linkable names include `Geometry.CenterPoint`. `GetPropertyIDs` lists
		/// `Geometry.BasePoint`, `Geometry.Normal` and `Geometry.Vector` instead.
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			StringCollection names = base.GetParameterNamesOfParameterLink();
			names.Add("Common.PaperModel");
			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("Design.HatchStyleType");
			names.Add("Design.HatchPitch");
			names.Add("Design.HatchWidth");
			names.Add("Design.Paint");
			names.Add("Design.CGColor");
			names.Add("Shape.Diameter");
			names.Add("Shape.Radius");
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
			ids.Add("Design.HatchStyleType");
			ids.Add("Design.HatchPitch");
			ids.Add("Design.HatchWidth");
			ids.Add("Design.Paint");
			ids.Add("Design.CGColor");
			ids.Add("Shape.Diameter");
			ids.Add("Shape.Radius");
			ids.Add("Geometry.BasePoint");
			ids.Add("Geometry.Normal");
			ids.Add("Geometry.Vector");
			return ids;
		}

		/// <summary>
		/// Only properties the base reports as `Normal` are changed. Most become `ReadOnly`. Hatch
		/// pitch and width become `None` when there is no hatch type (0 or less), and normal and
		/// vector are always `None`.
		/// </summary>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState state = base.GetPropertyState(propertyID);
			if(state == DbEntity.PropertyState.Normal)
			{
				if(propertyID == "Common.PaperModel")
				{
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if(propertyID == "Design.PenColor")
				{
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if(propertyID == "Design.PenWidth")
				{
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if(propertyID == "Design.PenPattern")
				{
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if(propertyID == "Design.HatchStyleType")
				{
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if(propertyID == "Design.HatchPitch")
				{
					state = (this.HatchStyleType <= 0 ? DbEntity.PropertyState.None : DbEntity.PropertyState.ReadOnly);
				}
				else if(propertyID == "Design.HatchWidth")
				{
					state = (this.HatchStyleType <= 0 ? DbEntity.PropertyState.None : DbEntity.PropertyState.ReadOnly);
				}
				else if(propertyID == "Design.Paint")
				{
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if(propertyID == "Design.CGColor")
				{
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if(propertyID == "Shape.Diameter")
				{
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if(propertyID == "Shape.Radius")
				{
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if(propertyID == "Geometry.BasePoint")
				{
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if(propertyID == "Geometry.Normal")
				{
					state = DbEntity.PropertyState.None;
				}
				else if(propertyID == "Geometry.Vector")
				{
					state = DbEntity.PropertyState.None;
				}
			}
			return state;
		}

		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if(drawEntity == null)
			{
				return null;
			}
			// In check mode, a clone is recolored and drawn, so the stored pen color stays as it
			// is.
			if(this.CheckMode == true)
			{
				ValleLia.Primitives.Primitive primitive = this.primitive.Clone();

				System.Drawing.Color color = base.GetDisplayCheckColor();
				primitive.SetPenColor(color);

				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			else
			{
				this.primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			return drawEntity;
		}

		/// <summary>
		/// Snap points use the same names as `GetParameter`, so a snapped name can later be read
		/// back as a point. The whole circle is also added as an `OnLine` target.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints points = new SearchPoints();
			points.AddPoint("CenterPoint", this.CenterPoint, drawingSurface);
			points.AddPoint("RightPoint", this.RightPoint, drawingSurface);
			points.AddPoint("TopPoint", this.TopPoint, drawingSurface);
			points.AddPoint("LeftPoint", this.LeftPoint, drawingSurface);
			points.AddPoint("BottomPoint", this.BottomPoint, drawingSurface);
			points.AddPoint("RightTopPoint", this.RightTopPoint, drawingSurface);
			points.AddPoint("LeftTopPoint", this.LeftTopPoint, drawingSurface);
			points.AddPoint("LeftBottomPoint", this.LeftBottomPoint, drawingSurface);
			points.AddPoint("RightBottomPoint", this.RightBottomPoint, drawingSurface);
			points.AddOnLine("OnLine", this.primitive.Shape, drawingSurface);
			return points;
		}

		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();
			Tracker tracker;
			// The convert-to-3D tracker may be null here, when the entity is paper or the normal
			// is near XY.
			tracker = this.CreateConvertTo3DTracker(drawingSurface, this.BasePoint, this.Normal);
			trackers.Add(tracker);
			Matrix matrix = drawingSurface.TransformMatrix;
			ValleLia.Math.Point normal = this.Normal * matrix;
			// A normal with near-zero Z on the surface means the circle is seen edge-on as a line.
			// Two trackers are then placed at the line's ends, along the screen perpendicular
			// mapped back through the reverse matrix, with the extra flags true and false.
			if(Calc.IsNearZero(normal.Z) == true)
			{
				Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
				ValleLia.Math.Point vector = normal.Vertical() * reverseMatrix;
				ValleLia.Math.Point leftBasePoint = this.CenterPoint - vector * this.Radius;
				ValleLia.Math.Point rightBasePoint = this.CenterPoint + vector * this.Radius;
				tracker = this.CreateModifyRadiusOfCircleTracker(
					drawingSurface, 
					"LeftPoint",
					leftBasePoint,
					this.CenterPoint,
					this.Normal,
					-vector,
					this.Radius,
					true,
					false);
				trackers.Add(tracker);
				tracker = this.CreateModifyRadiusOfCircleTracker(
					drawingSurface, 
					"RightPoint",
					rightBasePoint,
					this.CenterPoint,
					this.Normal,
					vector,
					this.Radius,
					true,
					false);
				trackers.Add(tracker);
			}
			else
			{
				// Otherwise there is one radius tracker at each quadrant point, each dragging
				// along its own outward direction.
				tracker = this.CreateModifyRadiusOfCircleTracker(
					drawingSurface, 
					"TopPoint",
					this.TopPoint,
					this.CenterPoint,
					this.Normal,
					this.YVector,
					this.Radius);
				trackers.Add(tracker);
				tracker = this.CreateModifyRadiusOfCircleTracker(
					drawingSurface, 
					"BottomPoint",
					this.BottomPoint,
					this.CenterPoint,
					this.Normal,
					-this.YVector,
					this.Radius);
				trackers.Add(tracker);
				tracker = this.CreateModifyRadiusOfCircleTracker(
					drawingSurface, 
					"LeftPoint",
					this.LeftPoint,
					this.CenterPoint,
					this.Normal,
					-this.Vector,
					this.Radius);
				trackers.Add(tracker);
				tracker = this.CreateModifyRadiusOfCircleTracker(
					drawingSurface, 
					"RightPoint",
					this.RightPoint,
					this.CenterPoint,
					this.Normal,
					this.Vector,
					this.Radius);
				trackers.Add(tracker);
			}
			tracker = this.CreateRotateTracker(drawingSurface, this.BasePoint, this.GetRotateTrackerAngle(this.Normal, this.Vector, null));
			trackers.Add(tracker);
			tracker = this.CreateMoveTracker(drawingSurface, this.BasePoint);
			trackers.Add(tracker);
			return trackers;
		}

		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
		{
			HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, 0.0f);
			if(hiddenEntity == null)
			{
				return null;
			}
			this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			return hiddenEntity;
		}

		/// <summary>
		/// No shading is made unless the settings ask for lines. In check mode, a clone gets the
		/// check color as its CG color.
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			if(((ShadingCreateSettings)shadingDocument.Settings).CreateLine == false)
			{
				return null;
			}
			ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			if(shadingEntity == null)
			{
				return null;
			}
			if(this.CheckMode == true)
			{
				ValleLia.Primitives.Primitive primitive = this.primitive.Clone();

				System.Drawing.Color color = base.GetDisplayCheckColor();
				primitive.SetCGColor(color);

				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}

			return shadingEntity;
		}

		public override Box GetBoundingBox()
		{
			return this.primitive.GetBoundingBox();
		}

		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			return clipBox.Intersects(this.primitive.Shape);
		}

		/// <summary>
		/// Only another `Circle` in the same viewport can overlap. External entities are compared
		/// on clones moved by their external base point, so the stored primitives are untouched.
		/// Tolerance is 0.001.
		/// </summary>
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			Circle tempEntity = dbEntity as Circle;
			if(tempEntity == null)
			{
				return false;
			}
			if(this.ViewportName != tempEntity.ViewportName)
			{
				return false;
			}
			ValleLia.Primitives.Circle circle1 = this.primitive;
			ValleLia.Primitives.Circle circle2 = tempEntity.primitive;
			if(this.IsExternal == true)
			{
				circle1 = (ValleLia.Primitives.Circle)circle1.Clone();
				ValleLia.Math.Point basePoint = this.ExternalBasePoint;
				circle1.Move(basePoint);
			}
			if(tempEntity.IsExternal == true)
			{
				circle2 = (ValleLia.Primitives.Circle)circle2.Clone();
				ValleLia.Math.Point basePoint = tempEntity.ExternalBasePoint;
				circle2.Move(basePoint);
			}
			return circle1.IsNear(circle2, 0.001);
		}

		public virtual void Move(MoveArg arg)
		{
			this.Backup();
			this.primitive.Move(arg.MoveVector);
		}

		/// <summary>
		/// Moving to `-arg.BasePoint`, transforming and moving back makes the rotation turn about
		/// the base point rather than the origin. `Scale` and `Reverse` use the same pattern.
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();
			ValleLia.Math.Point move = -arg.BasePoint;
			this.primitive.Move(move);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
		}

		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();
			ValleLia.Math.Point move = -arg.BasePoint;
			this.primitive.Move(move);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();
			ValleLia.Math.Point move = -arg.BasePoint;
			this.primitive.Move(move);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
		}

		/// <summary>
		/// The two named points are read through `GetParameter`, so any snap name works. If
		/// `arg.MeasureMoveCircle` succeeds, the center and the rounded radius are written back
		/// through their setters. Equal names, unreadable names or a failed measure return false.
		/// </summary>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			if(arg.BasePointName == arg.MovePointName)
			{
				return false;
			}
			this.Backup();
			string value = null;
			if(this.GetParameter(arg.BasePointName, ref value) == false)
			{
				return false;
			}
			ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse(value);
			if(this.GetParameter(arg.MovePointName, ref value) == false)
			{
				return false;
			}
			ValleLia.Math.Point movePoint = ValleLia.Math.Point.Parse(value);
			ValleLia.Math.Circle circle = this.primitive.Shape;
			if(arg.MeasureMoveCircle(ref circle, basePoint, movePoint) == false)
			{
				return false;
			}
			this.BasePoint = circle.Center;
			this.Radius = circle.Radius;
			return true;
		}

		/// <summary>
		/// Hands out a clone, so changes made by the caller do not reach this entity.
		/// </summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();
			primitiveList.Add(this.primitive.Clone());
			return primitiveList;
		}

		/// <summary>
		/// Acts only for the four quadrant names, and rounds the new radius. For other names only
		/// the backup happens.
		/// </summary>
		public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
		{
			this.Backup();
			ValleLia.Math.Point temp;
			double radius = Calc.RoundEntity(arg.Radius);
			if(arg.Name == "TopPoint" || arg.Name == "BottomPoint" || arg.Name == "LeftPoint" || arg.Name == "RightPoint")
			{
				// When the opposite point is the base, the center moves along `arg.Vector` by the
				// change in radius, after removing the `Normal` part scaled by `Point.Valvavan`.
				// For radius 5 to 7, `temp` is 2 times the vector. With nothing removed, the
				// center moves 2 that way and the opposite point stays at the old center minus 5
				// times the vector.
				if(arg.IsBaseOppositePoint == true)
				{
					temp = arg.Vector * (radius - this.primitive.Shape.Radius);
					ValleLia.Math.Point tt = this.primitive.Shape.Normal * ValleLia.Math.Point.Valvavan(this.primitive.Shape.Normal, temp);
					temp -= tt;
					this.primitive.Shape.Center += temp;
				}
				this.primitive.Shape.Radius = radius;
			}
		}

		/// <summary>
		/// Forwards hidden-line flags to the primitive, calling `Backup` only on a real change.
		/// </summary>
		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				return this.primitive.HL_Flags;
			}
			set
			{
				if(this.PrimitiveHL_Flags != value)
				{
					this.Backup();
					this.primitive.HL_Flags = value;
				}
			}
		}

		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get
			{
				return this.primitive.ShadingAlphaType;
			}
			set
			{
				if(this.primitive.ShadingAlphaType != value)
				{
					this.Backup();
					this.primitive.ShadingAlphaType = value;
				}
			}
		}
	}
}
