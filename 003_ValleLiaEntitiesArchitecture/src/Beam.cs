/*
 * Models a structural beam as one Cube (a lower-face rectangle plus a depth along its normal),
 * with optional haunched ends kept in separate length, depth, breadth and offset fields. Most
 * setters call Backup only when the value really changes and silently ignore values that would
 * break the end-shape limits; SetHaunch, Read and parts of ModifyOnAxis write the fields directly.
 * The corner, bend and connection-point properties build every snapping, tracker and measuring
 * point from the cube plus those end fields. GetPrimitives uses the same data to emit a middle
 * cube, sloped end pieces and bend lines for drawing, hidden-line and shading output. The point
 * names used by GetParameter, CreateSearchPoints and CreateTrackers are the same strings, which is
 * how MeasureMove and ModifyOnAxis identify points and handles.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// A beam whose basic geometry and appearance live entirely in primitiveCube, while style
	/// selects which of the end fields take part in the shape. End 1 is the end at the -Vector
	/// side, because its bend points are reached by moving along +Vector from its corners. End 2 is
	/// the opposite end. The interfaces let the editor move, rotate, scale, mirror, measure, drag
	/// handles and query route information through the virtual methods near the end of the class.
	/// </summary>
	[Serializable]
	public class Beam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
	{
		/// <summary>
		/// Selects the end shape. It is read by every corner property, GetPrimitives,
		/// CreateSearchPoints, CreateTrackers, GetPropertyState, CheckParameters and MeasureMove.
		/// Setting it through BeamStyle also fills in default end values, whereas SetHaunch and
		/// Read assign it as is.
		/// </summary>
		private Beam.StyleFlags style;
		/// <summary>
		/// Holds Normal, Vector, the lower-face centre, Length (rectangle Width), BreadthOfBeam
		/// (rectangle Height), the depth and every pen and paint setting. It is created in the
		/// constructor and never reassigned; Copy and Read fill it in place, so every derived
		/// property reads it live.
		/// </summary>
		private Cube primitiveCube;
		/// <summary>
		/// Distances along Vector from each beam end to its bend point. The setters keep
		/// haunchLength1 + haunchLength2 within Length for Haunch, and ModifyOnAxis clamps them the
		/// same way when a bend handle is dragged.
		/// </summary>
		private double haunchLength1;
		private double haunchLength2;
		/// <summary>
		/// Extra depth of each end below the cube, so Back1 is Depth + haunchBack1. A value of 0
		/// means that end is no deeper than the beam. The lower corner properties drop the end
		/// corners by these amounts.
		/// </summary>
		private double haunchBack1;
		private double haunchBack2;
		/// <summary>
		/// Full breadth of each end, used only by LevelHaunch for corner positions, end pieces and
		/// trackers. Through the setters it never drops below BreadthOfBeam.
		/// </summary>
		private double breadth1;
		private double breadth2;
		/// <summary>
		/// Shift of each widened end's centre along YVector. The setters keep |offset| at most (end
		/// breadth - BreadthOfBeam) / 2 so the end covers the beam on both sides. For example, with
		/// beam breadth 300 and Breadth1 450 the offset may range from -75 to 75.
		/// </summary>
		private double offsetOfBreadth1;
		private double offsetOfBreadth2;
		/// <summary>
		/// Name of the reference floor that FloorHeightSetting uses to turn the absolute top Z into
		/// IntervalFromTop.
		/// </summary>
		private string baseFloorName;

		/// <summary>
		/// Only the cube is created. Every other field starts at zero or null, so a new beam has
		/// Normal style and no end data.
		/// </summary>
		public Beam()
		{
			this.primitiveCube = new Cube();
		}

		#region Backgraund class code  これより下は変更しないでください

		#region Style

		/// <summary>
		/// スタイルタイプ
		/// </summary>
		public enum StyleFlags
		{
			/// <summary>
			/// Normal draws the plain cube. Haunch uses both ends' length and extra depth.
			/// OneSideHaunch uses only end 1: its right corners are never dropped and only one end
			/// piece is drawn. LevelHaunch uses both ends' length and depth and also widens them
			/// with Breadth1/2 and their offsets.
			/// </summary>
			Normal = 0,               // 通常。
			Haunch = 1,               // 両端ハンチ。
			OneSideHaunch = 2,        // 片側ハンチ。
			LevelHaunch = 3,          // レベルハンチ。
		}

		#endregion

		#region Property

		/// <summary>
		/// 法線ベクトル
		/// </summary>
		public ValleLia.Math.Point Normal
		{
			// Depth extends from the lower face along this normal, so BasePoint, the top face and
			// every drop of a haunched corner follow it.
			get
			{
				return this.primitiveCube.ShapeOfLower.Normal;
			}
			// Backup runs only for a real change. The same pattern guards the other plain setters
			// below, so assigning an unchanged value records nothing.
			set
			{
				if (this.primitiveCube.ShapeOfLower.Normal == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.primitiveCube.ShapeOfLower.Normal = value;
			}
		}

		/// <summary>
		/// 方向ベクトル
		/// </summary>
		public ValleLia.Math.Point Vector
		{
			// The beam's long axis. Length is measured along it, and haunch lengths are measured
			// inward from each end along it.
			get
			{
				return this.primitiveCube.ShapeOfLower.Vector;
			}
			set
			{
				if (this.primitiveCube.ShapeOfLower.Vector == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.primitiveCube.ShapeOfLower.Vector = value;
			}
		}

		/// <summary>
		/// 鉛直ベクトル
		/// </summary>
		public ValleLia.Math.Point YVector
		{
			// Read-only here. Breadth, end offsets and the LevelHaunch widening are all measured
			// along this vector, and several trackers use it as their drag axis.
			get
			{
				var result = this.primitiveCube.ShapeOfLower.YVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// ペンの色
		/// </summary>
		public override short PenColor
		{
			// The pen, hatch, paint and colour properties store their values only in
			// primitiveCube. GetCube, GetCubeLean1/2 and GetLine1/2 copy them from there, so every
			// generated piece shares the beam's appearance.
			get
			{
				return this.primitiveCube.PenColor;
			}
			set
			{
				if (this.primitiveCube.PenColor == value)
				{
					return;
				}
				this.Backup();
				this.primitiveCube.PenColor = value;
			}
		}

		/// <summary>
		/// ペンの幅
		/// </summary>
		public override short PenWidth
		{
			get
			{
				return this.primitiveCube.PenWidth;
			}
			set
			{
				if (this.primitiveCube.PenWidth == value)
				{
					return;
				}
				this.Backup();
				this.primitiveCube.PenWidth = value;
			}
		}

		/// <summary>
		/// ペンの模様
		/// </summary>
		public override short PenPattern
		{
			get
			{
				return this.primitiveCube.PenPattern;
			}
			set
			{
				if (this.primitiveCube.PenPattern == value)
				{
					return;
				}
				this.Backup();
				this.primitiveCube.PenPattern = value;
			}
		}

		/// <summary>
		/// ハッチスタイル
		/// </summary>
		public override short HatchStyle
		{
			get
			{
				return this.primitiveCube.HatchStyle;
			}
			set
			{
				if (this.primitiveCube.HatchStyle == value)
				{
					return;
				}
				this.Backup();
				this.primitiveCube.HatchStyle = value;
			}
		}

		/// <summary>
		/// 描画種別
		/// </summary>
		public override PaintFlags Paint
		{
			// CreateDrawEntity may turn Default into Filled on the returned primitives for drawing
			// comparison, but that change is made on the generated pieces and not on this stored
			// value.
			get
			{
				var result = this.primitiveCube.Paint;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (this.primitiveCube.Paint == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.primitiveCube.Paint = value;
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		///色
		/// </summary>
		public override uint CGColor
		{
			get
			{
				return this.primitiveCube.CGColor;
			}
			set
			{
				if (this.primitiveCube.CGColor == value)
				{
					return;
				}
				this.Backup();
				this.primitiveCube.CGColor = value;
			}
		}

		/// <summary>
		/// 基本形状
		/// </summary>
		public Beam.StyleFlags BeamStyle
		{
			get
			{
				return this.style;
			}
			// Choosing a haunch style fills in end values that are still empty, so the new shape
			// is visible at once. The assignments go through the HaunchLength and Breadth setters
			// after style is already updated, so their limits for the new style apply. Switching
			// back to Normal keeps all end fields unchanged.
			set
			{
				if (this.style == value)
				{
					return;
				}
				this.Backup();
				this.style = value;
				if (value == Beam.StyleFlags.Haunch)
				{
					// A zero end-1 length becomes a quarter of the beam, unless end 2 already
					// takes more than three quarters. For example, with Length 4000 and
					// HaunchLength2 0 this gives 1000. With HaunchLength2 3500 it gives the
					// remaining 500, which keeps the sum at Length.
					if (this.HaunchLength1 == 0.0)
					{
						double limit1 = this.Length * 0.75;
						if (this.HaunchLength2 <= limit1)
						{
							this.HaunchLength1 = this.Length * 0.25;
						}
						else
						{
							this.HaunchLength1 = this.Length - this.HaunchLength2;
						}
					}
					if (this.HaunchLength2 == 0.0)
					{
						double limit2 = this.Length * 0.75;
						if (this.HaunchLength1 <= limit2)
						{
							this.HaunchLength2 = this.Length * 0.25;
						}
						else
						{
							this.HaunchLength2 = this.Length - this.HaunchLength1;
						}
					}
					// When end 1 is about as deep as the beam (haunchBack1 near 0), it gets a
					// default extra depth of a quarter of its length. With HaunchLength1 1000 that
					// is 250, making Back1 = Depth + 250.
					if (Calc.IsNearValue(this.Back1, this.BackOfBeam))
					{
						this.haunchBack1 = this.HaunchLength1 * 0.25;
					}
					if (Calc.IsNearValue(this.Back2, this.BackOfBeam))
					{
						this.haunchBack2 = this.HaunchLength2 * 0.25;
						return;
					}
				}
				else if (value == Beam.StyleFlags.OneSideHaunch)
				{
					// Only end 1 is defaulted for OneSideHaunch. End 2 keeps whatever it had and
					// is ignored by this style.
					if (this.HaunchLength1 == 0.0)
					{
						this.HaunchLength1 = this.Length * 0.25;
					}
					if (Calc.IsNearValue(this.Back1, this.BackOfBeam))
					{
						this.haunchBack1 = this.HaunchLength1 * 0.25;
						return;
					}
				}
				else if (value == Beam.StyleFlags.LevelHaunch)
				{
					// LevelHaunch ends that are no wider than the beam are widened to 1.5 times
					// the beam breadth, for example 300 to 450. This goes through the Breadth
					// setters, so the current offsets must fit the new half-extra of 75. Haunch
					// lengths and depths are not defaulted for this style.
					if (this.Breadth1 <= this.BreadthOfBeam)
					{
						this.Breadth1 = this.BreadthOfBeam * 1.5;
					}
					if (this.Breadth2 <= this.BreadthOfBeam)
					{
						this.Breadth2 = this.BreadthOfBeam * 1.5;
					}
				}
			}
		}

		/// <summary>
		/// 梁幅
		/// </summary>
		public double BreadthOfBeam
		{
			// The value is rounded through Calc.Round, while the setter compares against the raw
			// rectangle Height. Changing it here does not adjust Breadth1/2; only ModifyOnAxis
			// carries the change over to the ends.
			get
			{
				double result = Calc.Round(this.primitiveCube.ShapeOfLower.Height);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (this.primitiveCube.ShapeOfLower.Height == value)
				{
					return;
				}
				this.Backup();
				this.primitiveCube.ShapeOfLower.Height = value;
			}
		}

		/// <summary>
		/// 梁成
		/// </summary>
		public double BackOfBeam
		{
			// The depth is rounded on read, just like BreadthOfBeam.
			get
			{
				double result = Calc.Round(this.primitiveCube.Depth);
				GC.KeepAlive(this);
				return result;
			}
			// The top elevation is defined as lower-centre Z + Depth, the same sum that
			// IntervalFromTop reads. Lowering the centre by the depth increase keeps that sum
			// fixed.
			set
			{
				if (this.primitiveCube.Depth == value)
				{
					return;
				}
				this.Backup();
				Cube cube = this.primitiveCube;
				// For example, going from depth 600 to 700 lowers the centre Z by 100, so the top
				// stays where it was and the bottom moves down.
				cube.ShapeOfLower.Center.Z = cube.ShapeOfLower.Center.Z + (cube.Depth - value);
				this.primitiveCube.Depth = value;
			}
		}

		/// <summary>
		/// 長さ
		/// </summary>
		public double Length
		{
			// Nothing here checks against the haunch lengths. The HaunchLength setters check only
			// when they themselves change, while ModifyOnAxis and MeasureMove clamp Length to the
			// haunch total themselves.
			get
			{
				return this.primitiveCube.ShapeOfLower.Width;
			}
			set
			{
				if (this.primitiveCube.ShapeOfLower.Width == value)
				{
					return;
				}
				this.Backup();
				this.primitiveCube.ShapeOfLower.Width = value;
			}
		}

		/// <summary>
		/// 上端高さ
		/// </summary>
		public double IntervalFromTop
		{
			// The absolute top Z (lower-centre Z + Depth) and the base floor name go to
			// FloorHeightSetting, and its result is what this property reports.
			get
			{
				Cube cube = this.primitiveCube;
				string baseFloorName = this.baseFloorName;
				double z = cube.ShapeOfLower.Center.Z;
				double value = z + cube.Depth;
				double reviceHeightFromFloor = this.FloorHeightSetting.GetReviceHeightFromFloor(value, baseFloorName);
				GC.KeepAlive(this);
				return reviceHeightFromFloor;
			}
			// The shift is the difference between the requested and current reported height,
			// applied to the centre Z. For example, going from 2800 to 3000 raises the whole beam
			// by 200. Backup runs even when the value is unchanged.
			set
			{
				this.Backup();
				double deltaZ = value - this.IntervalFromTop;
				Cube cube = this.primitiveCube;
				cube.ShapeOfLower.Center.Z = cube.ShapeOfLower.Center.Z + deltaZ;
			}
		}

		/// <summary>
		/// 下端高さ
		/// </summary>
		public double IntervalFromBottom
		{
			// The bottom height is the top height minus the rounded depth. The setter moves the
			// whole beam by the difference, leaving the depth unchanged.
			get
			{
				return this.IntervalFromTop - this.BackOfBeam;
			}
			set
			{
				this.Backup();
				double delta = value - this.IntervalFromBottom;
				Cube cube = this.primitiveCube;
				cube.ShapeOfLower.Center.Z = cube.ShapeOfLower.Center.Z + delta;
			}
		}

		/// <summary>
		/// 梁幅1
		/// </summary>
		public double Breadth1
		{
			get
			{
				return this.breadth1;
			}
			// A breadth narrower than the beam is ignored. A breadth is also ignored when the
			// current offset would no longer fit: with beam 300 and offset 60, a Breadth1 of 400
			// allows only 50 and is rejected, while 420 allows 60 and is accepted.
			set
			{
				if (value < this.BreadthOfBeam)
				{
					return;
				}
				double maxOffset = (value - this.BreadthOfBeam) * 0.5;
				if (System.Math.Abs(this.OffsetOfBreadth1) > maxOffset)
				{
					return;
				}
				this.Backup();
				this.breadth1 = value;
			}
		}

		/// <summary>
		/// 梁幅2
		/// </summary>
		public double Breadth2
		{
			get
			{
				return this.breadth2;
			}
			// Same rules as Breadth1, applied to end 2 and OffsetOfBreadth2.
			set
			{
				if (value < this.BreadthOfBeam)
				{
					return;
				}
				double maxOffset = (value - this.BreadthOfBeam) * 0.5;
				if (System.Math.Abs(this.OffsetOfBreadth2) > maxOffset)
				{
					return;
				}
				this.Backup();
				this.breadth2 = value;
			}
		}

		/// <summary>
		/// 梁幅1のオフセット
		/// </summary>
		public double OffsetOfBreadth1
		{
			get
			{
				return this.offsetOfBreadth1;
			}
			// The allowed range depends on the current Breadth1. When widening, set Breadth1
			// before moving the offset; when narrowing, move the offset first. While Breadth1 is
			// still 0 (below the beam breadth), the limit is negative and every offset, even 0, is
			// ignored.
			set
			{
				double maxOffset = (this.Breadth1 - this.BreadthOfBeam) * 0.5;
				if (System.Math.Abs(value) > maxOffset)
				{
					return;
				}
				this.Backup();
				this.offsetOfBreadth1 = value;
			}
		}

		/// <summary>
		/// 梁幅2のオフセット
		/// </summary>
		public double OffsetOfBreadth2
		{
			get
			{
				return this.offsetOfBreadth2;
			}
			set
			{
				double maxOffset = (this.Breadth2 - this.BreadthOfBeam) * 0.5;
				if (System.Math.Abs(value) > maxOffset)
				{
					return;
				}
				this.Backup();
				this.offsetOfBreadth2 = value;
			}
		}

		/// <summary>
		/// 1の梁成
		/// </summary>
		public double Back1
		{
			get
			{
				return this.primitiveCube.Depth + this.haunchBack1;
			}
			// Only a value at least as deep as the cube is accepted, and the excess is stored. For
			// example, with Depth 600, setting 750 stores haunchBack1 = 150, and setting 550 does
			// nothing. The comparison uses the raw Depth, not the rounded BackOfBeam.
			set
			{
				double depth = this.primitiveCube.Depth;
				if (this.haunchBack1 + depth != value && value >= depth)
				{
					this.Backup();
					this.haunchBack1 = value - this.primitiveCube.Depth;
				}
			}
		}

		/// <summary>
		/// 2の梁成
		/// </summary>
		public double Back2
		{
			get
			{
				return this.primitiveCube.Depth + this.haunchBack2;
			}
			set
			{
				double depth = this.primitiveCube.Depth;
				if (this.haunchBack2 + depth != value && value >= depth)
				{
					this.Backup();
					this.haunchBack2 = value - this.primitiveCube.Depth;
				}
			}
		}

		/// <summary>
		/// 1の長さ
		/// </summary>
		public double HaunchLength1
		{
			get
			{
				return this.haunchLength1;
			}
			// Haunch rejects a value that would push the two ends past Length. OneSideHaunch
			// rejects only a value longer than the beam. Normal and LevelHaunch apply no limit
			// here. Negative values are not checked.
			set
			{
				if (this.haunchLength1 != value)
				{
					switch (this.style)
					{
					case Beam.StyleFlags.Haunch:
					{
						double totalLength = this.haunchLength2 + value;
						if (totalLength > this.Length)
						{
							return;
						}
						break;
					}
					case Beam.StyleFlags.OneSideHaunch:
						if (value > this.Length)
						{
							return;
						}
						break;
					}
					this.Backup();
					this.haunchLength1 = value;
				}
			}
		}

		/// <summary>
		/// 2の長さ
		/// </summary>
		public double HaunchLength2
		{
			get
			{
				return this.haunchLength2;
			}
			// Unlike HaunchLength1, this check applies in every style: end 1 plus end 2 must not
			// exceed Length.
			set
			{
				if (this.haunchLength2 != value)
				{
					double totalLength = this.haunchLength1 + value;
					if (totalLength > this.Length)
					{
						return;
					}
					this.Backup();
					this.haunchLength2 = value;
				}
			}
		}

		/// <summary>
		/// 基準階名
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				return this.baseFloorName;
			}
			// Virtual, so derived beams may add behaviour. A change moves the reference floor used
			// by IntervalFromTop without moving the geometry.
			set
			{
				if (this.baseFloorName == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.baseFloorName = value;
			}
		}

		#endregion

		#region Geometric

		/// <summary>
		/// 基準位置
		/// </summary>
		public override ValleLia.Math.Point BasePoint
		{
			// The centre of the top face: lower centre plus Normal times the raw depth. The rotate
			// and move trackers, the penetration box, Move/Rotate pivots chosen by callers, and
			// ModifyOnAxis all work through this point.
			get
			{
				ValleLia.Math.Point point = this.Normal * this.primitiveCube.Depth;
				ValleLia.Math.Point result = this.primitiveCube.ShapeOfLower.Center + point;
				GC.KeepAlive(this);
				return result;
			}
			// Moving BasePoint translates the whole cube and keeps its depth, because the lower
			// centre is recomputed as the new point minus Normal times Depth.
			set
			{
				ValleLia.Math.Point point = this.Normal * this.primitiveCube.Depth;
				if (this.primitiveCube.ShapeOfLower.Center + point == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				ValleLia.Math.Point point2 = this.Normal * this.primitiveCube.Depth;
				ValleLia.Math.Point value2 = value - point2;
				this.primitiveCube.ShapeOfLower.Center = value2;
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// 下面の左下位置
		/// </summary>
		public ValleLia.Math.Point LeftBottomPointOfLower
		{
			// The rectangle corner moves down along Normal by haunchBack1 for every haunch style.
			// For LevelHaunch it also moves outward along -YVector by half the extra breadth minus
			// the offset. With beam 300, Breadth1 450 and offset 25, the half-extra is 75, so this
			// corner moves 50 outward.
			get
			{
				double drop = 0.0;
				double shift = 0.0;
				Beam.StyleFlags styleFlags = this.style;
				if (styleFlags != Beam.StyleFlags.Normal)
				{
					drop = this.haunchBack1;
				}
				if (styleFlags == Beam.StyleFlags.LevelHaunch)
				{
					double value = (this.Breadth1 - this.BreadthOfBeam) * 0.5;
					shift = value - this.OffsetOfBreadth1;
				}
				ValleLia.Math.Point value2 = this.YVector * shift;
				ValleLia.Math.Point value3 = this.Normal * drop;
				ValleLia.Math.Point result = this.primitiveCube.ShapeOfLower.get_Edge(2) - value3 - value2;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 下面の左上位置
		/// </summary>
		public ValleLia.Math.Point LeftTopPointOfLower
		{
			// Mirror of the bottom corner: it moves outward along +YVector by offset + half-extra.
			// With the numbers above that is 100, so end 1 spans 450 centred 25 along +YVector
			// from the beam axis.
			get
			{
				double drop = 0.0;
				double shift = 0.0;
				Beam.StyleFlags styleFlags = this.style;
				if (styleFlags != Beam.StyleFlags.Normal)
				{
					drop = this.haunchBack1;
				}
				if (styleFlags == Beam.StyleFlags.LevelHaunch)
				{
					double halfExtra = (this.Breadth1 - this.BreadthOfBeam) * 0.5;
					shift = this.OffsetOfBreadth1 + halfExtra;
				}
				ValleLia.Math.Point value = this.YVector * shift;
				ValleLia.Math.Point value2 = this.Normal * drop;
				ValleLia.Math.Point result = this.primitiveCube.ShapeOfLower.get_Edge(1) - value2 + value;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 下面の右下位置
		/// </summary>
		public ValleLia.Math.Point RightBottomPointOfLower
		{
			// The right corners drop only for Haunch and LevelHaunch. OneSideHaunch leaves end 2
			// at the cube's own bottom.
			get
			{
				double drop = 0.0;
				double shift = 0.0;
				Beam.StyleFlags styleFlags = this.style;
				if (styleFlags == Beam.StyleFlags.Haunch || styleFlags == Beam.StyleFlags.LevelHaunch)
				{
					drop = this.haunchBack2;
				}
				if (styleFlags == Beam.StyleFlags.LevelHaunch)
				{
					double value = (this.Breadth2 - this.BreadthOfBeam) * 0.5;
					shift = value - this.OffsetOfBreadth2;
				}
				ValleLia.Math.Point value2 = this.YVector * shift;
				ValleLia.Math.Point value3 = this.Normal * drop;
				ValleLia.Math.Point result = this.primitiveCube.ShapeOfLower.get_Edge(3) - value3 - value2;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 下面の右上位置
		/// </summary>
		public ValleLia.Math.Point RightTopPointOfLower
		{
			get
			{
				double drop = 0.0;
				double shift = 0.0;
				Beam.StyleFlags styleFlags = this.style;
				if (styleFlags == Beam.StyleFlags.Haunch || styleFlags == Beam.StyleFlags.LevelHaunch)
				{
					drop = this.haunchBack2;
				}
				if (styleFlags == Beam.StyleFlags.LevelHaunch)
				{
					double halfExtra = (this.Breadth2 - this.BreadthOfBeam) * 0.5;
					shift = this.OffsetOfBreadth2 + halfExtra;
				}
				ValleLia.Math.Point value = this.YVector * shift;
				ValleLia.Math.Point value2 = this.Normal * drop;
				ValleLia.Math.Point result = this.primitiveCube.ShapeOfLower.get_Edge(0) - value2 + value;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 下面の中心位置
		/// </summary>
		public ValleLia.Math.Point CenterPointOfLower
		{
			// The plain rectangle centre, unaffected by any haunch drop or widening.
			get
			{
				return this.primitiveCube.ShapeOfLower.Center;
			}
			// The move is done through BasePoint by the same delta, so the depth is kept. IsNear
			// uses a tolerance, so a tiny move is ignored without Backup.
			set
			{
				ValleLia.Math.Point centerPointOfLower = this.CenterPointOfLower;
				if (centerPointOfLower.IsNear(value))
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				ValleLia.Math.Point centerPointOfLower2 = this.CenterPointOfLower;
				ValleLia.Math.Point value2 = value - centerPointOfLower2;
				ValleLia.Math.Point basePoint = this.BasePoint + value2;
				this.BasePoint = basePoint;
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// 上面の左下位置
		/// </summary>
		public ValleLia.Math.Point LeftBottomPointOfUpper
		{
			// Upper corners take the same LevelHaunch widening as the lower ones but never a
			// haunch drop, since the top face stays flat.
			get
			{
				double value = 0.0;
				if (this.style == Beam.StyleFlags.LevelHaunch)
				{
					double halfExtra = (this.Breadth1 - this.BreadthOfBeam) * 0.5;
					value = halfExtra - this.OffsetOfBreadth1;
				}
				ValleLia.Math.Point value2 = this.YVector * value;
				ValleLia.Math.Rectangle shapeOfUpper = this.primitiveCube.ShapeOfUpper;
				ValleLia.Math.Point result = shapeOfUpper.get_Edge(2) - value2;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 上面の左上位置
		/// </summary>
		public ValleLia.Math.Point LeftTopPointOfUpper
		{
			get
			{
				double value = 0.0;
				if (this.style == Beam.StyleFlags.LevelHaunch)
				{
					double halfExtra = (this.Breadth1 - this.BreadthOfBeam) * 0.5;
					value = this.OffsetOfBreadth1 + halfExtra;
				}
				ValleLia.Math.Point value2 = this.YVector * value;
				ValleLia.Math.Rectangle shapeOfUpper = this.primitiveCube.ShapeOfUpper;
				ValleLia.Math.Point result = shapeOfUpper.get_Edge(1) + value2;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 上面の右下位置
		/// </summary>
		public ValleLia.Math.Point RightBottomPointOfUpper
		{
			get
			{
				double value = 0.0;
				if (this.style == Beam.StyleFlags.LevelHaunch)
				{
					double halfExtra = (this.Breadth2 - this.BreadthOfBeam) * 0.5;
					value = halfExtra - this.OffsetOfBreadth2;
				}
				ValleLia.Math.Point value2 = this.YVector * value;
				ValleLia.Math.Rectangle shapeOfUpper = this.primitiveCube.ShapeOfUpper;
				ValleLia.Math.Point result = shapeOfUpper.get_Edge(3) - value2;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 上面の右上位置
		/// </summary>
		public ValleLia.Math.Point RightTopPointOfUpper
		{
			get
			{
				double value = 0.0;
				if (this.style == Beam.StyleFlags.LevelHaunch)
				{
					double halfExtra = (this.Breadth2 - this.BreadthOfBeam) * 0.5;
					value = this.OffsetOfBreadth2 + halfExtra;
				}
				ValleLia.Math.Point value2 = this.YVector * value;
				ValleLia.Math.Rectangle shapeOfUpper = this.primitiveCube.ShapeOfUpper;
				ValleLia.Math.Point result = shapeOfUpper.get_Edge(0) + value2;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 上面の中心位置
		/// </summary>
		public ValleLia.Math.Point CenterPointOfUpper
		{
			// The setter translates the beam exactly like CenterPointOfLower, measuring the delta
			// from the top-face centre instead.
			get
			{
				ValleLia.Math.Rectangle shapeOfUpper = this.primitiveCube.ShapeOfUpper;
				ValleLia.Math.Point center = shapeOfUpper.Center;
				GC.KeepAlive(this);
				return center;
			}
			set
			{
				ValleLia.Math.Point centerPointOfUpper = this.CenterPointOfUpper;
				if (centerPointOfUpper.IsNear(value))
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				ValleLia.Math.Point centerPointOfUpper2 = this.CenterPointOfUpper;
				ValleLia.Math.Point value2 = value - centerPointOfUpper2;
				ValleLia.Math.Point basePoint = this.BasePoint + value2;
				this.BasePoint = basePoint;
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// 折れ曲がりの左下位置
		/// </summary>
		public ValleLia.Math.Point LeftBottomPointOfBend
		{
			// The bend lies haunchLength1 inward from the end-1 corner along Vector, on the plane
			// of the cube's lower face, with no drop and no widening. When haunchLength1 is 0 it
			// coincides with the rectangle corner.
			get
			{
				ValleLia.Math.Point value = this.Vector * this.haunchLength1;
				ValleLia.Math.Point result = this.primitiveCube.ShapeOfLower.get_Edge(2) + value;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 折れ曲がりの左上位置
		/// </summary>
		public ValleLia.Math.Point LeftTopPointOfBend
		{
			get
			{
				ValleLia.Math.Point value = this.Vector * this.haunchLength1;
				ValleLia.Math.Point result = this.primitiveCube.ShapeOfLower.get_Edge(1) + value;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 折れ曲がりの右下位置
		/// </summary>
		public ValleLia.Math.Point RightBottomPointOfBend
		{
			// End 2 bends are measured back from the right corners along -Vector by haunchLength2.
			get
			{
				ValleLia.Math.Point value = this.Vector * this.haunchLength2;
				ValleLia.Math.Point result = this.primitiveCube.ShapeOfLower.get_Edge(3) - value;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 折れ曲がりの右上位置
		/// </summary>
		public ValleLia.Math.Point RightTopPointOfBend
		{
			get
			{
				ValleLia.Math.Point value = this.Vector * this.haunchLength2;
				ValleLia.Math.Point result = this.primitiveCube.ShapeOfLower.get_Edge(0) - value;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 下の右接続位置
		/// </summary>
		public ValleLia.Math.Point RightPointOfLower
		{
			// Midpoint of the dropped and widened right corners, so for a haunched end it sits
			// below the cube's bottom. The RightPointOfLower tracker starts here.
			get
			{
				ValleLia.Math.Point point = this.RightBottomPointOfLower;
				ValleLia.Math.Point result = (this.RightTopPointOfLower + point) / 2.0;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 下の上接続位置
		/// </summary>
		public ValleLia.Math.Point TopPointOfLower
		{
			// Unlike the left and right connection points, the top and bottom ones use the plain
			// rectangle edges, so haunch data never moves them.
			get
			{
				ValleLia.Math.Line line = this.primitiveCube.ShapeOfLower.get_EdgeLine(0);
				ValleLia.Math.Point middle = line.Middle;
				GC.KeepAlive(this);
				return middle;
			}
		}

		/// <summary>
		/// 下の左接続位置
		/// </summary>
		public ValleLia.Math.Point LeftPointOfLower
		{
			get
			{
				ValleLia.Math.Point point = this.LeftBottomPointOfLower;
				ValleLia.Math.Point result = (this.LeftTopPointOfLower + point) / 2.0;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 下の下接続位置
		/// </summary>
		public ValleLia.Math.Point BottomPointOfLower
		{
			get
			{
				ValleLia.Math.Line line = this.primitiveCube.ShapeOfLower.get_EdgeLine(2);
				ValleLia.Math.Point middle = line.Middle;
				GC.KeepAlive(this);
				return middle;
			}
		}

		/// <summary>
		/// 上の右接続位置
		/// </summary>
		public ValleLia.Math.Point RightPointOfUpper
		{
			// The four upper connection points are edge midpoints of the cube's top face. The
			// breadth and length trackers start from these points and use their names.
			get
			{
				ValleLia.Math.Rectangle shapeOfUpper = this.primitiveCube.ShapeOfUpper;
				ValleLia.Math.Line line = shapeOfUpper.get_EdgeLine(3);
				ValleLia.Math.Point middle = line.Middle;
				GC.KeepAlive(this);
				return middle;
			}
		}

		/// <summary>
		/// 上の上接続位置
		/// </summary>
		public ValleLia.Math.Point TopPointOfUpper
		{
			get
			{
				ValleLia.Math.Rectangle shapeOfUpper = this.primitiveCube.ShapeOfUpper;
				ValleLia.Math.Line line = shapeOfUpper.get_EdgeLine(0);
				ValleLia.Math.Point middle = line.Middle;
				GC.KeepAlive(this);
				return middle;
			}
		}

		/// <summary>
		/// 上の左接続位置
		/// </summary>
		public ValleLia.Math.Point LeftPointOfUpper
		{
			get
			{
				ValleLia.Math.Rectangle shapeOfUpper = this.primitiveCube.ShapeOfUpper;
				ValleLia.Math.Line line = shapeOfUpper.get_EdgeLine(1);
				ValleLia.Math.Point middle = line.Middle;
				GC.KeepAlive(this);
				return middle;
			}
		}

		/// <summary>
		/// 上の下接続位置
		/// </summary>
		public ValleLia.Math.Point BottomPointOfUpper
		{
			get
			{
				ValleLia.Math.Rectangle shapeOfUpper = this.primitiveCube.ShapeOfUpper;
				ValleLia.Math.Line line = shapeOfUpper.get_EdgeLine(2);
				ValleLia.Math.Point middle = line.Middle;
				GC.KeepAlive(this);
				return middle;
			}
		}

		/// <summary>
		/// 右面の上線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
		public ValleLia.Math.Point this[double interpolater]
		{
			// Exposed as OnLineRightTop. It interpolates along the vertical right-top edge, from
			// RightTopPointOfLower to RightTopPointOfUpper. GetParameter uses it for names with a
			// bracketed number.
			get
			{
				ValleLia.Math.Point point = this.RightTopPointOfUpper;
				ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.RightTopPointOfLower, point, interpolater);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 下の右線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineRightOfLower(double interpolater)
		{
			// Each get_OnLine method interpolates between the same two points that
			// CreateSearchPoints registers as a line under the matching name. This lets
			// GetParameter turn a snapped position on that line back into a point.
			ValleLia.Math.Point point = this.RightTopPointOfLower;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.RightBottomPointOfLower, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 下の左線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineLeftOfLower(double interpolater)
		{
			ValleLia.Math.Point point = this.LeftBottomPointOfLower;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.LeftTopPointOfLower, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の上線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineTopOfBend(double interpolater)
		{
			ValleLia.Math.Point point = this.RightTopPointOfBend;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.LeftTopPointOfBend, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の左線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineLeftOfBend(double interpolater)
		{
			ValleLia.Math.Point point = this.LeftTopPointOfBend;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.LeftBottomPointOfBend, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の下線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineBottomOfBend(double interpolater)
		{
			ValleLia.Math.Point point = this.RightBottomPointOfBend;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.LeftBottomPointOfBend, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の右線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineRightOfBend(double interpolater)
		{
			ValleLia.Math.Point point = this.RightTopPointOfBend;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.RightBottomPointOfBend, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の上線上点1
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineTopPoint1(double interpolater)
		{
			ValleLia.Math.Point point = this.LeftTopPointOfBend;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.LeftTopPointOfLower, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の上線上点2
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineTopPoint2(double interpolater)
		{
			ValleLia.Math.Point point = this.RightTopPointOfBend;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.RightTopPointOfLower, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の下線上点1
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineBottomPoint1(double interpolater)
		{
			ValleLia.Math.Point point = this.LeftBottomPointOfBend;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.LeftBottomPointOfLower, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の下線上点2
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineBottomPoint2(double interpolater)
		{
			ValleLia.Math.Point point = this.RightBottomPointOfBend;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.RightBottomPointOfLower, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の上線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineTopOfUpper(double interpolater)
		{
			ValleLia.Math.Point point = this.LeftTopPointOfUpper;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.RightTopPointOfUpper, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の左線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineLeftOfUpper(double interpolater)
		{
			ValleLia.Math.Point point = this.LeftBottomPointOfUpper;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.LeftTopPointOfUpper, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の下線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineBottomOfUpper(double interpolater)
		{
			ValleLia.Math.Point point = this.RightBottomPointOfUpper;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.LeftBottomPointOfUpper, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 上の右線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineRightOfUpper(double interpolater)
		{
			ValleLia.Math.Point point = this.RightTopPointOfUpper;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.RightBottomPointOfUpper, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 左面の下線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineLeftBottomPoint(double interpolater)
		{
			ValleLia.Math.Point point = this.LeftBottomPointOfUpper;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.LeftBottomPointOfLower, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 左面の上線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineLeftTopPoint(double interpolater)
		{
			ValleLia.Math.Point point = this.LeftTopPointOfUpper;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.LeftTopPointOfLower, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 右面の下線上点
		/// </summary>
		/// <param name="interpolater">線形補間</param>
		/// <returns></returns>
		public ValleLia.Math.Point get_OnLineRightBottomPoint(double interpolater)
		{
			ValleLia.Math.Point point = this.RightBottomPointOfUpper;
			ValleLia.Math.Point result = ValleLia.Math.Line.Lerp(this.RightBottomPointOfLower, point, interpolater);
			GC.KeepAlive(this);
			return result;
		}

		#endregion

		#region Formated

		/// <summary>
		/// 整形された梁サイズ
		/// </summary>
		public string FormatedSize
		{
			get
			{
				string str = "×";
				// The rounded breadth and depth joined by a multiplication sign; for example, 300
				// and 600 give "300×600". Both OldFormatedSize and FormatedSize return this text.
				string result = this.BreadthOfBeam + str + this.BackOfBeam;
				GC.KeepAlive(this);
				return result;
			}
		}

		#endregion

		#region Other

		/// <summary>
		/// 開口範囲処理の対象になるか
		/// </summary>
		public virtual bool IsBeamPenetrationAreaTarget
		{
			// Virtual and true here, so every beam takes part in penetration-area processing
			// unless a derived class opts out. IsBeamAndPillar below follows the same pattern.
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 柱の隣接になるか
		/// </summary>
		public virtual bool IsBeamAndPillar
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Method

		#region Primitive

		/// <summary>
		/// プリミティブのリストを取得する
		/// </summary>
		/// <returns></returns>
		protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
		{
			// Builds new pieces on each call. Haunch and LevelHaunch give a shortened middle cube,
			// two sloped ends and up to two bend lines. OneSideHaunch gives end 1 only. Normal
			// gives a clone of the stored cube. CreateDrawEntity changes Paint and pen colour on
			// what it receives, so these are separate objects rather than primitiveCube itself.
			PrimitiveList primitives = new PrimitiveList();
			switch (this.style)
			{
				case Beam.StyleFlags.Haunch:
				case Beam.StyleFlags.LevelHaunch:
				{
					ValleLia.Math.Point target = this.LeftBottomPointOfUpper;
					ValleLia.Math.Point from = this.LeftBottomPointOfBend;
					// Each end gets a unit direction from the point Line.Project returns, for the
					// lower corner and the bend-to-upper line, toward the upper corner. Once
					// transformed into the drawing surface, its Z sign decides whether that bend
					// line is shown.
					ValleLia.Math.Point value = ValleLia.Math.Line.Project(this.LeftBottomPointOfLower, from, target);
					ValleLia.Math.Point target2 = this.RightBottomPointOfUpper;
					ValleLia.Math.Point from2 = this.RightBottomPointOfBend;
					ValleLia.Math.Point value2 = ValleLia.Math.Line.Project(this.RightBottomPointOfLower, from2, target2);
					ValleLia.Math.Point value3 = this.LeftBottomPointOfUpper - value;
					ValleLia.Math.Point a = value3.UnitVector();
					ValleLia.Math.Point value4 = this.RightBottomPointOfUpper - value2;
					ValleLia.Math.Point a2 = value4.UnitVector();
					primitives.Add(this.GetCube(this.HaunchLength1, this.HaunchLength2));
					primitives.Add(this.GetCubeLean1());
					primitives.Add(this.GetCubeLean2());
					ValleLia.Math.Rectangle rectangle = this.primitiveCube.ShapeOfLower;
					// Without a surface (shading calls this with null) both bend lines are always
					// added. CreateShadingEntity can still drop them through its edge-line
					// setting.
					if (drawingSurface == null)
					{
						primitives.Add(this.GetLine1());
						primitives.Add(this.GetLine2());
					}
					else
					{
						// The lower rectangle and both directions are brought into surface space
						// by the transform matrix and then the scale, so their Z components are
						// compared in that space.
						rectangle *= drawingSurface.TransformMatrix;
						rectangle *= drawingSurface.TransformScale;
						a *= drawingSurface.TransformMatrix;
						a *= drawingSurface.TransformScale;
						a2 *= drawingSurface.TransformMatrix;
						a2 *= drawingSurface.TransformScale;
						// A bend line is added only when the transformed lower face has a negative
						// normal Z and the direction for that end is also negative in Z. Otherwise
						// the line is left out of this view.
						if (rectangle.Normal.Z < 0.0)
						{
							if (a.Z < 0.0)
							{
								primitives.Add(this.GetLine1());
							}
							if (a2.Z < 0.0)
							{
								primitives.Add(this.GetLine2());
							}
						}
					}
					break;
				}
				case Beam.StyleFlags.OneSideHaunch:
				{
					ValleLia.Math.Point target3 = this.LeftBottomPointOfUpper;
					ValleLia.Math.Point from3 = this.LeftBottomPointOfBend;
					ValleLia.Math.Point value5 = ValleLia.Math.Line.Project(this.LeftBottomPointOfLower, from3, target3);
					ValleLia.Math.Point value6 = this.LeftBottomPointOfUpper - value5;
					ValleLia.Math.Point a3 = value6.UnitVector();
					primitives.Add(this.GetCube(this.HaunchLength1, 0.0));
					primitives.Add(this.GetCubeLean1());
					ValleLia.Math.Rectangle rectangle2 = this.primitiveCube.ShapeOfLower;
					if (drawingSurface == null)
					{
						primitives.Add(this.GetLine1());
					}
					else
					{
						rectangle2 *= drawingSurface.TransformMatrix;
						rectangle2 *= drawingSurface.TransformScale;
						a3 *= drawingSurface.TransformMatrix;
						a3 *= drawingSurface.TransformScale;
						if (rectangle2.Normal.Z < 0.0 && a3.Z < 0.0)
						{
							primitives.Add(this.GetLine1());
						}
					}
					break;
				}
				default:
					// Normal style draws the stored cube as a clone, with no end pieces or lines.
					primitives.Add(this.primitiveCube.Clone());
					break;
			}
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// 中間部分のCube取得
		/// </summary>
		/// <param name="hLength1">端部の長さ1</param>
		/// <param name="hLength2">端部の長さ2</param>
		/// <returns></returns>
		protected Cube GetCube(double hLength1, double hLength2)
		{
			// A copy of the beam cube, cut down to the part between the two bends. Its appearance
			// is copied field by field from primitiveCube.
			Cube result = new Cube();
			result.PenColor = this.primitiveCube.PenColor;
			result.PenPattern = this.primitiveCube.PenPattern;
			result.PenWidth = this.primitiveCube.PenWidth;
			result.Paint = this.primitiveCube.Paint;
			result.HatchStyle = this.primitiveCube.HatchStyle;
			result.CGColor = this.primitiveCube.CGColor;
			result.ShapeOfLower = this.primitiveCube.ShapeOfLower;
			// The width loses both end lengths, and the centre moves by half their difference
			// along Vector. For example, with Length 6000, end 1 of 1000 and end 2 of 500, the
			// width is 4500 and the centre moves 250 toward end 2, so the piece starts 1000 from
			// end 1 and stops 500 before end 2.
			result.ShapeOfLower.Width = this.Length - hLength1 - hLength2;
			ValleLia.Math.Point value = this.Vector * (hLength1 - hLength2) / 2.0;
			result.ShapeOfLower.Center += value;
			result.Depth = this.primitiveCube.Depth;
			// The end-1 face is always hidden because an end piece abuts it. The end-2 face is
			// shown only when hLength2 is 0, as for OneSideHaunch, where the middle cube reaches
			// the beam end.
			result.HideShapeOfLeft = true;
			result.HideShapeOfRight = (hLength2 != 0.0);
			return result;
		}

		/// <summary>
		/// 端部の片側面取得
		/// </summary>
		/// <returns></returns>
		protected CubeLean GetCubeLean1()
		{
			CubeLean result = new CubeLean();
			double height;
			double sideOffset = 0.0;
			// For LevelHaunch the end face is the full end breadth with its offset. Every other
			// style uses the beam breadth and no sideways offset.
			if (this.style == Beam.StyleFlags.LevelHaunch)
			{
				height = this.Breadth1;
				sideOffset = this.offsetOfBreadth1;
			}
			else
			{
				height = this.BreadthOfBeam;
			}
			result.PenColor = this.primitiveCube.PenColor;
			result.PenPattern = this.primitiveCube.PenPattern;
			result.PenWidth = this.primitiveCube.PenWidth;
			result.Paint = this.primitiveCube.Paint;
			result.HatchStyle = this.primitiveCube.HatchStyle;
			result.CGColor = this.primitiveCube.CGColor;
			// The sloped piece's base is the end face itself. Its normal points along +Vector into
			// the beam and its Vector is -YVector, so it extends HaunchLength1 inward from end 1.
			result.ShapeOfLower.Normal = this.Vector;
			result.ShapeOfLower.Vector = -this.YVector;
			result.ShapeOfLower.Width = height;
			result.ShapeOfLower.Height = this.Back1;
			ValleLia.Math.Point value = this.LeftBottomPointOfLower;
			// The midpoint of the dropped lower-bottom corner and the widened upper-top corner is
			// the centre of the end face. Depth, breadth and offset are therefore already included
			// in it.
			ValleLia.Math.Point center = (this.LeftTopPointOfUpper + value) / 2.0;
			result.ShapeOfLower.Center = center;
			result.Depth = this.HaunchLength1;
			// The far face has the beam's own section, so it meets the middle cube. That face is
			// hidden because the middle cube is drawn there.
			result.WidthOfUpper = this.BreadthOfBeam;
			result.HeightOfUpper = this.BackOfBeam;
			// Half the depth difference, negative whenever the end is deeper. With Back1 750 and
			// BackOfBeam 600 it is -75, the distance between the end-face centre and the centre of
			// a full-depth section sharing its top edge.
			result.OffsetOfYVector = (this.BackOfBeam - this.Back1) * 0.5;
			// With this piece's Vector being -YVector, the offset moves the far section along
			// -YVector by offsetOfBreadth1. That points back toward the beam axis from the shifted
			// end centre.
			result.OffsetOfXVector = sideOffset;
			result.HideShapeOfUpper = true;
			return result;
		}

		/// <summary>
		/// 端部の片側面取得
		/// </summary>
		/// <returns></returns>
		protected CubeLean GetCubeLean2()
		{
			CubeLean result = new CubeLean();
			double height;
			double sideOffset = 0.0;
			if (this.style == Beam.StyleFlags.LevelHaunch)
			{
				height = this.Breadth2;
				// End 2's Vector is +YVector, so the offset is negated. This makes the far section
				// move along -YVector by offsetOfBreadth2, the same world direction as end 1.
				sideOffset = -this.offsetOfBreadth2;
			}
			else
			{
				height = this.BreadthOfBeam;
			}
			result.PenColor = this.primitiveCube.PenColor;
			result.PenPattern = this.primitiveCube.PenPattern;
			result.PenWidth = this.primitiveCube.PenWidth;
			result.Paint = this.primitiveCube.Paint;
			result.HatchStyle = this.primitiveCube.HatchStyle;
			result.CGColor = this.primitiveCube.CGColor;
			// Mirrored orientation: the normal points along -Vector, inward from end 2.
			result.ShapeOfLower.Normal = -this.Vector;
			result.ShapeOfLower.Vector = this.YVector;
			result.ShapeOfLower.Width = height;
			result.ShapeOfLower.Height = this.Back2;
			ValleLia.Math.Point value = this.RightBottomPointOfLower;
			ValleLia.Math.Point center = (this.RightTopPointOfUpper + value) / 2.0;
			result.ShapeOfLower.Center = center;
			result.Depth = this.HaunchLength2;
			result.WidthOfUpper = this.BreadthOfBeam;
			result.HeightOfUpper = this.BackOfBeam;
			result.OffsetOfYVector = (this.BackOfBeam - this.Back2) * 0.5;
			result.OffsetOfXVector = sideOffset;
			result.HideShapeOfUpper = true;
			return result;
		}

		/// <summary>
		/// 境界線1取得
		/// </summary>
		/// <returns></returns>
		protected ValleLia.Primitives.Line GetLine1()
		{
			// A line across the lower face at the end-1 bend, from the +YVector side to the
			// -YVector side, with the beam's pen settings. GetLine2 does the same at end 2.
			ValleLia.Primitives.Line result = new ValleLia.Primitives.Line
			{
				PenColor = this.primitiveCube.PenColor,
				PenWidth = this.primitiveCube.PenWidth,
				PenPattern = this.primitiveCube.PenPattern,
				CGColor = this.primitiveCube.CGColor
			};
			ValleLia.Math.Point leftTopPointOfBend = this.LeftTopPointOfBend;
			result.Shape.S = leftTopPointOfBend;
			ValleLia.Math.Point leftBottomPointOfBend = this.LeftBottomPointOfBend;
			result.Shape.E = leftBottomPointOfBend;
			return result;
		}

		/// <summary>
		/// 境界線2取得
		/// </summary>
		/// <returns></returns>
		protected ValleLia.Primitives.Line GetLine2()
		{
			ValleLia.Primitives.Line result = new ValleLia.Primitives.Line
			{
				PenColor = this.primitiveCube.PenColor,
				PenWidth = this.primitiveCube.PenWidth,
				PenPattern = this.primitiveCube.PenPattern,
				CGColor = this.primitiveCube.CGColor
			};
			ValleLia.Math.Point rightTopPointOfBend = this.RightTopPointOfBend;
			result.Shape.S = rightTopPointOfBend;
			ValleLia.Math.Point rightBottomPointOfBend = this.RightBottomPointOfBend;
			result.Shape.E = rightBottomPointOfBend;
			return result;
		}

		/// <summary>
		/// ハンチの取得
		/// </summary>
		/// <param name="style">ハンチタイプ</param>
		/// <param name="haunchLength1">端部長1</param>
		/// <param name="haunchLength2">端部長2</param>
		/// <param name="haunchBack1">端部梁成1</param>
		/// <param name="haunchBack2">端部梁成2</param>
		public void SetHaunch(Beam.StyleFlags style, double haunchLength1, double haunchLength2, double haunchBack1, double haunchBack2)
		{
			// Sets style and all four end values in one step with a single Backup. It skips both
			// the setter limits and the defaults that BeamStyle would fill in, so the caller is
			// responsible for consistent values.
			this.Backup();
			this.style = style;
			this.haunchLength1 = haunchLength1;
			this.haunchLength2 = haunchLength2;
			this.haunchBack1 = haunchBack1;
			this.haunchBack2 = haunchBack2;
		}

		#endregion

		#region BeamPenetrationArea

		/// <summary>
		/// 開口範囲のベースとなるボックス取得
		/// </summary>
		/// <returns></returns>
		public virtual Box GetBeamPenetrationAreaBaseBox()
		{
			// The box is centred on BasePoint, aligned with Vector and Normal, and sized by
			// Length, breadth and depth. It uses the plain cube section, so haunch depth and
			// widening are not included.
			Box result = default(Box);
			ValleLia.Math.Point basePoint = this.BasePoint;
			result.Center = basePoint;
			ValleLia.Math.Point vector = this.Vector;
			result.Vector = vector;
			ValleLia.Math.Point normal = this.Normal;
			result.Normal = normal;
			result.Width = this.Length;
			result.Height = this.BreadthOfBeam;
			result.Depth = this.BackOfBeam;
			// For an external entity the box is shifted by ExternalBasePoint, so it is expressed
			// where the entity appears rather than in its own coordinates.
			if (base.IsExternal)
			{
				ValleLia.Math.Point externalBasePoint = this.ExternalBasePoint;
				result += externalBasePoint;
			}
			GC.KeepAlive(this);
			return result;
		}

		#endregion

		#region Draw

		/// <summary>
		/// エンティティタイプ
		/// </summary>
		public override string EntityType
		{
			get
			{
				// Type identifier string for this entity kind.
				return "Architecture.Beam.Beam";
			}
		}

		/// <summary>
		/// ツールチップ情報を取得
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				// Builds the base floor name followed by the signed top height, then a
				// parenthesised floor name and height for the beam bottom. "mm" is stripped from
				// the property texts so they can be parsed as numbers. A non-negative value gets
				// an explicit "+", and a negative one keeps its own minus sign; for example,
				// "200mm" is shown as "+200" and "-150mm" as "-150".
				string text = this.GetPropertyText(ValleLia.Application.PropertyInfos["Route.BaseFloorName"]);
				string noUnit = "";
				string oldValue = "mm";
				string propertyText = this.GetPropertyText(ValleLia.Application.PropertyInfos["Route.TopHeight"]);
				string topHeightText = propertyText.Replace(oldValue, noUnit);
				if (StringConvert.ToDouble(topHeightText) >= 0.0)
				{
					text = text + "+" + topHeightText;
				}
				else
				{
					text += topHeightText;
				}
				text += "(梁下";
				string noUnit2 = "";
				string oldValue2 = "mm";
				string depthText = this.GetPropertyText(ValleLia.Application.PropertyInfos["Route.BackOfBeam"]).Replace(oldValue2, noUnit2);
				ValleLia.Math.Point basePoint = this.BasePoint;
				// The absolute bottom Z is the top-centre Z minus the depth read back from its
				// property text. FloorHeightSetting.GetReviceHeight then picks the floor name and
				// the height above it, which is rounded to two decimals for display.
				double value = basePoint.Z - StringConvert.ToDouble(depthText);
				string floorName = null;
				double heightFromFloor = 0.0;
				this.FloorHeightSetting.GetReviceHeight(value, ref floorName, ref heightFromFloor);
				heightFromFloor = System.Math.Round(heightFromFloor, 2);
				text += floorName;
				if (heightFromFloor >= 0.0)
				{
					string closeParen = ")";
					text = text + "+" + heightFromFloor + closeParen;
				}
				else
				{
					text = text + heightFromFloor + ")";
				}
				GC.KeepAlive(this);
				return text;
			}
		}

		/// <summary>
		/// Clone
		/// </summary>
		/// <returns></returns>
		public override DbEntity Clone()
		{
			// A fresh Beam with its own cube, filled by Copy.
			Beam result = new Beam();
			result.Copy(this);
			return result;
		}

		/// <summary>
		/// Copy
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			// The base entity data is copied first. Beam-specific data is copied only when the
			// source is a Beam; otherwise this beam keeps its own cube and end fields.
			base.Copy(sourceEntity);
			Beam beam = sourceEntity as Beam;
			if (beam != null)
			{
				this.primitiveCube.Copy(beam.primitiveCube);
				this.style = beam.style;
				this.haunchLength1 = beam.haunchLength1;
				this.haunchLength2 = beam.haunchLength2;
				this.haunchBack1 = beam.haunchBack1;
				this.haunchBack2 = beam.haunchBack2;
				this.breadth1 = beam.Breadth1;
				this.breadth2 = beam.Breadth2;
				this.offsetOfBreadth1 = beam.offsetOfBreadth1;
				this.offsetOfBreadth2 = beam.offsetOfBreadth2;
				this.baseFloorName = beam.baseFloorName;
			}
		}

		/// <summary>
		/// Save
		/// </summary>
		/// <param name="writer"></param>
		public override void Write(DictionaryWriter writer)
		{
			// Writes the style, the cube (with an empty key prefix) and then every end field and
			// the floor name. Read must take the same keys, and both lists must change together
			// when a field is added.
			base.Write(writer);
			writer.WriteEnum<Beam.StyleFlags>("Style", this.style);
			this.primitiveCube.Write(writer, "");
			writer.WriteDouble("HaunchLength1", this.haunchLength1);
			writer.WriteDouble("HaunchLength2", this.haunchLength2);
			writer.WriteDouble("HaunchBack1", this.haunchBack1);
			writer.WriteDouble("HaunchBack2", this.haunchBack2);
			writer.WriteDouble("Breadth1", this.breadth1);
			writer.WriteDouble("Breadth2", this.breadth2);
			writer.WriteDouble("OffsetOfBreadth1", this.offsetOfBreadth1);
			writer.WriteDouble("OffsetOfBreadth2", this.offsetOfBreadth2);
			writer.WriteString("BaseFloorName", this.baseFloorName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Read
		/// </summary>
		/// <param name="reader"></param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			// Fields are filled directly, so no setter limits or Backup run on load. A key the
			// reader does not find leaves the field as it was.
			reader.ReadEnum<Beam.StyleFlags>("Style", ref this.style);
			this.primitiveCube.Read(reader, "");
			reader.ReadDouble("HaunchLength1", ref this.haunchLength1);
			reader.ReadDouble("HaunchLength2", ref this.haunchLength2);
			reader.ReadDouble("HaunchBack1", ref this.haunchBack1);
			reader.ReadDouble("HaunchBack2", ref this.haunchBack2);
			reader.ReadDouble("Breadth1", ref this.breadth1);
			reader.ReadDouble("Breadth2", ref this.breadth2);
			reader.ReadDouble("OffsetOfBreadth1", ref this.offsetOfBreadth1);
			reader.ReadDouble("OffsetOfBreadth2", ref this.offsetOfBreadth2);
			reader.ReadString("BaseFloorName", ref this.baseFloorName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータ名から数値を取得
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">数値</param>
		/// <returns></returns>
		public override bool GetParameter(string name, ref string value)
		{
			// The base entity answers first. Otherwise StringConvert.GetParameterName reduces the
			// name to the key compared below, and a match writes the value's text and returns
			// true. An unknown name returns false with value untouched.
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			string parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "Normal")
			{
				ValleLia.Math.Point normal = this.Normal;
				value = normal.ToString();
			}
			else if (parameterName == "Vector")
			{
				ValleLia.Math.Point vector = this.Vector;
				value = vector.ToString();
			}
			else if (parameterName == "YVector")
			{
				ValleLia.Math.Point yVector = this.YVector;
				value = yVector.ToString();
			}
			else if (parameterName == "PenColor")
			{
				value = this.PenColor.ToString();
			}
			else if (parameterName == "PenWidth")
			{
				value = this.PenWidth.ToString();
			}
			else if (parameterName == "PenPattern")
			{
				value = this.PenPattern.ToString();
			}
			else if (parameterName == "HatchStyle")
			{
				value = this.HatchStyle.ToString();
			}
			else if (parameterName == "Paint")
			{
				value = this.Paint.ToString();
			}
			else if (parameterName == "CGColor")
			{
				value = this.CGColor.ToString();
			}
			else if (parameterName == "BeamStyle")
			{
				value = this.BeamStyle.ToString();
			}
			else if (parameterName == "BreadthOfBeam")
			{
				value = this.BreadthOfBeam.ToString();
			}
			else if (parameterName == "BackOfBeam")
			{
				value = this.BackOfBeam.ToString();
			}
			else if (parameterName == "Length")
			{
				value = this.Length.ToString();
			}
			else if (parameterName == "TopHeight")
			{
				// Heights are rounded with Calc.RoundEntity before being turned into text, unlike
				// the other plain values, which use ToString as is.
				value = Calc.RoundEntity(this.IntervalFromTop).ToString();
			}
			else if (parameterName == "BottomHeightOfBeam")
			{
				value = Calc.RoundEntity(this.IntervalFromBottom).ToString();
			}
			else if (parameterName == "Breadth1")
			{
				value = this.Breadth1.ToString();
			}
			else if (parameterName == "Breadth2")
			{
				value = this.Breadth2.ToString();
			}
			else if (parameterName == "OffsetOfBreadth1")
			{
				value = this.OffsetOfBreadth1.ToString();
			}
			else if (parameterName == "OffsetOfBreadth2")
			{
				value = this.OffsetOfBreadth2.ToString();
			}
			else if (parameterName == "Back1")
			{
				value = this.Back1.ToString();
			}
			else if (parameterName == "Back2")
			{
				value = this.Back2.ToString();
			}
			else if (parameterName == "HaunchLength1")
			{
				value = this.HaunchLength1.ToString();
			}
			else if (parameterName == "HaunchLength2")
			{
				value = this.HaunchLength2.ToString();
			}
			else if (parameterName == "BaseFloorName")
			{
				value = this.BaseFloorName;
			}
			else if (parameterName == "BasePoint")
			{
				ValleLia.Math.Point basePoint = this.BasePoint;
				value = basePoint.ToString();
			}
			else if (parameterName == "CenterPointOfLower")
			{
				ValleLia.Math.Point centerPointOfLower = this.CenterPointOfLower;
				value = centerPointOfLower.ToString();
			}
			else if (parameterName == "LeftBottomPointOfLower")
			{
				ValleLia.Math.Point leftBottomPointOfLower = this.LeftBottomPointOfLower;
				value = leftBottomPointOfLower.ToString();
			}
			else if (parameterName == "LeftTopPointOfLower")
			{
				ValleLia.Math.Point leftTopPointOfLower = this.LeftTopPointOfLower;
				value = leftTopPointOfLower.ToString();
			}
			else if (parameterName == "RightBottomPointOfLower")
			{
				ValleLia.Math.Point rightBottomPointOfLower = this.RightBottomPointOfLower;
				value = rightBottomPointOfLower.ToString();
			}
			else if (parameterName == "RightTopPointOfLower")
			{
				ValleLia.Math.Point rightTopPointOfLower = this.RightTopPointOfLower;
				value = rightTopPointOfLower.ToString();
			}
			else if (parameterName == "CenterPointOfUpper")
			{
				ValleLia.Math.Point centerPointOfUpper = this.CenterPointOfUpper;
				value = centerPointOfUpper.ToString();
			}
			else if (parameterName == "LeftBottomPointOfUpper")
			{
				ValleLia.Math.Point leftBottomPointOfUpper = this.LeftBottomPointOfUpper;
				value = leftBottomPointOfUpper.ToString();
			}
			else if (parameterName == "LeftTopPointOfUpper")
			{
				ValleLia.Math.Point leftTopPointOfUpper = this.LeftTopPointOfUpper;
				value = leftTopPointOfUpper.ToString();
			}
			else if (parameterName == "RightBottomPointOfUpper")
			{
				ValleLia.Math.Point rightBottomPointOfUpper = this.RightBottomPointOfUpper;
				value = rightBottomPointOfUpper.ToString();
			}
			else if (parameterName == "RightTopPointOfUpper")
			{
				ValleLia.Math.Point rightTopPointOfUpper = this.RightTopPointOfUpper;
				value = rightTopPointOfUpper.ToString();
			}
			else if (parameterName == "LeftBottomPointOfBend")
			{
				ValleLia.Math.Point leftBottomPointOfBend = this.LeftBottomPointOfBend;
				value = leftBottomPointOfBend.ToString();
			}
			else if (parameterName == "LeftTopPointOfBend")
			{
				ValleLia.Math.Point leftTopPointOfBend = this.LeftTopPointOfBend;
				value = leftTopPointOfBend.ToString();
			}
			else if (parameterName == "RightBottomPointOfBend")
			{
				ValleLia.Math.Point rightBottomPointOfBend = this.RightBottomPointOfBend;
				value = rightBottomPointOfBend.ToString();
			}
			else if (parameterName == "RightTopPointOfBend")
			{
				ValleLia.Math.Point rightTopPointOfBend = this.RightTopPointOfBend;
				value = rightTopPointOfBend.ToString();
			}
			else if (parameterName == "RightPointOfLower")
			{
				ValleLia.Math.Point rightPointOfLower = this.RightPointOfLower;
				value = rightPointOfLower.ToString();
			}
			else if (parameterName == "TopPointOfLower")
			{
				ValleLia.Math.Point topPointOfLower = this.TopPointOfLower;
				value = topPointOfLower.ToString();
			}
			else if (parameterName == "LeftPointOfLower")
			{
				ValleLia.Math.Point leftPointOfLower = this.LeftPointOfLower;
				value = leftPointOfLower.ToString();
			}
			else if (parameterName == "BottomPointOfLower")
			{
				ValleLia.Math.Point bottomPointOfLower = this.BottomPointOfLower;
				value = bottomPointOfLower.ToString();
			}
			else if (parameterName == "RightPointOfUpper")
			{
				ValleLia.Math.Point rightPointOfUpper = this.RightPointOfUpper;
				value = rightPointOfUpper.ToString();
			}
			else if (parameterName == "TopPointOfUpper")
			{
				ValleLia.Math.Point topPointOfUpper = this.TopPointOfUpper;
				value = topPointOfUpper.ToString();
			}
			else if (parameterName == "LeftPointOfUpper")
			{
				ValleLia.Math.Point leftPointOfUpper = this.LeftPointOfUpper;
				value = leftPointOfUpper.ToString();
			}
			else if (parameterName == "BottomPointOfUpper")
			{
				ValleLia.Math.Point bottomPointOfUpper = this.BottomPointOfUpper;
				value = bottomPointOfUpper.ToString();
			}
			else if (parameterName == "OldFormatedSize")
			{
				value = this.FormatedSize;
			}
			else if (parameterName == "FormatedSize")
			{
				value = this.FormatedSize;
			}
			else
			{
				// The names below take a position on a line. The number is the bracketed argument
				// read from the full name at index 0, and it is passed to the matching get_OnLine
				// method or the indexer.
				double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
				if (parameterName == "OnLineLeftOfLower")
				{
					ValleLia.Math.Point p = this.get_OnLineLeftOfLower(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineRightOfLower")
				{
					ValleLia.Math.Point p = this.get_OnLineRightOfLower(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineTopOfBend")
				{
					ValleLia.Math.Point p = this.get_OnLineTopOfBend(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineLeftOfBend")
				{
					ValleLia.Math.Point p = this.get_OnLineLeftOfBend(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineBottomOfBend")
				{
					ValleLia.Math.Point p = this.get_OnLineBottomOfBend(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineRightOfBend")
				{
					ValleLia.Math.Point p = this.get_OnLineRightOfBend(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineTop1")
				{
					ValleLia.Math.Point p = this.get_OnLineTopPoint1(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineTop2")
				{
					ValleLia.Math.Point p = this.get_OnLineTopPoint2(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineBottom1")
				{
					ValleLia.Math.Point p = this.get_OnLineBottomPoint1(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineBottom2")
				{
					ValleLia.Math.Point p = this.get_OnLineBottomPoint2(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineTopOfUpper")
				{
					ValleLia.Math.Point p = this.get_OnLineTopOfUpper(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineLeftOfUpper")
				{
					ValleLia.Math.Point p = this.get_OnLineLeftOfUpper(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineBottomOfUpper")
				{
					ValleLia.Math.Point p = this.get_OnLineBottomOfUpper(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineRightOfUpper")
				{
					ValleLia.Math.Point p = this.get_OnLineRightOfUpper(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineLeftBottom")
				{
					ValleLia.Math.Point p = this.get_OnLineLeftBottomPoint(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineLeftTop")
				{
					ValleLia.Math.Point p = this.get_OnLineLeftTopPoint(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineRightBottom")
				{
					ValleLia.Math.Point p = this.get_OnLineRightBottomPoint(parameterBracketToDouble);
					value = p.ToString();
				}
				else if (parameterName == "OnLineRightTop")
				{
					ValleLia.Math.Point p = this[parameterBracketToDouble];
					value = p.ToString();
				}
				else
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// パラメータ名へ数値を設定
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">数値</param>
		/// <returns></returns>
		public override bool SetParameter(string name, string value)
		{
			// Unlike GetParameter, the full name is compared, so only plain names are accepted,
			// and corner and connection points cannot be set. Values go through the property
			// setters, so a value that breaks a limit is ignored there while this method still
			// returns true.
			if (base.SetParameter(name, value))
			{
				return true;
			}
			if (name == "Normal")
			{
				ValleLia.Math.Point normal = ValleLia.Math.Point.Parse(value);
				this.Normal = normal;
			}
			else if (name == "Vector")
			{
				ValleLia.Math.Point vector = ValleLia.Math.Point.Parse(value);
				this.Vector = vector;
			}
			else if (name == "PenColor")
			{
				this.PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				this.PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				this.PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyle")
			{
				this.HatchStyle = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				this.CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "BeamStyle")
			{
				this.BeamStyle = StringConvert.ToEnum<Beam.StyleFlags>(value);
			}
			else if (name == "BreadthOfBeam")
			{
				this.BreadthOfBeam = StringConvert.ToDouble(value);
			}
			else if (name == "BackOfBeam")
			{
				this.BackOfBeam = StringConvert.ToDouble(value);
			}
			else if (name == "Length")
			{
				this.Length = StringConvert.ToDouble(value);
			}
			else if (name == "TopHeight")
			{
				this.IntervalFromTop = StringConvert.ToDouble(value);
			}
			else if (name == "BottomHeightOfBeam")
			{
				this.IntervalFromBottom = StringConvert.ToDouble(value);
			}
			else if (name == "Breadth1")
			{
				this.Breadth1 = StringConvert.ToDouble(value);
			}
			else if (name == "Breadth2")
			{
				this.Breadth2 = StringConvert.ToDouble(value);
			}
			else if (name == "OffsetOfBreadth1")
			{
				this.OffsetOfBreadth1 = StringConvert.ToDouble(value);
			}
			else if (name == "OffsetOfBreadth2")
			{
				this.OffsetOfBreadth2 = StringConvert.ToDouble(value);
			}
			else if (name == "Back1")
			{
				this.Back1 = StringConvert.ToDouble(value);
			}
			else if (name == "Back2")
			{
				this.Back2 = StringConvert.ToDouble(value);
			}
			else if (name == "HaunchLength1")
			{
				this.HaunchLength1 = StringConvert.ToDouble(value);
			}
			else if (name == "HaunchLength2")
			{
				this.HaunchLength2 = StringConvert.ToDouble(value);
			}
			else if (name == "BaseFloorName")
			{
				this.BaseFloorName = value;
			}
			else if (name == "BasePoint")
			{
				ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse(value);
				this.BasePoint = basePoint;
			}
			else if (name == "CenterPointOfLower")
			{
				ValleLia.Math.Point centerPointOfLower = ValleLia.Math.Point.Parse(value);
				this.CenterPointOfLower = centerPointOfLower;
			}
			else if (name == "CenterPointOfUpper")
			{
				ValleLia.Math.Point centerPointOfUpper = ValleLia.Math.Point.Parse(value);
				this.CenterPointOfUpper = centerPointOfUpper;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// パラメータのチェックを行う
		/// </summary>
		/// <param name="errs">エラー内容</param>
		/// <returns></returns>
		public override bool CheckParameters(StringCollection errs)
		{
			bool result = true;
			// Any size below 0.01 counts as zero or negative. Every check runs without stopping
			// early, so errs collects every problem found, and a null errs just yields the result.
			if (this.BreadthOfBeam < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("梁幅に0以下の数値は指定できません");
				}
			}
			if (this.BackOfBeam < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("梁成に0以下の数値は指定できません");
				}
			}
			if (this.Length < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("長さに0以下の数値は指定できません");
				}
			}
			// All three haunch styles check end 1's length, depth, depth not less than the beam,
			// and length within the beam.
			switch (this.style)
			{
			case Beam.StyleFlags.Haunch:
			case Beam.StyleFlags.OneSideHaunch:
			case Beam.StyleFlags.LevelHaunch:
				if (this.HaunchLength1 < 0.01)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("端部の長さに0以下の数値は指定できません");
					}
				}
				if (this.Back1 < 0.01)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("端部の梁成に0以下の数値は指定できません");
					}
				}
				if (this.Back1 < this.BackOfBeam)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("端部の梁成と梁成の関係は、端部の梁成が梁成以上である必要があります");
					}
				}
				if (this.Length < this.HaunchLength1)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("梁の長さと端部長さの関係は、梁の長さが端部長さ以上である必要があります");
					}
				}
				break;
			}
			// Only the two-ended styles check end 2, plus the combined length of both ends against
			// Length.
			switch (this.style)
			{
			case Beam.StyleFlags.Haunch:
			case Beam.StyleFlags.LevelHaunch:
				if (this.HaunchLength2 < 0.01)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("端部の長さに0以下の数値は指定できません");
					}
				}
				if (this.Back2 < 0.01)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("端部の梁成に0以下の数値は指定できません");
					}
				}
				if (this.Back2 < this.BackOfBeam)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("端部の梁成と梁成の関係は、端部の梁成が梁成以上である必要があります");
					}
				}
				{
					double endsLength = this.HaunchLength1 + this.HaunchLength2;
					if (this.Length < endsLength)
					{
						result = false;
						if (errs != null)
						{
							errs.Add("梁の長さと両端の端部長さの関係は、梁の長さが両端の端部長さ以上である必要があります");
						}
					}
					break;
				}
			}
			// Only LevelHaunch checks the end breadths, both against 0.01 and against the beam
			// breadth. The offset limits are not rechecked here.
			if (this.style == Beam.StyleFlags.LevelHaunch)
			{
				if (this.Breadth1 < 0.01)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("端部の梁幅に0以下の数値は指定できません");
					}
				}
				if (this.Breadth2 < 0.01)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("端部の梁幅に0以下の数値は指定できません");
					}
				}
				if (this.Breadth1 < this.BreadthOfBeam)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("端部の梁幅と梁幅の関係は、端部の梁幅が梁幅以上であり、さらに端部が梁の内側に食い込まないようにする必要があります");
					}
				}
				if (this.Breadth2 < this.BreadthOfBeam)
				{
					result = false;
					if (errs != null)
					{
						errs.Add("端部の梁幅と梁幅の関係は、端部の梁幅が梁幅以上であり、さらに端部が梁の内側に食い込まないようにする必要があります");
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// パラメータリンク対象のパラメータ名コレクションを取得
		/// </summary>
		/// <returns></returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Names that parameter links may bind to. They mirror the property list below, except
			// that both centre points are included here while BasePoint and FormatedSize appear
			// only in the property list.
			StringCollection parameterNamesOfParameterLink = base.GetParameterNamesOfParameterLink();
			parameterNamesOfParameterLink.Add("Design.PenColor");
			parameterNamesOfParameterLink.Add("Design.PenWidth");
			parameterNamesOfParameterLink.Add("Design.PenPattern");
			parameterNamesOfParameterLink.Add("Design.HatchStyle");
			parameterNamesOfParameterLink.Add("Design.Paint");
			parameterNamesOfParameterLink.Add("Design.CGColor");
			parameterNamesOfParameterLink.Add("Route.BeamStyle");
			parameterNamesOfParameterLink.Add("Route.BreadthOfBeam");
			parameterNamesOfParameterLink.Add("Route.BackOfBeam");
			parameterNamesOfParameterLink.Add("Route.Length");
			parameterNamesOfParameterLink.Add("Route.TopHeight");
			parameterNamesOfParameterLink.Add("Route.BottomHeightOfBeam");
			parameterNamesOfParameterLink.Add("Route.Breadth1");
			parameterNamesOfParameterLink.Add("Route.Breadth2");
			parameterNamesOfParameterLink.Add("Route.OffsetOfBreadth1");
			parameterNamesOfParameterLink.Add("Route.OffsetOfBreadth2");
			parameterNamesOfParameterLink.Add("Route.Back1");
			parameterNamesOfParameterLink.Add("Route.Back2");
			parameterNamesOfParameterLink.Add("Route.HaunchLength1");
			parameterNamesOfParameterLink.Add("Route.HaunchLength2");
			parameterNamesOfParameterLink.Add("Route.BaseFloorName");
			parameterNamesOfParameterLink.Add("Geometry.CenterPointOfLower");
			parameterNamesOfParameterLink.Add("Geometry.CenterPointOfUpper");
			GC.KeepAlive(this);
			return parameterNamesOfParameterLink;
		}

		/// <summary>
		/// プロパティウィンドウのプロパティID一覧取得
		/// </summary>
		/// <param name="arg">POD</param>
		/// <returns></returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Names listed in the property window, in display order. Each needs a state in
			// GetPropertyState and a matching branch in GetParameter or SetParameter under the
			// name part after the dot.
			StringCollection propertyIDs = base.GetPropertyIDs(arg);
			propertyIDs.Add("Design.PenColor");
			propertyIDs.Add("Design.PenWidth");
			propertyIDs.Add("Design.PenPattern");
			propertyIDs.Add("Design.HatchStyle");
			propertyIDs.Add("Design.Paint");
			propertyIDs.Add("Design.CGColor");
			propertyIDs.Add("Route.BeamStyle");
			propertyIDs.Add("Route.BreadthOfBeam");
			propertyIDs.Add("Route.BackOfBeam");
			propertyIDs.Add("Route.Length");
			propertyIDs.Add("Route.TopHeight");
			propertyIDs.Add("Route.BottomHeightOfBeam");
			propertyIDs.Add("Route.Breadth1");
			propertyIDs.Add("Route.Breadth2");
			propertyIDs.Add("Route.OffsetOfBreadth1");
			propertyIDs.Add("Route.OffsetOfBreadth2");
			propertyIDs.Add("Route.Back1");
			propertyIDs.Add("Route.Back2");
			propertyIDs.Add("Route.HaunchLength1");
			propertyIDs.Add("Route.HaunchLength2");
			propertyIDs.Add("Route.BaseFloorName");
			propertyIDs.Add("Geometry.BasePoint");
			propertyIDs.Add("FormatedString.FormatedSize");
			GC.KeepAlive(this);
			return propertyIDs;
		}

		/// <summary>
		/// プロパティの状態を取得する
		/// </summary>
		/// <param name="propertyID">プロパティID</param>
		/// <returns>プロパティの状態</returns>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			// A state from the base class wins. Only a None state is decided here, and an ID that
			// is not matched stays None.
			DbEntity.PropertyState propertyState = base.GetPropertyState(propertyID);
			if (propertyState == DbEntity.PropertyState.None)
			{
				if (propertyID.Equals("Design.PenColor"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Design.PenWidth"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Design.PenPattern"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Design.HatchStyle"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Design.Paint"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Design.CGColor"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Route.BeamStyle"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Route.BreadthOfBeam"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Route.BackOfBeam"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Route.Length"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Route.TopHeight"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("Route.BottomHeightOfBeam"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else if (propertyID.Equals("FormatedString.FormatedSize"))
				{
					propertyState = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID.Equals("Route.Breadth1"))
				{
					// End breadths and offsets can be edited only for LevelHaunch. End-1 depth and
					// length can be edited for all three haunch styles, and end-2 values only for
					// Haunch and LevelHaunch, following which end data each style uses.
					propertyState = ((this.style != Beam.StyleFlags.LevelHaunch) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
				}
				else if (propertyID.Equals("Route.Breadth2"))
				{
					propertyState = ((this.style != Beam.StyleFlags.LevelHaunch) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
				}
				else if (propertyID.Equals("Route.OffsetOfBreadth1"))
				{
					propertyState = ((this.style != Beam.StyleFlags.LevelHaunch) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
				}
				else if (propertyID.Equals("Route.OffsetOfBreadth2"))
				{
					propertyState = ((this.style != Beam.StyleFlags.LevelHaunch) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
				}
				else if (propertyID.Equals("Route.Back1"))
				{
					switch (this.style)
					{
					case Beam.StyleFlags.Haunch:
					case Beam.StyleFlags.OneSideHaunch:
					case Beam.StyleFlags.LevelHaunch:
						propertyState = DbEntity.PropertyState.Normal;
						break;
					default:
						propertyState = DbEntity.PropertyState.ReadOnly;
						break;
					}
				}
				else if (propertyID.Equals("Route.Back2"))
				{
					switch (this.style)
					{
					case Beam.StyleFlags.Haunch:
					case Beam.StyleFlags.LevelHaunch:
						propertyState = DbEntity.PropertyState.Normal;
						break;
					default:
						propertyState = DbEntity.PropertyState.ReadOnly;
						break;
					}
				}
				else if (propertyID.Equals("Route.HaunchLength1"))
				{
					switch (this.style)
					{
					case Beam.StyleFlags.Haunch:
					case Beam.StyleFlags.OneSideHaunch:
					case Beam.StyleFlags.LevelHaunch:
						propertyState = DbEntity.PropertyState.Normal;
						break;
					default:
						propertyState = DbEntity.PropertyState.ReadOnly;
						break;
					}
				}
				else if (propertyID.Equals("Route.HaunchLength2"))
				{
					switch (this.style)
					{
					case Beam.StyleFlags.Haunch:
					case Beam.StyleFlags.LevelHaunch:
						propertyState = DbEntity.PropertyState.Normal;
						break;
					default:
						propertyState = DbEntity.PropertyState.ReadOnly;
						break;
					}
				}
				else if (propertyID.Equals("Route.BaseFloorName"))
				{
					propertyState = DbEntity.PropertyState.Normal;
				}
				else
				{
					propertyState = (propertyID.Equals("Geometry.BasePoint") ? DbEntity.PropertyState.Normal : propertyState);
				}
			}
			GC.KeepAlive(this);
			return propertyState;
		}

		/// <summary>
		/// 描画オブジェクトを作成します
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns></returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// When the base class declines, for example for an entity it will not draw, no drawing
			// is made. The check colour is fetched once and applied to every piece.
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}
			Color color = default(Color);
			if (this.CheckMode)
			{
				color = base.GetDisplayCheckColor();
			}
			foreach (ValleLia.Primitives.Primitive primitive in this.GetPrimitives(drawingSurface))
			{
				// In drawing-comparison mode, pieces without a paint setting are filled, so the
				// comparison shows solid shapes.
				if (this.DrawingsComparison)
				{
					if (primitive.Paint == PaintFlags.Default)
					{
						primitive.Paint = PaintFlags.Filled;
					}
				}
				if (this.CheckMode)
				{
					primitive.SetPenColor(color);
				}
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			GC.KeepAlive(this);
			return drawEntity;
		}

		/// <summary>
		/// 範囲選択用の座標情報を作成します
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns></returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Registers named snap points. The names equal GetParameter keys, so a snapped name
			// can be turned back into coordinates, as MeasureMove does.
			SearchPoints searchPoints = new SearchPoints();
			ValleLia.Math.Point centerPointOfLower = this.CenterPointOfLower;
			searchPoints.AddPoint("CenterPointOfLower", centerPointOfLower, drawingSurface);
			ValleLia.Math.Point rightTopPointOfLower = this.RightTopPointOfLower;
			searchPoints.AddPoint("RightTopPointOfLower", rightTopPointOfLower, drawingSurface);
			ValleLia.Math.Point rightBottomPointOfLower = this.RightBottomPointOfLower;
			searchPoints.AddPoint("RightBottomPointOfLower", rightBottomPointOfLower, drawingSurface);
			ValleLia.Math.Point leftTopPointOfLower = this.LeftTopPointOfLower;
			searchPoints.AddPoint("LeftTopPointOfLower", leftTopPointOfLower, drawingSurface);
			ValleLia.Math.Point leftBottomPointOfLower = this.LeftBottomPointOfLower;
			searchPoints.AddPoint("LeftBottomPointOfLower", leftBottomPointOfLower, drawingSurface);
			ValleLia.Math.Point rightPointOfLower = this.RightPointOfLower;
			searchPoints.AddPoint("RightPointOfLower", rightPointOfLower, drawingSurface);
			ValleLia.Math.Point topPointOfLower = this.TopPointOfLower;
			searchPoints.AddPoint("TopPointOfLower", topPointOfLower, drawingSurface);
			ValleLia.Math.Point leftPointOfLower = this.LeftPointOfLower;
			searchPoints.AddPoint("LeftPointOfLower", leftPointOfLower, drawingSurface);
			ValleLia.Math.Point bottomPointOfLower = this.BottomPointOfLower;
			searchPoints.AddPoint("BottomPointOfLower", bottomPointOfLower, drawingSurface);
			ValleLia.Math.Point centerPointOfUpper = this.CenterPointOfUpper;
			searchPoints.AddPoint("CenterPointOfUpper", centerPointOfUpper, drawingSurface);
			ValleLia.Math.Point rightTopPointOfUpper = this.RightTopPointOfUpper;
			searchPoints.AddPoint("RightTopPointOfUpper", rightTopPointOfUpper, drawingSurface);
			ValleLia.Math.Point rightBottomPointOfUpper = this.RightBottomPointOfUpper;
			searchPoints.AddPoint("RightBottomPointOfUpper", rightBottomPointOfUpper, drawingSurface);
			ValleLia.Math.Point leftTopPointOfUpper = this.LeftTopPointOfUpper;
			searchPoints.AddPoint("LeftTopPointOfUpper", leftTopPointOfUpper, drawingSurface);
			ValleLia.Math.Point leftBottomPointOfUpper = this.LeftBottomPointOfUpper;
			searchPoints.AddPoint("LeftBottomPointOfUpper", leftBottomPointOfUpper, drawingSurface);
			ValleLia.Math.Point rightPointOfUpper = this.RightPointOfUpper;
			searchPoints.AddPoint("RightPointOfUpper", rightPointOfUpper, drawingSurface);
			ValleLia.Math.Point topPointOfUpper = this.TopPointOfUpper;
			searchPoints.AddPoint("TopPointOfUpper", topPointOfUpper, drawingSurface);
			ValleLia.Math.Point leftPointOfUpper = this.LeftPointOfUpper;
			searchPoints.AddPoint("LeftPointOfUpper", leftPointOfUpper, drawingSurface);
			ValleLia.Math.Point bottomPointOfUpper = this.BottomPointOfUpper;
			searchPoints.AddPoint("BottomPointOfUpper", bottomPointOfUpper, drawingSurface);
			// Left bend points are offered for Haunch and OneSideHaunch, and right bend points for
			// Haunch only. The bend and corner lines further down are added in every style.
			switch (this.style)
			{
			case Beam.StyleFlags.Haunch:
			case Beam.StyleFlags.OneSideHaunch:
			{
				ValleLia.Math.Point leftBottomPointOfBend = this.LeftBottomPointOfBend;
				searchPoints.AddPoint("LeftBottomPointOfBend", leftBottomPointOfBend, drawingSurface);
				ValleLia.Math.Point leftTopPointOfBend = this.LeftTopPointOfBend;
				searchPoints.AddPoint("LeftTopPointOfBend", leftTopPointOfBend, drawingSurface);
				break;
			}
			}
			if (this.style == Beam.StyleFlags.Haunch)
			{
				ValleLia.Math.Point rightBottomPointOfBend = this.RightBottomPointOfBend;
				searchPoints.AddPoint("RightBottomPointOfBend", rightBottomPointOfBend, drawingSurface);
				ValleLia.Math.Point rightTopPointOfBend = this.RightTopPointOfBend;
				searchPoints.AddPoint("RightTopPointOfBend", rightTopPointOfBend, drawingSurface);
			}
			ValleLia.Math.Line line = new ValleLia.Math.Line(this.LeftTopPointOfLower, this.LeftBottomPointOfLower);
			searchPoints.AddOnLine("OnLineLeftOfLower", line, drawingSurface);
			ValleLia.Math.Line line2 = new ValleLia.Math.Line(this.RightTopPointOfLower, this.RightBottomPointOfLower);
			searchPoints.AddOnLine("OnLineRightOfLower", line2, drawingSurface);
			ValleLia.Math.Line line3 = new ValleLia.Math.Line(this.LeftTopPointOfBend, this.RightTopPointOfBend);
			searchPoints.AddOnLine("OnLineTopOfBend", line3, drawingSurface);
			ValleLia.Math.Line line4 = new ValleLia.Math.Line(this.LeftTopPointOfBend, this.LeftBottomPointOfBend);
			searchPoints.AddOnLine("OnLineLeftOfBend", line4, drawingSurface);
			ValleLia.Math.Line line5 = new ValleLia.Math.Line(this.LeftBottomPointOfBend, this.RightBottomPointOfBend);
			searchPoints.AddOnLine("OnLineBottomOfBend", line5, drawingSurface);
			ValleLia.Math.Line line6 = new ValleLia.Math.Line(this.RightTopPointOfBend, this.RightBottomPointOfBend);
			searchPoints.AddOnLine("OnLineRightOfBend", line6, drawingSurface);
			ValleLia.Math.Line line7 = new ValleLia.Math.Line(this.LeftTopPointOfLower, this.LeftTopPointOfBend);
			searchPoints.AddOnLine("OnLineTop1", line7, drawingSurface);
			ValleLia.Math.Line line8 = new ValleLia.Math.Line(this.RightTopPointOfBend, this.RightTopPointOfLower);
			searchPoints.AddOnLine("OnLineTop2", line8, drawingSurface);
			ValleLia.Math.Line line9 = new ValleLia.Math.Line(this.LeftBottomPointOfLower, this.LeftBottomPointOfBend);
			searchPoints.AddOnLine("OnLineBottom1", line9, drawingSurface);
			ValleLia.Math.Line line10 = new ValleLia.Math.Line(this.RightBottomPointOfBend, this.RightBottomPointOfLower);
			searchPoints.AddOnLine("OnLineBottom2", line10, drawingSurface);
			ValleLia.Math.Line line11 = new ValleLia.Math.Line(this.RightBottomPointOfUpper, this.RightTopPointOfUpper);
			searchPoints.AddOnLine("OnLineRightOfUpper", line11, drawingSurface);
			ValleLia.Math.Line line12 = new ValleLia.Math.Line(this.LeftTopPointOfUpper, this.LeftBottomPointOfUpper);
			searchPoints.AddOnLine("OnLineLeftOfUpper", line12, drawingSurface);
			ValleLia.Math.Line line13 = new ValleLia.Math.Line(this.RightTopPointOfUpper, this.LeftTopPointOfUpper);
			searchPoints.AddOnLine("OnLineTopOfUpper", line13, drawingSurface);
			ValleLia.Math.Line line14 = new ValleLia.Math.Line(this.LeftBottomPointOfUpper, this.RightBottomPointOfUpper);
			searchPoints.AddOnLine("OnLineBottomOfUpper", line14, drawingSurface);
			ValleLia.Math.Line line15 = new ValleLia.Math.Line(this.RightTopPointOfLower, this.RightTopPointOfUpper);
			searchPoints.AddOnLine("OnLineRightTop", line15, drawingSurface);
			ValleLia.Math.Line line16 = new ValleLia.Math.Line(this.RightBottomPointOfLower, this.RightBottomPointOfUpper);
			searchPoints.AddOnLine("OnLineRightBottom", line16, drawingSurface);
			ValleLia.Math.Line line17 = new ValleLia.Math.Line(this.LeftTopPointOfLower, this.LeftTopPointOfUpper);
			searchPoints.AddOnLine("OnLineLeftTop", line17, drawingSurface);
			ValleLia.Math.Line line18 = new ValleLia.Math.Line(this.LeftBottomPointOfLower, this.LeftBottomPointOfUpper);
			searchPoints.AddOnLine("OnLineLeftBottom", line18, drawingSurface);
			GC.KeepAlive(this);
			return searchPoints;
		}

		/// <summary>
		/// トラッカーを作成します
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns></returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// Each axis tracker's name is the key that ModifyOnAxis looks up. Its direction is the
			// outward axis along which the handle drags: YVector for breadth, Vector for length,
			// and Normal for depth.
			Trackers trackers = new Trackers();
			ValleLia.Math.Point normal = this.YVector;
			ValleLia.Math.Point topPointOfUpper = this.TopPointOfUpper;
			ValleLia.Math.Point location = this.TopPointOfUpper;
			Tracker t = base.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfUpper", location, topPointOfUpper, normal);
			trackers.Add(t);
			ValleLia.Math.Point normal2 = this.YVector * -1.0;
			ValleLia.Math.Point bottomPointOfUpper = this.BottomPointOfUpper;
			ValleLia.Math.Point location2 = this.BottomPointOfUpper;
			Tracker t2 = base.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfUpper", location2, bottomPointOfUpper, normal2);
			trackers.Add(t2);
			ValleLia.Math.Point normal3 = this.Vector * -1.0;
			ValleLia.Math.Point leftPointOfUpper = this.LeftPointOfUpper;
			ValleLia.Math.Point location3 = this.LeftPointOfUpper;
			Tracker t3 = base.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfUpper", location3, leftPointOfUpper, normal3);
			trackers.Add(t3);
			ValleLia.Math.Point normal4 = this.Vector;
			ValleLia.Math.Point rightPointOfUpper = this.RightPointOfUpper;
			ValleLia.Math.Point location4 = this.RightPointOfUpper;
			Tracker t4 = base.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfUpper", location4, rightPointOfUpper, normal4);
			trackers.Add(t4);
			ValleLia.Math.Point normal5 = this.Normal;
			ValleLia.Math.Point centerPointOfUpper = this.CenterPointOfUpper;
			ValleLia.Math.Point location5 = this.CenterPointOfUpper;
			Tracker t5 = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", location5, centerPointOfUpper, normal5);
			trackers.Add(t5);
			ValleLia.Math.Point normal6 = this.Normal * -1.0;
			ValleLia.Math.Point centerPointOfLower = this.CenterPointOfLower;
			ValleLia.Math.Point location6 = this.CenterPointOfLower;
			Tracker t6 = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", location6, centerPointOfLower, normal6);
			trackers.Add(t6);
			// Haunched beams add handles, without context menus, for end-1 depth at
			// LeftPointOfLower and end-1 length at the middle of its bend line.
			if (this.style != Beam.StyleFlags.Normal)
			{
				ValleLia.Math.Point normal7 = this.Normal * -1.0;
				ValleLia.Math.Point leftPointOfLower = this.LeftPointOfLower;
				ValleLia.Math.Point location7 = this.LeftPointOfLower;
				Tracker t7 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPointOfLower", location7, leftPointOfLower, normal7);
				trackers.Add(t7);
				ValleLia.Math.Point leftTopPointOfBend = this.LeftTopPointOfBend;
				ValleLia.Math.Point basePoint = (this.LeftBottomPointOfBend + leftTopPointOfBend) / 2.0;
				ValleLia.Math.Point normal8 = this.Vector;
				Tracker t8 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPointOfBend", basePoint, basePoint, normal8);
				trackers.Add(t8);
			}
			// The two-ended styles add the same depth and length handles for end 2, with the
			// length handle dragging along -Vector.
			if (this.style == Beam.StyleFlags.Haunch || this.style == Beam.StyleFlags.LevelHaunch)
			{
				ValleLia.Math.Point normal9 = this.Normal * -1.0;
				ValleLia.Math.Point rightPointOfLower = this.RightPointOfLower;
				ValleLia.Math.Point location8 = this.RightPointOfLower;
				Tracker t9 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPointOfLower", location8, rightPointOfLower, normal9);
				trackers.Add(t9);
				ValleLia.Math.Point rightTopPointOfBend = this.RightTopPointOfBend;
				ValleLia.Math.Point basePoint2 = (this.RightBottomPointOfBend + rightTopPointOfBend) / 2.0;
				ValleLia.Math.Point normal10 = this.Vector * -1.0;
				Tracker t10 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPointOfBend", basePoint2, basePoint2, normal10);
				trackers.Add(t10);
			}
			// LevelHaunch adds one handle per widened end side. They move those edges along
			// ±YVector through the breadth and offset branches of ModifyOnAxis.
			if (this.style == Beam.StyleFlags.LevelHaunch)
			{
				ValleLia.Math.Point normal11 = this.YVector * -1.0;
				ValleLia.Math.Point leftBottomPointOfUpper = this.LeftBottomPointOfUpper;
				ValleLia.Math.Point location9 = this.LeftBottomPointOfUpper;
				Tracker t11 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftBottomPointOfUpper", location9, leftBottomPointOfUpper, normal11);
				trackers.Add(t11);
				ValleLia.Math.Point normal12 = this.YVector;
				ValleLia.Math.Point leftTopPointOfUpper = this.LeftTopPointOfUpper;
				ValleLia.Math.Point location10 = this.LeftTopPointOfUpper;
				Tracker t12 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftTopPointOfUpper", location10, leftTopPointOfUpper, normal12);
				trackers.Add(t12);
				ValleLia.Math.Point normal13 = this.YVector * -1.0;
				ValleLia.Math.Point rightBottomPointOfUpper = this.RightBottomPointOfUpper;
				ValleLia.Math.Point location11 = this.RightBottomPointOfUpper;
				Tracker t13 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightBottomPointOfUpper", location11, rightBottomPointOfUpper, normal13);
				trackers.Add(t13);
				ValleLia.Math.Point normal14 = this.YVector;
				ValleLia.Math.Point rightTopPointOfUpper = this.RightTopPointOfUpper;
				ValleLia.Math.Point location12 = this.RightTopPointOfUpper;
				Tracker t14 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightTopPointOfUpper", location12, rightTopPointOfUpper, normal14);
				trackers.Add(t14);
			}
			ValleLia.Math.Point vector = this.Vector;
			ValleLia.Math.Point normal15 = this.Normal;
			ValleLia.Math.Point basePoint3 = this.BasePoint;
			// Rotation and moving both pivot on BasePoint. The rotate handle's angle comes from
			// the beam's Normal and Vector.
			Tracker t15 = base.CreateRotateTracker(drawingSurface, basePoint3, base.GetRotateTrackerAngle(normal15, vector, null));
			trackers.Add(t15);
			ValleLia.Math.Point basePoint4 = this.BasePoint;
			Tracker t16 = base.CreateMoveTracker(drawingSurface, basePoint4);
			trackers.Add(t16);
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// 不可視オブジェクトを作成します
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns></returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// Marks the entity so its own pieces do not cut each other's lines, then adds every
			// piece from GetPrimitives for this surface.
			HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
			if (hiddenEntity == null)
			{
				return null;
			}
			hiddenEntity.NotCrossLineInEntity = true;
			foreach (ValleLia.Primitives.Primitive primitive in this.GetPrimitives(drawingSurface))
			{
				primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			}
			GC.KeepAlive(this);
			return hiddenEntity;
		}

		/// <summary>
		/// シェーディングオブジェクトを作成します
		/// </summary>
		/// <param name="shadingDocument">シェーディング文書</param>
		/// <returns></returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			// Pieces come from GetPrimitives(null), so both bend lines are included. Line pieces
			// are dropped when the shading settings disable edge lines for this material.
			ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
			{
				return null;
			}
			Color color = default(Color);
			if (this.CheckMode)
			{
				color = base.GetDisplayCheckColor();
			}
			foreach (ValleLia.Primitives.Primitive primitive in this.GetPrimitives(null))
			{
				if (primitive.GetType() == typeof(ValleLia.Primitives.Line) && !shadingDocument.Settings.get_CreateEdgeLine(shadingEntity.MaterialType))
				{
					continue;
				}
				if (this.CheckMode)
				{
					primitive.SetCGColor(color);
				}
				primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
			}
			GC.KeepAlive(this);
			return shadingEntity;
		}

		/// <summary>
		/// 外接矩形を取得する
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>外接矩形</returns>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			Box result = default(Box);
			ValleLia.Math.Point basePoint = this.BasePoint;
			result.Center = basePoint;
			return result;
		}

		/// <summary>
		/// 外接矩形を取得する
		/// </summary>
		/// <returns>外接矩形</returns>
		public override Box GetBoundingBox()
		{
			// Uses only primitiveCube, so haunch depth below the cube and LevelHaunch widening do
			// not enlarge this box.
			Box boundingBox = this.primitiveCube.GetBoundingBox();
			GC.KeepAlive(this);
			return boundingBox;
		}

		/// <summary>
		/// 指定された表示領域に、当図形が含まれるかを判定します
		/// </summary>
		/// <param name="viewport">指定した表示領域</param>
		/// <returns>表示領域に図形が含まれる場合はtrue、それ以外はfalse</returns>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			// The test segment runs along the beam axis at mid-depth, between the end-face centres
			// of the upper face pulled down by half the depth. The beam counts as visible when the
			// clip box intersects that segment.
			ValleLia.Math.Point p = this.LeftPointOfUpper - this.Normal * this.BackOfBeam * 0.5;
			ValleLia.Math.Point p2 = this.RightPointOfUpper - this.Normal * this.BackOfBeam * 0.5;
			ValleLia.Math.Line line = new ValleLia.Math.Line(p2, p);
			bool visible = viewport.ClipBox.Intersects(line);
			GC.KeepAlive(this);
			return visible;
		}

		/// <summary>
		/// 法線ベクトルを取得する
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Math.Point GetInterferenceNormal()
		{
			return this.Normal;
		}

		/// <summary>
		/// 方向ベクトルを取得する
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Math.Point GetInterferenceVector()
		{
			return this.Vector;
		}

		#endregion

		#region Operation

		/// <summary>
		/// 移動操作を行う
		/// </summary>
		/// <param name="arg">移動操作の引数</param>
		public virtual void Move(MoveArg arg)
		{
			// The four operations act on primitiveCube only. End lengths, depths, breadths and
			// offsets are kept as stored and are not scaled or mirrored.
			this.Backup();
			this.primitiveCube.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 回転操作を行う
		/// </summary>
		/// <param name="arg">回転操作の引数</param>
		public virtual void Rotate(RotateArg arg)
		{
			// The cube is shifted so the pivot sits at the origin, transformed, then shifted back.
			// Without the shifts the matrix would turn the beam about the origin instead of the
			// pivot. Scale and Reverse use the same order.
			this.Backup();
			ValleLia.Math.Point value = -arg.BasePoint;
			this.primitiveCube.Move(value);
			this.primitiveCube.Rotate(arg.RotateMatrix);
			this.primitiveCube.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 伸縮操作を行う
		/// </summary>
		/// <param name="arg">伸縮操作の引数</param>
		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();
			ValleLia.Math.Point value = -arg.BasePoint;
			this.primitiveCube.Move(value);
			this.primitiveCube.Scale(arg.Scale);
			this.primitiveCube.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 鏡像操作を行う
		/// </summary>
		/// <param name="arg">鏡像操作の引数</param>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();
			ValleLia.Math.Point value = -arg.BasePoint;
			this.primitiveCube.Move(value);
			this.primitiveCube.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitiveCube.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 計測移動を行う
		/// </summary>
		/// <param name="arg">計測移動の引数</param>
		/// <returns></returns>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Measuring a point against itself is refused. Backup runs before the points are
			// looked up, so a failed lookup returns false after an undo point has already been
			// recorded.
			if (arg.BasePointName == arg.MovePointName)
			{
				GC.KeepAlive(this);
				return false;
			}
			this.Backup();
			string text = null;
			if (!this.GetParameter(arg.BasePointName, ref text))
			{
				GC.KeepAlive(this);
				return false;
			}
			ValleLia.Math.Point pt = ValleLia.Math.Point.Parse(text);
			if (!this.GetParameter(arg.MovePointName, ref text))
			{
				GC.KeepAlive(this);
				return false;
			}
			ValleLia.Math.Point pt2 = ValleLia.Math.Point.Parse(text);
			// The measurement axis is classified against the beam's own Normal and Vector. X and Y
			// resize the top-face rectangle; Z changes depth; anything else is refused.
			switch (arg.GetAxisType(this.Normal, this.Vector))
			{
			case MeasureArg.AxisTypes.AXIS_X:
			case MeasureArg.AxisTypes.AXIS_Y:
			{
				// The lower rectangle is lifted by the depth so the measured rectangle is the top
				// face, whose centre is BasePoint. Writing its centre back through BasePoint keeps
				// the depth unchanged.
				ValleLia.Math.Rectangle shapeOfLower = this.primitiveCube.ShapeOfLower;
				ValleLia.Math.Point value = this.Normal * this.primitiveCube.Depth;
				shapeOfLower.Center += value;
				if (!arg.MeasureMoveRectangle(ref shapeOfLower, pt, pt2))
				{
					GC.KeepAlive(this);
					return false;
				}
				Beam.StyleFlags styleFlags = this.style;
				switch (styleFlags)
				{
				case Beam.StyleFlags.Normal:
					this.Length = shapeOfLower.Width;
					this.BreadthOfBeam = shapeOfLower.Height;
					this.BasePoint = shapeOfLower.Center;
					break;
				case Beam.StyleFlags.Haunch:
				case Beam.StyleFlags.OneSideHaunch:
				case Beam.StyleFlags.LevelHaunch:
				{
					double width;
					if (styleFlags == Beam.StyleFlags.Haunch || styleFlags == Beam.StyleFlags.LevelHaunch)
					{
						width = this.HaunchLength1 + this.HaunchLength2;
					}
					else
					{
						width = this.HaunchLength1;
					}
					// Measuring between a left point and a right point changes the beam length.
					// The length may not fall below the haunch total, which is both ends for
					// two-ended styles and end 1 for OneSideHaunch.
					if ((arg.BasePointLabel.StartsWith("Left") && arg.MovePointLabel.StartsWith("Right")) || (arg.BasePointLabel.StartsWith("Right") && arg.MovePointLabel.StartsWith("Left")))
					{
						this.BreadthOfBeam = shapeOfLower.Height;
						// When the measured length is shorter than the haunches, the length is
						// clamped to their total and the end named by the base point stays in
						// place. For example, with Length 6000, haunch total 2000 and a base point
						// on the left, BasePoint moves 2000 along -Vector, and the left end stays
						// at -3000 from the old centre.
						if (width > shapeOfLower.Width)
						{
							if (arg.BasePointLabel.StartsWith("Left"))
							{
								ValleLia.Math.Point value2 = this.Vector * (this.Length - width) * 0.5;
								ValleLia.Math.Point basePoint = this.BasePoint - value2;
								this.BasePoint = basePoint;
							}
							else
							{
								ValleLia.Math.Point value3 = this.Vector * (this.Length - width) * 0.5;
								ValleLia.Math.Point basePoint2 = this.BasePoint + value3;
								this.BasePoint = basePoint2;
							}
							this.Length = width;
						}
						else
						{
							this.Length = shapeOfLower.Width;
							this.BasePoint = shapeOfLower.Center;
						}
					}
					else
					{
						this.Length = shapeOfLower.Width;
						this.BreadthOfBeam = shapeOfLower.Height;
						this.BasePoint = shapeOfLower.Center;
					}
					break;
				}
				}
				break;
			}
			case MeasureArg.AxisTypes.AXIS_Z:
				switch (this.style)
				{
				case Beam.StyleFlags.Haunch:
				case Beam.StyleFlags.LevelHaunch:
				{
					double measuredDepth = 0.0;
					if (!arg.MeasureMoveDepth(this.primitiveCube.ShapeOfLower, ref measuredDepth, pt, pt2, false))
					{
						GC.KeepAlive(this);
						return false;
					}
					// Between an upper point and a bend point the distance is the plain depth,
					// because bend points lie on the cube's lower face. A negative result is
					// clamped to 0.01.
					if ((arg.BasePointLabel.EndsWith("Upper") && arg.MovePointLabel.EndsWith("Bend")) || (arg.BasePointLabel.EndsWith("Bend") && arg.MovePointLabel.EndsWith("Upper")))
					{
						if (measuredDepth < 0.0)
						{
							measuredDepth = 0.01;
						}
						// When the moved point is on the upper face, BasePoint shifts by the depth
						// change before the BackOfBeam setter keeps the top Z. The net effect is
						// that the bottom stays and the top moves; otherwise the top stays and the
						// bottom moves.
						if (arg.MovePointLabel.EndsWith("OfUpper"))
						{
							ValleLia.Math.Point value4 = this.Normal * (this.BackOfBeam - measuredDepth);
							ValleLia.Math.Point basePoint3 = this.BasePoint - value4;
							this.BasePoint = basePoint3;
						}
						this.BackOfBeam = measuredDepth;
					}
					else if ((arg.BasePointLabel.EndsWith("Upper") && arg.MovePointLabel.EndsWith("Lower")) || (arg.BasePointLabel.EndsWith("Lower") && arg.MovePointLabel.EndsWith("Upper")))
					{
						// Between upper and lower points, a point on a haunched end includes that
						// end's drop. Its haunchBack is subtracted to get the beam depth: end 1
						// for left labels, end 2 for right labels.
						if (arg.BasePointLabel.EndsWith("LeftOfLower") || arg.MovePointLabel.EndsWith("LeftOfLower") || arg.BasePointLabel.StartsWith("Left") || arg.MovePointLabel.StartsWith("Left"))
						{
							measuredDepth -= this.haunchBack1;
						}
						else if (arg.BasePointLabel.EndsWith("RightOfLower") || arg.MovePointLabel.EndsWith("RightOfLower") || arg.BasePointLabel.StartsWith("Right") || arg.MovePointLabel.StartsWith("Right"))
						{
							measuredDepth -= this.haunchBack2;
						}
						if (measuredDepth < 0.0)
						{
							measuredDepth = 0.01;
						}
						if (arg.MovePointLabel.EndsWith("OfUpper"))
						{
							ValleLia.Math.Point value5 = this.Normal * (this.BackOfBeam - measuredDepth);
							ValleLia.Math.Point basePoint4 = this.BasePoint - value5;
							this.BasePoint = basePoint4;
						}
						this.BackOfBeam = measuredDepth;
					}
					break;
				}
				// Normal style applies any measured depth directly. A failed depth measurement
				// leaves the beam unchanged but still returns true.
				case Beam.StyleFlags.Normal:
				{
					ValleLia.Math.Rectangle shapeOfLower2 = this.primitiveCube.ShapeOfLower;
					double measuredDepth2 = 0.0;
					if (arg.MeasureMoveDepth(shapeOfLower2, ref measuredDepth2, pt, pt2, false))
					{
						if (measuredDepth2 < 0.0)
						{
							measuredDepth2 = 0.01;
						}
						if (arg.MovePointLabel.EndsWith("OfUpper"))
						{
							ValleLia.Math.Point value6 = this.Normal * (this.BackOfBeam - measuredDepth2);
							ValleLia.Math.Point basePoint5 = this.BasePoint - value6;
							this.BasePoint = basePoint5;
						}
						this.BackOfBeam = measuredDepth2;
					}
					break;
				}
				// OneSideHaunch follows the same two cases but subtracts only end 1's drop, since
				// end 2 is never dropped.
				case Beam.StyleFlags.OneSideHaunch:
				{
					ValleLia.Math.Rectangle shapeOfLower3 = this.primitiveCube.ShapeOfLower;
					double measuredDepth3 = 0.0;
					if (!arg.MeasureMoveDepth(shapeOfLower3, ref measuredDepth3, pt, pt2, false))
					{
						GC.KeepAlive(this);
						return false;
					}
					if ((arg.BasePointLabel.EndsWith("Upper") && arg.MovePointLabel.EndsWith("Bend")) || (arg.BasePointLabel.EndsWith("Bend") && arg.MovePointLabel.EndsWith("Upper")))
					{
						if (measuredDepth3 < 0.0)
						{
							measuredDepth3 = 0.01;
						}
						if (arg.MovePointLabel.EndsWith("OfUpper"))
						{
							ValleLia.Math.Point value7 = this.Normal * (this.BackOfBeam - measuredDepth3);
							ValleLia.Math.Point basePoint6 = this.BasePoint - value7;
							this.BasePoint = basePoint6;
						}
						this.BackOfBeam = measuredDepth3;
					}
					else if ((arg.BasePointLabel.EndsWith("Upper") && arg.MovePointLabel.EndsWith("Lower")) || (arg.BasePointLabel.EndsWith("Lower") && arg.MovePointLabel.EndsWith("Upper")))
					{
						if (arg.BasePointLabel.EndsWith("LeftOfLower") || arg.MovePointLabel.EndsWith("LeftOfLower") || arg.BasePointLabel.StartsWith("Left") || arg.MovePointLabel.StartsWith("Left"))
						{
							measuredDepth3 -= this.haunchBack1;
						}
						if (measuredDepth3 < 0.0)
						{
							measuredDepth3 = 0.01;
						}
						if (arg.MovePointLabel.EndsWith("OfUpper"))
						{
							ValleLia.Math.Point value8 = this.Normal * (this.BackOfBeam - measuredDepth3);
							ValleLia.Math.Point basePoint7 = this.BasePoint - value8;
							this.BasePoint = basePoint7;
						}
						this.BackOfBeam = measuredDepth3;
					}
					break;
				}
				}
				break;
			// Measuring along an axis that is not X, Y or Z is refused.
			default:
				GC.KeepAlive(this);
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// プリミティブのリストを作成します
		/// </summary>
		/// <returns></returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			// Always returns just a clone of the plain cube, whatever the style, so haunch pieces
			// are not part of this list.
			PrimitiveList primitiveList = new PrimitiveList();
			primitiveList.Add(this.primitiveCube.Clone());
			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>
		/// 移動操作を行う
		/// </summary>
		/// <param name="arg">移動操作の引数</param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// Backup runs once up front, because several branches below write fields directly
			// instead of going through setters. The handle names are the tracker names from
			// CreateTrackers, and each branch gets the new size from Calc.GetAboveMinimumValue
			// with the current size and the handle value.
			this.Backup();
			if (arg.Name == "TopPointOfUpper" || arg.Name == "BottomPointOfUpper")
			{
				double breadthOfBeam = this.BreadthOfBeam;
				double h;
				// A handle anchored at the centre changes breadth symmetrically, so the handle
				// value is doubled and BasePoint stays put.
				if (arg.basePointIsCenter)
				{
					double value = arg.Value * 2.0;
					this.BreadthOfBeam = Calc.GetAboveMinimumValue(false, this.BreadthOfBeam, value);
				}
				else
				{
					double value2 = arg.Value;
					h = Calc.GetAboveMinimumValue(false, this.BreadthOfBeam, value2);
					// Otherwise the opposite side stays in place, with BasePoint moving by half
					// the breadth change. For example, a breadth going from 300 to 400 through
					// TopPointOfUpper moves BasePoint 50 along +YVector.
					if (arg.Name == "TopPointOfUpper")
					{
						ValleLia.Math.Point value3 = this.YVector * ((this.BreadthOfBeam - h) * 0.5);
						ValleLia.Math.Point basePoint = this.BasePoint - value3;
						this.BasePoint = basePoint;
					}
					else
					{
						ValleLia.Math.Point value4 = this.YVector * ((this.BreadthOfBeam - h) * 0.5);
						ValleLia.Math.Point basePoint2 = this.BasePoint + value4;
						this.BasePoint = basePoint2;
					}
					this.BreadthOfBeam = h;
				}
				// The ends grow by the same amount as the beam, through the Breadth setters. Those
				// setters ignore the change when the result would be narrower than the beam or too
				// narrow for the current offset.
				double breadthChange = this.BreadthOfBeam - breadthOfBeam;
				this.Breadth1 += breadthChange;
				double breadthChange2 = this.BreadthOfBeam - breadthOfBeam;
				this.Breadth2 += breadthChange2;
			}
			else if (arg.Name == "RightPointOfUpper" || arg.Name == "LeftPointOfUpper")
			{
				double h;
				if (arg.basePointIsCenter)
				{
					double value5 = arg.Value * 2.0;
					h = Calc.GetAboveMinimumValue(false, this.Length, value5);
				}
				else
				{
					double value6 = arg.Value;
					h = Calc.GetAboveMinimumValue(false, this.Length, value6);
				}
				Beam.StyleFlags styleFlags = this.style;
				// The new length never falls below the haunch total for the current style. With
				// end lengths 1000 and 500, a request for 1200 becomes 1500.
				if (styleFlags == Beam.StyleFlags.Haunch || styleFlags == Beam.StyleFlags.LevelHaunch)
				{
					if (h < this.HaunchLength1 + this.HaunchLength2)
					{
						h = this.HaunchLength1 + this.HaunchLength2;
					}
				}
				else if (styleFlags == Beam.StyleFlags.OneSideHaunch)
				{
					if (h < this.HaunchLength1)
					{
						h = this.HaunchLength1;
					}
				}
				// A side handle keeps the opposite end in place. For example, Length 6000 growing
				// to 7000 through RightPointOfUpper moves BasePoint 500 along +Vector.
				if (!arg.basePointIsCenter)
				{
					if (arg.Name == "RightPointOfUpper")
					{
						ValleLia.Math.Point value7 = this.Vector * ((this.Length - h) * 0.5);
						ValleLia.Math.Point basePoint3 = this.BasePoint - value7;
						this.BasePoint = basePoint3;
					}
					else
					{
						ValleLia.Math.Point value8 = this.Vector * ((this.Length - h) * 0.5);
						ValleLia.Math.Point basePoint4 = this.BasePoint + value8;
						this.BasePoint = basePoint4;
					}
				}
				this.Length = h;
			}
			else if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
			{
				// A centre-anchored depth change moves the top by half the change and the
				// BackOfBeam setter then keeps that top, so the bottom moves by the other half.
				// For example, going from 600 to 800 raises the top 100 and lowers the bottom 100.
				if (arg.basePointIsCenter)
				{
					double value9 = arg.Value * 2.0;
					double newDepth = Calc.GetAboveMinimumValue(false, this.BackOfBeam, value9);
					ValleLia.Math.Point value10 = this.Normal * ((this.BackOfBeam - newDepth) * 0.5);
					ValleLia.Math.Point basePoint5 = this.BasePoint - value10;
					this.BasePoint = basePoint5;
					this.BackOfBeam = newDepth;
				}
				else
				{
					double value11 = arg.Value;
					double newDepth2 = Calc.GetAboveMinimumValue(false, this.BackOfBeam, value11);
					// Dragging the upper centre moves only the top, because BasePoint shifts by
					// the full change before the depth is set. Dragging the lower centre moves
					// only the bottom.
					if (arg.Name == "CenterPointOfUpper")
					{
						ValleLia.Math.Point value12 = this.Normal * (this.BackOfBeam - newDepth2);
						ValleLia.Math.Point basePoint6 = this.BasePoint - value12;
						this.BasePoint = basePoint6;
					}
					this.BackOfBeam = newDepth2;
				}
			}
			else if (arg.Name == "LeftPointOfLower")
			{
				double value13 = arg.Value;
				double newBack1 = Calc.GetAboveMinimumValue(false, this.Back1, value13);
				// An end is never shallower than the beam. The Back1 setter then stores the excess
				// depth as haunchBack1.
				if (newBack1 < this.BackOfBeam)
				{
					newBack1 = this.BackOfBeam;
				}
				this.Back1 = newBack1;
			}
			else if (arg.Name == "RightPointOfLower")
			{
				double value14 = arg.Value;
				double newBack2 = Calc.GetAboveMinimumValue(false, this.Back2, value14);
				if (newBack2 < this.BackOfBeam)
				{
					newBack2 = this.BackOfBeam;
				}
				this.Back2 = newBack2;
			}
			else if (arg.Name == "LeftPointOfBend")
			{
				// The bend handle writes haunchLength1 directly, bypassing its setter's style
				// checks. The only limits are the one applied by Calc.GetAboveMinimumValue and the
				// clamp that follows.
				double handleValue = arg.Value;
				double newLength1 = Calc.GetAboveMinimumValue(false, this.HaunchLength1, handleValue);
				double otherEnd = 0.0;
				Beam.StyleFlags styleFlags3 = this.style;
				if (styleFlags3 == Beam.StyleFlags.Haunch || styleFlags3 == Beam.StyleFlags.LevelHaunch)
				{
					otherEnd = this.HaunchLength2;
				}
				// The two ends together may not exceed the beam. For OneSideHaunch or Normal the
				// other end counts as 0, so end 1 alone is clamped to Length.
				if (otherEnd + newLength1 > this.Length)
				{
					newLength1 = this.Length - otherEnd;
				}
				this.haunchLength1 = newLength1;
			}
			else if (arg.Name == "RightPointOfBend")
			{
				double handleValue2 = arg.Value;
				double newLength2 = Calc.GetAboveMinimumValue(false, this.HaunchLength2, handleValue2);
				if (this.HaunchLength1 + newLength2 > this.Length)
				{
					newLength2 = this.Length - this.HaunchLength1;
				}
				this.haunchLength2 = newLength2;
			}
			else if (arg.Name == "LeftBottomPointOfUpper")
			{
				double handleValue3 = arg.Value;
				// Moving the -YVector edge of end 1 shifts the offset by half the handle value, in
				// the direction that keeps the +YVector edge fixed when the new breadth is
				// Breadth1 plus the handle value.
				double newOffset = this.OffsetOfBreadth1 - handleValue3 * 0.5;
				double newBreadth = Calc.GetAboveMinimumValue(false, this.Breadth1, handleValue3);
				double maxOffset = (newBreadth - this.BreadthOfBeam) * 0.5;
				// When the offset would leave the allowed range, the moved edge is placed flush
				// with the beam side and the opposite edge is kept. With beam 300, Breadth1 450
				// and offset 25, this gives breadth 400 and offset 50: the +YVector edge stays 250
				// from the axis and the other edge lands at -150.
				if (System.Math.Abs(newOffset) > maxOffset)
				{
					newBreadth = (this.BreadthOfBeam + this.Breadth1) * 0.5 + this.OffsetOfBreadth1;
					newOffset = (newBreadth - this.BreadthOfBeam) * 0.5;
				}
				this.breadth1 = newBreadth;
				this.offsetOfBreadth1 = newOffset;
			}
			else if (arg.Name == "LeftTopPointOfUpper")
			{
				double handleValue4 = arg.Value;
				// Mirror of the previous handle for the +YVector edge. Its fallback keeps the
				// -YVector edge and puts the moved edge flush with the beam side at +BreadthOfBeam
				// / 2.
				double newOffset2 = this.OffsetOfBreadth1 + handleValue4 * 0.5;
				double newBreadth2 = Calc.GetAboveMinimumValue(false, this.Breadth1, handleValue4);
				double maxOffset2 = (newBreadth2 - this.BreadthOfBeam) * 0.5;
				if (System.Math.Abs(newOffset2) > maxOffset2)
				{
					newBreadth2 = (this.BreadthOfBeam + this.Breadth1) * 0.5 - this.OffsetOfBreadth1;
					newOffset2 = -(newBreadth2 - this.BreadthOfBeam) * 0.5;
				}
				this.breadth1 = newBreadth2;
				this.offsetOfBreadth1 = newOffset2;
			}
			else if (arg.Name == "RightBottomPointOfUpper")
			{
				double handleValue5 = arg.Value;
				// End 2 versions of the two edge handles, with the same offset and fallback rules
				// applied to Breadth2 and OffsetOfBreadth2.
				double newOffset3 = this.OffsetOfBreadth2 - handleValue5 * 0.5;
				double newBreadth3 = Calc.GetAboveMinimumValue(false, this.Breadth2, handleValue5);
				double maxOffset3 = (newBreadth3 - this.BreadthOfBeam) * 0.5;
				if (System.Math.Abs(newOffset3) > maxOffset3)
				{
					newBreadth3 = (this.BreadthOfBeam + this.Breadth2) * 0.5 + this.OffsetOfBreadth2;
					newOffset3 = (newBreadth3 - this.BreadthOfBeam) * 0.5;
				}
				this.breadth2 = newBreadth3;
				this.offsetOfBreadth2 = newOffset3;
			}
			else if (arg.Name == "RightTopPointOfUpper")
			{
				double handleValue6 = arg.Value;
				double newOffset4 = this.OffsetOfBreadth2 + handleValue6 * 0.5;
				double newBreadth4 = Calc.GetAboveMinimumValue(false, this.Breadth2, handleValue6);
				double maxOffset4 = (newBreadth4 - this.BreadthOfBeam) * 0.5;
				if (System.Math.Abs(newOffset4) > maxOffset4)
				{
					newBreadth4 = (this.BreadthOfBeam + this.Breadth2) * 0.5 - this.OffsetOfBreadth2;
					newOffset4 = -(newBreadth4 - this.BreadthOfBeam) * 0.5;
				}
				this.breadth2 = newBreadth4;
				this.offsetOfBreadth2 = newOffset4;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 軸上座標の作成で使用する基準点を取得
		/// </summary>
		/// <param name="connectCenter"></param>
		/// <returns></returns>
		public virtual ValleLia.Math.Point GetRouteInfomationBasePoint(bool connectCenter)
		{
			// The connectCenter flag is not used. The route base point is always BasePoint, the
			// centre of the top face.
			return this.BasePoint;
		}

		#endregion

		#endregion

		#endregion
	}
}
