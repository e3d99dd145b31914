/*
 * Models a drainage cell (桝) as a facility entity. Its depth, wall thicknesses, size, kind and
 * numbering live in private fields that change only through setters; each setter ignores a value
 * within tolerance and calls Backup before storing. Depth is tied to the geometry: changing it
 * moves every connection port by the opposite amount along Z, so the lid stays put. The height
 * helpers (lowest pipe bottom, pipe-to-port gap, axis cross point) feed the depth-by-port methods,
 * which turn a target port height into a new depth. Plan helpers place points on the walls from
 * cellSize and cellSideThick, treating the cube type as a square and every other type as a circle.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 桝（排水管の点検・合流のます）。種類は EntityTypeName で分かれる:
	/// Facility.Cell.CubeCell（角桝）、CylinderCell（丸桝）、BiggerCell（二段桝）、
	/// SmallerCell（小口径桝）、PartsCell（部品の桝、接続口の位置が部品で決まる）。
	/// 上面（蓋）の高さはそのままで深さが変わるので、深さを変えると接続口は同じだけ下がる。
	/// </summary>
	[Serializable]
	public partial class Cell : FacilityEntity
	{
		/// <summary>
		/// These are compared by exact string equality against EntityTypeName. A type name spelled
		/// any other way matches none of them. Every type that is not the cube type takes the round
		/// branch of the wall helpers.
		/// </summary>
		private const string CubeCellType = "Facility.Cell.CubeCell";
		private const string SmallerCellType = "Facility.Cell.SmallerCell";
		private const string PartsCellType = "Facility.Cell.PartsCell";

		/// <summary>
		/// Every length starts at zero. With a cellSize of 0, GetInsidePointXY returns false and
		/// GetOnEdgelinePoint returns its point unchanged until a size is set.
		/// </summary>
		private double cellDepth;
		private double cellStep;
		private double cellSideThick;
		private double cellMudThick;
		private double cellDepthThick;
		private double cellSize;
		private double cellManholeSize;
		private double cellSlopDepth;
		private double cellBottomRealPipeHeight;
		private bool cellAutoMode;
		private string cellKind;
		private string cellName;
		private string cellSpec;
		private string cellMark;
		private string cellManholeName;
		private string cellNo;
		private string cellNoMark;

		public Cell() : base()
		{
			cellDepth = 0.0;
			cellStep = 0.0;
			cellSideThick = 0.0;
			cellMudThick = 0.0;
			cellDepthThick = 0.0;
			cellSize = 0.0;
			cellManholeSize = 0.0;
			cellSlopDepth = 0.0;
			cellBottomRealPipeHeight = 0.0;
			// Auto mode is the only field that starts true. Every string starts empty, and the
			// setters store "" for null, so the string fields hold no null after construction or
			// any setter call.
			cellAutoMode = true;
			cellKind = "";
			cellName = "";
			cellSpec = "";
			cellMark = "";
			cellManholeName = "";
			cellNo = "";
			cellNoMark = "";
		}

		#region 属性

		/// <summary>
		/// 深さ（蓋から底まで）。変えると接続口が同じだけ上下する。
		/// </summary>
		public double CellDepth
		{
			get { return cellDepth; }
			set
			{
				// A value within the tolerance of Calc.IsNearValue is dropped here, so no Backup
				// is taken and the ports do not move.
				if (Calc.IsNearValue(cellDepth, value))
					return;
				Backup();
				// deeper is positive when the cell gets deeper. For example, going from 600 to 700
				// gives 100, and the ports move by -100 along Z, so they keep their distance from
				// the unchanged lid.
				double deeper = value - cellDepth;
				cellDepth = value;
				// A cell without ports only changes the field.
				if (this.ChainedItems != null)
				{
					this.ChainedItems.Move(Point.ZVector * -deeper);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>段差（流入管と流出管の管底の差）</summary>
		public double CellStep
		{
			get { return cellStep; }
			// Like every numeric setter in this class, a value within tolerance of the current one
			// is ignored, so Backup runs only on a real change.
			set { if (!Calc.IsNearValue(cellStep, value)) { Backup(); cellStep = value; } }
		}

		/// <summary>側壁の厚さ</summary>
		public double CellSideThick
		{
			get { return cellSideThick; }
			set { if (!Calc.IsNearValue(cellSideThick, value)) { Backup(); cellSideThick = value; } }
		}

		/// <summary>泥だめの厚さ</summary>
		public double CellMudThick
		{
			get { return cellMudThick; }
			set { if (!Calc.IsNearValue(cellMudThick, value)) { Backup(); cellMudThick = value; } }
		}

		/// <summary>天端（蓋まわり）の厚さ</summary>
		public double CellDepthThick
		{
			get { return cellDepthThick; }
			set { if (!Calc.IsNearValue(cellDepthThick, value)) { Backup(); cellDepthThick = value; } }
		}

		/// <summary>
		/// The conversion of a cell of drawings before 1.4.3.1 (its equipment attributes and purpose
		/// kind): nothing in the tree describes what those cells held differently, so the cell is
		/// left as it was read; the README lists this step.
		/// </summary>
		public void EntityConvert()
		{
		}

		/// <summary>天端の厚さを含めた深さ（深さ＋天端の厚さ）。設定すると深さが変わる。</summary>
		public double CellDepthWithThick
		{
			// The value is derived from two stored fields, so it is neither stored nor written by
			// Write.
			get { return cellDepth + cellDepthThick; }
			// Setting goes through CellDepth, so the ports move too. For example, with a top
			// thickness of 50, setting 800 gives a depth of 750.
			set { CellDepth = value - cellDepthThick; }
		}

		/// <summary>規模（丸桝は内径、角桝は内幅）</summary>
		public double CellSize
		{
			get { return cellSize; }
			set { if (!Calc.IsNearValue(cellSize, value)) { Backup(); cellSize = value; } }
		}

		/// <summary>蓋の規模</summary>
		public double CellManholeSize
		{
			get { return cellManholeSize; }
			set { if (!Calc.IsNearValue(cellManholeSize, value)) { Backup(); cellManholeSize = value; } }
		}

		/// <summary>勾配の規模（二段桝の低い段の高さ、0 なら勾配なし）</summary>
		public double CellSlopDepth
		{
			get { return cellSlopDepth; }
			set { if (!Calc.IsNearValue(cellSlopDepth, value)) { Backup(); cellSlopDepth = value; } }
		}

		/// <summary>いちばん低い流入管の管底の高さ（段差を引いた桝の底）</summary>
		public double CellBottomRealPipeHeight
		{
			get { return cellBottomRealPipeHeight; }
			set { if (!Calc.IsNearValue(cellBottomRealPipeHeight, value)) { Backup(); cellBottomRealPipeHeight = value; } }
		}

		/// <summary>自動モード（接続する配管の高さに深さを合わせる）</summary>
		public bool CellAutoMode
		{
			get { return cellAutoMode; }
			// The flag is compared exactly, so Backup runs only when it really flips.
			set { if (cellAutoMode != value) { Backup(); cellAutoMode = value; } }
		}

		/// <summary>種別（汚水桝・雨水桝・雑排水桝・泥だめ桝）</summary>
		public string CellKind
		{
			get { return cellKind; }
			// The incoming value is compared as given, and null is stored as "". This keeps
			// IsSewageCell, IsDrainCell and IsMudCell working on a non-null string.
			set { if (cellKind != value) { Backup(); cellKind = value ?? ""; } }
		}

		/// <summary>名称</summary>
		public string CellName
		{
			get { return cellName; }
			set { if (cellName != value) { Backup(); cellName = value ?? ""; } }
		}

		/// <summary>仕組み（インバート桝・トラップ桝・ドロップ桝・ため桝）</summary>
		public string CellSpec
		{
			get { return cellSpec; }
			set { if (cellSpec != value) { Backup(); cellSpec = value ?? ""; } }
		}

		/// <summary>マーク</summary>
		public string CellMark
		{
			get { return cellMark; }
			set { if (cellMark != value) { Backup(); cellMark = value ?? ""; } }
		}

		/// <summary>蓋の名称</summary>
		public string CellManholeName
		{
			get { return cellManholeName; }
			set { if (cellManholeName != value) { Backup(); cellManholeName = value ?? ""; } }
		}

		/// <summary>桝番号</summary>
		public string CellNo
		{
			get { return cellNo; }
			set { if (cellNo != value) { Backup(); cellNo = value ?? ""; } }
		}

		/// <summary>桝番号の記号（"○" か "□"）</summary>
		public string CellNoMark
		{
			get { return cellNoMark; }
			set { if (cellNoMark != value) { Backup(); cellNoMark = value ?? ""; } }
		}

		#endregion 属性

		#region 判別

		public override bool IsPipe_Cell()
		{
			// Every Cell counts as a pipe cell. The parts and free-size split below depends only
			// on EntityTypeName.
			return true;
		}

		public override bool IsPipe_PartsCell()
		{
			return IsPartsCell();
		}

		public override bool IsPipe_FreeSizeCell()
		{
			// Free-size is the exact complement of parts, so each cell is exactly one of the two.
			return !IsPartsCell();
		}

		/// <summary>部品の桝（接続口の位置が部品で決まる）</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsPartsCell()
		{
			return EntityTypeName == PartsCellType;
		}

		/// <summary>角桝</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsCubeCell()
		{
			return EntityTypeName == CubeCellType;
		}

		/// <summary>小口径桝</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSmallerCell()
		{
			return EntityTypeName == SmallerCellType;
		}

		/// <summary>桝番号の記号が□</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsCellNoMarkCube()
		{
			// Only the single character matches. An empty mark or any other mark is neither square
			// nor circle.
			return cellNoMark == "□";
		}

		/// <summary>桝番号の記号が○</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsCellNoMarkCircle()
		{
			return cellNoMark == "○";
		}

		/// <summary>桝の中に勾配がある（二段桝の低い段がある）</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsIntraclineSlope()
		{
			// A zero or near-zero slope depth means there is no lower step.
			return !Calc.IsNearZero(cellSlopDepth);
		}

		/// <summary>汚水桝</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSewageCell()
		{
			return cellKind == "汚水桝";
		}

		/// <summary>雨水桝・雑排水桝</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDrainCell()
		{
			// Both names must match exactly. A kind containing extra text is neither a drain cell
			// nor a sewage cell.
			return cellKind == "雨水桝" || cellKind == "雑排水桝";
		}

		/// <summary>泥だめ桝</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsMudCell()
		{
			// Unlike the other kind tests, this one checks for a substring, so any kind that
			// contains 泥 counts as a mud cell.
			return cellKind.Contains("泥");
		}

		#endregion 判別

		#region 接続口と高さ

		/// <summary>
		/// 接続口の管底のうち最も低い高さ
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetBottomPipeHeight(ref double bottomHeight)
		{
			Point vector = new Point();
			// When there are no ports, the method returns false and bottomHeight keeps the
			// caller's value. The vector that ChainedItems fills is not returned.
			bool result = this.ChainedItems != null && this.ChainedItems.GetBottomPipeHeight(ref bottomHeight, ref vector);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 勾配 tilt（水平距離あたりの高さ）の配管を桝の中心から接続口 no まで延ばしたときの高さの差。
		/// 例: 中心から接続口まで 300、tilt 0.01 なら 3。
		/// </summary>
		public double GetChainedItemTiltGap(short no, double tilt)
		{
			// A missing port gives a gap of 0, the same as a zero tilt.
			ChainedItem item = get_ChainedItem(no);
			if (item == null)
				return 0.0;
			// The distance is measured in plan between the port and the axis point at the port's
			// height. With an upright axis, this is the horizontal distance to the center.
			double gap = tilt * item.Point.DistanceXY(GetPartsCellCrossPoint(item.Point));
			GC.KeepAlive(this);
			return gap;
		}

		/// <summary>
		/// 接続口 no の位置で、配管の接続口 pipeItem の高さ（配管の勾配に沿って延ばした高さ）と
		/// 桝の接続口の高さの差
		/// </summary>
		public double GetChainedItemHeightToPipeChainedItem(short no, ChainedItem pipeItem)
		{
			ChainedItem item = get_ChainedItem(no);
			if (item == null || pipeItem == null)
				return 0.0;
			Point v = pipeItem.Vector;
			double z = pipeItem.Point.Z;
			// xy is the plan length of the pipe vector. Near zero means a vertical pipe, and then
			// the pipe port's own height is used unchanged.
			double xy = System.Math.Sqrt(v.X * v.X + v.Y * v.Y);
			if (!Calc.IsNearZero(xy))
			{
				// Horizontal run from the pipe's item to the cell's item, measured along the pipe.
				double run = ((item.Point.X - pipeItem.Point.X) * v.X + (item.Point.Y - pipeItem.Point.Y) * v.Y) / xy;
				// For example, a pipe port at (0, 0, 100) with vector (1, 0, -0.02) and a cell
				// port at (500, 0, 85) gives a run of 500 and z = 100 - 10 = 90.
				z += v.Z / xy * run;
			}
			GC.KeepAlive(this);
			// A positive result means the pipe line passes above the cell port. The example above
			// gives 90 - 85 = 5.
			return z - item.Point.Z;
		}

		/// <summary>
		/// 接続口 no が高さ height に来るように深さを変える（蓋の高さはそのまま）
		/// </summary>
		public void CellDepthByChainedItem(short no, double height)
		{
			ChainedItem item = get_ChainedItem(no);
			if (item == null)
				return;
			// For example, with the port at 120 and a target of 100, the depth grows by 20. The
			// CellDepth setter then moves the ports down 20, so the port lands at 100.
			this.CellDepth = this.CellDepth + (item.Point.Z - height);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 接続口 no が配管の接続口 pipeItem に合うように深さを変える
		/// </summary>
		public void CellDepthByChainedItem(short no, ChainedItem pipeItem)
		{
			ChainedItem item = get_ChainedItem(no);
			if (item == null || pipeItem == null)
				return;
			// The target height is the port height plus the gap. For example, a port at 85 with a
			// gap of 5 targets 90, the depth shrinks by 5, and the ports rise 5.
			CellDepthByChainedItem(no, item.Point.Z + GetChainedItemHeightToPipeChainedItem(no, pipeItem));
		}

		/// <summary>
		/// 桝の中心軸上で、point と同じ高さの点（接続口の管が交わる点）
		/// </summary>
		public Point GetPartsCellCrossPoint(Point point)
		{
			Point basePoint = this.BasePoint;
			Point axis = this.Normal;
			// A zero Normal falls back to the Z axis, so an unrotated cell still has an upright
			// axis.
			if (axis.IsNear())
			{
				axis = Point.ZVector;
			}
			// The point is projected onto the axis line through BasePoint. The result keeps the
			// point's position along that axis.
			Point cross = Line.Project(basePoint, basePoint + axis, point);
			GC.KeepAlive(this);
			return cross;
		}

		/// <summary>
		/// 部品の桝を置く基準点: いちばん低い接続口の高さでの中心。接続口がなければ BasePoint。
		/// </summary>
		public Point GetPartsCellBasePoint(IDrawingSurface drawingSurface)
		{
			ChainedItem lowest = null;
			if (this.ChainedItems != null)
			{
				foreach (ChainedItem item in this.ChainedItems.Dictionary.Values)
				{
					// The test is strict, so of several ports at the same lowest height, the first
					// in dictionary order is kept.
					if (lowest == null || item.Point.Z < lowest.Point.Z)
					{
						lowest = item;
					}
				}
			}
			// A cell without ports is placed at its BasePoint.
			Point result = lowest != null ? GetPartsCellCrossPoint(lowest.Point) : this.BasePoint;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 平面の記号に配管を付ける点: basePoint から vector の向きに外壁まで（内幅の半分と側壁）
		/// </summary>
		public Point GetSymbolAddPoint(Point basePoint, Point vector, IDrawingSurface drawingSurface)
		{
			// A zero vector stays zero, so the result is basePoint itself.
			Point direction = vector.IsNear() ? vector : vector.UnitVector();
			// For example, an inner width of 300 and a wall of 50 put the point 200 from
			// basePoint, on the outer wall.
			return basePoint + direction * (cellSize * 0.5 + cellSideThick);
		}

		/// <summary>
		/// 接続口の管の口径のうち最も大きいもの（配管の接続口がなければ 0）
		/// </summary>
		public double CellPipeSize
		{
			get
			{
				double size = 0.0;
				if (this.ChainedItems != null)
				{
					foreach (ChainedItem item in this.ChainedItems.Dictionary.Values)
					{
						// Only pipe-type sizes count. Other port sizes are skipped, so a cell
						// whose ports are all of other types returns 0.
						if (item.Size != null && item.Size.IsPipeType() && item.Size.Inside > size)
						{
							size = item.Size.Inside;
						}
					}
				}
				GC.KeepAlive(this);
				return size;
			}
		}

		/// <summary>
		/// 接続口 no に付く管の point の高さでの桝の中心（中心軸上の点）。接続口がなければ point。
		/// </summary>
		public Point GetChainedItemCenterPoint(short no, Point point)
		{
			// The port only decides whether the axis point or the given point is returned. Its own
			// position is not used.
			if (get_ChainedItem(no) == null)
			{
				return point;
			}
			return GetPartsCellCrossPoint(point);
		}

		/// <summary>
		/// 桝の中心から水平の向き vector に内壁まで進んだ点（高さは point のまま）。
		/// 丸桝は内径の半分、角桝は内幅の正方形の辺まで。内幅が無いか向きが無ければ false。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetInsidePointXY(Point point, Point vector, ref Point insidePoint)
		{
			Point direction = vector.UnitVectorXY();
			// Both a positive size and a non-zero plan direction are needed. Otherwise insidePoint
			// is left untouched.
			if (cellSize <= 0.0 || direction.IsNear())
			{
				return false;
			}
			double half = cellSize * 0.5;
			double length = half;
			// The circle uses half the inner size as the length. The square scales that half so
			// the point lands on a side instead of a corner circle.
			if (IsCubeCell())
			{
				Point u = this.Vector.UnitVectorXY();
				if (u.IsNear())
				{
					u = Point.XVector;
				}
				Point v = u.Vertical();
				// u and v are the square's plan axes, from Vector with the X axis as fallback. The
				// larger absolute Valvavan value of the direction against them picks the side that
				// is hit.
				double along = System.Math.Max(System.Math.Abs(Point.Valvavan(direction, u)), System.Math.Abs(Point.Valvavan(direction, v)));
				// For example, a size of 400 gives a half of 200, and a larger value of 0.8 gives
				// a length of 250.
				length = half / along;
			}
			Point center = GetPartsCellCrossPoint(point);
			insidePoint = center + direction * length;
			// The height is reset to the input point's height, since the center comes from the
			// axis at that height.
			insidePoint.Z = point.Z;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 角桝の四辺の外壁の中点（いちばん低い接続口の管底の高さ）。丸桝は中心の一点。
		/// </summary>
		public PointArray GetConnectPoints()
		{
			PointArray points = new PointArray();
			Point center = this.BasePoint;
			// The height comes from the stored field, not from the current ports, so it holds
			// whatever was last set or read.
			center.Z = cellBottomRealPipeHeight;
			// Round and other non-cube cells give only the center.
			if (!IsCubeCell())
			{
				points.Add(center);
				return points;
			}
			Point u = this.Vector.UnitVectorXY();
			if (u.IsNear())
			{
				u = Point.XVector;
			}
			Point v = u.Vertical();
			// For example, a size of 300 with a wall of 50 gives outer = 200. The four points are
			// added in the order +u, +v, -u, -v.
			double outer = cellSize * 0.5 + cellSideThick;
			points.Add(center + u * outer);
			points.Add(center + v * outer);
			points.Add(center - u * outer);
			points.Add(center - v * outer);
			GC.KeepAlive(this);
			return points;
		}

		/// <summary>
		/// 平面（planeNormal が桝の軸の向き）で、point を桝の外形（丸桝は円、角桝は正方形）の
		/// 線上のいちばん近い点に移す。それ以外の面では point のまま。
		/// </summary>
		public Point GetOnEdgelinePoint(Point planeNormal, Point point)
		{
			Point axis = this.Normal.IsNear() ? Point.ZVector : this.Normal;
			// Only a view looking along the cell's axis, such as plan, moves the point. Other
			// planes and a zero size return it unchanged.
			if (!planeNormal.IsParallel(axis) || cellSize <= 0.0)
			{
				return point;
			}
			Point center = GetPartsCellCrossPoint(point);
			// offset runs from the axis point at the same height to the input point.
			Point offset = point - center;
			double outer = cellSize * 0.5 + cellSideThick;
			Point result;
			if (IsCubeCell())
			{
				Point u = this.Vector.UnitVectorXY();
				if (u.IsNear())
				{
					u = Point.XVector;
				}
				Point v = u.Vertical();
				// a and b are the offset along the square's axes, clamped into the range -outer to
				// outer. A point outside the square is first pulled onto it.
				double a = System.Math.Max(-outer, System.Math.Min(outer, Point.Valvavan(offset, u)));
				double b = System.Math.Max(-outer, System.Math.Min(outer, Point.Valvavan(offset, v)));
				// The nearer side is the one whose distance from the point is smaller.
				if (outer - System.Math.Abs(a) < outer - System.Math.Abs(b))
				{
					// For example, with outer 60, a = 40 and b = 10, the test compares 20 < 50. So
					// a snaps to 60 and the result is center + u*60 + v*10.
					a = a < 0.0 ? -outer : outer;
				}
				else
				{
					b = b < 0.0 ? -outer : outer;
				}
				result = center + u * a + v * b;
			}
			else
			{
				// A point on the axis has no direction of its own. It falls back to Vector in
				// plan, and then to the X axis.
				Point direction = offset.IsNear() ? this.Vector.UnitVectorXY() : offset.UnitVector();
				if (direction.IsNear())
				{
					direction = Point.XVector;
				}
				// For a round cell, the point goes to the outer circle, at half the inner size
				// plus the wall.
				result = center + direction * outer;
			}
			GC.KeepAlive(this);
			return result;
		}

		#endregion 接続口と高さ

		#region パラメータ

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			switch (name)
			{
				// Numbers go through StringConvert, and the flag through bool.ToString.
				case "CellDepth": value = StringConvert.ToString(cellDepth); return true;
				case "CellStep": value = StringConvert.ToString(cellStep); return true;
				case "CellSideThick": value = StringConvert.ToString(cellSideThick); return true;
				case "CellMudThick": value = StringConvert.ToString(cellMudThick); return true;
				case "CellDepthThick": value = StringConvert.ToString(cellDepthThick); return true;
				case "CellSize": value = StringConvert.ToString(cellSize); return true;
				case "CellManholeSize": value = StringConvert.ToString(cellManholeSize); return true;
				case "CellSlopDepth": value = StringConvert.ToString(cellSlopDepth); return true;
				case "CellBottomRealPipeHeight": value = StringConvert.ToString(cellBottomRealPipeHeight); return true;
				case "CellAutoMode": value = cellAutoMode.ToString(); return true;
				case "CellKind": value = cellKind; return true;
				case "CellName": value = cellName; return true;
				case "CellSpec": value = cellSpec; return true;
				case "CellMark": value = cellMark; return true;
				case "CellManholeName": value = cellManholeName; return true;
				case "CellNo": value = cellNo; return true;
				case "CellNoMark": value = cellNoMark; return true;
				case "CellCrossPoint":
					// Only parts cells answer CellCrossPoint. Other cells fall through to the base
					// class.
					if (IsPartsCell())
					{
						// GetPartsCellBasePoint is given no drawing surface here.
						value = GetPartsCellBasePoint(null).ToString();
						return true;
					}
					break;
			}
			return base.GetParameter(name, ref value);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value)
		{
			switch (name)
			{
				// Each value goes through its property, so Backup and tolerance apply. Setting
				// CellDepth also moves the ports.
				case "CellDepth": CellDepth = StringConvert.ToDouble(value); return true;
				case "CellStep": CellStep = StringConvert.ToDouble(value); return true;
				case "CellSideThick": CellSideThick = StringConvert.ToDouble(value); return true;
				case "CellMudThick": CellMudThick = StringConvert.ToDouble(value); return true;
				case "CellDepthThick": CellDepthThick = StringConvert.ToDouble(value); return true;
				case "CellSize": CellSize = StringConvert.ToDouble(value); return true;
				case "CellManholeSize": CellManholeSize = StringConvert.ToDouble(value); return true;
				case "CellSlopDepth": CellSlopDepth = StringConvert.ToDouble(value); return true;
				case "CellBottomRealPipeHeight": CellBottomRealPipeHeight = StringConvert.ToDouble(value); return true;
				case "CellAutoMode": CellAutoMode = StringConvert.ToBoolean(value); return true;
				case "CellKind": CellKind = value; return true;
				case "CellName": CellName = value; return true;
				case "CellSpec": CellSpec = value; return true;
				case "CellMark": CellMark = value; return true;
				case "CellManholeName": CellManholeName = value; return true;
				case "CellNo": CellNo = value; return true;
				case "CellNoMark": CellNoMark = value; return true;
			}
			// CellCrossPoint has no case here, so it and every unknown name go to the base class.
			return base.SetParameter(name, value);
		}

		#endregion パラメータ

		#region 複写と保存

		public override DbEntity Clone()
		{
			// The clone is built by Copy, so it gets exactly the fields Copy transfers.
			Cell cell = new Cell();
			cell.Copy(this);
			return cell;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			// The base fields come first. A source that is not a Cell gets only those.
			base.Copy(sourceEntity);
			Cell source = sourceEntity as Cell;
			if (source != null)
			{
				// The fields are assigned directly, so no Backup is taken and the ports do not
				// move for a depth change. The ports come from the base copy.
				cellDepth = source.cellDepth;
				cellStep = source.cellStep;
				cellSideThick = source.cellSideThick;
				cellMudThick = source.cellMudThick;
				cellDepthThick = source.cellDepthThick;
				cellSize = source.cellSize;
				cellManholeSize = source.cellManholeSize;
				cellSlopDepth = source.cellSlopDepth;
				cellBottomRealPipeHeight = source.cellBottomRealPipeHeight;
				cellAutoMode = source.cellAutoMode;
				cellKind = source.cellKind;
				cellName = source.cellName;
				cellSpec = source.cellSpec;
				cellMark = source.cellMark;
				cellManholeName = source.cellManholeName;
				cellNo = source.cellNo;
				cellNoMark = source.cellNoMark;
				// The base ratio is copied into the existing object. The H ratio is cloned, or
				// becomes null when the source has none.
				symbolRatioByViewScale.Copy(source.symbolRatioByViewScale);
				symbolRatioByViewScaleH = source.symbolRatioByViewScaleH != null ? source.symbolRatioByViewScaleH.Clone() : null;
			}
		}

		public override void Read(DictionaryReader reader)
		{
			// The keys match those in Write, so a written cell reads back with the same field
			// values.
			base.Read(reader);
			reader.ReadDouble("CellDepth", ref cellDepth);
			reader.ReadDouble("CellStep", ref cellStep);
			reader.ReadDouble("CellSideThick", ref cellSideThick);
			reader.ReadDouble("CellMudThick", ref cellMudThick);
			reader.ReadDouble("CellDepthThick", ref cellDepthThick);
			reader.ReadDouble("CellSize", ref cellSize);
			reader.ReadDouble("CellManholeSize", ref cellManholeSize);
			reader.ReadDouble("CellSlopDepth", ref cellSlopDepth);
			reader.ReadDouble("CellBottomRealPipeHeight", ref cellBottomRealPipeHeight);
			reader.ReadBoolean("CellAutoMode", ref cellAutoMode);
			reader.ReadString("CellKind", ref cellKind);
			reader.ReadString("CellName", ref cellName);
			reader.ReadString("CellSpec", ref cellSpec);
			reader.ReadString("CellMark", ref cellMark);
			reader.ReadString("CellManholeName", ref cellManholeName);
			reader.ReadString("CellNo", ref cellNo);
			reader.ReadString("CellNoMark", ref cellNoMark);
			// The base ratio is read into the existing object under its own key prefix.
			symbolRatioByViewScale.Read(reader, "SymbolRatioByViewScale.");
			// The H ratio is kept only when its keys were found (as Header does).
			SymbolRatioByViewScale ratioH = new SymbolRatioByViewScale();
			symbolRatioByViewScaleH = ratioH.Read(reader, "SymbolRatioByViewScaleH.") ? ratioH : null;
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			// The field values are written raw, not through their properties, so
			// CellDepthWithThick is not stored.
			writer.WriteDouble("CellDepth", cellDepth);
			writer.WriteDouble("CellStep", cellStep);
			writer.WriteDouble("CellSideThick", cellSideThick);
			writer.WriteDouble("CellMudThick", cellMudThick);
			writer.WriteDouble("CellDepthThick", cellDepthThick);
			writer.WriteDouble("CellSize", cellSize);
			writer.WriteDouble("CellManholeSize", cellManholeSize);
			writer.WriteDouble("CellSlopDepth", cellSlopDepth);
			writer.WriteDouble("CellBottomRealPipeHeight", cellBottomRealPipeHeight);
			writer.WriteBoolean("CellAutoMode", cellAutoMode);
			writer.WriteString("CellKind", cellKind);
			writer.WriteString("CellName", cellName);
			writer.WriteString("CellSpec", cellSpec);
			writer.WriteString("CellMark", cellMark);
			writer.WriteString("CellManholeName", cellManholeName);
			writer.WriteString("CellNo", cellNo);
			writer.WriteString("CellNoMark", cellNoMark);
			symbolRatioByViewScale.Write(writer, "SymbolRatioByViewScale.");
			// The H ratio is left out when null, so Read, finding no keys, restores it as null.
			if (symbolRatioByViewScaleH != null)
			{
				symbolRatioByViewScaleH.Write(writer, "SymbolRatioByViewScaleH.");
			}
			GC.KeepAlive(this);
		}

		#endregion 複写と保存
	}
}
