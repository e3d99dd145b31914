/*
 * Builds a fill shape as two parallel lists: points, with each input Y negated, and one-byte codes
 * for those points. The sources are mesh faces, closed outlines, polylines, splines and Bézier
 * runs. The closed-shape methods each append a finished figure, while the Figure methods extend
 * one open figure that StartFigure begins and CloseFigure closes. UpdateFillRange must run after
 * the last addition so that FillRange holds the bounding box the draw and export methods use to
 * skip tiny shapes. Fill and Export pass both lists on with a brush built from PenColor and the
 * flag bits, and the Background variants use the resource's background colour instead.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;

namespace ValleLia.Drawing
{
	/// <summary>
	/// FillItem 打印填充项
	/// </summary>
	public class FillItem
	{
		internal const float MinimumValvavanSize = 1f;

		/// <summary>
		/// Bit 0 backs Alpha, bit 1 Always and bit 2 NotCompose. The setters OR in 1, 2 or 4 and
		/// AND with 254, 253 or 251, so each clears only its own bit and leaves the other two
		/// intact.
		/// </summary>
		private byte flag;

		/// <summary>
		/// Bounding box of pathPoints in the stored, Y-negated coordinates. Only UpdateFillRange
		/// recomputes it, so any add or Clear leaves it stale until that call. Fill,
		/// FillBackground, Export and ExportBackground read it to drop shapes too small to show.
		/// </summary>
		internal RectangleF FillRange;

		public short PenColor;

		/// <summary>
		/// Points as stored, already Y-negated. pathTypes holds one code per point at the same
		/// index, and every add method appends to both lists together so their counts stay equal.
		/// </summary>
		private List<PointF> pathPoints;

		/// <summary>
		/// Codes as used here: 6 opens a figure, 2 is a line point and 4 is a Bézier point. Bit 1
		/// OR-ed onto a code closes the figure at that point, so a closing line point reads 3.
		/// </summary>
		private List<byte> pathTypes;

		public const int LimitCount = 2000;

		/// <summary>
		/// Index in pathPoints where the current open figure began. StartFigure sets it, and
		/// CloseFigure and the Figure methods compare it with the current count; Clear leaves it
		/// unchanged.
		/// </summary>
		private int startFigurePos;

		/// <summary>
		/// 判断填充项是否为空
		/// </summary>
		public bool Empty
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool empty = pathPoints.Count == 0;
				// GC.KeepAlive keeps this instance reachable until after the count has been read;
				// most methods below end with the same call.
				GC.KeepAlive(this);
				return empty;
			}
		}

		/// <summary>
		/// 填充项数量
		/// </summary>
		public int Count
		{
			get
			{
				int count = pathPoints.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		/// <summary>
		/// 判断填充项是否为透明填充/
		/// </summary>
		public bool Alpha
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Bit 0 of flag. Fill and Export test that bit straight from flag rather than
				// through this property.
				return (flag & 1) != 0 ? true : false;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value)
				{
					flag |= 1;
				}
				else
				{
					flag &= 254;
				}
			}
		}

		/// <summary>
		/// 判断是否必须填充
		/// </summary>
		public bool Always
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Bit 1. When it is set, Fill and Export go ahead even if the resource's Fill or
				// Paint switch is off.
				return (flag >> 1 & 1) != 0 ? true : false;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value)
				{
					flag |= 2;
				}
				else
				{
					flag &= 253;
				}
			}
		}

		/// <summary>
		/// 判断是否不复合
		/// </summary>
		public bool NotCompose
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (flag >> 2 & 1) != 0 ? true : false;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value)
				{
					flag |= 4;
				}
				else
				{
					flag &= 251;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FillItem"/> class.
		/// </summary>
		public FillItem()
		{
			// A new item starts with pen colour 1, no flag bits set and empty lists, so Empty is
			// true and FillRange is zero-sized.
			PenColor = 1;
			pathPoints = new List<PointF>();
			pathTypes = new List<byte>();
		}

		/// <summary>
		/// 更新填充范围
		/// </summary>
		public void UpdateFillRange()
		{
			// Drops spare list capacity once the content is assumed complete; later adds grow the
			// lists again.
			pathPoints.TrimExcess();
			pathTypes.TrimExcess();
			PointF location;
			PointF point;
			// Tracks the minimum and maximum of X and Y separately. Example: points (2,-1),
			// (5,-4), (3,0) give location (2,-4) and a size of 3 by 4.
			if (pathPoints.Count > 0)
			{
				location = pathPoints[0];
				point = pathPoints[0];
				for (int i = 1; i < pathPoints.Count; i++)
				{
					if (pathPoints[i].X < location.X)
					{
						location.X = pathPoints[i].X;
					}
					if (pathPoints[i].Y < location.Y)
					{
						location.Y = pathPoints[i].Y;
					}
					if (pathPoints[i].X > point.X)
					{
						point.X = pathPoints[i].X;
					}
					if (pathPoints[i].Y > point.Y)
					{
						point.Y = pathPoints[i].Y;
					}
				}
				FillRange.Location = location;
				FillRange.Width = point.X - location.X;
				FillRange.Height = point.Y - location.Y;
			}
			else
			{
				// With no points the range is zero-sized at the origin; the draw and export
				// methods already return early on an empty path.
				FillRange = RectangleF.Empty;
			}
		}

		/// <summary>
		/// 填充
		/// </summary>
		/// <param name="drawingResource">绘图资源</param>
		public void Fill(DrawingResource drawingResource)
		{
			if (this.pathPoints.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			// Unless Always is set, the resource must have both Fill and Paint enabled.
			if ((flag >> 1 & 1) == 0)
			{
				if (!(drawingResource.Fill && drawingResource.Paint))
				{
					return;
				}
			}
			// One device unit in path units. With Scale 4 it is 0.25, so a 0.2 by 0.1 shape is
			// skipped, while 0.3 by 0.1 is drawn because only one side needs to reach the unit. If
			// UpdateFillRange was never called, FillRange is zero-sized and any positive Scale
			// stops here.
			float deviceUnit = (float)(1.0 / (double)drawingResource.Scale);
			if ((double)FillRange.Width < (double)deviceUnit && (double)FillRange.Height < (double)deviceUnit)
			{
				GC.KeepAlive(this);
				return;
			}
			// b is 1 when Alpha is clear, and SetFillBrush receives that as its second argument.
			byte b = (byte)(((flag & 1) == 0) ? 1 : 0);
			short penColor = PenColor;
			drawingResource.GdiGraphics.SetFillBrush(penColor, b != 0);
			List<byte> pathTypes = this.pathTypes;
			List<PointF> pathPoints = this.pathPoints;
			drawingResource.GdiGraphics.Fill(pathPoints, pathTypes);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 填充背景
		/// </summary>
		/// <param name="drawingResource">绘图资源</param>
		public void FillBackground(DrawingResource drawingResource)
		{
			// Unlike Fill, the background pass ignores Always and the resource's Fill and Paint
			// switches; it needs only points and a range of at least one device unit.
			if (this.pathPoints.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			float deviceUnit = (float)(1.0 / (double)drawingResource.Scale);
			if ((double)FillRange.Width < (double)deviceUnit && (double)FillRange.Height < (double)deviceUnit)
			{
				GC.KeepAlive(this);
				return;
			}
			drawingResource.GdiGraphics.SetFillBrush(drawingResource.BackgroundColor);
			List<byte> pathTypes = this.pathTypes;
			List<PointF> pathPoints = this.pathPoints;
			drawingResource.GdiGraphics.Fill(pathPoints, pathTypes);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 导出填充项
		/// </summary>
		/// <param name="exportResource">导出资源</param>
		public void Export(ExportResource exportResource)
		{
			if (pathPoints.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			if ((flag >> 1 & 1) == 0)
			{
				if (!(exportResource.Fill && exportResource.Paint))
				{
					return;
				}
			}
			// A MicrofigureSize of zero or less turns this filter off. Otherwise both sides must
			// be at or below it for the shape to be skipped: with size 0.5, a 0.4 by 0.5 range is
			// skipped and a 0.6 by 0.1 range is exported. The test is inclusive, unlike the strict
			// one in Fill.
			if (exportResource.MicrofigureSize > 0f && (double)FillRange.Width <= (double)exportResource.MicrofigureSize && (double)FillRange.Height <= (double)exportResource.MicrofigureSize)
			{
				GC.KeepAlive(this);
				return;
			}
			// The brush flag is true when Alpha is set, read straight from bit 0.
			int alphaBit = flag & 1;
			exportResource.SetBrush(PenColor, (byte)alphaBit != 0);
			exportResource.Exporter.ExportFill(pathPoints, pathTypes);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 导出填充项背景
		/// </summary>
		/// <param name="exportResource">导出资源</param>
		public void ExportBackground(ExportResource exportResource)
		{
			if (pathPoints.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			// Same size filter as Export, without the Always, Fill and Paint checks.
			if (exportResource.MicrofigureSize > 0f && (double)FillRange.Width <= (double)exportResource.MicrofigureSize && (double)FillRange.Height <= (double)exportResource.MicrofigureSize)
			{
				GC.KeepAlive(this);
				return;
			}
			exportResource.SetBrushWithBackgroundColor();
			exportResource.Exporter.ExportFill(pathPoints, pathTypes);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加填充项
		/// </summary>
		/// <param name="fillItem">填充项</param>
		public void AddFillItem(FillItem fillItem)
		{
			// Appends the other item's points and codes unchanged. Its flags, PenColor and
			// FillRange are not taken over, and this item's FillRange stays stale until
			// UpdateFillRange runs.
			if (fillItem.Empty)
			{
				GC.KeepAlive(this);
				return;
			}
			// Growing capacity once to the exact total means AddRange never has to resize on its
			// own.
			if (pathPoints.Capacity < pathPoints.Count + fillItem.pathPoints.Count)
			{
				pathPoints.Capacity = pathPoints.Count + fillItem.pathPoints.Count;
			}
			if (pathTypes.Capacity < pathTypes.Count + fillItem.pathTypes.Count)
			{
				pathTypes.Capacity = pathTypes.Count + fillItem.pathTypes.Count;
			}
			pathPoints.AddRange(fillItem.pathPoints);
			pathTypes.AddRange(fillItem.pathTypes);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加三角形网格
		/// </summary>
		/// <param name="mesh">三角形网格</param>
		public void AddMesh(Mesh mesh)
		{
			// Each face goes through AddMeshFace, which may drop it. The figure state used by
			// StartFigure is not touched.
			foreach (Mesh.Face face in mesh.Faces)
			{
				AddMeshFace(face);
			}
		}

		/// <summary>
		/// 添加三角形面
		/// </summary>
		/// <param name="face">三角形面</param>
		public void AddMeshFace(Mesh.Face face)
		{
			// A face whose normal Z is near zero is seen edge-on, has no area in the XY
			// projection, and is dropped.
			if (Calc.IsNearZero(face.Normal.Z))
			{
				GC.KeepAlive(this);
				return;
			}
			// Four entries are read, so Vertexs must hold at least four. A fourth vertex that is
			// the same object as the third or the first makes a triangle; the check is by
			// reference, not by coordinates.
			Mesh.Vertex[] vertexs = face.Vertexs;
			Mesh.Vertex vertex = vertexs[0];
			Mesh.Vertex vertex2 = vertexs[1];
			Mesh.Vertex vertex3 = vertexs[2];
			Mesh.Vertex vertex4 = vertexs[3];
			if (!ReferenceEquals(vertex3, vertex4) && !ReferenceEquals(vertex, vertex4))
			{
				PointF pointF = new PointF(vertex.Point.X, 0f - vertex.Point.Y);
				PointF pointF2 = new PointF(vertex2.Point.X, 0f - vertex2.Point.Y);
				PointF pointF3 = new PointF(vertex3.Point.X, 0f - vertex3.Point.Y);
				PointF pointF4 = new PointF(vertex4.Point.X, 0f - vertex4.Point.Y);
				// A negative result drops the face. Results 1 to 4 swap one pair of neighbouring
				// corners, and any other result keeps the order.
				int twistCase = Calc.IsClockwiseSquareTwisted(pointF, pointF2, pointF3, pointF4);
				if (twistCase < 0)
				{
					GC.KeepAlive(this);
					return;
				}
				switch (twistCase)
				{
				case 1:
					Calc.Swap(ref pointF2, ref pointF3);
					break;
				case 2:
					Calc.Swap(ref pointF3, ref pointF4);
					break;
				case 3:
					Calc.Swap(ref pointF4, ref pointF);
					break;
				case 4:
					Calc.Swap(ref pointF, ref pointF2);
					break;
				}
				// The corners are appended last to first, opened with 6 and closed by 3 on the
				// final point.
				pathPoints.Add(pointF4);
				pathPoints.Add(pointF3);
				pathPoints.Add(pointF2);
				pathPoints.Add(pointF);
				pathTypes.Add(6);
				pathTypes.Add(2);
				pathTypes.Add(2);
				pathTypes.Add(3);
			}
			else if (face.Normal.Z >= 0.001f)
			{
				PointF pointF5 = new PointF(vertex3.Point.X, 0f - vertex3.Point.Y);
				PointF pointF6 = new PointF(vertex2.Point.X, 0f - vertex2.Point.Y);
				PointF pointF7 = new PointF(vertex.Point.X, 0f - vertex.Point.Y);
				pathPoints.Add(pointF5);
				pathPoints.Add(pointF6);
				pathPoints.Add(pointF7);
				pathTypes.Add(6);
				pathTypes.Add(2);
				pathTypes.Add(3);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加圆
		/// </summary>
		/// <param name="circle">圆</param>
		public void AddCircle(Circle circle)
		{
			// An edge-on circle projects to a line and is dropped.
			if (Calc.IsNearZero(circle.Normal.Z))
			{
				GC.KeepAlive(this);
				return;
			}
			// A negative Z normal is reversed before Divide. The points then go through
			// AddPolyline with autoReverse false, so they are stored last to first.
			if (circle.Normal.Z < 0.0)
			{
				circle.Normal.Reverse();
			}
			PointArray points = circle.Divide();
			AddPolyline(points, autoReverse: false);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加椭圆
		/// </summary>
		/// <param name="ellipse">椭圆</param>
		public void AddEllipse(Ellipse ellipse)
		{
			if (Calc.IsNearZero(ellipse.Normal.Z))
			{
				GC.KeepAlive(this);
				return;
			}
			if (ellipse.Normal.Z < 0.0)
			{
				ellipse.Normal.Reverse();
			}
			PointArray points = ellipse.Divide();
			AddPolyline(points, autoReverse: false);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加矩形
		/// </summary>
		/// <param name="rectangle">矩形</param>
		public void AddRectangle(ValleLia.Math.Rectangle rectangle)
		{
			// Same steps as AddCircle, with the outline taken from GetEdgePointArray.
			if (Calc.IsNearZero(rectangle.Normal.Z))
			{
				GC.KeepAlive(this);
				return;
			}
			if (rectangle.Normal.Z < 0.0)
			{
				rectangle.Normal.Reverse();
			}
			PointArray edgePointArray = rectangle.GetEdgePointArray();
			AddPolyline(edgePointArray, autoReverse: false);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加多边形
		/// </summary>
		/// <param name="polygon">多边形</param>
		public void AddPolygon(Polygon polygon)
		{
			// Same steps as AddRectangle.
			if (Calc.IsNearZero(polygon.Normal.Z))
			{
				GC.KeepAlive(this);
				return;
			}
			if (polygon.Normal.Z < 0.0)
			{
				polygon.Normal.Reverse();
			}
			PointArray edgePointArray = polygon.GetEdgePointArray();
			AddPolyline(edgePointArray, autoReverse: false);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加折线
		/// </summary>
		/// <param name="p0">点0</param>
		/// <param name="p1">点1</param>
		/// <param name="p2">点2</param>
		/// <param name="p3">点3</param>
		public void AddPolyline(ValleLia.Math.PointF p0, ValleLia.Math.PointF p1, ValleLia.Math.PointF p2, ValleLia.Math.PointF p3)
		{
			// If p2 equals p3, or p3 equals p0, the figure is the triangle p0, p1, p2 (last
			// branch). Otherwise, if p0 equals p1 or p1 equals p2, it is the triangle p0, p2, p3.
			// Only with no such repeat is a four-point figure written.
			if (p2 != p3 && p3 != p0)
			{
				if (p0 != p1 && p1 != p2)
				{
					float y = p2.Y;
					float y2 = p0.Y;
					float x = p1.X;
					float x2 = p0.X;
					float y3 = p1.Y;
					float x3 = p2.X;
					// Twice the signed area of p0, p1, p2, the cross product of p1−p0 and p2−p0.
					// Example: p0 (0,0), p1 (0,1), p2 (1,1) gives 0·1 − 1·1 = −1, so the points
					// are written in the given order; zero or positive writes them reversed. The
					// stored figure thus turns one way whichever way the input turned, judged from
					// its first three points.
					float doubleArea = (x - x2) * (y - y2) - (x3 - x2) * (y3 - y2);
					if (doubleArea < 0f)
					{
						PointF item = new PointF(x2, 0f - y2);
						pathPoints.Add(item);
						item = new PointF(x, 0f - y3);
						pathPoints.Add(item);
						item = new PointF(x3, 0f - y);
						pathPoints.Add(item);
						item = new PointF(p3.X, 0f - p3.Y);
						pathPoints.Add(item);
						pathTypes.Add(6);
						pathTypes.Add(2);
						pathTypes.Add(2);
						pathTypes.Add(3);
					}
					else
					{
						PointF item = new PointF(p3.X, 0f - p3.Y);
						pathPoints.Add(item);
						item = new PointF(x3, 0f - y);
						pathPoints.Add(item);
						item = new PointF(x, 0f - y3);
						pathPoints.Add(item);
						item = new PointF(x2, 0f - y2);
						pathPoints.Add(item);
						pathTypes.Add(6);
						pathTypes.Add(2);
						pathTypes.Add(2);
						pathTypes.Add(3);
					}
				}
				else
				{
					float y4 = p3.Y;
					float y5 = p0.Y;
					float x4 = p2.X;
					float x5 = p0.X;
					float y6 = p2.Y;
					float x6 = p3.X;
					// Triangle p0, p2, p3 with the same sign test, where p2 and p3 take the roles
					// of p1 and p2.
					if ((x4 - x5) * (y4 - y5) - (x6 - x5) * (y6 - y5) < 0f)
					{
						PointF item = new PointF(x5, 0f - y5);
						pathPoints.Add(item);
						item = new PointF(x4, 0f - y6);
						pathPoints.Add(item);
						item = new PointF(x6, 0f - y4);
						pathPoints.Add(item);
						pathTypes.Add(6);
						pathTypes.Add(2);
						pathTypes.Add(3);
					}
					else
					{
						PointF item = new PointF(x6, 0f - y4);
						pathPoints.Add(item);
						item = new PointF(x4, 0f - y6);
						pathPoints.Add(item);
						item = new PointF(x5, 0f - y5);
						pathPoints.Add(item);
						pathTypes.Add(6);
						pathTypes.Add(2);
						pathTypes.Add(3);
					}
				}
			}
			else
			{
				// Triangle p0, p1, p2, again with the same sign test and the reversal on zero or
				// positive.
				float y7 = p2.Y;
				float y8 = p0.Y;
				float x7 = p1.X;
				float x8 = p0.X;
				float y9 = p1.Y;
				float x9 = p2.X;
				if ((x7 - x8) * (y7 - y8) - (x9 - x8) * (y9 - y8) < 0f)
				{
					PointF item = new PointF(x8, 0f - y8);
					pathPoints.Add(item);
					item = new PointF(x7, 0f - y9);
					pathPoints.Add(item);
					item = new PointF(x9, 0f - y7);
					pathPoints.Add(item);
					pathTypes.Add(6);
					pathTypes.Add(2);
					pathTypes.Add(3);
				}
				else
				{
					PointF item = new PointF(x9, 0f - y7);
					pathPoints.Add(item);
					item = new PointF(x7, 0f - y9);
					pathPoints.Add(item);
					item = new PointF(x8, 0f - y8);
					pathPoints.Add(item);
					pathTypes.Add(6);
					pathTypes.Add(2);
					pathTypes.Add(3);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加折线
		/// </summary>
		/// <param name="p0">点0</param>
		/// <param name="p1">点1</param>
		/// <param name="p2">点2</param>
		/// <param name="p3">点3</param>
		public void AddPolyline(Point p0, Point p1, Point p2, Point p3)
		{
			// Double-precision counterpart of the overload above, with the same branches and sign
			// test. Each coordinate is narrowed to float only when it is stored.
			if (p2 != p3 && p0 != p3)
			{
				if (p0 != p1 && p1 != p2)
				{
					double y = p2.Y;
					double y2 = p0.Y;
					double x = p1.X;
					double x2 = p0.X;
					double y3 = p1.Y;
					double x3 = p2.X;
					if ((x - x2) * (y - y2) - (x3 - x2) * (y3 - y2) < 0.0)
					{
						PointF item = new PointF((float)x2, (float)(0.0 - y2));
						pathPoints.Add(item);
						item = new PointF((float)x, (float)(0.0 - y3));
						pathPoints.Add(item);
						item = new PointF((float)x3, (float)(0.0 - y));
						pathPoints.Add(item);
						item = new PointF((float)p3.X, (float)(0.0 - p3.Y));
						pathPoints.Add(item);
						pathTypes.Add(6);
						pathTypes.Add(2);
						pathTypes.Add(2);
						pathTypes.Add(3);
					}
					else
					{
						PointF item = new PointF((float)p3.X, (float)(0.0 - p3.Y));
						pathPoints.Add(item);
						item = new PointF((float)x3, (float)(0.0 - y));
						pathPoints.Add(item);
						item = new PointF((float)x, (float)(0.0 - y3));
						pathPoints.Add(item);
						item = new PointF((float)x2, (float)(0.0 - y2));
						pathPoints.Add(item);
						pathTypes.Add(6);
						pathTypes.Add(2);
						pathTypes.Add(2);
						pathTypes.Add(3);
					}
				}
				else
				{
					double y4 = p3.Y;
					double y5 = p0.Y;
					double x4 = p2.X;
					double x5 = p0.X;
					double y6 = p2.Y;
					double x6 = p3.X;
					// Same product as in the float overload, with the factors written in the other
					// order.
					if ((y4 - y5) * (x4 - x5) - (x6 - x5) * (y6 - y5) < 0.0)
					{
						PointF item = new PointF((float)x5, (float)(0.0 - y5));
						pathPoints.Add(item);
						item = new PointF((float)x4, (float)(0.0 - y6));
						pathPoints.Add(item);
						item = new PointF((float)x6, (float)(0.0 - y4));
						pathPoints.Add(item);
						pathTypes.Add(6);
						pathTypes.Add(2);
						pathTypes.Add(3);
					}
					else
					{
						PointF item = new PointF((float)x6, (float)(0.0 - y4));
						pathPoints.Add(item);
						item = new PointF((float)x4, (float)(0.0 - y6));
						pathPoints.Add(item);
						item = new PointF((float)x5, (float)(0.0 - y5));
						pathPoints.Add(item);
						pathTypes.Add(6);
						pathTypes.Add(2);
						pathTypes.Add(3);
					}
				}
			}
			else
			{
				double y7 = p2.Y;
				double y8 = p0.Y;
				double x7 = p1.X;
				double x8 = p0.X;
				double y9 = p1.Y;
				double x9 = p2.X;
				if ((x7 - x8) * (y7 - y8) - (x9 - x8) * (y9 - y8) < 0.0)
				{
					PointF item = new PointF((float)x8, (float)(0.0 - y8));
					pathPoints.Add(item);
					item = new PointF((float)x7, (float)(0.0 - y9));
					pathPoints.Add(item);
					item = new PointF((float)x9, (float)(0.0 - y7));
					pathPoints.Add(item);
					pathTypes.Add(6);
					pathTypes.Add(2);
					pathTypes.Add(3);
				}
				else
				{
					PointF item = new PointF((float)x9, (float)(0.0 - y7));
					pathPoints.Add(item);
					item = new PointF((float)x7, (float)(0.0 - y9));
					pathPoints.Add(item);
					item = new PointF((float)x8, (float)(0.0 - y8));
					pathPoints.Add(item);
					pathTypes.Add(6);
					pathTypes.Add(2);
					pathTypes.Add(3);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加折线
		/// </summary>
		/// <param name="points">点数组</param>
		/// <param name="autoReverse">判断是否自动反向</param>
		public void AddPolyline(ValleLia.Math.PointF[] points, [MarshalAs(UnmanagedType.U1)] bool autoReverse)
		{
			// Fewer than three points cannot enclose an area, so the input is ignored.
			int pointCount = points.Length;
			if (pointCount <= 2)
			{
				GC.KeepAlive(this);
				return;
			}
			// With autoReverse false the points are always written last to first. With autoReverse
			// true, the sign test on the first three points decides: negative keeps the given
			// order, and zero or positive reverses it. Example: (0,0), (0,1), (1,1) gives −1 and
			// keeps the order.
			bool keepOrder = false;
			if (autoReverse)
			{
				float y = points[0].Y;
				float x = points[0].X;
				keepOrder = (points[1].X - x) * (points[2].Y - y) - (points[2].X - x) * (points[1].Y - y) < 0f;
			}
			if (!keepOrder)
			{
				PointF item = new PointF
				{
					X = points[pointCount - 1].X,
					Y = 0f - points[points.Length - 1].Y
				};
				pathPoints.Add(item);
				pathTypes.Add(6);
				for (int index = points.Length - 2; index >= 0; index--)
				{
					item.X = points[index].X;
					item.Y = 0f - points[index].Y;
					pathPoints.Add(item);
					pathTypes.Add(2);
				}
				// OR-ing 1 onto the last code closes the figure, so a four-point input ends with
				// codes 6, 2, 2, 3.
				pathTypes[pathTypes.Count - 1] |= 1;
			}
			else
			{
				PointF item2 = new PointF
				{
					X = points[0].X,
					Y = 0f - points[0].Y
				};
				pathPoints.Add(item2);
				pathTypes.Add(6);
				for (int i = 1; i < points.Length; i++)
				{
					item2.X = points[i].X;
					item2.Y = 0f - points[i].Y;
					pathPoints.Add(item2);
					pathTypes.Add(2);
				}
				pathTypes[pathTypes.Count - 1] |= 1;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加折线
		/// </summary>
		/// <param name="points">点数组</param>
		/// <param name="autoReverse">判断是否自动反向</param>
		public void AddPolyline(Point[] points, [MarshalAs(UnmanagedType.U1)] bool autoReverse)
		{
			// Double-precision counterpart of the array overload above; coordinates are narrowed
			// to float when stored.
			int pointCount = points.Length;
			if (pointCount <= 2)
			{
				GC.KeepAlive(this);
				return;
			}
			bool keepOrder = false;
			if (autoReverse)
			{
				double y = points[0].Y;
				double x = points[0].X;
				keepOrder = (points[1].X - x) * (points[2].Y - y) - (points[2].X - x) * (points[1].Y - y) < 0.0;
			}
			if (!keepOrder)
			{
				PointF item = new PointF
				{
					X = (float)points[pointCount - 1].X,
					Y = (float)(0.0 - points[points.Length - 1].Y)
				};
				pathPoints.Add(item);
				pathTypes.Add(6);
				for (int index = points.Length - 2; index >= 0; index--)
				{
					item.X = (float)points[index].X;
					item.Y = (float)(0.0 - points[index].Y);
					pathPoints.Add(item);
					pathTypes.Add(2);
				}
				pathTypes[pathTypes.Count - 1] |= 1;
			}
			else
			{
				PointF item2 = new PointF
				{
					X = (float)points[0].X,
					Y = (float)(0.0 - points[0].Y)
				};
				pathPoints.Add(item2);
				pathTypes.Add(6);
				for (int i = 1; i < points.Length; i++)
				{
					item2.X = (float)points[i].X;
					item2.Y = (float)(0.0 - points[i].Y);
					pathPoints.Add(item2);
					pathTypes.Add(2);
				}
				pathTypes[pathTypes.Count - 1] |= 1;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加折线
		/// </summary>
		/// <param name="points">点数组</param>
		/// <param name="autoReverse">判断是否自动反向</param>
		public void AddPolyline(PointFArray points, [MarshalAs(UnmanagedType.U1)] bool autoReverse)
		{
			// Same as the array overloads, reading through the PointFArray indexer and Count.
			if (points.Count <= 2)
			{
				GC.KeepAlive(this);
				return;
			}
			bool keepOrder = false;
			if (autoReverse)
			{
				ValleLia.Math.PointF pointF = points[0];
				ValleLia.Math.PointF pointF2 = points[1];
				ValleLia.Math.PointF pointF3 = points[2];
				float y = pointF.Y;
				float x = pointF.X;
				keepOrder = (pointF3.Y - y) * (pointF2.X - x) - (pointF2.Y - y) * (pointF3.X - x) < 0f;
			}
			if (!keepOrder)
			{
				PointF item = new PointF
				{
					X = points[points.Count - 1].X,
					Y = 0f - points[points.Count - 1].Y
				};
				pathPoints.Add(item);
				pathTypes.Add(6);
				for (int index = points.Count - 2; index >= 0; index--)
				{
					item.X = points[index].X;
					item.Y = 0f - points[index].Y;
					pathPoints.Add(item);
					pathTypes.Add(2);
				}
				pathTypes[pathTypes.Count - 1] |= 1;
			}
			else
			{
				PointF item2 = new PointF
				{
					X = points[0].X,
					Y = 0f - points[0].Y
				};
				pathPoints.Add(item2);
				pathTypes.Add(6);
				for (int i = 1; i < points.Count; i++)
				{
					item2.X = points[i].X;
					item2.Y = 0f - points[i].Y;
					pathPoints.Add(item2);
					pathTypes.Add(2);
				}
				pathTypes[pathTypes.Count - 1] |= 1;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加折线
		/// </summary>
		/// <param name="points">点数据</param>
		/// <param name="autoReverse">判断是否自动反向</param>
		public void AddPolyline(PointArray points, [MarshalAs(UnmanagedType.U1)] bool autoReverse)
		{
			// Same as the array overloads, reading Point values through the indexer and narrowing
			// them to float.
			if (points.Count <= 2)
			{
				GC.KeepAlive(this);
				return;
			}
			bool keepOrder = false;
			if (autoReverse)
			{
				Point point = points[0];
				Point point2 = points[1];
				Point point3 = points[2];
				double y = point.Y;
				double x = point.X;
				keepOrder = (point3.Y - y) * (point2.X - x) - (point2.Y - y) * (point3.X - x) < 0.0;
			}
			if (!keepOrder)
			{
				PointF item = new PointF
				{
					X = (float)points[points.Count - 1].X,
					Y = (float)(0.0 - points[points.Count - 1].Y)
				};
				pathPoints.Add(item);
				pathTypes.Add(6);
				for (int index = points.Count - 2; index >= 0; index--)
				{
					item.X = (float)points[index].X;
					item.Y = (float)(0.0 - points[index].Y);
					pathPoints.Add(item);
					pathTypes.Add(2);
				}
				pathTypes[pathTypes.Count - 1] |= 1;
			}
			else
			{
				PointF item2 = new PointF
				{
					X = (float)points[0].X,
					Y = (float)(0.0 - points[0].Y)
				};
				pathPoints.Add(item2);
				pathTypes.Add(6);
				for (int i = 1; i < points.Count; i++)
				{
					item2.X = (float)points[i].X;
					item2.Y = (float)(0.0 - points[i].Y);
					pathPoints.Add(item2);
					pathTypes.Add(2);
				}
				pathTypes[pathTypes.Count - 1] |= 1;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加折线
		/// </summary>
		/// <param name="points">点数组</param>
		public void AddPolyline(ValleLia.Math.PointF[] points)
		{
			// These short overloads pass autoReverse false, so their points are always stored
			// reversed.
			AddPolyline(points, autoReverse: false);
		}

		/// <summary>
		/// 添加折线
		/// </summary>
		/// <param name="points">点数组</param>
		public void AddPolyline(Point[] points)
		{
			AddPolyline(points, autoReverse: false);
		}

		/// <summary>
		/// 添加折线
		/// </summary>
		/// <param name="points">点数组</param>
		public void AddPolyline(PointFArray points)
		{
			AddPolyline(points, autoReverse: false);
		}

		/// <summary>
		/// 添加折线
		/// </summary>
		/// <param name="points">点数组</param>
		public void AddPolyline(PointArray points)
		{
			AddPolyline(points, autoReverse: false);
		}

		/// <summary>
		/// 添加样条
		/// </summary>
		/// <param name="points">点数据</param>
		public void AddSpline(PointArray points)
		{
			// autoClosed true is passed, and the result goes through AddBezier, which closes its
			// figure on the last point.
			if (points.Count <= 2)
			{
				GC.KeepAlive(this);
				return;
			}
			PointArray points2 = points.SplineToBezier(autoClosed: true);
			AddBezier(points2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加贝塞尔
		/// </summary>
		/// <param name="points">点数据</param>
		public void AddBezier(PointArray points)
		{
			if (points.Count <= 2)
			{
				GC.KeepAlive(this);
				return;
			}
			PointF item = default(PointF);
			int padCount;
			// Pads the count to one start point plus three per curve segment. Count 4 (remainder
			// 1) needs no padding: p3, then p2, p1, p0. Count 3 (remainder 0) adds one: p0, p2,
			// p1, p0. Count 5 (remainder 2) adds two: p0, p0, p4, p3, p2, p1, p0, seven points.
			switch (points.Count % 3)
			{
			case 1:
				padCount = 0;
				break;
			default:
				padCount = 1;
				break;
			case 2:
				padCount = 2;
				break;
			}
			// When padding is needed, the first point opens the figure. It is repeated once more
			// when padCount is 2, and then the last point follows it. The reversed walk that comes
			// after then runs back down to index 0.
			if (padCount != 0)
			{
				Point point = points[0];
				item.X = (float)point.X;
				point = points[0];
				item.Y = (float)(0.0 - point.Y);
				pathPoints.Add(item);
				pathTypes.Add(6);
				if (padCount > 1)
				{
					pathPoints.Add(item);
					pathTypes.Add(4);
				}
				point = points[points.Count - 1];
				item.X = (float)point.X;
				point = points[points.Count - 1];
				item.Y = (float)(0.0 - point.Y);
				pathPoints.Add(item);
				pathTypes.Add(4);
			}
			else
			{
				Point point = points[points.Count - 1];
				item.X = (float)point.X;
				point = points[points.Count - 1];
				item.Y = (float)(0.0 - point.Y);
				pathPoints.Add(item);
				pathTypes.Add(6);
			}
			for (int pointIndex = points.Count - 2; pointIndex >= 0; pointIndex--)
			{
				Point point = points[pointIndex];
				item.X = (float)point.X;
				point = points[pointIndex];
				item.Y = (float)(0.0 - point.Y);
				pathPoints.Add(item);
				pathTypes.Add(4);
			}
			// Closes the figure on the last point written, which is p0 in every case.
			pathTypes[pathTypes.Count - 1] |= 1;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 开始图形
		/// </summary>
		public void StartFigure()
		{
			// Only records where the figure starts; nothing is added until a Figure method runs.
			startFigurePos = pathPoints.Count;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 关闭图形
		/// </summary>
		public void CloseFigure()
		{
			// Sets the close bit on the last code only if something was added since StartFigure.
			// Calling it twice sets the same bit again and changes nothing more.
			if (pathTypes.Count > 0 && pathTypes.Count > startFigurePos)
			{
				pathTypes[pathTypes.Count - 1] |= 1;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加图形折线
		/// </summary>
		/// <param name="points">点数据</param>
		public void AddFigurePolyline(PointArray points)
		{
			// Two points make one segment, so unlike AddPolyline a single segment is accepted.
			if (points.Count <= 1)
			{
				GC.KeepAlive(this);
				return;
			}
			PointF item = default(PointF);
			Point point = points[0];
			item.X = (float)point.X;
			point = points[0];
			item.Y = (float)(0.0 - point.Y);
			// If nothing was added since StartFigure, this point opens the figure. Otherwise it
			// joins the figure with a line, which is left out when it equals the current last
			// point, so pieces sharing an endpoint do not repeat it.
			if (startFigurePos == pathPoints.Count)
			{
				pathPoints.Add(item);
				pathTypes.Add(6);
			}
			else if (pathPoints.Count > 0)
			{
				if (pathPoints[pathPoints.Count - 1] != item)
				{
					pathPoints.Add(item);
					pathTypes.Add(2);
				}
			}
			// The remaining points are line points. The figure stays open for further pieces until
			// CloseFigure.
			for (int i = 1; i < points.Count; i++)
			{
				Point point2 = points[i];
				item.X = (float)point2.X;
				point2 = points[i];
				item.Y = (float)(0.0 - point2.Y);
				pathPoints.Add(item);
				pathTypes.Add(2);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加图形样条
		/// </summary>
		/// <param name="points">点数据</param>
		public void AddFigureSpline(PointArray points)
		{
			if (points.Count <= 1)
			{
				GC.KeepAlive(this);
				return;
			}
			// autoClosed false is passed here, unlike AddSpline, and the result extends the open
			// figure instead of adding a closed one.
			PointArray points2 = points.SplineToBezier(autoClosed: false);
			AddFigureBezier(points2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 添加图形贝塞尔
		/// </summary>
		/// <param name="points">点数据</param>
		public void AddFigureBezier(PointArray points)
		{
			if (points.Count <= 1)
			{
				GC.KeepAlive(this);
				return;
			}
			PointF item = default(PointF);
			int padCount;
			// Same padding rule as AddBezier. Here the last point is repeated padCount times after the
			// walk instead of being inserted near the start.
			switch (points.Count % 3)
			{
			case 1:
				padCount = 0;
				break;
			default:
				padCount = 1;
				break;
			case 2:
				padCount = 2;
				break;
			}
			// The first point opens or joins the figure exactly as in AddFigurePolyline.
			Point point = points[0];
			item.X = (float)point.X;
			point = points[0];
			item.Y = (float)(0.0 - point.Y);
			if (startFigurePos == pathPoints.Count)
			{
				pathPoints.Add(item);
				pathTypes.Add(6);
			}
			else if (pathPoints.Count > 0 && pathPoints[pathPoints.Count - 1] != item)
			{
				pathPoints.Add(item);
				pathTypes.Add(2);
			}
			// Example: 2 points give p1 plus two repeats, 3 points give p1, p2 plus one repeat,
			// and 4 points give p1, p2, p3. Each case adds three Bézier points after the start or
			// join point.
			for (int i = 1; i < points.Count; i++)
			{
				Point point2 = points[i];
				item.X = (float)point2.X;
				point2 = points[i];
				item.Y = (float)(0.0 - point2.Y);
				pathPoints.Add(item);
				pathTypes.Add(4);
			}
			// Runs padCount times, and padCount is never more than 2.
			if (0 < padCount)
			{
				int remaining = padCount;
				do
				{
					pathPoints.Add(item);
					pathTypes.Add(4);
					remaining--;
				}
				while (remaining > 0);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 清空填充项
		/// </summary>
		public void Clear()
		{
			// Only the two lists are emptied. The flags, PenColor, startFigurePos and FillRange
			// keep their values, and FillRange keeps its old box until UpdateFillRange runs.
			pathPoints.Clear();
			pathTypes.Clear();
			GC.KeepAlive(this);
		}
	}
}
