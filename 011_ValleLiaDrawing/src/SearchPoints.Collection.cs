using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;
using RectangleF = System.Drawing.RectangleF;

namespace ValleLia.Drawing
{
	/// <summary>
	/// サーチポイントの集まり（エンティティのスナップ点と線上点）。
	/// Each point keeps its model position (Point) and its position on the drawing surface
	/// (PointForSearch): the model point through the surface's matrix and scale, without the
	/// surface offset, as SearchOnViewportGrid maps it.
	/// </summary>
	public class SearchPoints
	{
		readonly List<SearchPoint> list = new List<SearchPoint>();

		/// <summary>
		/// 点の一覧。
		/// </summary>
		public List<SearchPoint> List => list;

		public int Count => list.Count;

		/// <summary>
		/// 作図線（AddDrawLine）を拾う範囲。空なら範囲で絞らない。
		/// </summary>
		public RectangleF DrawPointSearchRange { get; set; }

		/// <summary>
		/// 作図線を切り取る範囲。空なら切り取らない。
		/// </summary>
		public RectangleF DrawPointClipRange { get; set; }

		/// <summary>
		/// 作図線に足すオフセット（外部参照の基準点）。
		/// </summary>
		public Point DrawPointOffset { get; set; }

		/// <summary>
		/// ベジェの作図線も含めるかどうか。
		/// </summary>
		public bool DrawLineIncludeBezier { get; set; }

		static Point ToSearch(Point point, IDrawingSurface drawingSurface)
		{
			if (drawingSurface == null)
			{
				return point;
			}
			return point * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
		}

		static Line ToSearch(Line line, IDrawingSurface drawingSurface) => drawingSurface == null ? line : line * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
		static Circle ToSearch(Circle circle, IDrawingSurface drawingSurface) => drawingSurface == null ? circle : circle * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
		static Arc ToSearch(Arc arc, IDrawingSurface drawingSurface) => drawingSurface == null ? arc : arc * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
		static Ellipse ToSearch(Ellipse ellipse, IDrawingSurface drawingSurface) => drawingSurface == null ? ellipse : ellipse * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
		static EllipseArc ToSearch(EllipseArc ellipseArc, IDrawingSurface drawingSurface) => drawingSurface == null ? ellipseArc : ellipseArc * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
		static Bezier ToSearch(Bezier bezier, IDrawingSurface drawingSurface) => drawingSurface == null ? bezier : bezier * drawingSurface.TransformMatrix * drawingSurface.TransformScale;

		public void Clear()
		{
			list.Clear();
		}

		public void Add(SearchPoint searchPoint)
		{
			if (searchPoint != null)
			{
				list.Add(searchPoint);
			}
		}

		/// <summary>
		/// Takes over the points of another set; null adds nothing.
		/// </summary>
		public void Add(SearchPoints searchPoints)
		{
			if (searchPoints != null)
			{
				list.AddRange(searchPoints.list);
			}
		}

		/// <summary>
		/// The points whose search position lies in the range.
		/// </summary>
		public List<SearchPoint> FindAll(RectangleF range)
		{
			return list.FindAll(searchPoint => searchPoint.Contains(range));
		}

