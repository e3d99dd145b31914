/*
 * An editable ellipse-arc drawing entity that wraps a primitive arc and exposes its geometry, pen
 * attributes and angles as properties. Each setter that changes state calls Backup() before
 * touching the primitive, either directly or through another setter. Setters for radii and angles
 * round through Calc.RoundEntity. GetParameter and SetParameter map string names onto those
 * properties, and the range-delete helpers use the same names to find matching points on the new
 * pieces so links can be re-pointed. Drawing, shading, hidden-line, tracker and transform members
 * forward to the primitive; rotate, scale and reverse first move it so the given base point sits
 * at the origin.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using static ValleLia.Application;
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
	/// Entity layer over the primitive arc; this class adds undo backup, rounding, parameter names
	/// and link maintenance, while the shape math stays in the primitive.
	/// </summary>
	[Serializable()]
	public class EllipseArc : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyRadiusOfCircle, IModifyAngle, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType
	{
		/// <summary>
		/// Holds the shape, the pen attributes and the flags. Copy overwrites it through
		/// primitive.Copy, and Clone builds a new entity and then calls Copy.
		/// </summary>
		private ValleLia.Primitives.EllipseArc primitive;
		/// <summary>
		/// Every member reads primitive without a null check, so each constructor must leave it
		/// assigned.
		/// </summary>
		public EllipseArc() 
		{
			primitive = new ValleLia.Primitives.EllipseArc();
		}
		/// <summary>An arc of the given sweep (360 for the whole ellipse).</summary>
		protected EllipseArc(double sweepAngle) : this()
		{
			// Sets the sweep directly, without Backup or rounding, unlike the SweepAngle setter.
			primitive.Shape.SweepAngle = sweepAngle;
		}
		#region プロパティ
		/// <summary>
		/// True exactly when IsModel is false; the setter converts the shape's coordinates between
		/// model and paper space.
		/// </summary>
		public bool PaperModel
		{
			get 
			{
				return ! IsModel;
			}
			set 
			{
				if (PaperModel != value) 
				{
					// Backup runs before either branch, so a conversion that finds no surface or
					// viewport still records an undo step.
					Backup();
					if (value) 
					{ // モデル→ペーパー
						// Model to paper applies the surface matrix, then its scale, then its
						// offset. Example: identity matrix, scale 2 and offset (10,0) take a
						// centre at (5,0) to (10,0) and then to (20,0). With no surface only
						// LayoutID changes.
						ValleLia.Drawing.IDrawingSurface ids = OwnerDrawingSurface;
						if (ids != null)
						{
							ValleLia.Math.Matrix mt = ids.TransformMatrix;
							primitive.Shape *= mt;
							primitive.Shape *= ids.TransformScale;
							ValleLia.Math.Point pt = ids.TransformOffset;
							primitive.Shape.Move(pt);
						}
						LayoutID = CurrentLayoutID;
					}
					else 
					{ // ペーパー→モデル
						// Paper to model undoes the steps in reverse order: remove the offset,
						// apply the reverse matrix, then divide by the scale. With offset (10,0)
						// and scale 2, (20,0) becomes (10,0) and then (5,0). With no current
						// viewport the shape and LayoutID are left as they were.
						ValleLia.Drawing.Viewport vp = CurrentViewport;
						if (vp != null) 
						{
							ValleLia.Math.Point pt = -vp.TransformOffset;
							primitive.Shape.Move(pt);
							ValleLia.Math.Matrix mt = vp.TransformReverseMatrix;
							primitive.Shape *= mt;
							primitive.Shape *= 1.0 / vp.Scale;
							LayoutID = 0;
							ViewportName = vp.Name;
						}
					}
				}
			}
		}
		public ValleLia.Math.Point Normal
		{
			get 
			{
				return primitive.Shape.Normal;
			}
			set 
			{
				// Comparing before Backup means assigning the same value records no undo step; the
				// pen, colour and point setters below follow the same pattern.
				if (primitive.Shape.Normal != value) 
				{
					Backup();
					primitive.Shape.Normal = value;
				}
			}
		}
		public ValleLia.Math.Point Vector
		{
			get 
			{
				return primitive.Shape.Vector;
			}
			set 
			{
				if (primitive.Shape.Vector != value) 
				{
					Backup();
					primitive.Shape.Vector = value;
				}
			}
		}
		/// <summary>
		/// Read-only direction of the Y radius as derived by the shape; trackers and
		/// ModifyRadiusOfCircle move points along it.
		/// </summary>
		public ValleLia.Math.Point YVector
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
					Backup();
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
					Backup();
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
					Backup();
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
					Backup();
					primitive.CGColor = value;
				}
			}
		}
		/// <summary>
		/// True exactly in model space, the inverse of PaperModel.
		/// </summary>
		public override bool UsedBaseFloor
		{
			get 
			{
				return IsModel;
			}
		}
		/// <summary>
		/// Derived only from RadiusX, so setting it leaves RadiusY alone and changes FlatRatio.
		/// Example: radii 10 and 5 (ratio 0.5); Diameter = 30 gives RadiusX 15, RadiusY 5, ratio
		/// about 0.333.
		/// </summary>
		public double Diameter 
		{
			get 
			{
				return RadiusX * 2;
			}
			set 
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (Diameter != value) 
				{
					Backup();
					primitive.Shape.XRadius = value * 0.5;
				}
			}
		}
		/// <summary>
		/// RadiusY divided by RadiusX. A zero RadiusX gives an infinite or NaN double rather than
		/// an exception; CheckParameters reports radii of zero or less.
		/// </summary>
		public double FlatRatio 
		{
			get 
			{
				return RadiusY / RadiusX;
			}
			set 
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (FlatRatio != value) 
				{
					Backup();
					// X stays fixed and Y is rebuilt from it. The ratio is rounded but the product
					// is not: RadiusX 20 and ratio 0.25 give RadiusY 5.
					double rv = RadiusX * value;
					primitive.Shape.YRadius = rv;
				}
			}
		}
		public double RadiusX 
		{
			get 
			{
				return primitive.Shape.XRadius;
			}
			set 
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (primitive.Shape.XRadius != value) 
				{
					Backup();
					primitive.Shape.XRadius = value;
				}
			}
		}
		public double RadiusY 
		{
			get 
			{
				return primitive.Shape.YRadius;
			}
			set 
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (primitive.Shape.YRadius != value) 
				{
					Backup();
					primitive.Shape.YRadius = value;
				}
			}
		}
		public double StartAngle 
		{
			get 
			{
				// The getter passes the stored start through Revise360, while the setter compares
				// the rounded input with the raw stored value.
				return ValleLia.Math.Angle.Revise360(primitive.Shape.StartAngle);
			}
			set 
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (primitive.Shape.StartAngle != value) 
				{
					Backup();
					// Saving EndAngle first and reassigning it afterwards keeps the end fixed, so
					// the sweep absorbs the change. Example: start 30, sweep 60 (end 90); setting
					// start 50 makes the sweep 40.
					double ea = EndAngle;
					primitive.Shape.StartAngle = ValleLia.Math.Angle.Revise(value);
					EndAngle = ea;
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
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (primitive.Shape.SweepAngle != value) 
				{
					Backup();
					primitive.Shape.SweepAngle = value;
				}
			}
		}
		/// <summary>
		/// Start plus sweep, revised only when the sum exceeds 360, so exactly 360 comes back
		/// unchanged. Example: start 300 and sweep 90 give 390, which then goes through Revise360.
		/// </summary>
		public double EndAngle 
		{
			get 
			{
				if (StartAngle + SweepAngle > 360) 
				{
					return ValleLia.Math.Angle.Revise360(StartAngle + SweepAngle);
				}
				return StartAngle + SweepAngle;
			}
			// Works only by changing the sweep. An end below the start gets 360 added. Example:
			// start 300 and end 30 become 390, so the sweep is 90. An end equal to the start gives
			// sweep 0, which CheckParameters rejects.
			set 
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				double ea = value;
				if (value > 360 || value < 0) 
				{
					ea = ValleLia.Math.Angle.Revise360(value);
				}
				if (StartAngle > ea) 
				{
					ea = ea + 360.0;
				}
				SweepAngle = ea - StartAngle;
			}
		}
		public ValleLia.Math.Point StartPoint 
		{
			get 
			{
				return primitive.Shape.S;
			}
		}
		public ValleLia.Math.Point EndPoint 
		{
			get 
			{
				return primitive.Shape.E;
			}
		}
		/// <summary>
		/// BasePoint and CenterPoint read and write the same centre. Both exist because link names
		/// use CenterPoint while the property list uses BasePoint.
		/// </summary>
		public override ValleLia.Math.Point BasePoint 
		{
			get 
			{
				return primitive.Shape.Center;
			}
			set 
			{
				if (primitive.Shape.Center != value) 
				{
					Backup();
					primitive.Shape.Center = value;
				}
			}
		}
		public ValleLia.Math.Point CenterPoint 
		{
			get 
			{
				return primitive.Shape.Center;
			}
			set 
			{
				if (CenterPoint != value) 
				{
					Backup();
					primitive.Shape.Center = value;
				}
			}
		}
		/// <summary>
		/// The four axis points come from Edge indices 0 to 3. RightPoint also serves as the
		/// zero-angle direction when DeleteRangeCutEntity measures intersection angles.
		/// </summary>
		public ValleLia.Math.Point RightPoint 
		{
			get 
			{
				return primitive.Shape.get_Edge(0);
			}
		}
		public ValleLia.Math.Point TopPoint 
		{
			get 
			{
				return primitive.Shape.get_Edge(1);
			}
		}
		public ValleLia.Math.Point LeftPoint 
		{
			get 
			{
				return primitive.Shape.get_Edge(2);
			}
		}
		public ValleLia.Math.Point BottomPoint 
		{
			get 
			{
				return primitive.Shape.get_Edge(3);
			}
		}
		public ValleLia.Math.Point MiddlePoint 
		{
			get 
			{
				return primitive.Shape.Middle;
			}
		}
		/// <summary>
		/// Named form of the indexer; the angle goes unchanged to GetPointInCircumference.
		/// </summary>
		public ValleLia.Math.Point get_OnLineCircumPoint(double angle) { return this[angle]; }
		/// <summary>
		/// Reached through GetParameter names such as OnLine[90], whose bracket value becomes the
		/// angle.
		/// </summary>
		public ValleLia.Math.Point this[double angle] 
		{
			get 
			{
				return primitive.Shape.GetPointInCircumference(angle);
			}
		}
		#endregion
		#region プライベートメソッド
		/// <summary>
		/// After a range cut, re-points each link held by this entity to the new piece that carries
		/// the same point. For each named link it reads the linked point, compares it within 0.0001
		/// with the piece's named points, and redirects the link to the first match. Links named
		/// CenterPoint then go to the first piece.
		/// </summary>
		private void DeleteRangeChangeLinkedItem(System.Collections.Generic.List<EllipseArc> entities) 
		{
			string parameter = null;

			var linkedIDs = new System.Collections.Generic.List<uint>();
			StringCollection paramNames = new StringCollection();
			GetLinkedItemParameters(linkedIDs, paramNames);

			int n = linkedIDs.Count;
			for (int i = 0; i < n; i++) 
			{
				uint id = linkedIDs[i];
				string param = paramNames[i];
				// Links without a parameter name cannot be matched by point and are skipped.
				if (string.IsNullOrEmpty(param)) continue;

				parameter = null;
				// Read from this entity, whose shape is still the uncut arc, so the point is the
				// original linked location.
				if (GetParameter(param, ref parameter)) 
				{
					ValleLia.Math.Point pt = ValleLia.Math.Point.Parse(parameter);

					int nen = entities.Count;
					for (int j = 0; j < nen; j++) 
					{
						EllipseArc entity = (EllipseArc)entities[j];

						// Built per piece, so axis-angle names are offered only when that piece's
						// range contains the angle.
						StringCollection names = new StringCollection();

						names.Add("StartPoint");
						names.Add("MiddlePoint");
						names.Add("EndPoint");

						if (entity.IsRangeAngle(0)) 
						{
							names.Add("OnLine" + "[0.0]");
						}
						if (entity.IsRangeAngle(90)) 
						{
							names.Add("OnLine" + "[90.0]");
						}
						if (entity.IsRangeAngle(180)) 
						{
							names.Add("OnLine" + "[180.0]");
						}
						if (entity.IsRangeAngle(270)) 
						{
							names.Add("OnLine" + "[270.0]");
						}
						if (entity.IsRangeAngle(360)) 
						{
							names.Add("OnLine" + "[360.0]");
						}
						// The link's own bracket angle is also tried; a negative one is shifted
						// up, so OnLine[-90] is looked for as 270.
						double angle = StringConvert.GetParameterBracketToDouble(param, 0);
						if (angle < 0) 
						{
							angle = angle + 360.0;
						}
						if (entity.IsRangeAngle(angle)) 
						{
							string a = "]";
							names.Add("OnLine" + "[" + angle.ToString() + a);
						}
						bool found = false;
						foreach (string name in names) 
						{
							// This overwrites parameter, which is safe because the linked point pt
							// was already parsed from it.
							if (! entity.GetParameter(name, ref parameter)) 
							{
								continue;
							}
							ValleLia.Math.Point target = ValleLia.Math.Point.Parse(parameter);

							if (pt.IsNear(target, 0.0001)) 
							{
								ChangeLinkedItem(param, entity.ID, name);
								// The same linked entity may also hold a CenterPoint link; that
								// one is redirected to the matching piece too.
								for (int k = 0; k < n; k++) 
								{
									uint targetID = linkedIDs[k];
									string targetParam = paramNames[k];
									if (id == targetID) 
									{
										if (targetParam == "CenterPoint") 
										{ // 同一リンク（ポリライン）
											string reqName = "CenterPoint";
											string targetName = "CenterPoint";
											ChangeLinkedItem(id, reqName, entity.ID, targetName);
										}
									}
								}
								found = true;
								break;
							}
						}
						// Stops at the first matching piece, so a point shared by two adjacent
						// pieces links to the earlier one.
						if (found) 
						{
							break;
						}
					}
				}
			}
			// All pieces share the centre, so CenterPoint links go to the first piece; with no
			// pieces, nothing here is redirected.
			if (entities.Count > 0) 
			{
				for (int i = 0; i < n; i++) 
				{
					uint id = linkedIDs[i];
					if (paramNames[i] == "CenterPoint") 
					{ // 円の中心なので
						string reqName = "CenterPoint";
						string targetName = "CenterPoint";
						ChangeLinkedItem(id, reqName, entities[0].ID, targetName);
					}
				}
			}
		}
		/// <summary>
		/// Splits the arc where it crosses the rectangle and creates entities for the pieces to
		/// keep. inside chooses the side to drop: when it is true, pieces whose midpoint lies
		/// inside are dropped. Returns false, creating nothing, when Intersect3D does not report
		/// IntersectIn.
		/// </summary>
		private bool DeleteRangeCutEntity(ValleLia.Math.Rectangle range, bool inside) 
		{
			System.Collections.Generic.List<double> angles = null;

			PointArray points = new PointArray();
			if (range.Intersect3D(primitive.Shape, points) == ValleLia.Math.Rectangle.ContainsRes.IntersectIn) 
			{
				angles = new System.Collections.Generic.List<double>();
				// Seeds the sorted list with the arc ends, smaller first. A wrapped arc such as
				// start 300, end 30 starts as [30, 300].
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
				// A full-ellipse helper with this arc's frame, used to convert intersection points
				// to angles and, later, to describe each candidate piece.
				ValleLia.Math.EllipseArc ea = new ValleLia.Math.EllipseArc();
				ea.Normal = this.Normal;
				ea.Vector = this.Vector;
				ea.Center = this.BasePoint;
				ea.XRadius = this.RadiusX;
				ea.YRadius = this.RadiusY;
				int n = points.Count;
				for (int i = 0; i < n; i++) 
				{
					ValleLia.Math.Point pt = points[i];
					double angle;
					// The angle is measured from the RightPoint direction. If the ellipse point at
					// that angle does not land on the intersection, the opposite side 360 − angle
					// is used instead.
					angle = ValleLia.Math.Point.Angle(pt - BasePoint, RightPoint - BasePoint);
					ValleLia.Math.Point pt2 = ea.GetPointInCircumference(angle);
					if (! pt2.IsNear(pt)) 
					{
						angle = 360 - angle;
					}
					// Insertion keeps the list ascending.
					bool inserted = false;
					for (int j = 0; j < angles.Count; j++) 
					{
						if (angle < angles[j]) 
						{
							angles.Insert(j, angle);
							inserted = true;
							break;
						}
					}
					if (! inserted) 
					{
						angles.Add(angle);
					}
				}
				System.Collections.Generic.List<EllipseArc> entities = new System.Collections.Generic.List<EllipseArc>();
				// Consecutive angles form pieces, and the last piece wraps to the first plus 360.
				// Example: arc 0–180 cut at 90 gives [0, 90, 180] and pieces 0–90, 90–180 and
				// 180–360.
				for (int i = 0; i < angles.Count; i++) 
				{
					double sa;
					if (i < angles.Count - 1) 
					{
						ea.StartAngle = angles[i];
						ea.SweepAngle = angles[i + 1] - ea.StartAngle;
					}
					else 
					{
						ea.StartAngle = angles[i];
						ea.SweepAngle = (angles[0] + 360.0) - ea.StartAngle;
					}
					sa = ea.StartAngle;
					// The piece starting at the original end is the gap outside the arc and is
					// skipped, like 180–360 in the example above. For start 300, end 30 cut at
					// 350, that is the piece 30–300.
					if (sa == EndAngle) 
					{
						continue;
					}
					// The piece midpoint is projected onto the rectangle's plane and expressed in
					// plane coordinates. It counts as inside only strictly between Edge 2 (lower
					// bound) and Edge 0 (upper bound) in both X and Y.
					ValleLia.Math.Matrix mt = ValleLia.Math.Matrix.ToPlane(range.Normal, range.Vector);
					ValleLia.Math.Point pt = ea.Middle;
					pt = ValleLia.Math.Plane.Project(range.Center, range.Normal, pt) * mt;
					ValleLia.Math.Point point0 = range.get_Edge(0) * mt;
					ValleLia.Math.Point point2 = range.get_Edge(2) * mt;
					if (inside != (pt.X < point0.X && pt.Y < point0.Y && point2.X < pt.X && point2.Y < pt.Y)) 
					{
						// The new piece copies every attribute first, then takes the angles.
						// EndAngle is set after StartAngle so its sweep is computed from the new
						// start.
						EllipseArc entity = (EllipseArc)CreateEntity(typeof(EllipseArc));
						entity.Copy(this);
						entity.StartAngle = ea.StartAngle;
						entity.EndAngle = ea.SweepAngle + ea.StartAngle;
						entities.Add(entity);
					}
				}
				// Links are re-pointed before returning; this method does not remove this entity
				// itself.
				DeleteRangeChangeLinkedItem(entities);
				return true;
			}
			return false;
		}
		#endregion
		#region パブリック
		#region メソッド
		public bool IsRangeAngle(double angle) 
		{
			return primitive.IsRangeAngle(angle);
		}
		/// <summary>
		/// Unlike the property setters, these always call Backup, even when the value does not
		/// change, and store the value unrounded.
		/// </summary>
		public void SetRadiusXWithoutRound(double radiusX) 
		{
			Backup();
			primitive.Shape.XRadius = radiusX;
		}
		public void SetRadiusYWithoutRound(double radiusY) 
		{
			Backup();
			primitive.Shape.YRadius = radiusY;
		}
		/// <summary>
		/// Rounds an unrounded radius left by the WithoutRound setters, recording an undo step.
		/// </summary>
		public void NormalizationRadiusX()
		{
			Backup();
			primitive.Shape.XRadius = ValleLia.Math.Calc.RoundEntity(primitive.Shape.XRadius);
		}
		public void NormalizationRadiusY()
		{
			Backup();
			primitive.Shape.YRadius = ValleLia.Math.Calc.RoundEntity(primitive.Shape.YRadius);
		}
		/// <summary>
		/// Moves the start while keeping the end, which routes through the rounding SweepAngle
		/// setter, and then overwrites the sweep with the raw value. Example: start 10, sweep 50,
		/// called with (20, 30): the sweep is 40 for a moment and ends at 30, so the end becomes
		/// 50.
		/// </summary>
		public void SetAngleWithoutRound(double start, double sweep) 
		{
			if (primitive.Shape.StartAngle != start || primitive.Shape.SweepAngle != sweep) 
			{
				Backup();
				double ea = EndAngle;
				primitive.Shape.StartAngle = ValleLia.Math.Angle.Revise(start);
				EndAngle = ea;
				primitive.Shape.SweepAngle = sweep;
			}
		}
		#region IDbEntity のメンバ
		#region Common
		/// <summary>
		/// Type key string for this entity kind.
		/// </summary>
		public override string EntityType
		{
			get 
			{
				return "General.EllipseArc.EllipseArc";
			}
		}
		public override ValleLia.Databases.DbEntity Clone()
		{
			EllipseArc entity = new EllipseArc();
			entity.Copy(this);
			return entity;
		}
		/// <summary>
		/// Only the base part is copied when the source is not an EllipseArc.
		/// </summary>
		public override void Copy(ValleLia.Databases.DbEntity sourceEntity) 
		{
			base.Copy(sourceEntity);
			EllipseArc src = sourceEntity as EllipseArc;
			if (src != null) 
			{
				primitive.Copy(src.primitive);
			}
		}
		/// <summary>
		/// Base fields come first and the primitive follows with an empty key prefix; Write uses
		/// the same order.
		/// </summary>
		public override void Read(ValleLia.Tools.DictionaryReader reader) 
		{
			base.Read(reader);
			primitive.Read(reader, "");
		}
		public override void Write(ValleLia.Tools.DictionaryWriter writer) 
		{
			base.Write(writer);
			primitive.Write(writer, "");
		}
		/// <summary>
		/// Base names take priority. The name is reduced by GetParameterName so bracketed names
		/// like OnLine[45] match "OnLine". Angles and radii are rounded, and FlatRatio is reported
		/// as a percentage: 0.5 becomes "50". Unknown names return false.
		/// </summary>
		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value)) { return true; }
			string n = ValleLia.Math.StringConvert.GetParameterName(name);
			if (n == "Normal")
			{
				value = Normal.ToString();
			}
			else if (n == "Vector")
			{
				value = Vector.ToString();
			}
			else if (n == "YVector")
			{
				value = YVector.ToString();
			}
			else if (n == "PaperModel")
			{
				value = PaperModel.ToString();
			}
			else if (n == "PenColor")
			{
				value = PenColor.ToString();
			}
			else if (n == "PenWidth")
			{
				value = PenWidth.ToString();
			}
			else if (n == "PenPattern")
			{
				value = PenPattern.ToString();
			}
			else if (n == "CGColor")
			{
				value = CGColor.ToString();
			}
			else if (n == "StartAngle")
			{
				value = ValleLia.Math.Calc.RoundEntity(StartAngle).ToString();
			}
			else if (n == "EndAngle")
			{
				value = ValleLia.Math.Calc.RoundEntity(EndAngle).ToString();
			}
			else if (n == "Diameter")
			{
				value = ValleLia.Math.Calc.RoundEntity(Diameter).ToString();
			}
			else if (n == "FlatRatio")
			{
				value = (FlatRatio * 100).ToString();
			}
			else if (n == "RadiusX")
			{
				value = ValleLia.Math.Calc.RoundEntity(RadiusX).ToString();
			}
			else if (n == "RadiusY")
			{
				value = ValleLia.Math.Calc.RoundEntity(RadiusY).ToString();
			}
			else if (n == "BasePoint")
			{
				value = BasePoint.ToString();
			}
			else if (n == "CenterPoint")
			{
				value = CenterPoint.ToString();
			}
			else if (n == "MiddlePoint")
			{
				value = MiddlePoint.ToString();
			}
			else if (n == "StartPoint")
			{
				value = StartPoint.ToString();
			}
			else if (n == "EndPoint")
			{
				value = EndPoint.ToString();
			}
			else if (n == "RightPoint")
			{
				value = RightPoint.ToString();
			}
			else if (n == "TopPoint")
			{
				value = TopPoint.ToString();
			}
			else if (n == "LeftPoint")
			{
				value = LeftPoint.ToString();
			}
			else if (n == "BottomPoint")
			{
				value = BottomPoint.ToString();
			}
			else if (n == "OnLine")
			{
				double angle = ValleLia.Math.StringConvert.GetParameterBracketToDouble(name, 0);
				ValleLia.Math.Point pt = this[angle];
				value = pt.ToString();
			}
			else 
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// The full name is compared here, with no bracket reduction. FlatRatio is read as a
		/// percentage, so "25" sets 0.25. Read-only names such as Normal, StartPoint or OnLine
		/// return false.
		/// </summary>
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value)) { return true; }
			if (name == "PaperModel")
			{
				PaperModel = ValleLia.Math.StringConvert.ToBoolean(value);
			}
			else if (name == "PenColor")
			{
				PenColor = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				PenWidth = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				PenPattern = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "CGColor")
			{
				CGColor = ValleLia.Math.StringConvert.ToUInt32(value);
			}
			else if (name == "StartAngle")
			{
				StartAngle = ValleLia.Math.StringConvert.ToDouble(value);
			}
			else if (name == "EndAngle")
			{
				EndAngle = ValleLia.Math.StringConvert.ToDouble(value);
			}
			else if (name == "Diameter")
			{
				Diameter = ValleLia.Math.StringConvert.ToDouble(value);
			}
			else if (name == "FlatRatio")
			{
				FlatRatio = ValleLia.Math.StringConvert.ToDouble(value) * 0.01;
			}
			else if (name == "RadiusX")
			{
				RadiusX = ValleLia.Math.StringConvert.ToDouble(value);
			}
			else if (name == "RadiusY")
			{
				RadiusY = ValleLia.Math.StringConvert.ToDouble(value);
			}
			else if (name == "BasePoint")
			{
				ValleLia.Math.Point pt = ValleLia.Math.Point.Parse(value);
				BasePoint = pt;
			}
			else if (name == "CenterPoint")
			{
				ValleLia.Math.Point pt = ValleLia.Math.Point.Parse(value);
				CenterPoint = pt;
			}
			else 
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Every check runs, so all messages are collected; errs may be null when only the result
		/// is needed.
		/// </summary>
		public override bool CheckParameters(StringCollection errs)
		{
			bool res = true;
			if (RadiusX <= 0)
			{
				res = false;
				if (errs != null)
				{
					errs.Add("横半径に0以下の数値は指定できません\u3000横半径は直径の半分の値になります");
				}
			}
			if (RadiusY <= 0)
			{
				res = false;
				if (errs != null)
				{
					errs.Add("縦半径に0以下の数値は指定できません\u3000縦半径は扁平率を乗じた値になります");
				}
			}
			if (SweepAngle <= 0)
			{
				res = false;
				if (errs != null)
				{
					errs.Add("開き角度に0以下の数値は指定できません");
				}
			}
			return res;
		}
		/// <summary>
		/// Link names offer CenterPoint, while the property list below offers BasePoint, Normal and
		/// Vector instead.
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			StringCollection items = base.GetParameterNamesOfParameterLink();
			items.Add("Common.PaperModel");
			items.Add("Design.PenColor");
			items.Add("Design.PenWidth");
			items.Add("Design.PenPattern");
			items.Add("Design.CGColor");
			items.Add("Shape.Diameter");
			items.Add("Shape.FlatRatio");
			items.Add("Shape.RadiusY");
			items.Add("Shape.RadiusX");
			items.Add("Shape.StartAngle");
			items.Add("Shape.EndAngle");
			items.Add("Geometry.CenterPoint");
			return items;
		}
		public override StringCollection GetPropertyIDs(ValleLia.Databases.GetPropertyIDsArg arg)
		{
			StringCollection items = base.GetPropertyIDs(arg);
			items.Add("Common.PaperModel");
			items.Add("Design.PenColor");
			items.Add("Design.PenWidth");
			items.Add("Design.PenPattern");
			items.Add("Design.CGColor");
			items.Add("Shape.Diameter");
			items.Add("Shape.FlatRatio");
			items.Add("Shape.RadiusY");
			items.Add("Shape.RadiusX");
			items.Add("Shape.StartAngle");
			items.Add("Shape.EndAngle");
			items.Add("Geometry.BasePoint");
			items.Add("Geometry.Normal");
			items.Add("Geometry.Vector");
			return items;
		}
		public override ValleLia.Databases.DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			ValleLia.Databases.DbEntity.PropertyState state = base.GetPropertyState(propertyID);
			// Only IDs the base left at 0 are resolved. Normal and Vector are shown read-only, and
			// unknown IDs stay 0.
			if (state == 0)
			{
				if (propertyID == "Common.PaperModel")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.PenColor")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.PenWidth")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.PenPattern")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.CGColor")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.Diameter")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.FlatRatio")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.RadiusY")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.RadiusX")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.StartAngle")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Shape.EndAngle")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Geometry.Normal")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.Vector")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
				}
			}
			return state;
		}
		#endregion
		#region Draw
		public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			ValleLia.Drawing.DrawEntity entity = CreateBasicDrawEntity(drawingSurface);
			if (entity == null)
			{
				return null;
			}
			// Check mode draws a recoloured clone so the stored pen colour is kept.
			if (CheckMode)
			{
				ValleLia.Primitives.Primitive clone = primitive.Clone();
				System.Drawing.Color color = GetDisplayCheckColor();
				clone.SetPenColor(color);
				clone.AddDrawItemsToDrawEntity(entity, drawingSurface);
			}
			else
			{
				primitive.AddDrawItemsToDrawEntity(entity, drawingSurface);
			}
			// このエンティティ内の検索用座標リスト
			ValleLia.Math.Point pt = CenterPoint;
			if (drawingSurface != null)
			{
				ValleLia.Math.Matrix mt = drawingSurface.TransformMatrix;
				pt *= mt;
				pt *= drawingSurface.TransformScale;
			}
			System.Drawing.PointF ptf = (System.Drawing.PointF)pt;
			entity.AddSearchRange(ptf);
			return entity;
		}
		/// <summary>
		/// The point names match GetParameter names, so a snapped point can be resolved back
		/// through GetParameter.
		/// </summary>
		public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// 検索用座標リスト
			SearchPoints sps = new SearchPoints();
			ValleLia.Math.Point pt = CenterPoint;
			sps.AddPoint("CenterPoint", pt, drawingSurface);
			pt = StartPoint;
			sps.AddPoint("StartPoint", pt, drawingSurface);
			pt = EndPoint;
			sps.AddPoint("EndPoint", pt, drawingSurface);
			pt = MiddlePoint;
			sps.AddPoint("MiddlePoint", pt, drawingSurface);
			sps.AddOnLine("OnLine", primitive.Shape, drawingSurface);
			return sps;
		}
		public override ValleLia.Drawing.Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			Trackers trs = new Trackers();
			ValleLia.Math.Point pt;
			Tracker tkr;
			// Whichever of top and bottom is nearer the arc midpoint gets the handle, so it sits
			// on the visible arc. For an arc from 0 to 180 that is TopPoint. The bottom handle
			// uses the negated YVector.
			if (MiddlePoint.Distance(TopPoint) < MiddlePoint.Distance(BottomPoint)) 
			{
				string name = "TopPoint";
				tkr = CreateModifyRadiusOfCircleTracker(drawingSurface, name, TopPoint, CenterPoint, Normal, YVector, RadiusY, true, false);
				trs.Add(tkr);
			}
			else 
			{
				string name = "BottomPoint";
				tkr = CreateModifyRadiusOfCircleTracker(drawingSurface, name, BottomPoint, CenterPoint, Normal, YVector * -1, RadiusY, true, false);
				trs.Add(tkr);
			}
			// Same choice for the X radius; the left handle uses the negated Vector.
			if (MiddlePoint.Distance(LeftPoint) < MiddlePoint.Distance(RightPoint)) 
			{
				string name = "LeftPoint";
				tkr = CreateModifyRadiusOfCircleTracker(drawingSurface, name, LeftPoint, CenterPoint, Normal, Vector * -1, RadiusX, true, false);
				trs.Add(tkr);
			}
			else 
			{
				string name = "RightPoint";
				tkr = CreateModifyRadiusOfCircleTracker(drawingSurface, name, RightPoint, CenterPoint, Normal, Vector, RadiusX, true, false);
				trs.Add(tkr);
			}
			// Tracker mode is set only when creation succeeds, but the result is added to the list
			// either way.
			tkr = CreateModifyAngleTracker(drawingSurface, "StartPoint", StartPoint, BasePoint, Normal, (StartPoint - BasePoint).UnitVector(), 0);
			if (tkr != null) { tkr.Mode = TrackerMode.Line; }
			trs.Add(tkr); 

			tkr = CreateModifyAngleTracker(drawingSurface, "EndPoint", EndPoint, BasePoint, Normal, (EndPoint - BasePoint).UnitVector(), 0);
			if (tkr != null) { tkr.Mode = TrackerMode.Line; }
			trs.Add(tkr); 
			pt = BasePoint;
			tkr = CreateRotateTracker(drawingSurface, pt, GetRotateTrackerAngle(Normal, Vector, null)); 
			trs.Add(tkr);

			pt = BasePoint;
			tkr = CreateMoveTracker(drawingSurface, pt);
			trs.Add(tkr);
			return trs;
		}
		public override ValleLia.Drawing.HiddenEntity CreateHiddenEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Tools.HiddenLineSettings hiddenLineSettings)
		{
			ValleLia.Drawing.HiddenEntity entity = CreateBasicHiddenEntity(drawingSurface, 0.0f);
			if (entity == null)
			{
				return null;
			}
			primitive.AddHiddenItemsToHiddenEntity(entity, drawingSurface);
			return entity;
		}
		#endregion
		#region Shading
		/// <summary>
		/// Returns null when the shading settings turn lines off. Check mode recolours the CG
		/// colour of a clone.
		/// </summary>
		public override ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
		{
			if (! shadingDocument.Settings.CreateLine) { return null; }
			ValleLia.Shading.ShadingEntity entity = CreateBasicShadingEntity(shadingDocument);
			if (entity == null)
			{
				return null;
			}
			if (CheckMode)
			{
				ValleLia.Primitives.Primitive clone = primitive.Clone();
				System.Drawing.Color color = GetDisplayCheckColor();
				clone.SetCGColor(color);
				clone.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
			}
			else
			{
				primitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
			}
			return entity;
		}
		#endregion
		#region Borders
		/// <summary>
		/// 図形を囲む最小の矩形を取得する
		/// </summary>
		/// <returns>矩形内に収まる直方体</returns>
		public override ValleLia.Math.Box GetBoundingBox()
		{
			return primitive.GetBoundingBox();
		}
		public override bool IntersectsViewportClipBox(ValleLia.Drawing.ViewportClipBox clipBox)
		{
			return clipBox.Intersects(primitive.Shape);
		}
		/// <summary>
		/// Returns false for another type or viewport. External entities are compared after
		/// shifting clones by their external base point, so neither stored primitive moves. The
		/// tolerance is 0.001.
		/// </summary>
		public override bool IsNearShapeForOverlapEntity(ValleLia.Databases.DbEntity dbEntity)
		{
			ValleLia.Primitives.EllipseArc primitive1 = primitive;
			ValleLia.Primitives.EllipseArc primitive2;

			EllipseArc entity = dbEntity as EllipseArc;
			if (entity == null)
			{
				return false;
			}
			if (ViewportName != entity.ViewportName)
			{
				return false;
			}
			primitive2 = entity.primitive;
			if (this.IsExternal)
			{
				primitive1 = (ValleLia.Primitives.EllipseArc)primitive1.Clone();
				ValleLia.Math.Point externalBasePoint = this.ExternalBasePoint;
				primitive1.Move(externalBasePoint);
			}
			if (entity.IsExternal)
			{
				primitive2 = (ValleLia.Primitives.EllipseArc)primitive2.Clone();
				ValleLia.Math.Point externalBasePoint = entity.ExternalBasePoint;
				primitive2.Move(externalBasePoint);
			}
			return primitive1.IsNear(primitive2, 0.001);
		}
		#endregion
		#region IMove のメンバ
		public virtual void Move(ValleLia.Entities.MoveArg arg)
		{
			Backup();
			primitive.Move(arg.MoveVector);
		}
		#endregion
		#region IRotate のメンバ
		/// <summary>
		/// Moves the base point to the origin, applies the transform, then moves back. Rotate,
		/// Scale and Reverse all use this pattern. Example for Scale: factor 2 about (10,0) takes a
		/// centre at (20,0) to (10,0), then (20,0), then (30,0).
		/// </summary>
		public virtual void Rotate(ValleLia.Entities.RotateArg arg)
		{
			Backup();
			ValleLia.Math.Point pt = -arg.BasePoint;
			primitive.Move(pt);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);
		}
		#endregion
		#region IScale のメンバ
		public virtual void Scale(ValleLia.Entities.ScaleArg arg)
		{
			Backup();
			ValleLia.Math.Point pt = -arg.BasePoint;
			primitive.Move(pt);
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);
		}
		#endregion
		#region IReverse のメンバ
		public virtual void Reverse(ValleLia.Entities.ReverseArg arg)
		{
			Backup();
			ValleLia.Math.Point pt = -arg.BasePoint;
			primitive.Move(pt);
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);
		}
		#endregion
		#region IMeasure のメンバ
		/// <summary>
		/// Returns false without backing up when both names are equal. Later failures return after
		/// Backup has already run. Only radii and centre are written back, through the rounding
		/// setters; the angles are kept.
		/// </summary>
		public virtual bool MeasureMove(ValleLia.Entities.MeasureArg arg)
		{
			string p = null;

			if (arg.BasePointName == arg.MovePointName)
			{
				return false;
			}
			Backup();
			p = null;
			if (! GetParameter(arg.BasePointName, ref p))
			{
				return false;
			}
			ValleLia.Math.Point pt1 = ValleLia.Math.Point.Parse(p);
			if (! GetParameter(arg.MovePointName, ref p))
			{
				return false;
			}
			ValleLia.Math.Point pt2 = ValleLia.Math.Point.Parse(p);
			ValleLia.Math.EllipseArc ea = primitive.Shape;
			if (! arg.MeasureMoveEllipseArc(ref ea, pt1, pt2))
			{
				return false;
			}
			RadiusX = ea.XRadius;
			RadiusY = ea.YRadius;
			BasePoint = ea.Center;
			return true;
		}
		#endregion
		#region ICreatePrimitiveList のメンバ
		/// <summary>
		/// The list gets a clone, so edits to it do not reach this entity.
		/// </summary>
		public virtual ValleLia.Primitives.PrimitiveList CreatePrimitiveList()
		{
			ValleLia.Primitives.PrimitiveList list = new ValleLia.Primitives.PrimitiveList();
			list.Add(primitive.Clone());
			return list;
		}
		#endregion
		#region IModifyRadiusOfCircle のメンバ
		/// <summary>
		/// With IsBaseOppositePoint the opposite point stays fixed and the centre shifts by the
		/// radius change. Example with a unit YVector: RadiusY 10 dragged at TopPoint to 6 moves
		/// the centre 4 toward the bottom, and the bottom point stays where it was. BasePoint must
		/// be set before RadiusY because the shift uses the old radius.
		/// </summary>
		public virtual void ModifyRadiusOfCircle(ValleLia.Entities.ModifyRadiusOfCircleArg arg)
		{
			Backup();
			if (arg.Name == "TopPoint" || arg.Name == "BottomPoint")
			{
				if (arg.IsBaseOppositePoint)
				{
					double v = ValleLia.Math.Calc.RoundEntity(arg.Radius);
					if (arg.Name == "TopPoint") 
					{
						ValleLia.Math.Point pt = YVector * (RadiusY - v);
						BasePoint = BasePoint - pt;
					}
					else
					{
						ValleLia.Math.Point pt = YVector * (RadiusY - v);
						BasePoint = BasePoint + pt;
					}
					RadiusY = v;
				}
				else
				{
					RadiusY = ValleLia.Math.Calc.RoundEntity(arg.Radius);
				}
			}
			else if (arg.Name == "RightPoint" || arg.Name == "LeftPoint")
			{
				if (arg.IsBaseOppositePoint)
				{
					double v = ValleLia.Math.Calc.RoundEntity(arg.Radius);
					if (arg.Name == "RightPoint") 
					{
						ValleLia.Math.Point pt = Vector * (RadiusX - v);
						BasePoint = BasePoint - pt;
					}
					else
					{
						ValleLia.Math.Point pt = Vector * (RadiusX - v);
						BasePoint = BasePoint + pt;
					}
					RadiusX = v;
				}
				else
				{
					RadiusX = ValleLia.Math.Calc.RoundEntity(arg.Radius);
				}
			}
		}
		#endregion
		#region IModifyAngle のメンバ
		public virtual void ModifyAngle(ValleLia.Entities.ModifyAngleArg arg)
		{
			if (arg.Name == "StartPoint")
			{
				// Moving the start by arg.Angle shrinks the sweep by the same amount, so the end
				// stays put. Example: start 30, sweep 90, angle 20 give start 50, sweep 70. A
				// sweep near zero becomes 360, a full ellipse, rather than vanishing.
				double sweep = ValleLia.Math.Angle.Revise360(SweepAngle - arg.Angle);
				if (ValleLia.Math.Calc.IsNearZero(sweep))
				{
					sweep = 360.0;
				}
				// The StartAngle setter already keeps the end fixed, so the explicit sweep that
				// follows agrees with it; Backup happens inside these setters.
				StartAngle = StartAngle + arg.Angle;
				SweepAngle = sweep;
			}
			else if (arg.Name == "EndPoint")
			{
				// Dragging the end changes only the sweep; a near-zero result becomes 360 for the
				// same reason.
				double sweep = ValleLia.Math.Angle.Revise360(SweepAngle + arg.Angle);
				if (ValleLia.Math.Calc.IsNearZero(sweep))
				{
					sweep = 360.0;
				}
				SweepAngle = sweep;
			}
		}
		#endregion
		#region IPrimitiveHL_Flags のメンバ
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
					Backup();
					primitive.HL_Flags = value;
				}
			}
		}
		#endregion
		#region IShadingAlphaType のメンバ
		public virtual ValleLia.Tools.ShadingSettings.AlphaTypes ShadingAlphaType 
		{
			get 
			{
				return primitive.ShadingAlphaType;
			}
			set 
			{
				if (primitive.ShadingAlphaType != value) {
					Backup();
					primitive.ShadingAlphaType = value;
				}
			}
		}
		#endregion
		#endregion
		#endregion
		#endregion
	}
}
