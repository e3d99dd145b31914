/*
 * Holds the settings of one measured move (base and move point names, move length, stretch rate
 * and an axis frame made of Vector and Normal) and applies them to shapes. Polygons and arcs are
 * copied into a Circle, and ellipses into a Rectangle twice their radii, then resized by
 * MeasureMoveCircle or MeasureMoveRectangle, and only size and center are copied back. The depth
 * overloads all pass the shape's normal to one private helper. Display labels are cached and reset
 * whenever the matching point name is set. Any method that returns false does so before it writes
 * to the shape or depth.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Entities;

/// <summary>アジャストメント引数</summary>
public class MeasureArg
{
	/// <summary>軸タイプ</summary>
	public enum AxisTypes
	{
		/// <summary>X軸と同じ</summary>
		AXIS_X,

		/// <summary>Y軸と同じ</summary>
		AXIS_Y,

		/// <summary>Z軸と同じ</summary>
		AXIS_Z,

		/// <summary>XY平面と同じ</summary>
		AXIS_XY,

		/// <summary>YZ平面と同じ</summary>
		AXIS_YZ,

		/// <summary>XZ平面と同じ</summary>
		AXIS_XZ,

		/// <summary>３Ｄ空間</summary>
		AXIS_3D,
		/// <summary>
		/// From here on the values are numbered explicitly and continue after AXIS_3D, so the first
		/// seven members keep the values 0 to 6.
		/// </summary>
		AxisOfBasePoint = 7,
		AxisOfChamferRadius = 8,
		AxisOfDegree = 9,
		AxisOfHeight = 10,
		AxisOfRadius = 11,
		AxisOfThickness = 12,
		AxisOfWidth = 13,
		Depth = 14,
		Error = 15,
		Free = 16,
		Height = 17,
		ModifiedAxis = 18,
		None = 19,
		NormalX = 20,
		NormalY = 21,
		NormalZ = 22,
		Rotate = 23,
		RotateH = 24,
		RotateV1 = 25,
		RotateV2 = 26,
		VectorX = 27,
		VectorZ = 28,
		Width = 29,
	}

	/// <summary>ベクトルのYベクトル</summary>
	public Point YVector
	{
		// Cross product of Normal and Vector. It is recomputed on each read, so it follows any
		// later change to either field.
		get
		{
			var point = Point.Cross(Normal, Vector);
			GC.KeepAlive(this);
			return point;
		}
	}

	/// <summary>法線</summary>
	public Point Normal;

	/// <summary>ベクトル</summary>
	public Point Vector;

	/// <summary>測定地点</summary>
	private string basePointName;

	/// <summary>測定地点</summary>
	public string BasePointName
	{
		get
		{
			return basePointName;
		}
		// Clearing the cached label makes the next read of BasePointLabel derive it again from the
		// new name; MovePointName does the same for its label.
		set
		{
			basePointName = value;
			basePointLabel = null;
		}
	}

	/// <summary>測定地点</summary>
	private string movePointName;

	/// <summary>測定地点</summary>
	public string MovePointName
	{
		get
		{
			return movePointName;
		}
		set
		{
			movePointName = value;
			movePointLabel = null;
		}
	}

	/// <summary>移動距離</summary>
	public double MoveLength;

	/// <summary>表示場所</summary>
	private string basePointLabel;

	/// <summary>表示場所</summary>
	public string BasePointLabel
	{
		// Derived lazily from basePointName through StringConvert.GetParameterName and then kept
		// until BasePointName is set again.
		get
		{
			if (basePointLabel == null)
			{
				var name = StringConvert.GetParameterName(basePointName);
				GC.KeepAlive(this);
				basePointLabel = name;
			}

			return basePointLabel;
		}
	}

	/// <summary>表示場所</summary>
	private string movePointLabel;

	/// <summary>表示場所</summary>
	public string MovePointLabel
	{
		get
		{
			if (movePointLabel == null)
			{
				var name = StringConvert.GetParameterName(movePointName);
				GC.KeepAlive(this);
				movePointLabel = name;
			}

			return movePointLabel;
		}
	}

	/// <summary>表示場所</summary>
	public double BasePointRatio
	{
		// Unlike the labels, the ratio is not cached and is parsed from the current name on every
		// read.
		get
		{
			var ratio = StringConvert.GetParameterBracketToDouble(basePointName, 0);
			GC.KeepAlive(this);
			return ratio;
		}
	}

	/// <summary>表示場所</summary>
	public double MovePointRatio
	{
		get
		{
			var ratio = StringConvert.GetParameterBracketToDouble(movePointName, 0);
			GC.KeepAlive(this);
			return ratio;
		}
	}

	/// <summary>伸縮率</summary>
	public double AfterRate;

	/// <summary>対象ポリゴンの軸タイプを判断する</summary>
	public AxisTypes GetAxisType(Point normal, Point vector)
	{
		// The checks run in a fixed order and the first match wins: Vector is tested against the
		// target vector, their cross product and the target normal (X, Y, Z), then Normal against
		// the same three (YZ, XZ, XY). If Vector is parallel to the target vector, the result is
		// AXIS_X even when Normal also matches something.
		var cross = Point.Cross(normal, vector);
		if (Point.IsParallel(Vector, vector))
		{
			GC.KeepAlive(this);
			return AxisTypes.AXIS_X;
		}

		if (Point.IsParallel(Vector, cross))
		{
			GC.KeepAlive(this);
			return AxisTypes.AXIS_Y;
		}

		if (Point.IsParallel(Vector, normal))
		{
			GC.KeepAlive(this);
			return AxisTypes.AXIS_Z;
		}

		if (Point.IsParallel(Normal, vector))
		{
			GC.KeepAlive(this);
			return AxisTypes.AXIS_YZ;
		}

		if (Point.IsParallel(Normal, cross))
		{
			GC.KeepAlive(this);
			return AxisTypes.AXIS_XZ;
		}

		if (Point.IsParallel(Normal, normal))
		{
			GC.KeepAlive(this);
			return AxisTypes.AXIS_XY;
		}

		return AxisTypes.AXIS_3D;
	}

	/// <summary>対象ポリゴンの軸タイプを判断する</summary>
	public AxisTypes GetAxisType(Point normal)
	{
		// Perpendicular to the normal means lying in the target plane, so it reports X; parallel
		// means along the normal, so it reports Z; anything else is 3D.
		if (Point.IsVertical(Vector, normal))
		{
			GC.KeepAlive(this);
			return AxisTypes.AXIS_X;
		}

		if (Point.IsParallel(Vector, normal))
		{
			GC.KeepAlive(this);
			return AxisTypes.AXIS_Z;
		}

		return AxisTypes.AXIS_3D;
	}

	/// <summary>表示名を取得する</summary>
	public string GetLabel(string name)
	{
		var newName = StringConvert.GetParameterName(name);
		GC.KeepAlive(this);
		return newName;
	}

	/// <summary>名称の数値部分を取得する</summary>
	public double GetNumber(string name)
	{
		var number = StringConvert.GetParameterBracketToDouble(name, 0);
		GC.KeepAlive(this);
		return number;
	}

	/// <summary>測定移動処理を行う</summary>
	public bool MeasureMovePolygon(ref Polygon polygon, Point basePoint, Point movePoint)
	{
		// Only Radius and Center are copied back afterwards; Normal and Vector of the polygon stay
		// as they were.
		Circle circle = new() { Radius = polygon.Radius, Center = polygon.Center, Normal = polygon.Normal, Vector = polygon.Vector };

		if (!MeasureMoveCircle(ref circle, basePoint, movePoint))
		{
			return false;
		}

		polygon.Radius = circle.Radius;
		polygon.Center = circle.Center;
		return true;
	}

	/// <summary>測定移動処理を行う</summary>
	public bool MeasureMoveEllipse(ref Ellipse ellipse, Point basePoint, Point movePoint)
	{
		// The ellipse becomes its bounding rectangle, so an XRadius of 3 gives a Width of 6, and
		// the result is halved back into radii.
		Rectangle rectangle = new()
		{
			Width = ellipse.XRadius * 2,
			Height = ellipse.YRadius * 2,
			Center = ellipse.Center,
			Normal = ellipse.Normal,
			Vector = ellipse.Vector
		};
		if (!MeasureMoveRectangle(ref rectangle, basePoint, movePoint))
		{
			return false;
		}

		ellipse.XRadius = rectangle.Width * 0.5;
		ellipse.YRadius = rectangle.Height * 0.5;
		ellipse.Center = rectangle.Center;
		return true;
	}

	/// <summary>測定移動処理を行う</summary>
	public bool MeasureMoveEllipseArc(ref EllipseArc ellipseArc, Point basePoint, Point movePoint)
	{
		Rectangle rectangle = new()
		{
			Width = ellipseArc.XRadius * 2,
			Height = ellipseArc.YRadius * 2,
			Center = ellipseArc.Center,
			Normal = ellipseArc.Normal,
			Vector = ellipseArc.Vector
		};
		if (!MeasureMoveRectangle(ref rectangle, basePoint, movePoint))
		{
			return false;
		}

		ellipseArc.XRadius = rectangle.Width * 0.5;
		ellipseArc.YRadius = rectangle.Height * 0.5;
		ellipseArc.Center = rectangle.Center;
		return true;
	}

	/// <summary>測定移動処理を行う</summary>
	public bool MeasureMoveRectangle(ref Rectangle rectangle, Point basePoint, Point movePoint, MeasureMoveOption opt)
	{
		// A negative AfterRate acts as zero with no after-offset. Otherwise afterOffset is
		// MoveLength minus MoveLength divided by the rate: MoveLength 10 and rate 2 give 10 - 5 =
		// 5, and a rate of exactly 0 gives 0.
		var rate = AfterRate;
		double afterOffset;
		if (0 > rate)
		{
			rate = 0;
			afterOffset = 0;
		}
		else
		{
			var divideAfterValue = rate;
			afterOffset = divideAfterValue != 0 ? MoveLength - MoveLength / divideAfterValue : 0;
		}

		double offset = afterOffset;
		var angle = Point.Angle(Vector, rectangle.Vector);
		basePoint = Plane.Project(rectangle.Center, rectangle.Normal, basePoint);
		movePoint = Plane.Project(rectangle.Center, rectangle.Normal, movePoint);
		// The move counts as from an edge when the rectangle's center coincides with the projected
		// base or move point; edge moves double the size change and shift the center by the full
		// offset instead of half.
		var isEdge = (byte)((rectangle.Center.IsNear(basePoint) || rectangle.Center.IsNear(movePoint)) ? 1 : 0) != 0;
		// The rectangle is only changed when its current extent along Vector equals MoveLength
		// minus afterOffset. With MoveLength 10 and rate 2 that is 5, so a non-edge Width of 5
		// grows by 5 to 10, and an edge Width must be 10 and grows by 10 to 20.
		if (Vector.IsParallel(rectangle.Vector))
		{
			// With zero rate and zero length the width collapses to 0.01, because offset becomes
			// 0.01 minus the current width (half of that from an edge, where the offset is doubled).
			if (0 == rate && 0 == MoveLength)
			{
				offset = (0.01 - rectangle.Width) * (isEdge ? 0.5 : 1.0);
			}
			else
			{
				var ratio = isEdge ? 0.5 : 1.0;
				if (!Calc.IsNearValue(rectangle.Width * ratio, MoveLength - afterOffset))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
		}
		else
		{
			// When Vector is not along the rectangle's X direction it has to lie along its Y
			// direction, and Height is checked instead of Width.
			var eyp = rectangle.YVector;

			if (!Vector.IsParallel(eyp))
			{
				return false;
			}

			if (0 == rate && 0 == MoveLength)
			{
				offset = (0.01 - rectangle.Height) * (isEdge ? 0.5 : 1.0);
			}
			else
			{
				var ratio = isEdge ? 0.5 : 1.0;
				if (!Calc.IsNearValue(rectangle.Height * ratio, MoveLength - afterOffset))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
		}

		// The offset is split between Height and Width by the angle between Vector and the
		// rectangle's own Vector; at 0 degrees it all goes to Width.
		var height = System.Math.Abs(System.Math.Sin(Angle.ToRadian(angle))) * offset;
		var width = System.Math.Abs(System.Math.Cos(Angle.ToRadian(angle))) * offset;
		if (isEdge)
		{
			if (!basePoint.IsNear(rectangle.Center))
			{
				var newPoint = Vector * offset;
				rectangle.Center += newPoint;
			}

			height *= 2;
			width *= 2;
		}
		else
		{
			// Away from an edge both sides move, so shifting the center by half the offset keeps
			// the opposite side in place.
			var newPoint = Vector * offset * 0.5;
			rectangle.Center += newPoint;
		}

		rectangle.Height += height;
		rectangle.Width += width;

		// Limits are applied in order: maximum width, minimum height, then minimum width. Each one
		// moves the center back along Vector by the size difference, the full amount for an edge
		// move and half otherwise, before setting the size to the limit.
		if (opt != null)
		{
			if (opt.IsSetMaxWidth && opt.MaxWidth < rectangle.Width)
			{
				if (isEdge)
				{
					var newDiff = rectangle.Width - opt.MaxWidth;
					var newPoint = Vector * newDiff;
					rectangle.Center -= newPoint;
				}
				else
				{
					var newDiff = rectangle.Width - opt.MaxWidth;
					var newPoint = Vector * newDiff * 0.5;
					rectangle.Center -= newPoint;
				}

				rectangle.Width = opt.MaxWidth;
			}

			if (opt.IsSetMinHeight && opt.MinHeight > rectangle.Height)
			{
				if (isEdge)
				{
					var newDiff = rectangle.Height - opt.MinHeight;
					var newPoint = Vector * newDiff;
					rectangle.Center -= newPoint;
				}
				else
				{
					var newDiff = rectangle.Height - opt.MinHeight;
					var newPoint = Vector * newDiff * 0.5;
					rectangle.Center -= newPoint;
				}

				rectangle.Height = opt.MinHeight;
			}

			if (opt.IsSetMinWidth && opt.MinWidth > rectangle.Width)
			{
				if (isEdge)
				{
					var newDiff = rectangle.Width - opt.MinWidth;
					var newPoint = Vector * newDiff;
					rectangle.Center -= newPoint;
				}
				else
				{
					var newDiff = rectangle.Width - opt.MinWidth;
					var newPoint = Vector * newDiff * 0.5;
					rectangle.Center -= newPoint;
				}

				rectangle.Width = opt.MinWidth;
			}
		}

		GC.KeepAlive(this);
		return true;
	}

	/// <summary>測定移動処理を行う</summary>
	public bool MeasureMoveRectangle(ref Rectangle rectangle, Point basePoint, Point movePoint)
	{
		return MeasureMoveRectangle(ref rectangle, basePoint, movePoint, null);
	}

	/// <summary>測定移動処理を行う</summary>
	public bool MeasureMoveCircle(ref Circle circle, Point basePoint, Point movePoint, MeasureMoveOption opt)
	{
		// A non-positive AfterRate becomes 0. Radius 5 with rate 2 gives a new radius of 10.
		var afterRate = AfterRate;
		var rate = afterRate <= 0 ? 0 : afterRate;

		var newRadius = circle.Radius * rate;

		if (opt != null)
		{
			// Only one radius limit applies, the minimum taking precedence. When a limit is hit,
			// rate is recomputed as limit over old radius so the center below moves consistently
			// with the clamped radius.
			if (opt.IsSetMinRadius && opt.MinRadius > newRadius)
			{
				var oldRadius = circle.Radius;
				rate = opt.MinRadius / oldRadius;
				newRadius = opt.MinRadius;
			}
			else if (opt.IsSetMaxRadius && opt.MaxRadius < newRadius)
			{
				var oldRadius = circle.Radius;
				rate = opt.MaxRadius / oldRadius;
				newRadius = opt.MaxRadius;
			}
		}

		// The radius never ends at or below 0.01; in that case it is set to 0.01 and rate follows
		// from it.
		if (0.01 >= newRadius)
		{
			rate = 0.01 / circle.Radius;
			newRadius = 0.01;
		}

		circle.Radius = newRadius;

		const string CENTERPOINT = "CenterPoint";
		// A base point named as the center leaves the center fixed. Otherwise the center is placed
		// along the line from the projected base point so its distance is scaled by rate: 3 units
		// away with rate 2 becomes 6 units away.
		if (!BasePointLabel.StartsWith(CENTERPOINT))
		{
			basePoint = Plane.Project(circle.Center, circle.Normal, basePoint);
			var diff = circle.Center - basePoint;
			var unitVector = diff.UnitVector();
			var dist = circle.Center.Distance(basePoint);

			var newPoint = unitVector * (dist * rate);

			var newCenter = basePoint + newPoint;
			circle.Center = newCenter;
		}

		GC.KeepAlive(this);
		return true;
	}

	/// <summary>測定移動処理を行う</summary>
	public bool MeasureMoveCircle(ref Circle circle, Point basePoint, Point movePoint)
	{
		return MeasureMoveCircle(ref circle, basePoint, movePoint, null);
	}

	/// <summary>測定移動処理を行う</summary>
	public bool MeasureMoveArc(ref Arc arc, Point basePoint, Point movePoint)
	{
		Circle circle = new() { Radius = arc.Radius, Center = arc.Center, Normal = arc.Normal, Vector = arc.Vector };
		if (!MeasureMoveCircle(ref circle, basePoint, movePoint))
		{
			return false;
		}

		arc.Radius = circle.Radius;
		arc.Center = circle.Center;
		return true;
	}

	/// <summary>厚み移動処理を行う</summary>
	private bool MeasureMoveDepth(Point normal,
								 Point basePoint,
								 Point movePoint,
								 ref double depth,
								 bool IsExitZero,
								 MeasureMoveOption opt)
	{
		// Only a face whose normal is parallel to Vector can change depth; otherwise depth is left
		// untouched.
		if (!Vector.IsParallel(normal))
		{
			GC.KeepAlive(this);
			return false;
		}

		// The new depth is the distance of movePoint from the plane through basePoint with this
		// normal, multiplied by AfterRate: a distance of 4 and a rate of 1.5 give 6.
		var offset = Plane.GetDistance(basePoint, normal, movePoint);

		depth = AfterRate * offset;

		// Unless IsExitZero is set, the depth is floored at 0.01; MinDepth from the options is
		// applied after this floor.
		if (!IsExitZero && depth <= 0.01)
		{
			depth = 0.01;
		}

		if (opt != null)
		{
			if (opt.IsSetMinDepth && depth < opt.MinDepth)
			{
				depth = opt.MinDepth;
			}
		}

		GC.KeepAlive(this);
		return true;
	}

	/// <summary>厚み移動処理を行う</summary>
	public bool MeasureMoveDepth(Triangle triangle, ref double depth, Point basePoint, Point movePoint, bool IsExitZero)
	{
		return MeasureMoveDepth(triangle.Normal, basePoint, movePoint, ref depth, IsExitZero, null);
	}

	/// <summary>厚み移動処理を行う</summary>
	public bool MeasureMoveDepth(Polygon polygon, ref double depth, Point basePoint, Point movePoint, bool IsExitZero)
	{
		return MeasureMoveDepth(polygon.Normal, basePoint, movePoint, ref depth, IsExitZero, null);
	}

	/// <summary>厚み移動処理を行う</summary>
	public bool MeasureMoveDepth(Ellipse ellipse, ref double depth, Point basePoint, Point movePoint, bool IsExitZero)
	{
		return MeasureMoveDepth(ellipse.Normal, basePoint, movePoint, ref depth, IsExitZero, null);
	}

	/// <summary>厚み移動処理を行う</summary>
	public bool MeasureMoveDepth(Circle circle, ref double depth, Point basePoint, Point movePoint, bool IsExitZero)
	{
		return MeasureMoveDepth(circle.Normal, basePoint, movePoint, ref depth, IsExitZero, null);
	}

	/// <summary>厚み移動処理を行う</summary>
	public bool MeasureMoveDepth(Rectangle rectangle,
								 ref double depth,
								 Point basePoint,
								 Point movePoint,
								 bool IsExitZero,
								 MeasureMoveOption opt
	)
	{
		return MeasureMoveDepth(rectangle.Normal, basePoint, movePoint, ref depth, IsExitZero, opt);
	}

	/// <summary>厚み移動処理を行う</summary>
	public bool MeasureMoveDepth(Rectangle rectangle, ref double depth, Point basePoint, Point movePoint, bool IsExitZero)
	{
		return MeasureMoveDepth(rectangle.Normal, basePoint, movePoint, ref depth, IsExitZero, null);
	}

	/// <summary>厚み移動処理を行う</summary>
	public bool MeasureMoveDepth(Arc arc, ref double depth, Point basePoint, Point movePoint, bool IsExitZero)
	{
		return MeasureMoveDepth(arc.Normal, basePoint, movePoint, ref depth, IsExitZero, null);
	}
}