		/// <summary>
		/// The line-like points that pass through the range: each is updated to the point of its
		/// line nearest the centre of the range, and kept if that point lies in the range.
		/// </summary>
		public List<SearchPoint> FindLine(RectangleF range)
		{
			var found = new List<SearchPoint>();
			var center = new Point(range.X + range.Width / 2.0, range.Y + range.Height / 2.0, 0.0);
			foreach (var searchPoint in list)
			{
				if (searchPoint.IsLine)
				{
					searchPoint.UpdatePoint(center);
					if (searchPoint.Contains(range))
					{
						found.Add(searchPoint);
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Moves every point, as SearchPoint.Move does.
		/// </summary>
		public void Move(Point vector, Point vectorForSearch)
		{
			foreach (var searchPoint in list)
			{
				searchPoint.Move(vector, vectorForSearch);
			}
		}

		T NewPoint<T>(T searchPoint, OSnapType osnapType, string name, Point point, IDrawingSurface drawingSurface) where T : SearchPoint
		{
			searchPoint.OSnapType = osnapType;
			searchPoint.Name = name;
			searchPoint.Point = point;
			searchPoint.PointForSearch = ToSearch(point, drawingSurface);
			list.Add(searchPoint);
			return searchPoint;
		}

		public void AddPoint(OSnapType osnapType, string name, Point point, IDrawingSurface drawingSurface)
		{
			NewPoint(new SearchPoint(), osnapType, name, point, drawingSurface);
		}

		/// <summary>
		/// A named point of the entity (base point, centre, corner...).
		/// </summary>
		public void AddPoint(string name, Point point, IDrawingSurface drawingSurface)
		{
			AddPoint(OSnapType.Base, name, point, drawingSurface);
		}

		/// <summary>
		/// A named point that snaps as an edge point when edge is set (the corners of flanges and bumps).
		/// </summary>
		public void AddPoint(string name, Point point, IDrawingSurface drawingSurface, bool edge)
		{
			AddPoint(edge ? OSnapType.Edge : OSnapType.Base, name, point, drawingSurface);
		}

		/// <summary>
		/// A named point whose surface position is given already (not transformed again).
		/// </summary>
		public void AddPoint(string name, Point point, Point pointForSearch, IDrawingSurface drawingSurface)
		{
			NewPoint(new SearchPoint(), OSnapType.Base, name, point, drawingSurface).PointForSearch = pointForSearch;
		}

		public void AddEdgePoint(string name, Point point, IDrawingSurface drawingSurface)
		{
			AddPoint(OSnapType.Edge, name, point, drawingSurface);
		}

		public void AddPrimitivePoint(Point point, IDrawingSurface drawingSurface)
		{
			AddPoint(OSnapType.PrimitivePoint, "PrimitivePoint", point, drawingSurface);
		}

		/// <summary>
		/// A primitive point whose surface position is given already (not transformed again).
		/// </summary>
		public void AddPrimitivePoint(Point point, Point pointForSearch, IDrawingSurface drawingSurface)
		{
			var searchPoint = NewPoint(new SearchPoint(), OSnapType.PrimitivePoint, "PrimitivePoint", point, drawingSurface);
			searchPoint.PointForSearch = pointForSearch;
		}

		/// <summary>
		/// A connecting port: its purpose and whether it is a connecting end go with the point.
		/// A symbol's port (symbol true) snaps as a base point of the symbol.
		/// </summary>
		public void AddConnectPoint(string name, string purpose, bool connectEnd, Point point, IDrawingSurface drawingSurface, bool symbol)
		{
			var searchPoint = NewPoint(new SearchConnectPoint(), symbol ? OSnapType.Base : OSnapType.Connect, name, point, drawingSurface);
			searchPoint.Purpose = purpose;
			searchPoint.ConnectEnd = connectEnd;
		}

		public void AddConnectPoint(string name, string purpose, bool connectEnd, Point point, IDrawingSurface drawingSurface)
		{
			AddConnectPoint(name, purpose, connectEnd, point, drawingSurface, false);
		}

		/// <summary>
		/// A point of an architecture base line; propertyName tells what the point is.
		/// </summary>
		public void AddArchiBaseLine(string name, string propertyName, Point point, IDrawingSurface drawingSurface)
		{
			NewPoint(new SearchPoint(), OSnapType.ArchLine, name, point, drawingSurface).PropertyName = propertyName;
		}

		public void AddArchiBaseLine(string name, string propertyName, Arc arc, IDrawingSurface drawingSurface)
		{
			AddOnLine(name, arc, drawingSurface).OSnapType = OSnapType.ArchLine;
		}

		/// <summary>
		/// The base line itself: the endless line through point along vector, snapped as an
		/// architecture line (the on-line names carry the position along the vector).
		/// </summary>
		public void AddArchiBaseLine(string name, string propertyName, Point point, Point vector, IDrawingSurface drawingSurface)
		{
			var searchPoint = AddOnLine(name, point, vector, true, drawingSurface);
			searchPoint.OSnapType = OSnapType.ArchLine;
			searchPoint.PropertyName = propertyName;
		}

		/// <summary>
		/// The additional points the user has set: drawn snap points of the surface.
		/// </summary>
		public void AddAdditionalPoint(Point point, IDrawingSurface drawingSurface)
		{
			NewPoint(new SearchDrawPoint(), OSnapType.DrawPoint, "AdditionalPoint", point, drawingSurface);
		}

		/// <summary>
		/// An endless line through an additional point along the vector.
		/// </summary>
		public void AddAdditionalLine(Point point, Point vector, IDrawingSurface drawingSurface)
		{
			AddOnLine("AdditionalLine", point, vector, true, drawingSurface).OSnapType = OSnapType.DrawPoint;
		}

		/// <summary>
		/// The crossing of two line-like points, when their search lines cross; the crossing on the
		/// model side is taken from the first one.
		/// </summary>
		public void AddCross(SearchPoint searchPoint, SearchPoint target, uint targetExternalID, uint targetEntityID)
		{
			if (target == null || !target.IsLine)
			{
				return;
			}
			AddCross(searchPoint, CrossLine(target), targetExternalID, targetEntityID);
		}

		static Line CrossLine(SearchPoint searchPoint)
		{
			if (searchPoint is SearchOnLinePoint onLine)
			{
				return onLine.LineForSearch;
			}
			if (searchPoint is SearchOnXLinePoint onXLine)
			{
				return onXLine.LineForSearch;
			}
			return searchPoint.GetLine();
		}

		public void AddCross(SearchPoint searchPoint, Line line, uint targetExternalID, uint targetEntityID)
		{
			if (searchPoint == null || line.S.IsNearXY(line.E))
			{
				return;
			}
			Point pointForSearch = new Point();
			Point point = new Point();
			if (searchPoint.GetCross(line, ref pointForSearch, ref point))
			{
				var cross = new SearchCrossPoint();
				cross.OSnapType = OSnapType.Cross;
				cross.Name = searchPoint.Name;
				cross.PropertyName = searchPoint.PropertyName;
				cross.Point = point;
				cross.PointForSearch = pointForSearch;
				cross.Line = searchPoint.GetLine();
				cross.BaseSearchPoint = searchPoint;
				cross.TargetExternalID = targetExternalID;
				cross.TargetEntityID = targetEntityID;
				list.Add(cross);
			}
		}

		SearchOnLinePoint NewOnLine(OSnapType osnapType, string name, Line line, IDrawingSurface drawingSurface)
		{
			var searchPoint = new SearchOnLinePoint();
			searchPoint.OSnapType = osnapType;
			searchPoint.Name = name;
			searchPoint.PropertyNamePrefix = name;
			searchPoint.Line = line;
			searchPoint.LineForSearch = ToSearch(line, drawingSurface);
			searchPoint.Point = line.S;
			searchPoint.PointForSearch = searchPoint.LineForSearch.S;
			list.Add(searchPoint);
			return searchPoint;
		}

		/// <summary>
		/// A point that slides on the segment.
		/// </summary>
		public SearchPoint AddOnLine(string name, Line line, IDrawingSurface drawingSurface)
		{
			return NewOnLine(OSnapType.OnLine, name, line, drawingSurface);
		}

		/// <summary>
		/// A point that slides on the segment, whose surface line is given already.
		/// </summary>
		public SearchPoint AddOnLine(string name, Line line, Line lineForSearch, IDrawingSurface drawingSurface)
		{
			var searchPoint = NewOnLine(OSnapType.OnLine, name, line, drawingSurface);
			searchPoint.LineForSearch = lineForSearch;
			searchPoint.PointForSearch = lineForSearch.S;
			return searchPoint;
		}

		public SearchPoint AddOnLine(string name, Point s, Point e, IDrawingSurface drawingSurface)
		{
			return AddOnLine(name, new Line(s, e), drawingSurface);
		}

		/// <summary>
		/// A point that slides on the endless line (isBoth) or the ray from point along vector.
		/// </summary>
		public SearchPoint AddOnLine(string name, Point point, Point vector, bool isBoth, IDrawingSurface drawingSurface)
		{
			var searchPoint = new SearchOnXLinePoint();
			searchPoint.OSnapType = OSnapType.OnLine;
			searchPoint.Name = name;
			searchPoint.PropertyNamePrefix = name;
			searchPoint.BasePoint = point;
			searchPoint.Vector = vector;
			searchPoint.IsBoth = isBoth;
			searchPoint.BasePointForSearch = ToSearch(point, drawingSurface);
			searchPoint.VectorForSearch = ToSearch(point + vector, drawingSurface) - searchPoint.BasePointForSearch;
			searchPoint.Point = point;
			searchPoint.PointForSearch = searchPoint.BasePointForSearch;
			list.Add(searchPoint);
			return searchPoint;
		}

		public SearchPoint AddOnLine(string name, Circle circle, IDrawingSurface drawingSurface)
		{
			var searchPoint = new SearchOnCirclePoint { PropertyNamePrefix = name, Circle = circle, CircleForSearch = ToSearch(circle, drawingSurface) };
			return NewPoint(searchPoint, OSnapType.OnLine, name, circle.Center, drawingSurface);
		}

		public SearchPoint AddOnLine(string name, Arc arc, IDrawingSurface drawingSurface)
		{
			var searchPoint = new SearchOnArcPoint { PropertyNamePrefix = name, Arc = arc, ArcForSearch = ToSearch(arc, drawingSurface) };
			return NewPoint(searchPoint, OSnapType.OnLine, name, arc.Center, drawingSurface);
		}

		public SearchPoint AddOnLine(string name, Ellipse ellipse, IDrawingSurface drawingSurface)
		{
			var searchPoint = new SearchOnEllipsePoint { PropertyNamePrefix = name, Ellipse = ellipse, EllipseForSearch = ToSearch(ellipse, drawingSurface) };
			return NewPoint(searchPoint, OSnapType.OnLine, name, ellipse.Center, drawingSurface);
		}

		public SearchPoint AddOnLine(string name, EllipseArc ellipseArc, IDrawingSurface drawingSurface)
		{
			var searchPoint = new SearchOnEllipseArcPoint { PropertyNamePrefix = name, EllipseArc = ellipseArc, EllipseArcForSearch = ToSearch(ellipseArc, drawingSurface) };
			return NewPoint(searchPoint, OSnapType.OnLine, name, ellipseArc.Center, drawingSurface);
		}

		public SearchPoint AddOnLine(string name, Bezier bezier, IDrawingSurface drawingSurface)
		{
			var searchPoint = new SearchOnBezierPoint { PropertyNamePrefix = name, Bezier = bezier, BezierForSearch = ToSearch(bezier, drawingSurface) };
			return NewPoint(searchPoint, OSnapType.OnLine, name, bezier.S, drawingSurface);
		}

		/// <summary>
		/// The outline of a primitive: on-line points named PrimitiveLine.
		/// </summary>
		public void AddPrimitiveLine(Line line, IDrawingSurface drawingSurface)
		{
			NewOnLine(OSnapType.PrimitiveLine, "PrimitiveLine", line, drawingSurface);
		}

		/// <summary>
		/// A primitive line whose surface position is given already (not transformed again).
		/// </summary>
		public void AddPrimitiveLine(Line line, Line lineForSearch, IDrawingSurface drawingSurface)
		{
			var searchPoint = NewOnLine(OSnapType.PrimitiveLine, "PrimitiveLine", line, drawingSurface);
			searchPoint.LineForSearch = lineForSearch;
			searchPoint.PointForSearch = lineForSearch.S;
		}

		public void AddPrimitiveLine(Point s, Point e, IDrawingSurface drawingSurface)
		{
			AddPrimitiveLine(new Line(s, e), drawingSurface);
		}

		public void AddPrimitiveLine(Point point, Point vector, bool isBoth, IDrawingSurface drawingSurface)
		{
			AddOnLine("PrimitiveLine", point, vector, isBoth, drawingSurface).OSnapType = OSnapType.PrimitiveLine;
		}

		public void AddPrimitiveLine(Circle circle, IDrawingSurface drawingSurface)
		{
			AddOnLine("PrimitiveLine", circle, drawingSurface).OSnapType = OSnapType.PrimitiveLine;
		}

		public void AddPrimitiveLine(Arc arc, IDrawingSurface drawingSurface)
		{
			AddOnLine("PrimitiveLine", arc, drawingSurface).OSnapType = OSnapType.PrimitiveLine;
		}

		public void AddPrimitiveLine(Ellipse ellipse, IDrawingSurface drawingSurface)
		{
			AddOnLine("PrimitiveLine", ellipse, drawingSurface).OSnapType = OSnapType.PrimitiveLine;
		}

		public void AddPrimitiveLine(EllipseArc ellipseArc, IDrawingSurface drawingSurface)
		{
			AddOnLine("PrimitiveLine", ellipseArc, drawingSurface).OSnapType = OSnapType.PrimitiveLine;
		}

		public void AddPrimitiveLine(Bezier bezier, IDrawingSurface drawingSurface)
		{
			AddOnLine("PrimitiveLine", bezier, drawingSurface).OSnapType = OSnapType.PrimitiveLine;
		}

		/// <summary>
		/// A line drawn on the surface (GdiItems' construction lines), already in search
		/// coordinates: moved by DrawPointOffset, cut to DrawPointClipRange when one is set, and
		/// kept only when it reaches DrawPointSearchRange (when one is set).
		/// </summary>
		public void AddDrawLine(System.Drawing.PointF point, System.Drawing.PointF vector, bool isBoth, IDrawingSurface drawingSurface)
		{
			if (vector.X == 0f && vector.Y == 0f)
			{
				return;
			}
			Point p = new Point(point.X, point.Y, 0.0) + DrawPointOffset;
			Point v = new Point(vector.X, vector.Y, 0.0);
			RectangleF clip = DrawPointClipRange;
			Point s, e;
			if (!clip.IsEmpty)
			{
				if (!ClipLine(clip, p, v, isBoth ? double.NegativeInfinity : 0.0, double.PositiveInfinity, out s, out e))
				{
					return;
				}
			}
			else
			{
				s = isBoth ? p - v * 1.0e6 : p;
				e = p + v * 1.0e6;
			}
			RectangleF range = DrawPointSearchRange;
			if (!range.IsEmpty && !ClipLine(range, s, e - s, 0.0, 1.0, out _, out _))
			{
				return;
			}
			var searchDrawLine = new SearchDrawLine();
			searchDrawLine.OSnapType = OSnapType.DrawPoint;
			searchDrawLine.Name = "DrawLine";
			searchDrawLine.Points.Add(s, e);
			searchDrawLine.Point = s;
			searchDrawLine.PointForSearch = s;
			list.Add(searchDrawLine);
		}

		/// <summary>
		/// Liang-Barsky: the part of p + t v, t from tMin to tMax, inside the rectangle.
		/// </summary>
		static bool ClipLine(RectangleF rect, Point p, Point v, double tMin, double tMax, out Point s, out Point e)
		{
			double t0 = tMin;
			double t1 = tMax;
			double[] pp = { -v.X, v.X, -v.Y, v.Y };
			double[] qq = { p.X - rect.Left, rect.Right - p.X, p.Y - rect.Top, rect.Bottom - p.Y };
			for (int i = 0; i < 4; i++)
			{
				if (pp[i] == 0.0)
				{
					if (qq[i] < 0.0)
					{
						s = e = p;
						return false;
					}
				}
				else
				{
					double t = qq[i] / pp[i];
					if (pp[i] < 0.0)
					{
						t0 = System.Math.Max(t0, t);
					}
					else
					{
						t1 = System.Math.Min(t1, t);
					}
				}
			}
			s = p + v * t0;
			e = p + v * t1;
			return t0 <= t1;
		}
	}
}
