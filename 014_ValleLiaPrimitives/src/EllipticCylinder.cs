/*
 * Turns an elliptic cylinder, stored as a base ellipse plus a depth along its normal, into outputs
 * for the rest of the program: screen drawing and fill items, hidden-line meshes and lines,
 * shading triangles, 2D primitives, snap points, and saved or parametric values. The far-end
 * ellipse is never stored; ShapeOfUpper rebuilds it on demand. Every geometric change therefore
 * edits only ShapeOfLower and Depth. Drawing, painting and angle lookups share one routine: the
 * points of Divide are scanned for the two extreme points across the view. Those points mark the
 * silhouette edges. Mesh builders place the lower ring, the upper ring and then the two centres in
 * a fixed vertex order.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Serializable primitive whose whole geometry is ShapeOfLower and Depth. Is2D is false, and
	/// every rendering path builds both end caps and the side surface from those two values.
	/// </summary>
	[Serializable]
	public class EllipticCylinder : Primitive
	{
		/// <summary>
		/// Passed as the pen colour to every line, hatch and fill item. Read also uses it as a
		/// palette index when no CGColor key is stored.
		/// </summary>
		public short PenColor;

		public short PenWidth;

		public short PenPattern;

		public short HatchStyle;

		/// <summary>
		/// Combined with HatchStyle in Application.HatchStyles.GetHatchStyle. A HatchStyle of 0
		/// turns hatching off in every path here.
		/// </summary>
		public float HatchPitch;

		public short HatchWidth;

		/// <summary>
		/// Colour given to the shading item. Read fills it from the palette entry of PenColor, or
		/// 0, when the stored key is missing.
		/// </summary>
		public uint CGColor;

		/// <summary>
		/// When set, the lower end is sent to the hide item instead of the show item, its mesh loop
		/// gets no visible edges, and it is left out of the shading caps.
		/// </summary>
		public bool HideShapeOfLower;

		public bool HideShapeOfUpper;

		/// <summary>
		/// Distance from the lower ellipse to the upper one, measured along ShapeOfLower.Normal.
		/// Scale multiplies it, and a drawing surface multiplies it by TransformScale.
		/// </summary>
		public double Depth;

		/// <summary>
		/// The only stored shape. Center, Normal, Vector and both radii are read and written one by
		/// one as separate keys.
		/// </summary>
		public Math.Ellipse ShapeOfLower;

		/// <summary>
		/// Derived on each access by moving the lower centre by Normal times Depth. For example,
		/// centre (0,0,0), normal (0,0,1) and Depth 5 give an upper centre of (0,0,5) with the same
		/// radii and Vector.
		/// </summary>
		public Math.Ellipse ShapeOfUpper
		{
			get
			{
				var result = ShapeOfLower;
				var point = ShapeOfLower.Normal * Depth;
				result.Center+=(point);
				return result;
			}
		}

		/// <summary>
		/// Always false, so callers treat this primitive as a solid. The return value is marshalled
		/// as a one-byte bool.
		/// </summary>
		public override bool Is2D
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the angle, measured on the lower ellipse from its Vector, of the silhouette
		/// point used by AddSearchPoints. The ellipse is first taken into view space when a surface
		/// is given. The choice of extreme point repeats the rule in AddDrawItemTo and GetPaintAre,
		/// so snap lines match the drawn side lines.
		/// </summary>
		public double GetAngle1(IDrawingSurface drawingSurface)
		{
			var ellipse = ShapeOfLower;
			if (drawingSurface != null)
			{
				var transformMatrix = drawingSurface.TransformMatrix;
				ellipse *= transformMatrix;
				ellipse *= drawingSurface.TransformScale;
			}
			// The unit vector across the view is Normal crossed with Z. Points on the ellipse that
			// are extreme along it are where the side lines touch the ends.
			var vector = Math.Point.ZVector;
			var point = Math.Point.Cross(ellipse.Normal, vector);
			var direction = point.UnitVector();
			// Linear scan over the points of Divide. array[0] keeps the point with the smallest
			// Valvavan value against the across direction, and array[1] keeps the point with the
			// largest. Both start at the first point, so with a single point both are that point.
			var pointArray = ellipse.Divide();
			var array = new Math.Point[2];
			var minValue = Math.Point.Valvavan(direction, pointArray[0] - ellipse.Center);
			var maxValue = Math.Point.Valvavan(direction, pointArray[0] - ellipse.Center);
			array[0] = pointArray[0];
			array[1] = pointArray[0];
			var i = 1;
			if (i < pointArray.Count)
			{
				do
				{
					var offsetAlong = Math.Point.Valvavan(direction, pointArray[i] - ellipse.Center);
					if (minValue > offsetAlong)
					{
						minValue = offsetAlong;
						array[0] = pointArray[i];
					}
					if (maxValue < offsetAlong)
					{
						maxValue = offsetAlong;
						array[1] = pointArray[i];
					}
					i++;
				}
				while (i < pointArray.Count);
			}
			// Z crossed with the across direction gives a second in-view direction. Testing Vector
			// against it sets leansToSide, and the sign of Normal.Z sets facesDown.
			var point2 = Math.Point.Cross(Math.Point.ZVector, direction);
			var point3 = point2.UnitVector();
			int leansToSide;
			if (Math.Point.Valvavan(ellipse.Vector, point3) > 0.0)
			{
				leansToSide = 1;
			}
			else
			{
				leansToSide = 0;
			}
			int facesDown;
			if (ellipse.Normal.Z < 0.0)
			{
				facesDown = 1;
			}
			else
			{
				facesDown = 0;
			}
			double result;
			// Exactly one of the two flags picks the minimum point. Both set, or neither, picks
			// the maximum point. For example, Normal.Z -0.5 with a positive Vector test gives 1
			// XOR 1 = 0, so array[1] is used.
			if ((facesDown ^ leansToSide) != 0)
			{
				var point4 = array[0] - ellipse.Center;
				var vector2 = point4.UnitVector();
				result = Math.Point.Angle(ellipse.Vector, vector2);
			}
			else
			{
				var point5 = array[1] - ellipse.Center;
				var vector3 = point5.UnitVector();
				result = Math.Point.Angle(ellipse.Vector, vector3);
			}
			return result;
		}

		/// <summary>
		/// Emits the outline of the cylinder into a show sink and a hide sink; either sink may be
		/// null. End faces go to the show sink only when their Hide flag is off, otherwise to the
		/// hide sink. Side lines go only to the show sink. simple picks straight end lines over
		/// half arcs when the axis lies flat in the view. shapeOfLower and depth arrive already
		/// transformed to the view.
		/// </summary>
		private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Ellipse shapeOfLower, double depth, [MarshalAs(UnmanagedType.U1)] bool simple)
		{
			// Axis nearly along Z: the cylinder is seen end-on, so one ellipse is drawn, either
			// the lower one or the one shifted to the upper end. The choice depends on which end
			// has the larger Z.
			if (shapeOfLower.Normal.IsNearXY())
			{
				if (shapeOfLower.Normal.Z < 0.0)
				{
					if (!HideShapeOfLower)
					{
						showItem?.AddEllipse(shapeOfLower);
					}
					else
					{
						hideItem?.AddEllipse(shapeOfLower);
					}
				}
				else
				{
					var point = shapeOfLower.Normal * depth;
					shapeOfLower.Center+=(point);
					if (!HideShapeOfUpper)
					{
						showItem?.AddEllipse(shapeOfLower);
					}
					else
					{
						hideItem?.AddEllipse(shapeOfLower);
					}
				}
			}
			else
			{
				// Tilted or flat axis: find the two extreme points of the lower ellipse across the
				// view. Each one is extruded by Normal times depth to give the two side lines.
				var vector = Math.Point.ZVector;
				var point2 = Math.Point.Cross(shapeOfLower.Normal, vector);
				var direction = point2.UnitVector();
				var pointArray = shapeOfLower.Divide();
				var array = new Math.Point[2];
				var minValue = Math.Point.Valvavan(direction, pointArray[0] - shapeOfLower.Center);
				var maxValue = Math.Point.Valvavan(direction, pointArray[0] - shapeOfLower.Center);
				array[0] = pointArray[0];
				array[1] = pointArray[0];
				var i = 1;
				if (i < pointArray.Count)
				{
					do
					{
						var offsetAlong = Math.Point.Valvavan(direction, pointArray[i] - shapeOfLower.Center);
						if (minValue > offsetAlong)
						{
							minValue = offsetAlong;
							array[0] = pointArray[i];
						}
						if (maxValue < offsetAlong)
						{
							maxValue = offsetAlong;
							array[1] = pointArray[i];
						}
						i++;
					}
					while (i < pointArray.Count);
				}
				var item = array[0];
				var item2 = array[1];
				var point3 = shapeOfLower.Normal * depth;
				var p = item + point3;
				var p2 = item2 + point3;
				if (showItem != null)
				{
					showItem.AddLine(item, p);
					showItem.AddLine(item2, p2);
				}
				// Axis lying in the view plane: each end ellipse is seen edge-on.
				if (Calc.IsNearZero(shapeOfLower.Normal.Z))
				{
					// In simple mode each end collapses to a straight line between its two extreme
					// points.
					if (simple)
					{
						if (!HideShapeOfLower)
						{
							showItem?.AddLine(item, item2);
						}
						else
						{
							hideItem?.AddLine(item, item2);
						}
						if (!HideShapeOfUpper)
						{
							showItem?.AddLine(p, p2);
						}
						else
						{
							hideItem?.AddLine(p, p2);
						}
					}
					else
					{
						// Otherwise each end becomes a half arc of 180 degrees. It starts at the
						// extreme point picked by the same XOR rule as GetAngle1, and when the
						// maximum point is picked the arc Vector is negated. The same arc is then
						// shifted by normal times depth for the upper end.
						var ellipseArc = default(Math.EllipseArc);
						ellipseArc.Center = shapeOfLower.Center;
						ellipseArc.Normal = shapeOfLower.Normal;
						ellipseArc.Vector = shapeOfLower.Vector;
						ellipseArc.XRadius = shapeOfLower.XRadius;
						ellipseArc.YRadius = shapeOfLower.YRadius;
						var point4 = Math.Point.Cross(Math.Point.ZVector, direction);
						var point5 = point4.UnitVector();
						int leansToSide;
						if (Math.Point.Valvavan(shapeOfLower.Vector, point5) > 0.0)
						{
							leansToSide = 1;
						}
						else
						{
							leansToSide = 0;
						}
						int facesDown;
						if (shapeOfLower.Normal.Z < 0.0)
						{
							facesDown = 1;
						}
						else
						{
							facesDown = 0;
						}
						if ((facesDown ^ leansToSide) != 0)
						{
							var point6 = array[0] - shapeOfLower.Center;
							var vector2 = point6.UnitVector();
							ellipseArc.StartAngle = Math.Point.Angle(shapeOfLower.Vector, vector2);
							ellipseArc.Vector = shapeOfLower.Vector;
						}
						else
						{
							var point7 = array[1] - shapeOfLower.Center;
							var vector3 = point7.UnitVector();
							ellipseArc.StartAngle = Math.Point.Angle(shapeOfLower.Vector, vector3);
							var vector4 = -shapeOfLower.Vector;
							ellipseArc.Vector = vector4;
						}
						ellipseArc.SweepAngle = 180.0;
						if (!HideShapeOfLower)
						{
							showItem?.AddEllipseArc(ellipseArc);
						}
						else
						{
							hideItem?.AddEllipseArc(ellipseArc);
						}
						ellipseArc.Center+=(point3);
						if (!HideShapeOfUpper)
						{
							showItem?.AddEllipseArc(ellipseArc);
						}
						else
						{
							hideItem?.AddEllipseArc(ellipseArc);
						}
					}
				}
				else
				{
					// General tilt: one end is seen in full and the other only partly. The half
					// arc built here is the part of the far end that is shown.
					var ellipseArc = default(Math.EllipseArc);
					ellipseArc.Center = shapeOfLower.Center;
					ellipseArc.Normal = shapeOfLower.Normal;
					ellipseArc.XRadius = shapeOfLower.XRadius;
					ellipseArc.YRadius = shapeOfLower.YRadius;
					var point8 = Math.Point.Cross(Math.Point.ZVector, direction);
					var point9 = point8.UnitVector();
					int leansToSide;
					if (Math.Point.Valvavan(shapeOfLower.Vector, point9) > 0.0)
					{
						leansToSide = 1;
					}
					else
					{
						leansToSide = 0;
					}
					int facesDown;
					if (shapeOfLower.Normal.Z < 0.0)
					{
						facesDown = 1;
					}
					else
					{
						facesDown = 0;
					}
					if ((facesDown ^ leansToSide) != 0)
					{
						var point10 = array[0] - shapeOfLower.Center;
						var vector5 = point10.UnitVector();
						ellipseArc.StartAngle = Math.Point.Angle(shapeOfLower.Vector, vector5);
						ellipseArc.Vector = shapeOfLower.Vector;
					}
					else
					{
						var point11 = array[1] - shapeOfLower.Center;
						var vector6 = point11.UnitVector();
						ellipseArc.StartAngle = Math.Point.Angle(shapeOfLower.Vector, vector6);
						var vector7 = -shapeOfLower.Vector;
						ellipseArc.Vector = vector7;
					}
					ellipseArc.SweepAngle = 180.0;
					// Normal pointing down in the view: the lower ellipse is drawn in full. On the
					// upper end, the chosen half arc goes to the show sink and the opposite half,
					// rotated by 180 degrees, goes to the hide sink. If the upper end is hidden,
					// its whole ellipse goes to the hide sink.
					if (shapeOfLower.Normal.Z < 0.0)
					{
						if (!HideShapeOfLower)
						{
							showItem?.AddEllipse(shapeOfLower);
						}
						else
						{
							hideItem?.AddEllipse(shapeOfLower);
						}
						if (!HideShapeOfUpper)
						{
							ellipseArc.Center+=(point3);
							showItem?.AddEllipseArc(ellipseArc);
							ellipseArc.StartAngle = Angle.Revise360(ellipseArc.StartAngle + 180.0);
							hideItem?.AddEllipseArc(ellipseArc);
						}
						else
						{
							shapeOfLower.Center+=(point3);
							hideItem?.AddEllipse(shapeOfLower);
						}
					}
					else
					{
						// Normal pointing up: the roles swap. The lower end is split into shown
						// and hidden halves, and the upper ellipse is drawn in full after the
						// centre is moved by normal times depth.
						if (!HideShapeOfLower)
						{
							showItem?.AddEllipseArc(ellipseArc);
							ellipseArc.StartAngle = Angle.Revise360(ellipseArc.StartAngle + 180.0);
							hideItem?.AddEllipseArc(ellipseArc);
						}
						else
						{
							hideItem?.AddEllipse(shapeOfLower);
						}
						shapeOfLower.Center+=(point3);
						if (!HideShapeOfUpper)
						{
							showItem?.AddEllipse(shapeOfLower);
						}
						else
						{
							hideItem?.AddEllipse(shapeOfLower);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the outline polygon used for hatch and fill from view-space inputs, following the
		/// same three cases as AddDrawItemTo. Returns null when the axis is nearly along Z and the
		/// end facing the view is hidden. Callers treat null as having nothing to paint.
		/// </summary>
		private PointArray GetPaintAre(Math.Ellipse shapeOfLower, double depth)
		{
			PointArray result = null;
			if (shapeOfLower.Normal.IsNearXY())
			{
				if (shapeOfLower.Normal.Z < 0.0)
				{
					if (!HideShapeOfLower)
					{
						// The lower cap is the visible one here. Its normal is reversed before
						// dividing so its points run in the opposite order from an upward-facing
						// cap.
						shapeOfLower.Normal.Reverse();
						result = shapeOfLower.Divide();
					}
				}
				else if (!HideShapeOfUpper)
				{
					var point = shapeOfLower.Normal * depth;
					shapeOfLower.Center+=(point);
					result = shapeOfLower.Divide();
				}
			}
			else if (Calc.IsNearZero(shapeOfLower.Normal.Z))
			{
				// Flat axis: the outline is the rectangle between the two extreme points and their
				// copies at the upper end.
				var vector = Math.Point.ZVector;
				var point2 = Math.Point.Cross(shapeOfLower.Normal, vector);
				var direction = point2.UnitVector();
				var pointArray = shapeOfLower.Divide();
				var array = new Math.Point[2];
				var minValue = Math.Point.Valvavan(direction, pointArray[0] - shapeOfLower.Center);
				var maxValue = Math.Point.Valvavan(direction, pointArray[0] - shapeOfLower.Center);
				array[0] = pointArray[0];
				array[1] = pointArray[0];
				var i = 1;
				if (i < pointArray.Count)
				{
					do
					{
						var offsetAlong = Math.Point.Valvavan(direction, pointArray[i] - shapeOfLower.Center);
						if (minValue > offsetAlong)
						{
							minValue = offsetAlong;
							array[0] = pointArray[i];
						}
						if (maxValue < offsetAlong)
						{
							maxValue = offsetAlong;
							array[1] = pointArray[i];
						}
						i++;
					}
					while (i < pointArray.Count);
				}
				// Order is lower max, upper max, upper min, lower min, so consecutive points walk
				// round the rectangle.
				var p = array[1];
				var p2 = array[0];
				var point3 = shapeOfLower.Normal * depth;
				var p3 = p + point3;
                var p4 = p2 + point3;
                result = new PointArray();
                result.Add(p);
                result.Add(p3);
                result.Add(p4);
                result.Add(p2);
            }
            else
            {
				// General tilt: two half arcs, one per end, are joined into one point list. Some
				// are reversed, and some start angles are turned by 180 degrees, so the list
				// follows the silhouette outline. Which combination is used depends on the facing
				// direction and on the HideShapeOfLower and HideShapeOfUpper flags.
				var ellipseArc = default(Math.EllipseArc);
				ellipseArc.Center = shapeOfLower.Center;
				ellipseArc.Normal = shapeOfLower.Normal;
				ellipseArc.XRadius = shapeOfLower.XRadius;
				ellipseArc.YRadius = shapeOfLower.YRadius;
				var point4 = shapeOfLower.Normal * depth;
				var vector2 = Math.Point.ZVector;
				var point5 = Math.Point.Cross(shapeOfLower.Normal, vector2);
				var direction = point5.UnitVector();
				var pointArray = shapeOfLower.Divide();
				var array = new Math.Point[2];
				var minValue = Math.Point.Valvavan(direction, pointArray[0] - shapeOfLower.Center);
				var maxValue = Math.Point.Valvavan(direction, pointArray[0] - shapeOfLower.Center);
				array[0] = pointArray[0];
				array[1] = pointArray[0];
				var i = 1;
				if (i < pointArray.Count)
				{
					do
					{
						var offsetAlong = Math.Point.Valvavan(direction, pointArray[i] - shapeOfLower.Center);
						if (minValue > offsetAlong)
						{
							minValue = offsetAlong;
							array[0] = pointArray[i];
						}
						if (maxValue < offsetAlong)
						{
							maxValue = offsetAlong;
							array[1] = pointArray[i];
						}
						i++;
					}
					while (i < pointArray.Count);
				}
				var point6 = Math.Point.Cross(Math.Point.ZVector, direction);
				var point7 = point6.UnitVector();
				int leansToSide;
				if (Math.Point.Valvavan(shapeOfLower.Vector, point7) > 0.0)
				{
					leansToSide = 1;
				}
				else
				{
					leansToSide = 0;
				}
				int facesDown;
				if (shapeOfLower.Normal.Z < 0.0)
				{
					facesDown = 1;
				}
				else
				{
					facesDown = 0;
				}
				if ((facesDown ^ leansToSide) != 0)
				{
					var point8 = array[0] - shapeOfLower.Center;
					var vector3 = point8.UnitVector();
					ellipseArc.StartAngle = Math.Point.Angle(shapeOfLower.Vector, vector3);
					ellipseArc.Vector = shapeOfLower.Vector;
				}
				else
				{
					var point9 = array[1] - shapeOfLower.Center;
					var vector4 = point9.UnitVector();
					ellipseArc.StartAngle = Math.Point.Angle(shapeOfLower.Vector, vector4);
					var vector5 = -shapeOfLower.Vector;
					ellipseArc.Vector = vector5;
				}
				ellipseArc.SweepAngle = 180.0;
				result = new PointArray();
				if (shapeOfLower.Normal.Z < 0.0)
				{
					if (!HideShapeOfLower)
					{
						// The lower end faces the view. Its far half is taken reversed, then the
						// start angle is turned back and the upper end's half arc is appended,
						// also reversed.
						ellipseArc.StartAngle = Angle.Revise360(ellipseArc.StartAngle + 180.0);
						new PointArray();
						var pointArray2 = ellipseArc.Divide();
						pointArray2.Reverse();
						result.Add(pointArray2);
						ellipseArc.StartAngle = Angle.Revise360(ellipseArc.StartAngle + 180.0);
						ellipseArc.Center+=(point4);
						new PointArray();
						var pointArray3 = ellipseArc.Divide();
						pointArray3.Reverse();
						result.Add(pointArray3);
					}
					else
					{
						result.Add(ellipseArc.Divide());
						ellipseArc.Center+=(point4);
						new PointArray();
						var pointArray4 = ellipseArc.Divide();
						pointArray4.Reverse();
						result.Add(pointArray4);
					}
				}
				else if (!HideShapeOfUpper)
				{
					// Upward-facing and the upper end is shown: the lower half arc, then the
					// opposite half of the upper ellipse, both in their Divide order.
					result.Add(ellipseArc.Divide());
					ellipseArc.StartAngle = Angle.Revise360(ellipseArc.StartAngle + 180.0);
					ellipseArc.Center+=(point4);
					result.Add(ellipseArc.Divide());
				}
				else
				{
					result.Add(ellipseArc.Divide());
					ellipseArc.Center+=(point4);
					new PointArray();
					var pointArray5 = ellipseArc.Divide();
					pointArray5.Reverse();
					result.Add(pointArray5);
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a mesh of only the side surface, with no end caps, and is used here to hatch the
		/// side in hidden-line output. The vertices are the lower ring at indices 0 to n-1 and the
		/// upper ring at n to 2n-1. Each ring's edge flag is None when its end is hidden.
		/// </summary>
		public static Math.Mesh CreateMeshSideFace(Math.Ellipse shapeOfLower, double depth, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper)
		{
			var mesh = new Math.Mesh();
			var pointArray = shapeOfLower.Divide();
			var i = 0;
			if (i < pointArray.Count)
			{
				do
				{
					var v = (PointF)pointArray[i];
					mesh.AddVertex(v);
					i++;
				}
				while (i < pointArray.Count);
			}
			var point = shapeOfLower.Normal * depth;
			var upperIndex = 0;
			if (upperIndex < pointArray.Count)
			{
				do
				{
					var v2 = (PointF)(pointArray[upperIndex] + point);
					mesh.AddVertex(v2);
					upperIndex++;
				}
				while (upperIndex < pointArray.Count);
			}
			// For a shown end, the loop edges become Outline when that end faces away from the
			// view past 0.001 in Z, and Visible otherwise. For example, Normal.Z -0.2 makes the
			// lower ring an Outline while the upper ring stays Visible.
			var faceEdgeFlags = Math.Mesh.FaceEdgeFlags.None;
			var faceEdgeFlags2 = Math.Mesh.FaceEdgeFlags.None;
			if (!hideShapeOfLower)
			{
				if (shapeOfLower.Normal.Z <= -0.001)
				{
					faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Outline;
				}
				else
				{
					faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Visible;
				}
			}
			if (!hideShapeOfUpper)
			{
				if (shapeOfLower.Normal.Z >= 0.001)
				{
					faceEdgeFlags2 = Math.Mesh.FaceEdgeFlags.Outline;
				}
				else
				{
					faceEdgeFlags2 = Math.Mesh.FaceEdgeFlags.Visible;
				}
			}
			// One loop face stitches ring 0..n-1 to ring n..2n-1. The count is narrowed to short,
			// so the vertex indices must fit in a short.
			var count = (short)pointArray.Count;
			mesh.AddLoopFace(0, (short)pointArray.Count, count, faceEdgeFlags, faceEdgeFlags2);
			return mesh;
		}

		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			return CreateMesh(divideSetting, ShapeOfLower, Depth, HideShapeOfLower, HideShapeOfUpper, 0.0);
		}

		/// <summary>
		/// Builds a closed mesh: side loop, lower cap and upper cap. A non-zero gap enlarges the
		/// solid by gap on every side before dividing, which yields the gap hide meshes. Hidden
		/// ends lose visible edges but keep their faces.
		/// </summary>
		public static Math.Mesh CreateMesh(DivideSetting divideSetting, Math.Ellipse shapeOfLower, double depth, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(UnmanagedType.U1)] bool hideShapeOfUpper, double gap)
		{
			// Worked example: gap 2, depth 10, radii 5 and 3. The centre is moved back 2 along the
			// normal, the radii become 7 and 5, and depth becomes 14, so the solid reaches 2 past
			// both original ends.
			if (gap != 0.0)
			{
				var point = shapeOfLower.Normal * gap;
				shapeOfLower.Center-=(point);
				shapeOfLower.XRadius += (gap);
				shapeOfLower.YRadius += (gap);
				depth = gap * 2.0 + depth;
			}
			var pointArray = shapeOfLower.Divide(divideSetting);
			var mesh = new Math.Mesh();
			var i = 0;
			if (i < pointArray.Count)
			{
				do
				{
					var v = (PointF)pointArray[i];
					mesh.AddVertex(v);
					i++;
				}
				while (i < pointArray.Count);
			}
			var point2 = shapeOfLower.Normal * depth;
			var upperIndex = 0;
			if (upperIndex < pointArray.Count)
			{
				do
				{
					var v2 = (PointF)(pointArray[upperIndex] + point2);
					mesh.AddVertex(v2);
					upperIndex++;
				}
				while (upperIndex < pointArray.Count);
			}
			// The two centre vertices come last, at indices 2n and 2n+1. The caps below find them
			// as Vertexs.Count minus 2 and minus 1.
			var v3 = (PointF)shapeOfLower.Center;
			mesh.AddVertex(v3);
			var v4 = (PointF)(shapeOfLower.Center + point2);
			mesh.AddVertex(v4);
			var faceEdgeFlags = !hideShapeOfLower ? Math.Mesh.FaceEdgeFlags.Visible : Math.Mesh.FaceEdgeFlags.None;
			var faceEdgeFlags2 = !hideShapeOfUpper ? Math.Mesh.FaceEdgeFlags.Visible : Math.Mesh.FaceEdgeFlags.None;
			var count = (short)pointArray.Count;
			mesh.AddLoopFace(0, (short)pointArray.Count, count, faceEdgeFlags, faceEdgeFlags2);
			var ringSize = (short)pointArray.Count;
			// The lower cap fans from the lower centre over ring 0..n-1 with the flag true. The
			// upper cap fans from the upper centre over ring n..2n-1 with the flag false, so the
			// two caps use opposite settings.
			mesh.AddCircleFace((short)(mesh.Vertexs.Count - 2), 0, ringSize, true, faceEdgeFlags);
			var item2 = (short)pointArray.Count;
			var upperRingStart = (short)pointArray.Count;
			mesh.AddCircleFace((short)(mesh.Vertexs.Count - 1), upperRingStart, item2, false, faceEdgeFlags2);
			return mesh;
		}

		/// <summary>
		/// Cheaper mesh for simple hidden-line mode. The side is two faces through the lower and
		/// upper rings, split at half the ring count, rather than a loop of n faces. It takes the
		/// same gap enlargement as CreateMesh.
		/// </summary>
		public static Math.Mesh CreateMeshSimple(DivideSetting divideSetting, Math.Ellipse shapeOfLower, double depth, double gap)
		{
			// For a tilted axis the ellipse Vector is replaced by Normal.Vertical() before
			// dividing. This controls where ring index 0 and the half-way index fall, so it sets
			// where the two side faces split.
			if (!shapeOfLower.Normal.IsNearXY())
			{
				var vector = shapeOfLower.Normal.Vertical();
				shapeOfLower.Vector = vector;
			}
			if (gap != 0.0)
			{
				var point = shapeOfLower.Normal * gap;
				shapeOfLower.Center-=(point);
				shapeOfLower.XRadius += (gap);
				shapeOfLower.YRadius += (gap);
				depth = gap * 2.0 + depth;
			}
			var pointArray = shapeOfLower.Divide(divideSetting);
			var mesh = new Math.Mesh();
			var i = 0;
			if (i < pointArray.Count)
			{
				do
				{
					var v = (PointF)pointArray[i];
					mesh.AddVertex(v);
					i++;
				}
				while (i < pointArray.Count);
			}
			var point2 = shapeOfLower.Normal * depth;
			var upperIndex = 0;
			if (upperIndex < pointArray.Count)
			{
				do
				{
					var v2 = (PointF)(pointArray[upperIndex] + point2);
					mesh.AddVertex(v2);
					upperIndex++;
				}
				while (upperIndex < pointArray.Count);
			}
			var v3 = (PointF)shapeOfLower.Center;
			mesh.AddVertex(v3);
			var v4 = (PointF)(shapeOfLower.Center + point2);
			mesh.AddVertex(v4);
			// With n = 8 the faces use indices (0, 8, 12, 4) and (0, 4, 12, 8). An odd n rounds
			// the half down, so the two halves differ by one point.
			var count = (short)(pointArray.Count / 2);
			var halfCount = pointArray.Count / 2;
			var item = (short)(pointArray.Count + halfCount);
			mesh.AddFace(0, (short)pointArray.Count, item, count);
			var count2 = (short)pointArray.Count;
			var halfCount2 = pointArray.Count / 2;
			var item2 = (short)(pointArray.Count + halfCount2);
			mesh.AddFace(0, (short)(pointArray.Count / 2), item2, count2);
			var ringSize = (short)pointArray.Count;
			mesh.AddCircleFace((short)(mesh.Vertexs.Count - 2), 0, ringSize, true);
			var item3 = (short)pointArray.Count;
			var upperRingStart = (short)pointArray.Count;
			mesh.AddCircleFace((short)(mesh.Vertexs.Count - 1), upperRingStart, item3, false);
			return mesh;
		}

		/// <summary>
		/// Creates an empty instance and delegates to Copy, so Clone carries exactly the fields
		/// Copy handles.
		/// </summary>
		public override Primitive Clone()
		{
			var ellipticCylinder = new EllipticCylinder();
			ellipticCylinder.Copy(this);
			return ellipticCylinder;
		}

		/// <summary>
		/// Base fields are always copied. The cylinder fields are copied only when the source is
		/// also an EllipticCylinder; any other source leaves them as they were.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);
			if (sourcePrimitive is EllipticCylinder ellipticCylinder)
			{
				PenColor = ellipticCylinder.PenColor;
				PenWidth = ellipticCylinder.PenWidth;
				PenPattern = ellipticCylinder.PenPattern;
				HatchStyle = ellipticCylinder.HatchStyle;
				HatchPitch = ellipticCylinder.HatchPitch;
				HatchWidth = ellipticCylinder.HatchWidth;
				CGColor = ellipticCylinder.CGColor;
				HideShapeOfLower = ellipticCylinder.HideShapeOfLower;
				HideShapeOfUpper = ellipticCylinder.HideShapeOfUpper;
				ShapeOfLower = ellipticCylinder.ShapeOfLower;
				Depth = ellipticCylinder.Depth;
			}
		}

		/// <summary>
		/// Reads the values Write stores, under the same key prefix. PenColor must be read before
		/// the CGColor fallback, because the fallback looks up the palette by PenColor.
		/// </summary>
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			byte value = 0;
			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
			// When no CGColor is stored, the colour is taken as the ARGB value of palette entry
			// PenColor if that index is enabled, and 0 otherwise.
			if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
			{
				var penColor = PenColor;
				if (Application.Colors.IsEnableIndex(penColor))
				{
					var penColor2 = PenColor;
					CGColor = (uint)Application.Colors[penColor2].Color.ToArgb();
				}
				else
				{
					CGColor = 0u;
				}
			}
			// Both hide flags share one byte: bit 0 is the lower end and bit 1 is the upper end. A
			// stored value of 3 hides both, and 2 hides only the upper end.
			reader.ReadByte(key + "HideShapeBits", ref value);
			reader.ReadVector(key + "Normal", ref ShapeOfLower.Normal);
			reader.ReadVector(key + "Vector", ref ShapeOfLower.Vector);
			reader.ReadPoint(key + "Center", ref ShapeOfLower.Center);
			reader.ReadDouble(key + "XRadius", ref ShapeOfLower.XRadius);
			reader.ReadDouble(key + "YRadius", ref ShapeOfLower.YRadius);
			reader.ReadDouble(key + "Depth", ref Depth);
			HideShapeOfLower = (value & 1) != 0;
			HideShapeOfUpper = ((value & 2) >> 1 != 0);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			byte value = 0;
			// Packs the hide flags into the bit layout Read expects: lower end gives 1, upper end
			// adds 2.
			value = (HideShapeOfLower ? (byte)1 : ((byte)0));
			if (HideShapeOfUpper)
			{
				value = (byte)(value | 2u);
			}
			var penColor = PenColor;
			writer.WriteInt16(key + "PenColor", penColor);
			var penWidth = PenWidth;
			writer.WriteInt16(key + "PenWidth", penWidth);
			var penPattern = PenPattern;
			writer.WriteInt16(key + "PenPattern", penPattern);
			var hatchStyle = HatchStyle;
			writer.WriteInt16(key + "HatchStyle", hatchStyle);
			var hatchPitch = HatchPitch;
			writer.WriteSingle(key + "HatchPitch", hatchPitch);
			var hatchWidth = HatchWidth;
			writer.WriteInt16(key + "HatchWidth", hatchWidth);
			var cGColor = CGColor;
			writer.WriteUInt32(key + "CGColor", cGColor);
			writer.WriteByte(key + "HideShapeBits", value);
			writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
			writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
			writer.WritePoint(key + "Center", ShapeOfLower.Center);
			var xRadius = ShapeOfLower.XRadius;
			writer.WriteDouble(key + "XRadius", xRadius);
			var yRadius = ShapeOfLower.YRadius;
			writer.WriteDouble(key + "YRadius", yRadius);
			var depth = Depth;
			writer.WriteDouble(key + "Depth", depth);
		}

		/// <summary>
		/// Builds on-screen drawing items for the cylinder in view space. Outline pens go to a show
		/// item and a hide item, then an optional hatch item, then an optional fill. The hatch and
		/// fill steps share one outline from GetPaintAre.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			var shapeOfLower = ShapeOfLower;
			var depth = Depth;
			// The ellipse goes through both TransformMatrix and TransformScale, but depth only
			// through TransformScale, because it is a length measured along the already
			// transformed normal.
			if (drawingSurface != null)
			{
				var transformMatrix = drawingSurface.TransformMatrix;
				shapeOfLower *= transformMatrix;
				shapeOfLower *= drawingSurface.TransformScale;
				depth = drawingSurface.TransformScale * depth;
			}
			GdiItem gdiItem = null;
			GdiItem gdiItem2 = null;
			// A show item exists only when the shown part is allowed and hidden-line processing
			// has not already finished, unless HL_NoneHiddenLine or HideShowPart lets it through.
			if (!NoneShowPart && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
			{
				gdiItem = new GdiItem
				{
					Hide = HideShowPart,
					PenColor = PenColor,
					PenWidth = PenWidth,
					PenPattern = PenPattern
				};
			}
			if (!NoneHidePart)
			{
				gdiItem2 = new GdiItem
				{
					Hide = true,
					PenColor = PenColor,
					PenWidth = PenWidth,
					PenPattern = PenPattern
				};
			}
			// AddDrawItemTo fills both items in one pass, and only the ones that exist are added
			// to the entity.
			if (gdiItem != null || gdiItem2 != null)
			{
				AddDrawItemTo(gdiItem, gdiItem2, shapeOfLower, depth, true);
				if (gdiItem != null)
				{
					drawEntity.AddGdiItem(gdiItem);
				}
				if (gdiItem2 != null)
				{
					drawEntity.AddGdiItem(gdiItem2);
				}
			}
			PointArray pointArray = null;
			if (!NoneShowPart && HatchStyle != 0 && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
			{
				pointArray = GetPaintAre(shapeOfLower, depth);
				if (pointArray != null)
				{
					var hatchPitch = HatchPitch;
					var hatchStyle = HatchStyle;
					var hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchStyle2 != null)
					{
						var gdiItem3 = new GdiItem
						{
							Hide = HideShowPart,
							PenColor = PenColor,
							PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth),
							PenPattern = 1
						};
						gdiItem3.AddHatch(pointArray, hatchStyle2);
						drawEntity.AddGdiItem(gdiItem3);
					}
				}
			}
			// Fill reuses the hatch outline when it was built. If GetPaintAre returns null the
			// method returns, which only skips the fill because fill is the last step.
			if (ShowPaint && !drawEntity.NonePaint)
			{
				if (pointArray == null)
				{
					pointArray = GetPaintAre(shapeOfLower, depth);
					if (pointArray == null)
					{
						return;
					}
				}
				var fillItem = new FillItem
				{
					PenColor = PenColor,
					Alpha = AlphaPaint,
					Always = AlwaysPaint
				};
				fillItem.AddPolyline(pointArray);
				drawEntity.AddFillItem(fillItem);
			}
		}

		/// <summary>
		/// Registers hidden-line data for the cylinder in view space. Visible outlines and hatches
		/// go in as HiddenLines. Closed meshes go in as hiding, gap-hiding and cross-line meshes,
		/// as each HL flag allows. The entry is added to the entity at the end.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			var shapeOfLower = ShapeOfLower;
			var depth = Depth;
			if (drawingSurface != null)
			{
				var transformMatrix = drawingSurface.TransformMatrix;
				shapeOfLower *= transformMatrix;
				shapeOfLower *= drawingSurface.TransformScale;
				depth = drawingSurface.TransformScale * depth;
			}
			var hiddenEntityItem = new HiddenEntityItem();
            hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
            hiddenEntityItem.Insulation = InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = PenColor;
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;
			// Outlines are produced here only for a shown, non-hidden part that still needs
			// hidden-line removal. AddDrawItemTo gets no hide sink and simple set to false, so
			// flat-axis ends become half arcs.
			if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				var hiddenLine = new HiddenLine
				{
					PenColor = PenColor,
					PenWidth = PenWidth,
					PenPattern = PenPattern
				};
				AddDrawItemTo(hiddenLine, null, shapeOfLower, depth, false);
				hiddenEntityItem.HiddenLines.Add(hiddenLine);
				var hatchStyle = HatchStyle;
				if (hatchStyle != 0)
				{
					var hatchPitch = HatchPitch;
					var hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatchStyle2 != null)
					{
						var hiddenLine2 = new HiddenLine
						{
							PenColor = PenColor,
							PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth),
							PenPattern = 1
						};
						// Only the end facing the viewer, beyond 0.001 in Z, gets a cap hatch. An
						// end nearly edge-on to the view gets none.
						var normal = shapeOfLower.Normal;
						if (normal.Z <= -0.001)
						{
							if (!HideShapeOfLower)
							{
								hiddenLine2.AddHatch(shapeOfLower, hatchStyle2);
							}
						}
						else if (normal.Z >= 0.001 && !HideShapeOfUpper)
						{
							var ellipse = shapeOfLower;
							var normal2 = ellipse.Normal;
							var point = normal2 * depth;
							ellipse.Center+=(point);
							hiddenLine2.AddHatch(ellipse, hatchStyle2);
						}
						// The side is hatched through a side-face mesh built with both hide flags
						// true, so its ring edges carry no flags. This is skipped when the axis is
						// nearly along Z and no side is visible.
						if (!shapeOfLower.Normal.IsNearXY())
						{
							var mesh = CreateMeshSideFace(shapeOfLower, depth, true, true);
							if (mesh != null)
							{
								hiddenLine2.AddHatch(mesh, hatchStyle2);
							}
						}
						hiddenEntityItem.HiddenLines.Add(hiddenLine2);
					}
				}
			}
			// Simple mode needs both the entity and the global hidden-line setting to allow it.
			var simpleMode = hiddenEntity.EnabledSimpleMode && Application.StaticSettings.HiddenLineSimpleMode;
			var hideUpper = HideShapeOfUpper;
			var hideLower = HideShapeOfLower;
			// One mesh instance, with back faces removed and unused vertices purged, is shared by
			// the hide list, cross-line list and in-entity lists. Any later change to it affects
			// all of them.
			var mesh2 = CreateMesh(Calc.DefaultDivideSetting, shapeOfLower, depth, hideLower, hideUpper, 0.0);
			mesh2.DeleteBackFace();
			mesh2.PurgeVertex();
			if (!HL_NoneHideMesh)
			{
				if (simpleMode)
				{
					var mesh3 = CreateMeshSimple(Calc.DefaultDivideSetting, shapeOfLower, depth, 0.0);
					mesh3.DeleteBackFace();
					mesh3.PurgeVertex();
					hiddenEntityItem.HideMeshes.Add(mesh3);
				}
				else
				{
					hiddenEntityItem.HideMeshes.Add(mesh2);
				}
				if (!HL_NoneGapHideMesh)
				{
					// Gap meshes are built only for a positive gap, using the simple or full
					// builder to match the main hide mesh.
					var gap = hiddenEntity.Gap;
					if (gap > 0f)
					{
						if (simpleMode)
						{
							var mesh4 = CreateMeshSimple(Calc.DefaultDivideSetting, shapeOfLower, depth, gap);
							mesh4.DeleteBackFace();
							mesh4.PurgeVertex();
							hiddenEntityItem.GapHideMeshes.Add(mesh4);
						}
						else
						{
							var hideUpper2 = HideShapeOfUpper;
							var hideLower2 = HideShapeOfLower;
							var mesh5 = CreateMesh(Calc.DefaultDivideSetting, shapeOfLower, depth, hideLower2, hideUpper2, gap);
							mesh5.DeleteBackFace();
							mesh5.PurgeVertex();
							hiddenEntityItem.GapHideMeshes.Add(mesh5);
						}
					}
				}
			}
			if (!HL_NoneCrossLineMesh)
			{
				hiddenEntityItem.CrossLineMeshes.Add(mesh2);
			}
			if (!HL_NoneHideMeshInEntity)
			{
				hiddenEntityItem.HideMeshesInEntity.Add(mesh2);
			}
			if (!HL_NoneCrossLineMeshInEntity)
			{
				hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh2);
			}
			hiddenEntity.Add(hiddenEntityItem);
		}

		/// <summary>
		/// Builds shading triangles when the shown part is visible. Each end cap is added as an
		/// ellipse primitive unless hidden. The side is added as two vertex rings joined by a
		/// triangle loop, using the object's own stored coordinates with no view transform.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			if (!NoneShowPart && !HideShowPart)
			{
				var shadingItem = new ShadingItem
				{
					Color = CGColor,
					AlphaType = ShadingAlphaType
				};
				var ellipse = ShapeOfLower;
				var normal = ellipse.Normal;
				var point = normal * Depth;
				ellipse.Center+=(point);
				if (!HideShapeOfLower)
				{
					// The lower cap is a copy with its normal reversed, so it faces away from the
					// cylinder body instead of into it.
					var ellipse2 = ShapeOfLower;
					ellipse2.Normal.Reverse();
					shadingItem.AddPrimitive(ellipse2, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
				}
				if (!HideShapeOfUpper)
				{
					shadingItem.AddPrimitive(ellipse, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType));
				}
				// The side ring uses the shading divide setting, and its vertex normals start as
				// Point.Empty. ReCalcNormal fills them in after the triangles exist.
				var pointArray = ShapeOfLower.Divide(Application.ShadingSettings.DivideSetting);
				var pointArray2 = new PointArray();
				var i = 0;
				if (i < pointArray.Count)
				{
					do
					{
						var nvNormal = Math.Point.Empty;
						pointArray2.Add(nvNormal);
						i++;
					}
					while (i < pointArray.Count);
				}
				// Vertices already in the item, such as any from the caps, come first, so the ring
				// indices are offset by the count taken here.
				var vertexCount = shadingItem.VertexCount;
				shadingItem.AddVertex(pointArray, pointArray2);
				var normal2 = ShapeOfLower.Normal;
				var point2 = normal2 * Depth;
				// Move shifts this same point list in place, so the second AddVertex call adds the
				// upper ring.
				pointArray.Move(point2);
				shadingItem.AddVertex(pointArray, pointArray2);
				var count = (short)pointArray.Count;
				shadingItem.AddTriangleLoop((short)vertexCount, (short)(pointArray.Count + vertexCount), count);
				shadingItem.ReCalcNormal(true);
				shadingEntity.Add(shadingItem);
			}
		}

		/// <summary>
		/// Converts the cylinder into plain 2D primitives. Outlines come from AddDrawItemTo with a
		/// PrimitiveCreator sink, then optional hatch and paint, and each generated primitive runs
		/// its own Explode2D. Nothing is produced when Range.Contains3D reports All for the
		/// bounding box.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			var primitiveList = new PrimitiveList();
			var bounds = GetBoundingBox();
			if (explode2DSettings.Range.Contains3D(bounds) != Math.Rectangle.ContainsRes.All)
			{
				PointArray pointArray = null;
				// Outlines are skipped in paint-only mode and after hidden-line processing, unless
				// HL_NoneHiddenLine is set. Generated items inherit that flag before being
				// exploded.
				if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
				{
					var primitiveCreator = new PrimitiveCreator();
					primitiveCreator.PenColor = PenColor;
					primitiveCreator.PenWidth = PenWidth;
					primitiveCreator.PenPattern = PenPattern;
					AddDrawItemTo(primitiveCreator, null, ShapeOfLower, Depth, true);
					foreach (var item in primitiveCreator.List)
					{
						item.HL_NoneHiddenLine = HL_NoneHiddenLine;
						primitiveList.AddRange(item.Explode2D(explode2DSettings, null));
					}
					if (HatchStyle != 0)
					{
						pointArray = GetPaintAre(ShapeOfLower, Depth);
						if (pointArray != null)
						{
							var hatchPitch = HatchPitch;
							var hatchStyle = HatchStyle;
							var hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
							if (hatchStyle2 != null)
							{
								var primitiveCreator2 = new PrimitiveCreator();
								primitiveCreator2.PenColor = PenColor;
								primitiveCreator2.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
								primitiveCreator2.PenPattern = 1;
								primitiveCreator2.AddHatch(pointArray, hatchStyle2);
								foreach (var item2 in primitiveCreator2.List)
								{
									item2.HL_NoneHiddenLine = HL_NoneHiddenLine;
									primitiveList.AddRange(item2.Explode2D(explode2DSettings, null));
								}
							}
						}
					}
				}
				// Paint needs ShowPaint, plus either painting allowed or AlwaysPaint. Paint-only
				// mode with AlwaysPaint set produces no paint here.
				if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
				{
					if (pointArray == null)
					{
						pointArray = GetPaintAre(ShapeOfLower, Depth);
						if (pointArray == null)
						{
							return primitiveList;
						}
					}
					var primitiveCreator3 = new PrimitiveCreator
					{
						PenColor = PenColor,
						AlphaPaint = AlphaPaint,
						AlwaysPaint = AlwaysPaint
					};
					primitiveCreator3.AddPaint(pointArray);
					foreach (var item3 in primitiveCreator3.List)
					{
						primitiveList.AddRange(item3.Explode2D(explode2DSettings, null));
					}
				}
			}
			return primitiveList;
		}

		/// <summary>
		/// Adds snap points for each end: the centre, the four points from get_Edge and four points
		/// at 45, 135, 225 and 315 degrees. Then it adds the midpoint of the axis, both end
		/// ellipses as snap curves, and the two side silhouette lines.
		/// </summary>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			searchPoints.AddPrimitivePoint(ShapeOfLower.Center, drawingSurface);
			for (var i = 0; i < 4; i++)
			{
				var edge = ShapeOfLower.get_Edge(i);
				searchPoints.AddPrimitivePoint(edge, drawingSurface);
			}
			for (var i = 0; i < 4; i++)
			{
				var pointInCircumference = ShapeOfLower.GetPointInCircumference(i * 90.0 + 45.0);
				searchPoints.AddPrimitivePoint(pointInCircumference, drawingSurface);
			}
			var shapeOfUpper = ShapeOfUpper;
			searchPoints.AddPrimitivePoint(shapeOfUpper.Center, drawingSurface);
			for (var i = 0; i < 4; i++)
			{
				var edge2 = shapeOfUpper.get_Edge(i);
				searchPoints.AddPrimitivePoint(edge2, drawingSurface);
			}
			for (var i = 0; i < 4; i++)
			{
				var pointInCircumference2 = shapeOfUpper.GetPointInCircumference(i * 90.0 + 45.0);
				searchPoints.AddPrimitivePoint(pointInCircumference2, drawingSurface);
			}
			var center = (ShapeOfLower.Center + shapeOfUpper.Center) * 0.5;
			searchPoints.AddPrimitivePoint(center, drawingSurface);
			searchPoints.AddPrimitiveLine(ShapeOfLower, drawingSurface);
			var ellipse = ShapeOfUpper;
			searchPoints.AddPrimitiveLine(ellipse, drawingSurface);
			var vector = ShapeOfLower.Vector;
			if (drawingSurface != null)
			{
				var normal = ShapeOfLower.Normal;
				var transformMatrix = drawingSurface.TransformMatrix;
				normal *= transformMatrix;
				vector = normal.Vertical();
				var transformReverseMatrix = drawingSurface.TransformReverseMatrix;
				vector *= transformReverseMatrix;
			}
			// The silhouette angle from GetAngle1 and the angle 180 degrees opposite it are
			// rounded. The points at those angles on both ends are joined, giving snap lines that
			// match the drawn side lines.
			var angle = GetAngle1(drawingSurface);
			angle = Angle.Revise360(angle);
			var angle2 = Angle.Revise360(angle + 180.0);
			angle = Calc.Round(angle);
			angle2 = Calc.Round(angle2);
			var shapeOfUpper2 = ShapeOfUpper;
			var pointInCircumference3 = shapeOfUpper2.GetPointInCircumference(angle);
			var pointInCircumference4 = ShapeOfLower.GetPointInCircumference(angle);
			searchPoints.AddPrimitiveLine(pointInCircumference4, pointInCircumference3, drawingSurface);
			var shapeOfUpper3 = ShapeOfUpper;
			var pointInCircumference5 = shapeOfUpper3.GetPointInCircumference(angle2);
			var pointInCircumference6 = ShapeOfLower.GetPointInCircumference(angle2);
			searchPoints.AddPrimitiveLine(pointInCircumference6, pointInCircumference5, drawingSurface);
		}

		/// <summary>
		/// Move, Rotate and Reverse change only ShapeOfLower. The upper end follows, because
		/// ShapeOfUpper is derived from it and Depth does not change.
		/// </summary>
		public override void Move(Math.Point vector)
		{
			ShapeOfLower.Move(vector);
		}

		public override void Rotate(Matrix mat)
		{
			ShapeOfLower.Rotate(mat);
		}

		/// <summary>
		/// Depth is scaled together with the ellipse, so the proportions stay the same. For
		/// example, scale 2 on Depth 5 gives Depth 10.
		/// </summary>
		public override void Scale(double scale)
		{
			ShapeOfLower.Scale(scale);
			Depth *= scale;
		}

		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			ShapeOfLower.Reverse(x, y, z);
		}

		/// <summary>
		/// Box with the full diameters as width and height and Depth as its depth, sharing the
		/// lower ellipse's centre, normal and Vector.
		/// </summary>
		public override Box GetBoundingBox()
		{
			return new Box
			{
				Width = ShapeOfLower.XRadius * 2.0,
				Height = ShapeOfLower.YRadius * 2.0,
				Depth = Depth,
				Center = ShapeOfLower.Center,
				Normal = ShapeOfLower.Normal,
				Vector = ShapeOfLower.Vector
			};
		}

		/// <summary>
		/// Publishes every field under its own name. The keys differ from the serialised ones: the
		/// hide flags are separate booleans here instead of a packed byte. SetParameter reads back
		/// the same keys.
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			double depth = default;
			var penColor = PenColor;
			parameter.SetValue(targetName + "PenColor", penColor);
			var penWidth = PenWidth;
			parameter.SetValue(targetName + "PenWidth", penWidth);
			var penPattern = PenPattern;
			parameter.SetValue(targetName + "PenPattern", penPattern);
			var hatchStyle = HatchStyle;
			parameter.SetValue(targetName + "HatchStyle", hatchStyle);
			var hatchPitch = HatchPitch;
			parameter.SetValue(targetName + "HatchPitch", hatchPitch);
			var hatchWidth = HatchWidth;
			parameter.SetValue(targetName + "HatchWidth", hatchWidth);
			var cGColor = CGColor;
			parameter.SetValue(targetName + "CGColor", cGColor);
			var hideShapeOfLower = HideShapeOfLower;
			parameter.SetValue(targetName + "HideShapeOfLower", hideShapeOfLower);
			var hideShapeOfUpper = HideShapeOfUpper;
			parameter.SetValue(targetName + "HideShapeOfUpper", hideShapeOfUpper);
			parameter.SetValue(targetName + "Center", ShapeOfLower.Center);
			parameter.SetValue(targetName + "Normal", ShapeOfLower.Normal);
			parameter.SetValue(targetName + "Vector", ShapeOfLower.Vector);
			var xRadius = ShapeOfLower.XRadius;
			parameter.SetValue(targetName + "XRadius", xRadius);
			var yRadius = ShapeOfLower.YRadius;
			parameter.SetValue(targetName + "YRadius", yRadius);
			depth = Depth;
			parameter.SetValue(targetName + "Depth", depth);
		}

		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
			parameter.GetValue(targetName + "CGColor", ref CGColor);
			parameter.GetValue(targetName + "HideShapeOfLower", ref HideShapeOfLower);
			parameter.GetValue(targetName + "HideShapeOfUpper", ref HideShapeOfUpper);
			parameter.GetValue(targetName + "Center", ref ShapeOfLower.Center);
			parameter.GetValue(targetName + "Normal", ref ShapeOfLower.Normal);
			parameter.GetValue(targetName + "Vector", ref ShapeOfLower.Vector);
			parameter.GetValue(targetName + "XRadius", ref ShapeOfLower.XRadius);
			parameter.GetValue(targetName + "YRadius", ref ShapeOfLower.YRadius);
			parameter.GetValue(targetName + "Depth", ref Depth);
		}

		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			parameter.SetValue(targetName + "Center", ShapeOfLower.Center);
		}

		/// <summary>
		/// Publishes the one size that lies along the requested axis. The ellipse Vector matches X
		/// and gives XRadius, YVector matches Y and gives YRadius, and Normal matches Z and gives
		/// Depth. Any other result from GetNearAxis writes nothing.
		/// </summary>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			var array = new Math.Point[]
			{
				ShapeOfLower.Vector,
				ShapeOfLower.YVector,
				ShapeOfLower.Normal
			};
			var nearAxis = GetNearAxis(axis, vectorBaseAxis, array);
			double depth;
			if (nearAxis != Primitive.ParameterAxis.X)
			{
				if (nearAxis != Primitive.ParameterAxis.Y)
				{
					if (nearAxis == Primitive.ParameterAxis.Z)
					{
						depth = Depth;
						parameter.SetValue(targetName + "Depth", depth);
					}
				}
				else
				{
					depth = ShapeOfLower.YRadius;
					parameter.SetValue(targetName + "YRadius", depth);
				}
			}
			else
			{
				depth = ShapeOfLower.XRadius;
				parameter.SetValue(targetName + "XRadius", depth);
			}
		}

		public override short GetPenColor()
		{
			return PenColor;
		}

		public override short GetPenWidth()
		{
			return PenWidth;
		}

		public override short GetPenPattern()
		{
			return PenPattern;
		}

		public override short GetHatchStyle()
		{
			return HatchStyle;
		}

		public override float GetHatchPitch()
		{
			return HatchPitch;
		}

		public override short GetHatchWidth()
		{
			return HatchWidth;
		}

		public override uint GetCGColor()
		{
			return CGColor;
		}

		public override void SetPenColor(short penColor)
		{
			PenColor = penColor;
		}

		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}

		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}

		public override void SetHatchStyle(short hatchStyle)
		{
			HatchStyle = hatchStyle;
		}

		public override void SetHatchPitch(float hatchPitch)
		{
			HatchPitch = hatchPitch;
		}

		public override void SetHatchWidth(short hatchWidth)
		{
			HatchWidth = hatchWidth;
		}

		public override void SetCGColor(uint cgColor)
		{
			CGColor = cgColor;
		}

		/// <summary>
		/// True when either radius or the depth is below 0.1. For example, Depth 0.05 with radii of
		/// 10 still returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsIfcSurfaceModelShape()
		{
			if (ShapeOfLower.XRadius < 0.1)
			{
				return true;
			}
			if (ShapeOfLower.YRadius < 0.1)
			{
				return true;
			}
			if (Depth < 0.1)
			{
				return true;
			}
			return false;
		}

		public override Math.Point GetBasePoint()
		{
			return ShapeOfLower.Center;
		}

		/// <summary>
		/// Only another EllipticCylinder can match. Its lower ellipse must be near within epsilon,
		/// and its depth must be within epsilon as well.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			if (!(primitive is EllipticCylinder ellipticCylinder))
			{
				return false;
			}
			bool result;
			if (!ShapeOfLower.IsNear(ellipticCylinder.ShapeOfLower, epsilon))
			{
				result = false;
			}
			else if (Calc.IsNearValue(Depth, ellipticCylinder.Depth, epsilon))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
