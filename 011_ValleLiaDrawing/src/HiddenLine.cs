/*
 * Stores a drawing item as a list of polylines (Vertexs), in which each vertex carries flags for
 * the segment that leaves it: hidden, or drawn with a substitute pen pattern. The Add methods turn
 * lines, circles, arcs, ellipses, polygons, rectangles, splines, Béziers and hatch fills into
 * these polylines, optionally split first through an EnvelopeData; curves keep a CurveInfo
 * describing the source shape. HideLine clips every segment against mesh faces, marks the covered
 * parts, and inserts AddPoint vertices where coverage starts or stops. Restore drops those points
 * and clears the marks, while RemoveHiddenVertex rebuilds the items from visible runs only. The
 * Range fields let faces be skipped early, so UpdateRange needs to run after adding and before
 * hiding, and Read and Write persist everything under keys built from a prefix.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Drawing;

/// <summary>
/// Each entry of items is one polyline; the pen fields and attribute bits apply to the whole item.
/// </summary>
[Serializable]
public class HiddenLine : IAddDrawItem
{
	/// <summary>
	/// One polyline point; HideLine sets Flag and HalfPenPattern on the start vertex of a covered
	/// segment, so they describe the segment from this point to the next one.
	/// </summary>
	[Serializable]
	public class Vertex
	{
		/// <summary>
		/// Bits 0 and 1 hold the hide state, which the HidePenPattern setter keeps to at most one
		/// of the two; bit 4 marks a point inserted by clipping, which Restore removes.
		/// </summary>
		[System.Flags]
		[Serializable]
		public enum Flags : byte
		{
			None = 0,
			Hidden = 0x1,
			HalfHidden = 0x2,
			AddPoint = 0x10
		}

		public PointF Point;

		public Flags Flag;

		/// <summary>
		/// Not read by any logic in this class; it is only copied by Clone and persisted.
		/// </summary>
		public bool reserve;

		/// <summary>
		/// Pattern used while HalfHidden is set; HideLine treats HalfHidden with pattern 0 like a
		/// fully hidden segment.
		/// </summary>
		public short HalfPenPattern;

		public bool Hidden
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return ((byte)Flag & 1) != 0;
			}
		}

		public bool HalfHidden
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (((byte)Flag >> 1) & 1) != 0;
			}
		}

		public bool AddPoint
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (((byte)Flag >> 4) & 1) != 0;
			}
		}

		/// <summary>
		/// Encodes the hide state as one number: -1 is hidden, -2 is visible, and any other value
		/// is half hidden with that pattern. Example: Flag HalfHidden with HalfPenPattern 3 reads
		/// 3; setting -1 gives Hidden and leaves HalfPenPattern at 3, which the getter ignores
		/// while Hidden is set.
		/// </summary>
		public short HidePenPattern
		{
			get
			{
				Flags flags = Flag;
				if (((byte)flags & 1) != 0)
				{
					return -1;
				}
				if ((((byte)flags >> 1) & 1) != 0)
				{
					return HalfPenPattern;
				}
				return -2;
			}
			set
			{
				// Every branch keeps the AddPoint bit and replaces only the hide bits, so a clip
				// point stays removable by Restore.
				if (value == -2)
				{
					Flag = Flag & Flags.AddPoint;
				}
				else if (value == -1)
				{
					Flag = (Flag & Flags.AddPoint) | Flags.Hidden;
				}
				else
				{
					Flag = (Flag & Flags.AddPoint) | Flags.HalfHidden;
					HalfPenPattern = value;
				}
			}
		}

		/// <summary>
		/// Copies field by field, so the new vertex can be changed without touching the list it
		/// came from.
		/// </summary>
		public Vertex Clone()
		{
			Vertex vertex = new Vertex();
			vertex.Point = Point;
			vertex.Flag = Flag;
			vertex.reserve = reserve;
			vertex.HalfPenPattern = HalfPenPattern;
			return vertex;
		}

		/// <summary>
		/// Uses the same field names as Write under the given prefix, so the two methods must
		/// change together.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			reader.ReadPointF(key + "Point", ref Point);
			reader.ReadEnum(key + "Flag", ref Flag);
			reader.ReadBoolean(key + "reserve", ref reserve);
			reader.ReadInt16(key + "HalfPenPattern", ref HalfPenPattern);
		}

		public void Write(DictionaryWriter writer, string key)
		{
			PointF point = Point;
			writer.WritePointF(key + "Point", point);
			Flags flags = Flag;
			writer.WriteEnum(key + "Flag", flags);
			bool value = reserve;
			writer.WriteBoolean(key + "reserve", value);
			short halfPenPattern = HalfPenPattern;
			writer.WriteInt16(key + "HalfPenPattern", halfPenPattern);
		}
	}

	/// <summary>
	/// A polyline: an ordered vertex list with a bounding Range, a Closed flag meaning the last
	/// vertex joins back to the first, and an optional CurveInfo for the source curve.
	/// </summary>
	[DefaultMember("Item")]
	[Serializable]
	public class Vertexs : List<Vertex>
	{
		public bool Closed;

		/// <summary>
		/// Kept current by Add(PointF) and Move; InsertAddPoint and removals leave it unchanged,
		/// and Read loads it from stored values.
		/// </summary>
		public RangeF Range;

		public CurveInfo CurveInfo;

		/// <summary>
		/// Deep-copies the vertices, but the clone shares the same CurveInfo object.
		/// </summary>
		public Vertexs Clone()
		{
			Vertexs vertexs = new Vertexs();
			vertexs.Closed = Closed;
			vertexs.Range = Range;
			vertexs.CurveInfo = CurveInfo;
			foreach (Vertex item in this)
			{
				vertexs.Add(item.Clone());
			}
			GC.KeepAlive(this);
			return vertexs;
		}

		/// <summary>
		/// The first point resets Range to itself so an earlier range does not carry over; later
		/// points widen it. Example: adding (1,2) then (4,0) gives Min (1,0) and Max (4,2) in X and
		/// Y.
		/// </summary>
		public void Add(PointF p)
		{
			Vertex vertex = new Vertex();
			vertex.Point = p;
			if (base.Count <= 0)
			{
				Range.Reset(p);
			}
			else
			{
				Range.Include(p);
			}
			base.Add(vertex);
		}

		/// <summary>
		/// Inserts a clip point whose hide state is hidePenPattern, so the segment leaving it
		/// starts with that pattern; Range is not changed.
		/// </summary>
		public void InsertAddPoint(int index, PointF p, short hidePenPattern)
		{
			Vertex vertex = new Vertex();
			vertex.Point = p;
			vertex.Flag = Vertex.Flags.AddPoint;
			vertex.HidePenPattern = hidePenPattern;
			Insert(index, vertex);
		}

		/// <summary>
		/// Same as above, but the segment leaving the new point is visible.
		/// </summary>
		public void InsertAddPoint(int index, PointF p)
		{
			Vertex vertex = new Vertex();
			vertex.Point = p;
			vertex.Flag = Vertex.Flags.AddPoint;
			Insert(index, vertex);
		}

		/// <summary>
		/// Undoes HideLine on this polyline: vertices with AddPoint are dropped and all others get
		/// their flags and HalfPenPattern cleared. Example: A, clip point P, B becomes A, B with
		/// both visible; the kept vertices are the same objects.
		/// </summary>
		public void Restore()
		{
			List<Vertex> list = new List<Vertex>();
			foreach (Vertex item in this)
			{
				if ((((byte)item.Flag >> 4) & 1) == 0)
				{
					item.Flag = Vertex.Flags.None;
					item.HalfPenPattern = 0;
					list.Add(item);
				}
			}
			Clear();
			AddRange(list);
		}

		/// <summary>
		/// Shifts Range and every vertex by the same vector, so Range still bounds the points.
		/// </summary>
		public void Move(PointF vector)
		{
			Range.Min += vector;
			Range.Max += vector;
			List<Vertex>.Enumerator enumerator = GetEnumerator();
			while (enumerator.MoveNext())
			{
				enumerator.Current.Point += vector;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clears the list first, then loads Range, Closed and Count vertices; Range is taken as
		/// stored, not rebuilt from the points.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			reader.ReadPointF(key + "Min", ref Range.Min);
			reader.ReadPointF(key + "Max", ref Range.Max);
			reader.ReadBoolean(key + "Closed", ref Closed);
			Clear();
			int count = 0;
			reader.ReadInt32(key + "Count", ref count);
			for (int i = 0; i < count; i++)
			{
				// Item keys are the parent key plus the index and a valvavan, so Write must build keys
				// the same way.
				string itemKey = key + i + ".";
				Vertex value = new Vertex();
				value.Read(reader, itemKey);
				base.Add(value);
			}
			// CurveInfo is set only when all five reads succeed; the && chain stops at the first
			// read that returns false, and CurveInfo then becomes null.
			CurveInfo curveInfo = new CurveInfo();
			if (reader.ReadPoint(key + "CurveInfo.Center", ref curveInfo.Center) && reader.ReadPoint(key + "CurveInfo.Normal", ref curveInfo.Normal) && reader.ReadPoint(key + "CurveInfo.Vector", ref curveInfo.Vector) && reader.ReadDouble(key + "CurveInfo.XRadius", ref curveInfo.XRadius) && reader.ReadDouble(key + "CurveInfo.YRadius", ref curveInfo.YRadius))
			{
				CurveInfo = curveInfo;
			}
			else
			{
				CurveInfo = null;
			}
		}

		/// <summary>
		/// Mirrors Read key for key; CurveInfo keys are written only when it is non-null, which
		/// Read turns back into null.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			PointF min = Range.Min;
			writer.WritePointF(key + "Min", min);
			PointF max = Range.Max;
			writer.WritePointF(key + "Max", max);
			bool closed = Closed;
			writer.WriteBoolean(key + "Closed", closed);
			writer.WriteInt32(key + "Count", base.Count);
			for (int i = 0; i < base.Count; i++)
			{
				string itemKey = key + i + ".";
				this[i].Write(writer, itemKey);
			}
			if (CurveInfo != null)
			{
				writer.WritePoint(key + "CurveInfo.Center", CurveInfo.Center);
				writer.WritePoint(key + "CurveInfo.Normal", CurveInfo.Normal);
				writer.WritePoint(key + "CurveInfo.Vector", CurveInfo.Vector);
				double xRadius = CurveInfo.XRadius;
				writer.WriteDouble(key + "CurveInfo.XRadius", xRadius);
				double yRadius = CurveInfo.YRadius;
				writer.WriteDouble(key + "CurveInfo.YRadius", yRadius);
			}
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// RemoveHiddenVertex replaces this list with a new one, so a list obtained earlier from Items
	/// no longer reflects the item afterwards.
	/// </summary>
	private List<Vertexs> items = new List<Vertexs>();

	/// <summary>
	/// Bit set behind EndCapRound (1), RouteCenterLine (2) and CrossLineProcess (4); each property
	/// changes only its own bit.
	/// </summary>
	private ushort attribute = 0;

	private const ushort attr_EndCapRounde = 1;

	private const ushort attr_RouteCenterLine = 2;

	private const ushort attr_CrossLineProcess = 4;

	/// <summary>
	/// Bounds of all items; the Add methods do not update it, so UpdateRange must run before
	/// HideLine uses it to skip meshes and faces.
	/// </summary>
	public RangeF Range;

	public short PenColor;

	public short PenWidth;

	public short PenPattern;

	public List<Vertexs> Items => items;

	public int Count
	{
		get
		{
			int count = items.Count;
			GC.KeepAlive(this);
			return count;
		}
	}

	public bool Empty
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			byte b = (byte)((items.Count <= 0) ? 1u : 0u);
			GC.KeepAlive(this);
			return b != 0;
		}
	}

	public bool EndCapRound
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return (attribute & 1) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (value)
			{
				attribute |= 1;
			}
			else
			{
				// Clearing with the complement mask leaves the other attribute bits as they are.
				attribute &= unchecked((ushort)(~(ushort)1));
			}
		}
	}

	public bool RouteCenterLine
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return ((attribute >> 1) & 1) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (value)
			{
				attribute |= 2;
			}
			else
			{
				attribute &= unchecked((ushort)(~(ushort)2));
			}
		}
	}

	public bool CrossLineProcess
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return ((attribute >> 2) & 1) != 0;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (value)
			{
				attribute |= 4;
			}
			else
			{
				attribute &= unchecked((ushort)(~(ushort)4));
			}
		}
	}

	/// <summary>
	/// Deep-copies the polylines and copies the pens, attribute and Range as they stand.
	/// </summary>
	public HiddenLine Clone()
	{
		HiddenLine hiddenLine = new HiddenLine();
		hiddenLine.Range = Range;
		hiddenLine.PenColor = PenColor;
		hiddenLine.PenWidth = PenWidth;
		hiddenLine.PenPattern = PenPattern;
		hiddenLine.attribute = attribute;
		foreach (Vertexs item in items)
		{
			hiddenLine.items.Add(item.Clone());
		}
		GC.KeepAlive(this);
		return hiddenLine;
	}

	public virtual void AddLine(Line line, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddLine(line);
		}
		else
		{
			AddLine(line.S, line.E, envelopeData);
		}
	}

	/// <summary>
	/// Envelope may return null, in which case the whole line is kept; otherwise each returned line
	/// becomes its own two-point polyline.
	/// </summary>
	public virtual void AddLine(Point s, Point e, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddLine(s, e);
			return;
		}
		List<Line> list = envelopeData.Envelope(s, e);
		if (list == null)
		{
			AddLine(s, e);
			return;
		}
		foreach (Line item in list)
		{
			AddLine(item.S, item.E);
		}
	}

	/// <summary>
	/// Each line becomes a separate open two-vertex polyline without CurveInfo.
	/// </summary>
	public virtual void AddLine(Line line)
	{
		Vertexs vertexs = new Vertexs();
		vertexs.Closed = false;
		PointF p = (PointF)line.S;
		vertexs.Add(p);
		p = (PointF)line.E;
		vertexs.Add(p);
		items.Add(vertexs);
		GC.KeepAlive(this);
	}

	public virtual void AddLine(PointF s, PointF e)
	{
		Vertexs vertexs = new Vertexs();
		vertexs.Closed = false;
		vertexs.Add(s);
		vertexs.Add(e);
		items.Add(vertexs);
		GC.KeepAlive(this);
	}

	public virtual void AddLine(Point s, Point e)
	{
		Vertexs vertexs = new Vertexs();
		vertexs.Closed = false;
		PointF p = (PointF)s;
		vertexs.Add(p);
		p = (PointF)e;
		vertexs.Add(p);
		items.Add(vertexs);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// A circle whose normal has near-zero Z lies in a plane upright on XY, so it goes through
	/// GetSeemingArcXY and the arc path. Otherwise the envelope pieces are added as arcs without
	/// being split again.
	/// </summary>
	public virtual void AddCircle(Circle circle, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddCircle(circle);
			return;
		}
		if (Calc.IsNearZero(circle.Normal.Z))
		{
			Arc seemingArcXY = circle.GetSeemingArcXY();
			AddArc(seemingArcXY, envelopeData);
			return;
		}
		List<Arc> list = envelopeData.Envelope(circle);
		if (list == null)
		{
			AddCircle(circle);
			return;
		}
		foreach (Arc item in list)
		{
			AddArc(item);
		}
	}

	/// <summary>
	/// An upright circle is stored as an open polyline without CurveInfo; any other circle becomes
	/// a closed polyline from Divide, with a CurveInfo whose two radii are equal.
	/// </summary>
	public virtual void AddCircle(Circle circle)
	{
		if (Calc.IsNearZero(circle.Normal.Z))
		{
			Arc seemingArcXY = circle.GetSeemingArcXY();
			AddPolyline(seemingArcXY.Divide(), closed: false);
			GC.KeepAlive(this);
		}
		else
		{
			CurveInfo curveInfo = new CurveInfo();
			curveInfo.Center = circle.Center;
			curveInfo.Vector = circle.Vector;
			curveInfo.Normal = circle.Normal;
			curveInfo.XRadius = circle.Radius;
			curveInfo.YRadius = circle.Radius;
			AddCurve(curveInfo, circle.Divide(), closed: true);
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Follows the same branches as the circle overload, using ellipse arcs.
	/// </summary>
	public virtual void AddEllipse(Ellipse ellipse, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddEllipse(ellipse);
			return;
		}
		if (Calc.IsNearZero(ellipse.Normal.Z))
		{
			EllipseArc seemingEllipseArcXY = ellipse.GetSeemingEllipseArcXY();
			AddEllipseArc(seemingEllipseArcXY, envelopeData);
			return;
		}
		List<EllipseArc> list = envelopeData.Envelope(ellipse);
		if (list == null)
		{
			AddEllipse(ellipse);
			return;
		}
		foreach (EllipseArc item in list)
		{
			AddEllipseArc(item);
		}
	}

	/// <summary>
	/// Same as AddCircle, but CurveInfo takes the two ellipse radii.
	/// </summary>
	public virtual void AddEllipse(Ellipse ellipse)
	{
		if (Calc.IsNearZero(ellipse.Normal.Z))
		{
			EllipseArc seemingEllipseArcXY = ellipse.GetSeemingEllipseArcXY();
			AddPolyline(seemingEllipseArcXY.Divide(), closed: false);
			GC.KeepAlive(this);
		}
		else
		{
			CurveInfo curveInfo = new CurveInfo();
			curveInfo.Center = ellipse.Center;
			curveInfo.Vector = ellipse.Vector;
			curveInfo.Normal = ellipse.Normal;
			curveInfo.XRadius = ellipse.XRadius;
			curveInfo.YRadius = ellipse.YRadius;
			AddCurve(curveInfo, ellipse.Divide(), closed: true);
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Envelope pieces go through the overload without an envelope, so they are not split again.
	/// </summary>
	public virtual void AddArc(Arc arc, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddArc(arc);
			return;
		}
		List<Arc> list = envelopeData.Envelope(arc);
		if (list == null)
		{
			AddArc(arc);
			return;
		}
		foreach (Arc item in list)
		{
			AddArc(item);
		}
	}

	/// <summary>
	/// Builds an arc from the circle's center, normal, vector and radius plus the given angles,
	/// then adds it as an open curve.
	/// </summary>
	public virtual void AddArc(Circle circle, double startAngle, double sweepAngle)
	{
		Arc arc = default(Arc);
		arc.Center = circle.Center;
		arc.Normal = circle.Normal;
		arc.Vector = circle.Vector;
		arc.Radius = circle.Radius;
		arc.StartAngle = startAngle;
		arc.SweepAngle = sweepAngle;
		AddArc(arc);
	}

	/// <summary>
	/// Stores an open polyline from arc.Divide; the CurveInfo holds no start or sweep angle, only
	/// the frame and radius.
	/// </summary>
	public virtual void AddArc(Arc arc)
	{
		CurveInfo curveInfo = new CurveInfo();
		curveInfo.Center = arc.Center;
		curveInfo.Vector = arc.Vector;
		curveInfo.Normal = arc.Normal;
		curveInfo.XRadius = arc.Radius;
		curveInfo.YRadius = arc.Radius;
		AddCurve(curveInfo, arc.Divide(), closed: false);
		GC.KeepAlive(this);
	}

	public virtual void AddEllipseArc(EllipseArc ellipseArc, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddEllipseArc(ellipseArc);
			return;
		}
		List<EllipseArc> list = envelopeData.Envelope(ellipseArc);
		if (list == null)
		{
			AddEllipseArc(ellipseArc);
			return;
		}
		foreach (EllipseArc item in list)
		{
			AddEllipseArc(item);
		}
	}

	public virtual void AddEllipseArc(EllipseArc ellipseArc)
	{
		CurveInfo curveInfo = new CurveInfo();
		curveInfo.Center = ellipseArc.Center;
		curveInfo.Vector = ellipseArc.Vector;
		curveInfo.Normal = ellipseArc.Normal;
		curveInfo.XRadius = ellipseArc.XRadius;
		curveInfo.YRadius = ellipseArc.YRadius;
		AddCurve(curveInfo, ellipseArc.Divide(), closed: false);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// An upright rectangle becomes an open polyline, any other one a closed edge loop; both go
	/// through the enveloped overload, which adds one polyline per segment.
	/// </summary>
	public virtual void AddRectangle(Rectangle rectangle, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddRectangle(rectangle);
			return;
		}
		if (Calc.IsNearZero(rectangle.Normal.Z))
		{
			AddPolyline(rectangle.GetSeemingPolylineXY(), closed: false, envelopeData);
		}
		else
		{
			AddPolyline(rectangle.GetEdgePointArray(), closed: true, envelopeData);
		}
		GC.KeepAlive(this);
	}

	public virtual void AddRectangle(Rectangle rectangle)
	{
		if (Calc.IsNearZero(rectangle.Normal.Z))
		{
			AddPolyline(rectangle.GetSeemingPolylineXY(), closed: false);
			GC.KeepAlive(this);
		}
		else
		{
			AddPolyline(rectangle.GetEdgePointArray(), closed: true);
			GC.KeepAlive(this);
		}
	}

	public virtual void AddPolygon(Polygon polygon, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddPolygon(polygon);
			return;
		}
		if (Calc.IsNearZero(polygon.Normal.Z))
		{
			AddPolyline(polygon.GetSeemingPolylineXY(), closed: false, envelopeData);
		}
		else
		{
			AddPolyline(polygon.GetEdgePointArray(), closed: true, envelopeData);
		}
		GC.KeepAlive(this);
	}

	public virtual void AddPolygon(Polygon polygon)
	{
		if (Calc.IsNearZero(polygon.Normal.Z))
		{
			AddPolyline(polygon.GetSeemingPolylineXY(), closed: false);
			GC.KeepAlive(this);
		}
		else
		{
			AddPolyline(polygon.GetEdgePointArray(), closed: true);
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Unlike the path without an envelope, arrays with fewer than two points are skipped here, and
	/// every array is treated as open.
	/// </summary>
	public virtual void AddPolyline(List<PointFArray> pointsArray, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddPolyline(pointsArray);
			return;
		}
		foreach (PointFArray item in pointsArray)
		{
			if (item.Count > 1)
			{
				AddPolyline(item, closed: false, envelopeData);
			}
		}
	}

	/// <summary>
	/// Splits the polyline into separate two-point polylines, one per segment or per envelope
	/// piece, so no CurveInfo or shared vertices remain.
	/// </summary>
	public virtual void AddPolyline(PointFArray points, [MarshalAs(UnmanagedType.U1)] bool closed, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddPolyline(points, closed);
			return;
		}
		if (points.Count <= 1)
		{
			GC.KeepAlive(this);
			return;
		}
		// An open polyline whose last point is near its first in XY is treated as closed and loses
		// the duplicate last point. Example: A, B, C, A2 with A2 near A gives count 3 and end 4,
		// so the segments are A-B, B-C and C-A.
		int count = points.Count;
		if (!closed)
		{
			PointF last = points[points.Count - 1];
			PointF first = points[0];
			if (first.IsNearXY(last))
			{
				closed = true;
				count--;
			}
		}
		PointF p = new PointF();
		PointF next = new PointF();
		p = points[0];
		// A closed polyline gets one extra step, in which index count wraps to points[0].
		int end = ((!closed) ? count : (count + 1));
		int i = 1;
		for (; i < end; i++)
		{
			next = ((i >= count) ? points[0] : points[i]);
			// Despite the local names, Envelope receives the previous point first and the next
			// point second.
			Point s = next;
			Point e = p;
			List<Line> list = envelopeData.Envelope(e, s);
			if (list == null)
			{
				AddLine(p, next);
			}
			else
			{
				foreach (Line line in list)
				{
					AddLine(line.S, line.E);
				}
			}
			p = next;
		}
	}

	/// <summary>
	/// Same as the PointFArray overload, converting each Point to PointF.
	/// </summary>
	public virtual void AddPolyline(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed, EnvelopeData envelopeData)
	{
		if (envelopeData == null)
		{
			AddPolyline(points, closed);
			return;
		}
		if (points.Count <= 1)
		{
			GC.KeepAlive(this);
			return;
		}
		int count = points.Count;
		if (!closed)
		{
			Point last = points[points.Count - 1];
			Point first = points[0];
			if (first.IsNearXY(last))
			{
				closed = true;
				count--;
			}
		}
		PointF p = new PointF();
		PointF next = new PointF();
		p = (PointF)points[0];
		int end = ((!closed) ? count : (count + 1));
		int i = 1;
		for (; i < end; i++)
		{
			next = ((i >= count) ? (PointF)points[0] : (PointF)points[i]);
			Point s = next;
			Point e = p;
			List<Line> list = envelopeData.Envelope(e, s);
			if (list == null)
			{
				AddLine(p, next);
			}
			else
			{
				foreach (Line line in list)
				{
					AddLine(line.S, line.E);
				}
			}
			p = next;
		}
	}

	/// <summary>
	/// The Items of each joint line are added as separate open polylines.
	/// </summary>
	public virtual void AddPolyline(JointLine[] jointLines)
	{
		for (int i = 0; i < jointLines.Length; i++)
		{
			JointLine jointLine = jointLines[i];
			AddPolyline(jointLine.Items);
		}
		GC.KeepAlive(this);
	}

	public virtual void AddPolyline(JointLine jointLine)
	{
		AddPolyline(jointLine.Items);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Every array is added, including those with zero or one point, each as an open polyline.
	/// </summary>
	public virtual void AddPolyline(List<PointFArray> pointsArray)
	{
		foreach (PointFArray item in pointsArray)
		{
			AddPolyline(item, closed: false);
		}
	}

	public virtual void AddPolyline(PointFArray[] pointsArray)
	{
		for (int i = 0; i < pointsArray.Length; i++)
		{
			AddPolyline(pointsArray[i], closed: false);
		}
	}

	/// <summary>
	/// Points go through Vertexs.Add, so the polyline's Range is built as they are added.
	/// </summary>
	public virtual void AddPolyline(PointFArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
	{
		Vertexs vertexs = new Vertexs();
		vertexs.Closed = closed;
		for (int i = 0; i < points.Count; i++)
		{
			PointF p = points[i];
			vertexs.Add(p);
		}
		items.Add(vertexs);
		GC.KeepAlive(this);
	}

	public virtual void AddPolyline(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
	{
		Vertexs vertexs = new Vertexs();
		vertexs.Closed = closed;
		for (int i = 0; i < points.Count; i++)
		{
			PointF p = (PointF)points[i];
			vertexs.Add(p);
		}
		items.Add(vertexs);
		GC.KeepAlive(this);
	}

	public virtual void AddPolyline(Point p0, Point p1, Point p2, Point p3)
	{
		Vertexs vertexs = new Vertexs();
		vertexs.Closed = true;
		PointF p = (PointF)p0;
		vertexs.Add(p);
		p = (PointF)p1;
		vertexs.Add(p);
		p = (PointF)p2;
		vertexs.Add(p);
		p = (PointF)p3;
		vertexs.Add(p);
		items.Add(vertexs);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// The converted polyline keeps the closed flag but gets no CurveInfo.
	/// </summary>
	public virtual void AddSpline(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
	{
		AddPolyline(points.SplineToPolyline(closed), closed);
		GC.KeepAlive(this);
	}

	public virtual void AddBezier(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
	{
		AddPolyline(points.BezierToPolyline(closed), closed);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Hatch lines come back as point arrays and are added as open polylines.
	/// </summary>
	public virtual void AddHatch(Mesh mesh, HatchStyle hatchStyle)
	{
		AddPolyline(Hatching.GetHatchLines(mesh, hatchStyle));
		GC.KeepAlive(this);
	}

	public virtual void AddHatch(PointArray pointArray, HatchStyle hatchStyle)
	{
		AddPolyline(Hatching.GetHatchLines(pointArray, hatchStyle));
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Packs the four corners into a PointArray for Hatching.
	/// </summary>
	public virtual void AddHatch(Point p0, Point p1, Point p2, Point p3, HatchStyle hatchStyle)
	{
		PointArray points = new PointArray();
		points.Add(p0);
		points.Add(p1);
		points.Add(p2);
		points.Add(p3);
		AddPolyline(Hatching.GetHatchLines(points, hatchStyle));
		GC.KeepAlive(this);
	}

	public virtual void AddHatch(Polygon polygon, HatchStyle hatchStyle)
	{
		AddPolyline(Hatching.GetHatchLines(polygon, hatchStyle));
		GC.KeepAlive(this);
	}

	public virtual void AddHatch(Rectangle rectangle, HatchStyle hatchStyle)
	{
		AddPolyline(Hatching.GetHatchLines(rectangle, hatchStyle));
		GC.KeepAlive(this);
	}

	public virtual void AddHatch(Ellipse ellipse, HatchStyle hatchStyle)
	{
		AddPolyline(Hatching.GetHatchLines(ellipse, hatchStyle));
		GC.KeepAlive(this);
	}

	public virtual void AddHatch(Circle circle, HatchStyle hatchStyle)
	{
		AddPolyline(Hatching.GetHatchLines(circle, hatchStyle));
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Stores curveInfo by reference, so later changes to that object show in the polyline.
	/// </summary>
	public void AddCurve(CurveInfo curveInfo, PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
	{
		Vertexs vertexs = new Vertexs();
		vertexs.CurveInfo = curveInfo;
		vertexs.Closed = closed;
		for (int i = 0; i < points.Count; i++)
		{
			PointF p = (PointF)points[i];
			vertexs.Add(p);
		}
		items.Add(vertexs);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// With no items, Range ends as the point from Point.Empty. Otherwise it starts from the first
	/// item's Range, so that empty point is not pulled in. Example: item ranges (1,1)-(2,2) and
	/// (5,0)-(6,1) give (1,0)-(6,2).
	/// </summary>
	public void UpdateRange()
	{
		PointF empty = (PointF)Point.Empty;
		Range.Reset(empty);
		bool hasRange = false;
		foreach (Vertexs item in items)
		{
			if (hasRange)
			{
				Range.Include(item.Range);
				continue;
			}
			Range = item.Range;
			hasRange = true;
		}
	}

	/// <summary>
	/// Rebuilds the items from visible runs only. A hidden vertex ends the current run and adds its
	/// own point, because only the segment leaving it is hidden. Example: open V0..V4 with V2
	/// hidden gives V0,V1,V2 and V3,V4.
	/// </summary>
	public void RemoveHiddenVertex()
	{
		List<Vertexs> list = new List<Vertexs>();
		foreach (Vertexs item in items)
		{
			Vertexs vertexs = null;
			for (int i = 0; i < item.Count; i++)
			{
				Vertex vertex = item[i];
				if (((byte)vertex.Flag & 1) != 0)
				{
					if (vertexs != null)
					{
						PointF p = item[i].Point;
						vertexs.Add(p);
						list.Add(vertexs);
						vertexs = null;
					}
					continue;
				}
				if (vertexs == null)
				{
					vertexs = new Vertexs();
					vertexs.CurveInfo = item.CurveInfo;
				}
				// Only points are copied: half-hidden patterns and AddPoint marks do not carry
				// over, and each piece shares the source CurveInfo.
				PointF point = item[i].Point;
				vertexs.Add(point);
			}
			if (vertexs == null)
			{
				continue;
			}
			// For a closed source, a run that still starts at the first point covered the whole
			// loop and stays closed. Any other run is the tail and gets the first point appended
			// to include the closing segment. Example: closed V0..V3 with V2 hidden gives V0,V1,V2
			// and V3,V0.
			if (item.Closed)
			{
				PointF first = item[0].Point;
				if (vertexs[0].Point == first)
				{
					vertexs.Closed = true;
				}
				else
				{
					PointF closingPoint = item[0].Point;
					vertexs.Add(closingPoint);
				}
			}
			// One-point runs are dropped; runs ended by a hidden vertex always have at least two
			// points.
			if (vertexs.Count > 1)
			{
				list.Add(vertexs);
			}
		}
		// Range is recomputed because the pieces may cover less than before.
		items = list;
		UpdateRange();
	}

	/// <summary>
	/// Clips every still-visible segment against each face of the mesh and marks the covered part
	/// with hidePenPattern, inserting AddPoint vertices where coverage starts or stops inside a
	/// segment; returns true when any segment changed.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool HideLine(Mesh mesh, short hidePenPattern, [MarshalAs(UnmanagedType.U1)] bool onlyIn2D)
	{
		bool result = false;
		PointF[] array = new PointF[2];
		foreach (Mesh.Face face in mesh.Faces)
		{
			Mesh.Vertex[] vertexs = face.Vertexs;
			// The face box is built from four vertices, so each face needs at least four.
			RangeF rangeF = new RangeF(vertexs[0].Point, vertexs[1].Point, vertexs[2].Point, vertexs[3].Point);
			if (!Range.Overlap(rangeF, onlyIn2D))
			{
				continue;
			}
			foreach (Vertexs item in items)
			{
				if (!item.Range.Overlap(rangeF, onlyIn2D))
				{
					continue;
				}
				// nextIndex tracks i + 1 and must move with i whenever vertices are inserted or
				// removed.
				int nextIndex = 1;
				for (int i = 0; i < item.Count; i++, nextIndex++)
				{
					Vertex start = item[i];
					// Segments already fully hidden, or half hidden with pattern 0, are not
					// clipped again.
					if (((byte)start.Flag & 1) != 0 || ((((byte)start.Flag >> 1) & 1) != 0 && start.HalfPenPattern == 0))
					{
						continue;
					}
					Vertex end;
					if (nextIndex < item.Count)
					{
						end = item[nextIndex];
					}
					else
					{
						// The last vertex of an open polyline starts no segment; on a closed one
						// it joins back to vertex 0.
						if (!item.Closed)
						{
							break;
						}
						end = item[0];
					}
					// previous is needed to merge a clip point into a hidden run that ends at it.
					Vertex previous;
					if (i > 0)
					{
						previous = item[i - 1];
					}
					else if (item.Closed)
					{
						previous = item[item.Count - 1];
					}
					else
					{
						previous = null;
					}
					// Quick reject when both endpoints lie on the same outer side of the face box
					// in X or Y.
					if ((start.Point.X < rangeF.Min.X && end.Point.X < rangeF.Min.X) || (start.Point.Y < rangeF.Min.Y && end.Point.Y < rangeF.Min.Y) || (start.Point.X > rangeF.Max.X && end.Point.X > rangeF.Max.X) || (start.Point.Y > rangeF.Max.Y && end.Point.Y > rangeF.Max.Y))
					{
						continue;
					}
					// Outside 2D mode, a segment whose endpoints both exceed the face's largest Z
					// is skipped.
					if (!onlyIn2D && start.Point.Z > rangeF.Max.Z && end.Point.Z > rangeF.Max.Z)
					{
						continue;
					}
					array[0] = start.Point;
					array[1] = end.Point;
					// The code below reads array[0] and array[1] after ClipLine as the clipped
					// endpoints.
					Mesh.ClipLineFlags clipLineFlags = Mesh.ClipLine(face, array, onlyIn2D);
					// The whole segment is covered. The start takes the pattern, but a start that
					// is itself a clip point, whose previous segment already has this pattern, is
					// removed to join the two runs; a clip-point end with the same pattern is
					// removed the same way.
					if (clipLineFlags == Mesh.ClipLineFlags.InsideIn)
					{
						if ((((byte)start.Flag >> 4) & 1) != 0)
						{
							if (previous.HidePenPattern == hidePenPattern)
							{
								// Stepping i and nextIndex back makes the loop increment land on
								// the vertex that followed the removed one.
								item.RemoveAt(i);
								i--;
								nextIndex--;
							}
							else
							{
								start.HidePenPattern = hidePenPattern;
							}
						}
						else
						{
							start.HidePenPattern = hidePenPattern;
						}
						if ((((byte)end.Flag >> 4) & 1) != 0 && end.HidePenPattern == hidePenPattern)
						{
							item.RemoveAt(nextIndex);
						}
						result = true;
					}
					else if (clipLineFlags != Mesh.ClipLineFlags.Outside && !array[0].IsNearXY(array[1]))
					{
						// Covered from array[0] to the end: an end that is a clip point of this
						// pattern is moved back to array[0]; otherwise a new clip point with the
						// pattern is inserted there.
						if (clipLineFlags == Mesh.ClipLineFlags.InsideItOut)
						{
							if ((((byte)end.Flag >> 4) & 1) != 0 && end.HidePenPattern == hidePenPattern)
							{
								end.Point = array[0];
							}
							else
							{
								// Skipping past the inserted point means its new segment is not
								// tested again against this face.
								i++;
								nextIndex++;
								item.InsertAddPoint(i, array[0], hidePenPattern);
							}
						}
						else if (clipLineFlags == Mesh.ClipLineFlags.OutsideIn)
						{
							// Saved before the start changes, because it is the pattern to resume
							// after the covered part.
							short startPattern = start.HidePenPattern;
							if ((((byte)start.Flag >> 4) & 1) != 0)
							{
								if (previous.HidePenPattern == hidePenPattern)
								{
									item.RemoveAt(i);
									i--;
									nextIndex--;
								}
								else
								{
									start.HidePenPattern = hidePenPattern;
								}
							}
							else
							{
								start.HidePenPattern = hidePenPattern;
							}
							i++;
							nextIndex++;
							item.InsertAddPoint(i, array[1], startPattern);
						}
						else
						{
							// Covered only in the middle: two clip points split the segment,
							// hidden from array[0] and back to the start's unchanged pattern from
							// array[1]. Example: visible A-B covered between P and Q becomes A, P
							// (hidden), Q (visible), B.
							i++;
							nextIndex++;
							item.InsertAddPoint(i, array[0], hidePenPattern);
							i++;
							nextIndex++;
							item.InsertAddPoint(i, array[1], start.HidePenPattern);
						}
						result = true;
					}
				}
			}
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Runs the face pass for each mesh item that has faces and overlaps this item's Range; result
	/// is not part of the condition, so every item is processed even after one of them hides
	/// something.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool HideLine(HideMeshes meshes, short hidePenPattern, [MarshalAs(UnmanagedType.U1)] bool onlyIn2D)
	{
		if (!Range.Overlap(meshes.Range, onlyIn2D))
		{
			GC.KeepAlive(this);
			return false;
		}
		bool result = false;
		foreach (HideMeshes.Item item in meshes.Items)
		{
			if (item.Mesh.Faces.Count > 0 && Range.Overlap(item.Range, onlyIn2D) && HideLine(item.Mesh, hidePenPattern, onlyIn2D))
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Undoes every HideLine pass on all polylines; unlike RemoveHiddenVertex, it keeps the
	/// polylines and Range as they are.
	/// </summary>
	public void Restore()
	{
		foreach (Vertexs item in items)
		{
			item.Restore();
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Moves this Range and every polyline, whose own Move shifts its Range and points.
	/// </summary>
	public void Move(PointF vector)
	{
		Range.Min += vector;
		Range.Max += vector;
		foreach (Vertexs item in items)
		{
			item.Move(vector);
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Reads the layout that Write produces, clearing items first so the read replaces rather than
	/// appends. Nested keys add the polyline and vertex indexes: prefix "H." gives "H.Count",
	/// "H.2.Min" and "H.2.5.Point" for vertex 5 of polyline 2.
	/// </summary>
	public void Read(DictionaryReader reader, string key)
	{
		reader.ReadPointF(key + "Min", ref Range.Min);
		reader.ReadPointF(key + "Max", ref Range.Max);
		reader.ReadInt16(key + "PenColor", ref PenColor);
		reader.ReadInt16(key + "PenWidth", ref PenWidth);
		reader.ReadInt16(key + "PenPattern", ref PenPattern);
		reader.ReadUInt16(key + "Attribute", ref attribute);
		items.Clear();
		int count = 0;
		reader.ReadInt32(key + "Count", ref count);
		for (int i = 0; i < count; i++)
		{
			string itemKey = key + i + ".";
			Vertexs vertexs = new Vertexs();
			vertexs.Read(reader, itemKey);
			items.Add(vertexs);
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Range is written as stored, so UpdateRange has to run first if it should bound the current
	/// items.
	/// </summary>
	public void Write(DictionaryWriter writer, string key)
	{
		PointF min = Range.Min;
		writer.WritePointF(key + "Min", min);
		PointF max = Range.Max;
		writer.WritePointF(key + "Max", max);
		short penColor = PenColor;
		writer.WriteInt16(key + "PenColor", penColor);
		short penWidth = PenWidth;
		writer.WriteInt16(key + "PenWidth", penWidth);
		short penPattern = PenPattern;
		writer.WriteInt16(key + "PenPattern", penPattern);
		ushort value = attribute;
		writer.WriteUInt16(key + "Attribute", value);
		writer.WriteInt32(key + "Count", items.Count);
		for (int i = 0; i < items.Count; i++)
		{
			string itemKey = key + i + ".";
			items[i].Write(writer, itemKey);
		}
		GC.KeepAlive(this);
	}
}
