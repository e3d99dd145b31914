using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Primitive of Ellipsoid half class.
	/// </summary>
	[Serializable]
	public class EllipsoidHalf : Primitive
	{
		/// <summary>
		/// Pen color.
		/// </summary>
		public short PenColor;

		/// <summary>
		/// Pen width.
		/// </summary>
		public short PenWidth;

		/// <summary>
		/// Pen pattern.
		/// </summary>
		public short PenPattern;

		/// <summary>
		/// Hatch style.
		/// </summary>
		public short HatchStyle;

		/// <summary>
		/// Hatch pitch.
		/// </summary>
		public float HatchPitch;

		/// <summary>
		/// Hatch width.
		/// </summary>
		public short HatchWidth;

		/// <summary>
		/// DXF color. 
		/// 0x00FF------ is DXFColor.
		/// 0x000000FF is SCFColor.
		/// </summary>
		public uint CGColor;

		/// <summary>
		/// Circle.
		/// </summary>
		public Math.Circle Shape;

		/// <summary>
		/// Half ellipsoid depth.
		/// </summary>
		public double _depth;

		/// <summary>
		/// Half ellipsoid straight depth.
		/// </summary>
		public double _straight;

		/// <summary>
		/// Hide part.
		/// </summary>
		public bool HideShape;

		/// <summary>
		/// Minimum depth.
		/// </summary>
		public const double MinimumDepth = 1e-06;

		#region Internal

		/// <summary>
		/// Get shape's 3D(HideParts).
		/// </summary>
		public override bool Is2D
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Depth.
		/// </summary>
		public double Depth
		{
			get
			{
				return _straight + _depth;
			}
			set
			{
				// Depth is the total height. Setting it keeps the rim and changes only the
				// elliptic part.
				_depth = value - _straight;
			}
		}

		/// <summary>
		/// Straight.
		/// </summary>
		public double Straight
		{
			get
			{
				return _straight;
			}
			set
			{
				// Changing the rim keeps the total height, so the elliptic part shrinks or grows
				// by the same amount.
				double depth = _straight + _depth;
				_straight = value;
				_depth = depth - value;
			}
		}

		/// <summary>
		/// Add line or hatch drawing item.
		/// </summary>
		/// <param name="showItem">Show item.</param>
		/// <param name="hideItem">Hide item.</param>
		/// <param name="shape">Target circle.</param>
		/// <param name="depth">Target circle's depth.</param>
		/// <param name="straght">Target circle's straight.</param>
		/// <param name="simple">Simple drawing flag.</param>
		private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shape, double depth, double straght, bool simple, ref Math.Mesh sideFaceMesh)
		{
			int direction;
			// A normal with no Z means the axis lies in the view plane, so the profile is drawn as
			// an arc. A normal along Z is seen end-on as a circle. Any other tilt falls back to
			// mesh silhouette lines.
			if (Calc.IsNearZero(shape.Normal.Z))
			{
				direction = 1;
			}
			else if (shape.Normal.IsNearXY())
			{
				direction = 0;
			}
			else
			{
				AddDrawItemToByMesh(showItem, hideItem, shape, depth, straght, ref sideFaceMesh);
				return;
			}

			AddDrawItemToByCalc(showItem, hideItem, shape, depth, straght, direction, simple);
		}

		/// <summary>
		/// Add line or hatch drawing item.
		/// By calculation.
		/// </summary>
		/// <param name="showItem">Show item.</param>
		/// <param name="hideItem">Hide item.</param>
		/// <param name="shape">Target circle.</param>
		/// <param name="depth">Target circle's depth.</param>
		/// <param name="straght">Target circle's straight.</param>
		/// <param name="direction">Target circle's direction. 0 or 1(horizon).</param>
		/// <param name="simple">Simple drawing flag.</param>
		private void AddDrawItemToByCalc(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shape, double depth, double straght, int direction, bool simple)
		{
			if (depth < MinimumDepth)
			{
				depth = MinimumDepth;
			}

			if (direction == 1)
			{
				// The ellipse's X axis is set perpendicular to the normal so that the half ellipse
				// opens along the axis.
				shape.Vector = shape.Normal.Vertical();

				// Add side face(top only).
				if (showItem != null)
				{
					Math.EllipseArc ellipse = default(Math.EllipseArc);

					ellipse.Normal = Math.Point.ZVector;
					ellipse.Vector = shape.Vector;

					ellipse.XRadius = shape.Radius;
					ellipse.YRadius = depth;

					// Center of bottom circle.
					Math.Point normal = shape.Normal * straght;
					Math.Point center = shape.Center + normal;
					ellipse.Center = center;

					ellipse.StartAngle = 0d;
					// Only the upper half of the ellipse, 0 to 180 degrees, is the dome seen from
					// the side.
					ellipse.SweepAngle = 180d;
					showItem.AddEllipseArc(ellipse);

					// Add straight lines.
					if (straght > 0d)
					{
						Math.Point p = shape.Vector * shape.Radius;
						Math.Point normalCenter1 = shape.Center + p;
						Math.Point normalCenter2 = shape.Center - p;
						normal = shape.Normal * straght;
						normalCenter1 = normalCenter1 + normal;
						normalCenter2 = normalCenter2 + normal;
						showItem.AddLine(normalCenter1, shape.Center + p);
						showItem.AddLine(normalCenter2, shape.Center - p);
					}
				}

				// Add bottom face(top only).
				if (simple)
				{
					Math.Point p = shape.Vector * shape.Radius;
					Math.Point center1 = shape.Center + p;
					Math.Point center2 = shape.Center - p;
					if (HideShape == false)
					{
						if (showItem != null)
						{
							showItem.AddLine(center1, center2);
						}
					}
					else
					{
						if (hideItem != null)
						{
							hideItem.AddLine(center1, center2);
						}
					}
				}
				else
				{
					Math.Arc arc = default(Math.Arc);

					arc.Center = shape.Center;
					arc.Normal = shape.Normal;
					arc.Vector = shape.Vector;

					arc.Radius = shape.Radius;

					arc.StartAngle = 180d;
					arc.SweepAngle = 180d;

					if (HideShape == false)
					{
						if (showItem != null)
						{
							showItem.AddArc(arc);
						}
					}
					else
					{
						if (hideItem != null)
						{
							hideItem.AddArc(arc);
						}
					}
				}
			}
			else
			{
				// Add top face.
				if (shape.Normal.Z > 0d)
				{
					// Show item.
					if (showItem != null)
					{
						showItem.AddCircle(shape);
					}
				}
				else
				{
					if (HideShape == false)
					{
						// Show item.
						if (showItem != null)
						{
							showItem.AddCircle(shape);
						}
					}
					else
					{
						// Hide item.
						if (hideItem != null)
						{
							hideItem.AddCircle(shape);
						}
					}
				}
			}
		}

		/// <summary>
		/// Add line or hatch drawing item.
		/// By mesh.
		/// </summary>
		/// <param name="showItem">Show item.</param>
		/// <param name="hideItem">Hide item.</param>
		/// <param name="shape">Target circle.</param>
		/// <param name="depth">Target circle's depth.</param>
		/// <param name="straght">Target circle's straight.</param>
		private void AddDrawItemToByMesh(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shape, double depth, double straght, ref Math.Mesh sideFaceMesh)
		{
			if (depth < MinimumDepth)
			{
				depth = MinimumDepth;
			}

			// Create mesh as top side face.
			if (sideFaceMesh == null)
			{
				sideFaceMesh = CreateMeshSideFace(shape, depth, straght, HideShape);
			}

			// Create point array list.
			List<PointFArray> showLineList = null;
			List<PointFArray> hideLineList = null;
			if (showItem != null)
			{
				showLineList = new List<PointFArray>();
			}
			if (hideItem != null)
			{
				hideLineList = new List<PointFArray>();
			}

			// Get mesh drawing lines.
			sideFaceMesh.GetDrawLine(showLineList, hideLineList);

			// Add drawing item.
			if (showItem != null)
			{
				showItem.AddPolyline(showLineList);

				// Add underside circle.
				if ((HideShape == false) && (shape.Normal.Z <= -0.001)) // Near -1
				{
					showItem.AddCircle(shape);
				}
			}
			if (hideItem != null)
			{
				hideItem.AddPolyline(hideLineList);

				// Add underside circle.
				if (HideShape)
				{
					hideItem.AddCircle(shape);
				}
			}
		}

		/// <summary>
		/// Calculate the center piont of sphere.
		/// </summary>
		/// <param name="shape">Target circle.</param>
		/// <param name="straght">Target circle's straight.</param>
		/// <returns>Center piont of sphere.</returns>
		public static Math.Circle CalcCircleOfSphere(Math.Circle shape, double straght)
		{
			// The rim length is clamped to MinimumDepth, so the elliptic base is always offset a
			// little from Shape, even when there is no rim.
			if (straght < MinimumDepth)
			{
				straght = MinimumDepth;
			}

			// Center of top circle.
			Math.Point normal = shape.Normal * straght;
			Math.Point center = shape.Center + normal;

			// Copy top circle to bottom circle.
			Math.Circle bottomCircle = shape;

			// Straight to the bottom from the top.
			bottomCircle.Center = center;

			return bottomCircle;
		}

		/// <summary>
		/// Create Mesh for side face.
		/// </summary>
		/// <param name="shape">Center circle(Plane on the bottom straight).</param>
		/// <param name="depth">Depth of half Ellipsoid.</param>
		/// <param name="straight">Straight length of height direction.</param>
		/// <param name="hideShape">Hide shape flag. True or False(Default).</param>
		/// <returns>Mesh.</returns>
		public static Math.Mesh CreateMeshSideFace(Math.Circle shape, double depth, double straight, bool hideShape)
		{
			if (depth < MinimumDepth)
			{
				depth = MinimumDepth;
			}

			// Calculate the center point of circle.
			var divCenter = CalcCircleOfSphere(shape, straight);

			// Calculate the divide count of circumference.
			var maxDivAngle = Angle.ToDegree(System.Math.PI / 2d); // To "Degree" from "Radian".
			var divideVertical = Calc.GetDivideCount(maxDivAngle, divCenter.Radius);
			
			// The quarter arc from base to apex is split into divideVertical equal steps. Theta
			// never reaches 90 degrees in the loop, and the apex is added as a single vertex.
			double dAngleVertical = (System.Math.PI / 2) / divideVertical;

			var divideHorizon = Calc.GetDivideCount(360d, shape.Radius);

			// Create mesh.
			var mesh = new Math.Mesh();

			// Bottom circle.
			if (straight > 0d)
			{
				var points = shape.Divide(divideHorizon);
				for (int no = 0; no < divideHorizon; no++)
				{
					PointF p = (PointF)points[no];
					mesh.AddVertex(p);
				}
			}

			// Contour.
			for (int i = 0; i < divideVertical; i++)
			{
				// One height.
				double theta = i * dAngleVertical;
				var divc = divCenter;
				// The ring at angle theta is raised by sin(theta)*depth and shrunk to
				// cos(theta)*radius, which traces the elliptic profile. For example, theta=60
				// degrees, depth 10 and radius 20 gives a height of 8.66 and a ring radius of 10.
				divc.Center += divCenter.Normal * (System.Math.Sin(theta) * depth);
				divc.Radius = System.Math.Cos(theta) * shape.Radius;
				var points = divc.Divide(divideHorizon);

				for (int no = 0; no < divideHorizon; no++)
				{
					PointF p = (PointF)points[no];
					mesh.AddVertex(p);
				}
			}

			// Top point.
			PointF topPoint = (PointF)(divCenter.Center + (divCenter.Normal * depth));
			mesh.AddVertex(topPoint);

			if (straight > 0d)
			{
				// When there is a rim, the base ring sits before the contour rings and adds one
				// band. The band count is raised so the quad loop covers it. The apex index below
				// also relies on this.
				divideVertical += 1;
			}

			int ver;
			Math.Mesh.FaceEdgeFlags edge = Math.Mesh.FaceEdgeFlags.None;

			// Bottom side face.
			for (ver = 0; ver < divideVertical - 1; ver++)
			{
				edge = Math.Mesh.FaceEdgeFlags.None;
				if (ver == 0)
				{
					if (hideShape == false)
					{
						if (shape.Normal.Z <= -0.001)
						{
							edge = Math.Mesh.FaceEdgeFlags.BottomFaceHalf; // BottomFaceHalf.
						}
						else
						{
							edge = (Math.Mesh.FaceEdgeFlags.A); // Bottom.
						}
					}
				}

				int no1 = ver * divideHorizon;

				for (int hor = 0; hor < divideHorizon; hor++)
				{
					int next = hor + 1;
					if (next >= divideHorizon)
					{
						next = 0;
					}

					// Each quad joins ring ver to ring ver+1, wrapping the last column back to
					// column 0. Only the first band (the straight rim, or the base ring if there
					// is no rim) gets an edge flag, so only the bottom outline is drawn.
					mesh.AddFace((short)(no1 + hor), (short)(no1 + next),
						(short)(no1 + next + divideHorizon),
						(short)(no1 + hor + divideHorizon),
						edge, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None,
						Math.Mesh.FaceEdgeFlags.None);
				}
			}

			// Top point.
			int point_no = (divideVertical - 1) * divideHorizon;

			int pt2 = point_no + divideHorizon;

			for (int no = 0; no < divideHorizon; no++)
			{
				// Column no of the last ring pairs with the next column, and the index wraps
				// within that ring. Each face repeats the apex index, so it is a degenerate quad,
				// that is, a triangle.
				int no2 = no + point_no + 1;
				if (no2 >= divideHorizon + point_no)
				{
					no2 -= divideHorizon;
				}

				mesh.AddFace((short)(no + point_no), (short)no2,
					(short)pt2, (short)pt2,
					Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None,
					Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None);
			}

			return mesh;
		}

		/// <summary>
		/// Draw mesh data of self.
		/// </summary>
		/// <returns>Mesh.</returns>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			return CreateMesh(divideSetting, Shape, _depth, _straight, HideShape, 0d);
		}

		/// <summary>
		/// Draw mesh. static function.
		/// </summary>
		/// <param name="shape">Shape.</param>
		/// <param name="depth">Depth.</param>
		/// <param name="straght">Straight.</param>
		/// <param name="hideShape">Hide shape flag. True or False(Default).</param>
		/// <returns>Mesh.</returns>
		public static Math.Mesh CreateMesh(DivideSetting divideSetting, Math.Circle shape, double depth, double straght, bool hideShape, double gap)
		{
			if (depth < MinimumDepth)
			{
				depth = MinimumDepth;
			}

			// The gap grows both the radius and the depth. This makes a slightly larger shell used
			// as the gap hide mesh.
			if (gap != 0d)
			{
				shape.Radius = shape.Radius + gap;
				depth = depth + gap;
			}

			// Calculate the center point of circle.
			var divCenter = CalcCircleOfSphere(shape, straght);

			// Calculate the divide count of circumference.
			var maxDivAngle = Angle.ToDegree(System.Math.PI / 2d); // To "Degree" from "Radian".
			var divideVertical = Calc.GetDivideCount(divideSetting, maxDivAngle, divCenter.Radius);
			
			double dAngleVertical = (System.Math.PI / 2) / divideVertical;

			var divideHorizon = Calc.GetDivideCount(divideSetting, 360d, shape.Radius);

			// Create mesh.
			var mesh = new Math.Mesh();

			// divcHor counts the rings that get quads. It is one more when an extra ring (the gap
			// ring or the rim base) comes first in the vertex list.
			int divcHor = divideVertical;
			// Insulation.
			if (gap != 0d)
			{
				// Show inside part.
				var divCenter2 = shape;
				// For a gap mesh, the first ring is pushed back along the normal by the gap. This
				// way the enlarged shell also covers the base face.
				divCenter2.Center -= divCenter2.Normal * gap;

				var points = divCenter2.Divide(divideHorizon);
				for (int no = 0; no < divideHorizon; no++)
				{
					PointF p = (PointF)points[no];
					mesh.AddVertex(p);
				}

				divcHor = divideVertical + 1;
			}
			// Bottom circle.
			else if (straght > 0d)
			{
				var points = shape.Divide(divideHorizon);
				for (int no = 0; no < divideHorizon; no++)
				{
					PointF p = (PointF)points[no];
					mesh.AddVertex(p);
				}

				divcHor = divideVertical + 1;
			}

			// Contour.
			for (int i = 0; i < divideVertical; i++)
			{
				double theta = i * dAngleVertical;
				var divc = divCenter;
				divc.Center += divCenter.Normal * (System.Math.Sin(theta) * depth);
				divc.Radius = System.Math.Cos(theta) * shape.Radius;
				var points = divc.Divide(divideHorizon);

				for (int no = 0; no < divideHorizon; no++)
				{
					PointF p = (PointF)points[no];
					mesh.AddVertex(p);
				}
			}

			// Outside Top point.
			PointF topPoint = (PointF)(divCenter.Center + (divCenter.Normal * depth));
			mesh.AddVertex(topPoint);

			// Outside Bottom point.
			PointF bottomPoint = (PointF)(shape.Center - (shape.Normal * gap));
			mesh.AddVertex(bottomPoint);

			int ver;

			// Contour.
			for (ver = 0; ver < divcHor - 1; ver++)
			{
				int no = ver * divideHorizon;

				for (int hor = 1; hor <= divideHorizon; hor++)
				{
					int aa = no + hor;
					if (aa >= (no + divideHorizon))
					{
						aa = no;
					}

					// aa is the next column in the same ring. It wraps to the ring's first vertex
					// after the last column.
					mesh.AddFace((short)(no + hor - 1), (short)aa, (short)(aa + divideHorizon), (short)(no + hor - 1 + divideHorizon));
				}
			}

			// Top faces.
			int point_no = (divcHor - 1) * divideHorizon;

			for (int no = 0; no < divideHorizon; no++)
			{
				int a = no + 1;

				if (a >= divideHorizon)
				{
					a = 0;
				}

				mesh.AddFace((short)(no + point_no), (short)(a + point_no), (short)(point_no + divideHorizon), (short)(point_no + divideHorizon));
			}

			Math.Mesh.FaceEdgeFlags edge = Math.Mesh.FaceEdgeFlags.None;

			if (hideShape == false)
			{
				edge |= Math.Mesh.FaceEdgeFlags.A;
			}

			// Bottom faces.
			int prevHorAngle1 = point_no + divideHorizon + 1;

			// Each face takes two base-ring segments (hor-2, hor-1, hor) plus the centre, with
			// indices wrapping to 0. An odd divideHorizon makes the last face repeat index 0.
			for (int hor = 2; hor - 2 < divideHorizon; hor += 2)
			{
				int horAngle3 = hor - 2;
				int horAngle1;

				if (hor - 1 < divideHorizon)
				{
					horAngle1 = hor - 1;
				}
				else
				{
					horAngle1 = 0;
				}

				int horAngle2;

				if (hor < divideHorizon)
				{
					horAngle2 = hor;
				}
				else
				{
					horAngle2 = 0;
				}

				// Edge A is set on the two rim sides only when the base is not hidden, so the base
				// outline is drawn only for a visible bottom.
				mesh.AddFace((short)horAngle1, (short)horAngle3,
					(short)prevHorAngle1, (short)horAngle2,
					edge, Math.Mesh.FaceEdgeFlags.None, Math.Mesh.FaceEdgeFlags.None,
					edge);
			}

			return mesh;
		}

		/// <summary>
		/// Duplicate this primitive.
		/// </summary>
		/// <returns>Duplicated self.</returns>
		public override Primitive Clone()
		{
			var prim = new EllipsoidHalf();
			prim.Copy(this);
			return prim; // Return type is Primitive.
		}

		/// <summary>
		/// Copy to self from primitive.
		/// </summary>
		/// <param name="sourcePrimitive">From primitive.</param>
		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);

			var from = sourcePrimitive as EllipsoidHalf;

			if (from != null)
			{
				this.PenColor = from.PenColor;
				this.PenWidth = from.PenWidth;

				this.PenPattern = from.PenPattern;
				this.HatchStyle = from.HatchStyle;
				this.HatchPitch = from.HatchPitch;
				this.HatchWidth = from.HatchWidth;

				this.CGColor = from.CGColor;

				this.HideShape = from.HideShape;

				this.Shape = from.Shape;
				this._depth = from._depth;
				this._straight = from._straight;
			}
		}

		/// <summary>
		/// Read from reader.
		/// </summary>
		/// <param name="reader">DictionaryReader.</param>
		/// <param name="key">Key.</param>
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			reader.ReadInt16(key + "PenColor", ref this.PenColor);
			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);

			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
			
			reader.ReadUInt32(key + "CGColor", ref this.CGColor);

			reader.ReadBoolean(key + "HideShape", ref this.HideShape);

			reader.ReadVector(key + "Normal", ref this.Shape.Normal);
			reader.ReadVector(key + "Vector", ref this.Shape.Vector);
			reader.ReadPoint(key + "Center", ref this.Shape.Center);
			reader.ReadDouble(key + "Radius", ref this.Shape.Radius);

			reader.ReadDouble(key + "Depth", ref this._depth);
			reader.ReadDouble(key + "Straight", ref this._straight);
		}

		/// <summary>
		/// Write to writer.
		/// </summary>
		/// <param name="writer">DictionaryWriter.</param>
		/// <param name="key">Key.</param>
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			short penColorD = this.PenColor;
			writer.WriteInt16(key + "PenColor", penColorD);
			short penWidthD = this.PenWidth;
			writer.WriteInt16(key + "PenWidth", penWidthD);

			short penPatternD = this.PenPattern;
			writer.WriteInt16(key + "PenPattern", penPatternD);
			short hatchStyleD = this.HatchStyle;
			writer.WriteInt16(key + "HatchStyle", hatchStyleD);
			float hatchPitchD = this.HatchPitch;
			writer.WriteSingle(key + "HatchPitch", hatchPitchD);
			short hatchWidthD = this.HatchWidth;
			writer.WriteInt16(key + "HatchWidth", hatchWidthD);
			
			uint cgColorD = this.CGColor;
			writer.WriteUInt32(key + "CGColor", cgColorD);

			bool hideShapeD = this.HideShape;
			writer.WriteBoolean(key + "HideShape", hideShapeD);

			writer.WriteVector(key + "Normal", this.Shape.Normal);
			writer.WriteVector(key + "Vector", this.Shape.Vector);
			writer.WritePoint(key + "Center", this.Shape.Center);
			double radiusD = this.Shape.Radius;
			writer.WriteDouble(key + "Radius", radiusD);

			double depthD = this._depth;
			writer.WriteDouble(key + "Depth", depthD);
			double straightD = this._straight;
			writer.WriteDouble(key + "Straight", straightD);
		}

		/// <summary>
		/// Add drawing items to draw entity.
		/// </summary>
		/// <param name="drawEntity">DrawEntity.</param>
		/// <param name="drawingSurface">Drawing surface.</param>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			Math.Mesh sideFaceMesh = null;

			// Copy data.
			Math.Circle shape = Shape;
			double depth = _depth;
			double straight = _straight;
			if (drawingSurface != null)
			{
				// Copies are transformed so the stored shape is not changed while drawing.
				shape = shape * drawingSurface.TransformMatrix;
				shape = shape * drawingSurface.TransformScale;
				depth = drawingSurface.TransformScale * depth;
				straight = drawingSurface.TransformScale * straight;
			}

			#region Draw lines.

			// Draw lines.
			sideFaceMesh = null;

			// Create show(or hide) lines.
			GdiItem sline = null;
			if (NoneShowPart == false)
			{
				// Show lines are built when hidden-line removal has not finished, or when it does
				// not apply to this primitive.
				if (drawEntity.FinishedHiddenLine == false || HL_NoneHiddenLine || HideShowPart)
				{
					sline = new GdiItem();
					sline.Hide = HideShowPart;

					sline.PenColor = PenColor;
					sline.PenWidth = PenWidth;
					sline.PenPattern = PenPattern;
				}
			}

			// Create cross lines.
			GdiItem hline = null;
			if (NoneHidePart == false)
			{
				hline = new GdiItem();
				hline.Hide = true;

				hline.PenColor = PenColor;
				hline.PenWidth = PenWidth;
				hline.PenPattern = PenPattern;
			}

			// Add drawing items.
			if ((sline != null) || (hline != null))
			{
				AddDrawItemTo(sline, hline, shape, depth, straight, true, ref sideFaceMesh);

				// Add draw items to [DrawEntity].
				if (sline != null)
				{
					drawEntity.AddGdiItem(sline);
				}
				if (hline != null)
				{
					drawEntity.AddGdiItem(hline);
				}
			}

			#endregion

			#region Draw hatch.

			// Draw hatch.
			if (NoneShowPart == false && HatchStyle != 0)
			{
				if (drawEntity.FinishedHiddenLine == false ||
					HL_NoneHiddenLine || HideShowPart)
				{
					float hatchPitch = HatchPitch;
					short hatchStyle = (short)HatchStyle;
					HatchStyle hatchstyle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchstyle != null)
					{
						// Create show part item.
						GdiItem hatch = new GdiItem();
						hatch.Hide = HideShowPart; // Create show part item.

						// Pen.
						hatch.PenColor = PenColor;
						hatch.PenWidth = (short)GetDrawingHatchPenWidth(hatchstyle, HatchWidth);
						hatch.PenPattern = 1; // Solid.

						if ((HideShape == false) && (shape.Normal.Z <= -0.001)) // Near -1
						{
							hatch.AddHatch(shape, hatchstyle);
						}

						if (sideFaceMesh == null)
						{
							sideFaceMesh = CreateMeshSideFace(shape, depth, straight, HideShape);
						}
						hatch.AddHatch(sideFaceMesh, hatchstyle);

						// Add draw items to [DrawEntity].
						drawEntity.AddGdiItem(hatch);
					}
				}
			}

			#endregion

			#region Draw paint.

			// Draw paint.
			if (ShowPaint && drawEntity.NonePaint == false)
			{
				FillItem paint = new FillItem();
				paint.PenColor = PenColor;
				paint.Alpha = AlphaPaint;
				paint.Always = AlwaysPaint;

				if ((HideShape == false) && (shape.Normal.Z <= -0.001)) // Near -1
				{
					paint.AddCircle(shape);
				}

				if (sideFaceMesh == null)
				{
					sideFaceMesh = CreateMeshSideFace(shape, depth, straight, HideShape);
				}

				foreach (Math.Mesh.Face face in sideFaceMesh.Faces)
				{
					// When over maximum drawing item.
					if (paint.Count > 2000)
					{
						drawEntity.AddFillItem(paint);

						paint = new FillItem();
						paint.PenColor = PenColor;
						paint.Alpha = AlphaPaint;
						paint.Always = AlwaysPaint;
					}

					paint.AddMeshFace(face);
				}
				drawEntity.AddFillItem(paint);
			}

			#endregion
		}

		/// <summary>
		/// Add drawing item to hidden entity.
		/// </summary>
		/// <param name="hiddenEntity">HiddenEntity.</param>
		/// <param name="drawingSurface">Drawing surface.</param>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			// Create hide entity item.
			var hitem = new HiddenEntityItem();
			hitem.HiddenLineInEntity = !HL_NotHiddenInEntity;
			hitem.Insulation = InsulationMesh;
			hitem.CrossLinePenColor = PenColor;
			hitem.CrossLinePenWidth = PenWidth;
			hitem.CrossLinePenPattern = PenPattern;

			// Copy data.
			Math.Circle shape = Shape;
			double depth = _depth;
			double straight = _straight;
			if (drawingSurface != null)
			{
				shape = shape * drawingSurface.TransformMatrix;
				shape = shape * drawingSurface.TransformScale;
				depth = drawingSurface.TransformScale * depth;
				straight = drawingSurface.TransformScale * straight;
			}

			// Create Circle line and Hatch for HiddenLine.
			Math.Mesh sideFaceMesh = null;

			if (NoneShowPart == false && HideShowPart == false &&
				HL_NoneHiddenLine == false && hiddenEntity.FinishedHiddenLine == false)
			{
				HiddenLine hiddenLine = new HiddenLine();

				hiddenLine.PenColor = PenColor;
				hiddenLine.PenWidth = PenWidth;
				hiddenLine.PenPattern = PenPattern;

				sideFaceMesh = null;
				AddDrawItemTo(hiddenLine, null, shape, depth, straight, false, ref sideFaceMesh);

				hitem.HiddenLines.Add(hiddenLine);

				short hatchStyle = HatchStyle;
				if (hatchStyle != 0)
				{
					float hatchPitch = HatchPitch;
					HatchStyle hatchstyle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchstyle != null)
					{
						HiddenLine hiddenHatch = new HiddenLine();

						// Pen.
						hiddenHatch.PenColor = PenColor;
						hiddenHatch.PenWidth = (short)GetDrawingHatchPenWidth(hatchstyle, HatchWidth);
						hiddenHatch.PenPattern = 1; // Solid.

						if ((HideShape == false) && (shape.Normal.Z <= -0.001)) // Near -1
						{
							hiddenHatch.AddHatch(shape, hatchstyle);
						}

						if (sideFaceMesh == null)
						{
							sideFaceMesh = CreateMeshSideFace(shape, depth, straight, HideShape);
						}
						hiddenHatch.AddHatch(sideFaceMesh, hatchstyle);

						hitem.HiddenLines.Add(hiddenHatch);
					}
				}
			}

			// Create hide mesh item.
			var mesh = CreateMesh(Calc.DefaultDivideSetting, shape, depth, straight, HideShape, 0d);
			// Back faces and unused vertices are removed once. The same mesh is then shared by
			// several hidden lists.
			mesh.DeleteBackFace();
			mesh.PurgeVertex();

			if (HL_NoneHideMesh == false)
			{
				hitem.HideMeshes.Add(mesh);

				// Gap.
				if (HL_NoneGapHideMesh == false)
				{
					float gap = hiddenEntity.Gap;
					// The gap mesh is built only for a positive gap.
					if (gap > 0f)
					{
						var mesh2 = CreateMesh(Calc.DefaultDivideSetting, shape, depth, straight, HideShape, gap);
						mesh2.DeleteBackFace();
						mesh2.PurgeVertex();
						hitem.GapHideMeshes.Add(mesh2);
					}
				}
			}
			if (HL_NoneCrossLineMesh == false)
			{
				hitem.CrossLineMeshes.Add(mesh);
			}

			if (HL_NoneHideMeshInEntity == false)
			{
				hitem.HideMeshesInEntity.Add(mesh);
			}
			if (HL_NoneCrossLineMeshInEntity == false)
			{
				hitem.CrossLineMeshesInEntity.Add(mesh);
			}

			// Add hide entity item.
			hiddenEntity.Add(hitem);
		}

		/// <summary>
		/// Add shading item for shading entity.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			if (NoneShowPart || HideShowPart)
			{
				return;
			}

			ShadingItem item = new ShadingItem();
			item.Color = this.CGColor;
			item.AlphaType = this.ShadingAlphaType;

			Math.Circle bottom = Shape;
			if (HideShape == false)
			{
				// The base disc faces opposite to the dome, so its normal is flipped before it is
				// added.
				bottom.Normal.Reverse();
				item.AddPrimitive(bottom, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
			}

			int startVertexNoT = item.VertexCount;
			double depth = _depth;
			double straight = _straight;
			if (depth < MinimumDepth)
			{
				depth = MinimumDepth;
			}

			var divideSetting = Application.ShadingSettings.DivideSetting;

			// Calculate the center point of circle.
			var divCenter = CalcCircleOfSphere(Shape, straight);

			// Calculate the divide count of circumference.
			var maxDivAngle = Angle.ToDegree(System.Math.PI / 2d); // To "Degree" from "Radian".
			var divideVertical = Calc.GetDivideCount(divideSetting, maxDivAngle, divCenter.Radius);
			var dAngleVertical = maxDivAngle / divideVertical;

			var maxDivAngle2 = 360d;
			var divideHorizon = Calc.GetDivideCount(divideSetting, maxDivAngle2, Shape.Radius);

			// Straight lines.
			if (straight > 0d)
			{
				var divideCenter = Shape.Divide(divideHorizon);

				for (var hor = 0; hor < divideHorizon; ++hor)
				{
					// Normal.
					Math.Point n = divideCenter[hor] - Shape.Center;
					Math.Point normal = n.UnitVector();

					// Vertex.
					Math.Point vertex = divideCenter[hor];

					item.AddVertex(vertex, normal);
				}
			}

			// Side face vertices.
			for (var ver = 0; ver < divideVertical; ++ver)
			{
				// Here dAngleVertical is in degrees and is converted per ring. The mesh builders
				// above work in radians instead.
				double theta = Angle.ToRadian(ver * dAngleVertical);
				var divc = divCenter;
				divc.Center += divCenter.Normal * (System.Math.Sin(theta) * depth);
				var s = Shape.Radius;
				divc.Radius = System.Math.Cos(theta) * s;
				var divideCenter = divc.Divide(divideHorizon);

				for (var hor = 0; hor < divideHorizon; ++hor)
				{
					// Normals.
					var normal = Math.Point.Empty;

					// Vertices.
					Math.Point vertex = divideCenter[hor];

					item.AddVertex(vertex, normal);
				}
			}

			// Top vertices.
			Math.Point nz = divCenter.Normal * depth;
			Math.Point topCenter = divCenter.Center + nz;

			// The apex is added divideHorizon times, so the last triangle loop has a full ring of
			// vertices to meet.
			for (int hor = divideHorizon; hor > 0; --hor)
			{
				// Normal.
				Math.Point n = topCenter - divCenter.Center;
				Math.Point normal = n.UnitVector();

				item.AddVertex(topCenter, normal);
			}

			// Physical count of division.
			if (straight > 0d)
			{
				divideVertical += 1;
			}

			int verticesCount = divideHorizon * divideVertical;

			// Triangle loops.
			// Side face.
			if (verticesCount > 0)
			{
				var n3 = (short)divideHorizon;
				// n2 steps one ring at a time from the item's first side vertex. The diff offset
				// makes the loop stop once divideHorizon*divideVertical vertices have been
				// covered.
				for (int n2 = startVertexNoT, diff = -startVertexNoT; n2 + diff < verticesCount; n2 += divideHorizon)
				{
					item.AddTriangleLoop((short)n2, (short)(n2 + divideHorizon), n3);
				}
			}

			// Smoothes the specified normal array.
			item.ReCalcNormal(true);

			shadingEntity.Add(item);
		}

		/// <summary>
		/// Get primitives for 2D.
		/// </summary>
		/// <param name="explode2dSettings">Explode2D settings.</param>
		/// <returns>Primitives.</returns>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings,
			EnvelopeData envelopeData)
		{
			Math.Mesh sideFaceMesh = null;

			var primitiveList = new PrimitiveList();
			var envelope = GetBoundingBox();
			// Primitives are made only if the bounding box is not wholly outside the range.
			if (explode2DSettings.Range.Contains3D(envelope) != Math.Rectangle.ContainsRes.Out)
			{
				// Add item for drawing.
				sideFaceMesh = null;
				if (NoneShowPart == false && HideShowPart == false &&
					explode2DSettings.PaintOnly == false)
				{
					if (explode2DSettings.FinishedHiddenLine == false ||
						HL_NoneHiddenLine)
					{
						PrimitiveCreator plist = new PrimitiveCreator();

						// Pen.
						plist.PenColor = PenColor;
						plist.PenWidth = PenWidth;
						plist.PenPattern = PenPattern;

						// Create 2D line.
						AddDrawItemTo(plist, null, Shape, _depth, _straight, true, ref sideFaceMesh);

						// Sort prims.
						foreach (var prim in plist.List)
						{
							prim.HL_NoneHiddenLine = HL_NoneHiddenLine;
							primitiveList.AddRange(prim.Explode2D(explode2DSettings, null));
						}

						// Hatch.
						short hatchStyle = HatchStyle;
						if (hatchStyle != 0)
						{
							float hatchPitch = HatchPitch;
							HatchStyle hatchstyle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
							if (hatchstyle != null)
							{
								// Create hatch.
								PrimitiveCreator plist2 = new PrimitiveCreator();

								// Pen.
								plist2.PenColor = PenColor;
								plist2.PenWidth = (short)GetDrawingHatchPenWidth(hatchstyle, HatchWidth);
								plist2.PenPattern = 1; // Solid.

								if ((HideShape == false) && (Shape.Normal.Z <= -0.001)) // Near -1
								{
									plist2.AddHatch(Shape, hatchstyle);
								}

								if (sideFaceMesh == null)
								{
									sideFaceMesh = CreateMeshSideFace(Shape, _depth, _straight, HideShape);
								}
								plist2.AddHatch(sideFaceMesh, hatchstyle);

								// Sort prims.
								foreach (var prim in plist2.List)
								{
									prim.HL_NoneHiddenLine = HL_NoneHiddenLine;
									primitiveList.AddRange(prim.Explode2D(explode2DSettings, null));
								}
							}
						}
					}
				}

				// Add item for paint.
				if (ShowPaint)
				{
					if (explode2DSettings.NonePaint == false || AlwaysPaint == true)
					{
						if (explode2DSettings.PaintOnly == false || AlwaysPaint == false)
						{
							// Create paint.
							PrimitiveCreator plist = new PrimitiveCreator();
							plist.PenColor = PenColor;
							plist.AlphaPaint = AlphaPaint;
							plist.AlwaysPaint = AlwaysPaint;

							if ((HideShape == false) && (Shape.Normal.Z <= -0.001)) // Near -1
							{
								plist.AddPaint(Shape);
							}

							if (sideFaceMesh == null)
							{
								sideFaceMesh = CreateMeshSideFace(Shape, _depth, _straight, HideShape);
							}
							if (sideFaceMesh != null)
							{
								plist.AddPaint(sideFaceMesh);
							}

							// Sort prims.
							foreach (var prim in plist.List)
							{
								primitiveList.AddRange(prim.Explode2D(explode2DSettings, null));
							}
						}
					}
				}
			}

			return primitiveList;
		}

		/// <summary>
		/// Add search point.
		/// </summary>
		/// <param name="searchPoints">Search points.</param>
		/// <param name="drawingSurface">Drawing surface.</param>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			// The apex lies at the full height, rim plus depth, along the normal.
			var normal = Shape.Normal * (_straight + _depth);
			var point = Shape.Center + normal;
			searchPoints.AddPrimitivePoint(point, drawingSurface); // Top point.

			for (int i = 0; i < 4; i++)
			{
				point = Shape.get_Edge(i);
				searchPoints.AddPrimitivePoint(point, drawingSurface); // Edge point.
			}

			searchPoints.AddPrimitivePoint(Shape.Center, drawingSurface); // Center point.

			for (int i = 0; i < 4; i++)
			{
				// These are points at 45, 135, 225 and 315 degrees, between the edge points.
				point = Shape.GetPointInCircumference((i * 90d) + 45d);
				searchPoints.AddPrimitivePoint(point, drawingSurface); // Circumference point.
			}

			searchPoints.AddPrimitiveLine(Shape, drawingSurface); // Center line.
		}

		/// <summary>
		/// Move.
		/// </summary>
		/// <param name="vector">Move vector.</param>
		public override void Move(Math.Point vector)
		{
			Shape.Move(vector);
		}

		/// <summary>
		/// Rotate.
		/// </summary>
		/// <param name="mat">Rotate matrix.</param>
		public override void Rotate(Matrix mat)
		{
			Shape.Rotate(mat);
		}

		/// <summary>
		/// Scale.
		/// </summary>
		/// <param name="scale">Scale rate.</param>
		public override void Scale(double scale)
		{
			Shape.Scale(scale);

			// The rim and depth scale with the shape so its proportions are kept.
			_depth *= scale;
			_straight *= scale;
		}

		/// <summary>
		/// Reverse.
		/// </summary>
		/// <param name="x">X-axis reverse(true or false(default)).</param>
		/// <param name="y">Y-axis reverse(true or false(default)).</param>
		/// <param name="z">Z-axis reverse(true or false(default)).</param>
		public override void Reverse(bool x, bool y, bool z)
		{
			Shape.Reverse(x, y, z);
		}

		/// <summary>
		/// Get bounding box.
		/// </summary>
		/// <returns>Bounding box.</returns>
		public override Box GetBoundingBox()
		{
			Box box = default(Box);

			var lenWH = this.Shape.Radius * 2d;
			box.Width = lenWH;
			box.Height = lenWH;
			// The box depth is the full height, including the rim.
			box.Depth = _straight + _depth;

			box.Center = this.Shape.Center;
			box.Normal = this.Shape.Normal;
			box.Vector = this.Shape.Vector;

			return box;
		}

		/// <summary>
		/// Get imports parameters.
		/// </summary>
		/// <param name="targetName">Target name.</param>
		/// <param name="parameter">Parameter.</param>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.SetValue(targetName + "PenColor", PenColor);
			parameter.SetValue(targetName + "PenWidth", PenWidth);

			parameter.SetValue(targetName + "PenPattern", PenPattern);
			parameter.SetValue(targetName + "HatchStyle", HatchStyle);
			parameter.SetValue(targetName + "HatchPitch", HatchPitch);
			parameter.SetValue(targetName + "HatchWidth", HatchWidth);
			
			parameter.SetValue(targetName + "CGColor", CGColor);

			parameter.SetValue(targetName + "HideShape", HideShape);

			parameter.SetValue(targetName + "Center", this.Shape.Center);
			parameter.SetValue(targetName + "Normal", this.Shape.Normal);
			parameter.SetValue(targetName + "Vector", this.Shape.Vector);
			parameter.SetValue(targetName + "Radius", this.Shape.Radius);

			// Depth and Straight.
			double depth = _straight + _depth;
			parameter.SetValue(targetName + "Depth", depth);
			double straight = _straight;
			parameter.SetValue(targetName + "Straight", straight);
		}

		/// <summary>
		/// Input items.
		/// </summary>
		/// <param name="targetName">Target name.</param>
		/// <param name="parameter">Parameter.</param>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);

			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
			
			parameter.GetValue(targetName + "CGColor", ref CGColor);

			parameter.GetValue(targetName + "HideShape", ref HideShape);

			parameter.GetValue(targetName + "Center", ref Shape.Center);
			parameter.GetValue(targetName + "Normal", ref Shape.Normal);
			parameter.GetValue(targetName + "Vector", ref Shape.Vector);
			parameter.GetValue(targetName + "Radius", ref Shape.Radius);

			// Depth and Straight.
			{
				double depth = 0d;
				parameter.GetValue(targetName + "Depth", ref depth);
				// _depth is found from the rim loaded earlier. Straight is then set through its
				// property, which keeps the total height.
				_depth = depth - _straight;
			}
			{
				double straight = 0d;
				parameter.GetValue(targetName + "Straight", ref straight);
				this.Straight = straight;
			}
		}

		/// <summary>
		/// Get center point parameter. For parametric creating for 2D.
		/// </summary>
		/// <param name="targetName">Target name.</param>
		/// <param name="parameter">Parameter.</param>
		public override void GetParametricPointParameter(string targetName,
			SettingsProvider parameter)
		{
			parameter.SetValue(targetName + "Center", this.Shape.Center);
		}

		/// <summary>
		/// Get axis parameter. For parametric creating for 2D.
		/// </summary>
		/// <param name="vectorBaseAxis">Vector base axis.</param>
		/// <param name="axis">Axis.</param>
		/// <param name="targetName">Target name.</param>
		/// <param name="parameter">Parameter.</param>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis,
			ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			Math.Point[] vector = new Math.Point[3];
			vector[0] = Shape.Vector;
			vector[1] = Shape.YVector;
			vector[2] = Shape.Normal;
			var direction = GetNearAxis(axis, vectorBaseAxis, vector);

			// Set parameter.
			switch (direction)
			{
				case ParameterAxis.XY:
					double radius = Shape.Radius;
					parameter.SetValue(targetName + "Radius", radius);
					break;

				case ParameterAxis.Z:
					double depth = _straight + _depth;
					parameter.SetValue(targetName + "Depth", depth);
					break;
			}
		}

		/// <summary>
		/// Get pen color.
		/// </summary>
		/// <returns>Pen color.</returns>
		public override short GetPenColor()
		{
			return PenColor;
		}

		/// <summary>
		/// Get pen width.
		/// </summary>
		/// <returns>Pen width.</returns>
		public override short GetPenWidth()
		{
			return PenWidth;
		}

		/// <summary>
		/// Get pen pattern.
		/// </summary>
		/// <returns>Pen pattern.</returns>
		public override short GetPenPattern()
		{
			return PenPattern;
		}

		/// <summary>
		/// Get hatch style.
		/// </summary>
		/// <returns>Hatch style.</returns>
		public override short GetHatchStyle()
		{
			return HatchStyle;
		}

		/// <summary>
		/// Get hatch pitch.
		/// </summary>
		/// <returns>Hatch pitch.</returns>
		public override float GetHatchPitch()
		{
			return HatchPitch;
		}

		/// <summary>
		/// Get hatch width.
		/// </summary>
		/// <returns>Hatch width.</returns>
		public override short GetHatchWidth()
		{
			return HatchWidth;
		}

		/// <summary>
		/// Get DXF color.
		/// </summary>
		/// <returns>DXF color.</returns>
		public override uint GetCGColor()
		{
			return CGColor;
		}

		/// <summary>
		/// Set pen color.
		/// </summary>
		/// <param name="penColor">Pen color.</param>
		public override void SetPenColor(short penColor)
		{
			PenColor = penColor;
		}

		/// <summary>
		/// Set pen width.
		/// </summary>
		/// <param name="penWidth">Pen width.</param>
		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}

		/// <summary>
		/// Set pen pattern.
		/// </summary>
		/// <param name="penPattern">Pen pattern.</param>
		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}

		/// <summary>
		/// Set hatch style.
		/// </summary>
		/// <param name="hatchStyle">Hatch style.</param>
		public override void SetHatchStyle(short hatchStyle)
		{
			HatchStyle = hatchStyle;
		}

		/// <summary>
		/// Set hatch pitch.
		/// </summary>
		/// <param name="hatchPitch">Hatch pitch.</param>
		public override void SetHatchPitch(float hatchPitch)
		{
			HatchPitch = hatchPitch;
		}

		/// <summary>
		/// Set hatch width.
		/// </summary>
		/// <param name="hatchWidth">Hatch width.</param>
		public override void SetHatchWidth(short hatchWidth)
		{
			HatchWidth = hatchWidth;
		}

		/// <summary>
		/// Set DXF color.
		/// </summary>
		/// <param name="cgColor">DXF color.</param>
		public override void SetCGColor(uint cgColor)
		{
			CGColor = cgColor;
		}

		/// <summary>
		/// Check as IFCSufaceModelShape.
		/// </summary>
		/// <returns>True or False(default).</returns>
		public override bool IsIfcSurfaceModelShape()
		{
			// Shapes with a radius or total height under 0.1 are reported as surface models.
			if ((Shape.Radius < 0.1d) || ((_straight + _depth) < 0.1d))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Get base point.
		/// </summary>
		/// <returns>Base point.</returns>
		public override Math.Point GetBasePoint()
		{
			return Shape.Center;
		}

		/// <summary>
		/// Is near with primitive.
		/// </summary>
		/// <param name="primitive">Target primitive.</param>
		/// <param name="epsilon">Tolerance.</param>
		/// <returns>True when near.</returns>
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			var target = primitive as EllipsoidHalf;
			if (target == null)
				return false;

			if (!this.Shape.IsNear(target.Shape, epsilon))
				return false;
			// The parts are compared separately, so equal totals with a different split do not
			// count as near.
			if (!Calc.IsNearValue(this._depth, target._depth, epsilon))
				return false;
			if (!Calc.IsNearValue(this._straight, target._straight, epsilon))
				return false;

			return true;
		}
		#endregion
	}
}
