/*
 * Models a leaning box: a base rectangle (ShapeOfLower), an upper rectangle with its own width and
 * height that is pushed Depth along the base normal and shifted by two offsets, and optional
 * straight prism sections of StraightOfLower and StraightOfUpper at each end with a slanted
 * section between them. Only the base rectangle is stored; the upper and pass rectangles are
 * recomputed from it on every access, so Move and Rotate only touch the base. The drawing,
 * hidden-line, 2D explode and envelope paths each build a 16-point corner array with GetPoints and
 * a face-direction bitmask with GetDirectionFlag, then let AddDrawItemTo decide edge by edge which
 * lines are shown or hidden. CreateMesh and the shading builder produce surfaces from the same
 * rectangles, and Read/Write and Get/SetParameter store the same fields under key-prefixed names.
 */
using System;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives {
	[Serializable]
	public class CubeLean : Primitive {
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		/// <summary>
		/// Packed shading color. When the CGColor key is missing, Read falls back to the ARGB of
		/// palette entry PenColor, or to 0 if that index is not enabled.
		/// </summary>
		public uint CGColor;
		/// <summary>
		/// Each flag suppresses one face in every output. Front and Back are the −YVector and
		/// +YVector sides, and Left and Right are the −Vector and +Vector sides, matching the
		/// corner layout of GetPoints. Reverse swaps Front and Back when an odd number of axes are
		/// mirrored.
		/// </summary>
		public bool HideShapeOfLower, HideShapeOfUpper, HideShapeOfFront, HideShapeOfBack, HideShapeOfLeft, HideShapeOfRight;
		/// <summary>
		/// The HideEdgeLineOfPass flags force the crease lines at the lower or upper pass rectangle
		/// hidden. Otherwise a pass edge is also hidden when that side's offset is near zero.
		/// ShowEdgeLineOfPassAlways cancels only that near-zero rule, not the explicit hide flags.
		/// </summary>
		public bool HideEdgeLineOfPassLower, HideEdgeLineOfPassUpper, ShowEdgeLineOfPassAlways;
		/// <summary>
		/// Upper width and height are full sizes along Vector and YVector, not halves. The upper
		/// center is the base center + Vector*OffsetOfXVector + YVector*OffsetOfYVector +
		/// Normal*Depth.
		/// </summary>
		public double HeightOfUpper;
		public double WidthOfUpper;
		/// <summary>
		/// Total height along the base normal, both straight sections included. The slanted part
		/// spans Depth − StraightOfLower − StraightOfUpper, so 100 − 20 − 30 leaves 50.
		/// </summary>
		public double Depth;
		public double OffsetOfXVector;
		public double OffsetOfYVector;
		/// <summary>
		/// Zero means no straight section at that end. Drawing code tests these only for nonzero,
		/// while CubeOfLower and CubeOfUpper build a cube only for positive values.
		/// </summary>
		public double StraightOfLower;
		public double StraightOfUpper;
		public Math.Rectangle ShapeOfLower = new Math.Rectangle();// 入力からは実際の大きさを扱い、各種演算には0.5倍した幅高さを使用する

		/// <summary>
		/// Joins base corner index directly to the same corner of ShapeOfUpper, skipping both pass
		/// rectangles.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RidgeLine")]
		public Math.Line this[int index] => new Math.Line { S = this.ShapeOfLower.get_Edge(index), E = this.ShapeOfUpper.get_Edge(index) };

		/// <summary>
		/// Takes the base orientation, swaps in the upper size, then moves the center by the
		/// offsets and by Depth. Example: base center (0,0,0), Vector (1,0,0), YVector (0,1,0),
		/// Normal (0,0,1), offsets 10 and 5, Depth 100 gives an upper center of (10,5,100).
		/// </summary>
		public Math.Rectangle ShapeOfUpper {
			get {
				Math.Rectangle r = this.ShapeOfLower;
				r.Width = this.WidthOfUpper;
				r.Height = this.HeightOfUpper;
				Math.Point p = r.Vector * this.OffsetOfXVector;
				p += this.ShapeOfLower.Center;
				r.Center = p;
				p = r.YVector * this.OffsetOfYVector;
				r.Center += p;
				p = this.ShapeOfLower.Normal * this.Depth;
				r.Center += p;
				return r;
			}
		}

		/// <summary>
		/// Base rectangle lifted StraightOfLower along its normal. When StraightOfLower is 0 it is
		/// the base itself, which is what lets CreateMesh detect a missing straight section by
		/// comparing centers.
		/// </summary>
		public Math.Rectangle ShapeOfPassLower {
			get {
				double d = this.StraightOfLower;
				if(d == 0) return this.ShapeOfLower;
				Math.Rectangle r = this.ShapeOfLower;
				Math.Point p = r.Normal * d;
				r.Center += p;
				return r;
			}
		}

		/// <summary>
		/// Top of the slanted part: upper size and offsets, placed at Depth − StraightOfUpper along
		/// the normal. With Depth 100 and StraightOfUpper 20 it sits at 80, and with 0 it equals
		/// ShapeOfUpper.
		/// </summary>
		public Math.Rectangle ShapeOfPassUpper {
			get {
				if(this.StraightOfUpper == 0) return this.ShapeOfUpper;
				Math.Rectangle	r = this.ShapeOfLower;
				r.Width = this.WidthOfUpper;
				r.Height = this.HeightOfUpper;
				Math.Point p = r.Vector * this.OffsetOfXVector;
				r.Center += p;
				p = r.YVector * this.OffsetOfYVector;
				r.Center += p;
				p = r.Normal * (this.Depth - this.StraightOfUpper);
				r.Center += p;
				return r;
			}
		}

		/// <summary>
		/// Straight prism at the top end: its base is ShapeOfPassUpper and its height is
		/// StraightOfUpper. Returns null when StraightOfUpper is zero or negative.
		/// </summary>
		public Cube CubeOfUpper {
			get {
				Cube r = null;
				if(0 < this.StraightOfUpper) {
					r = new Cube();
					Math.Rectangle s = this.ShapeOfPassUpper;
					r.ShapeOfLower = s;
					r.Depth = this.StraightOfUpper;
				}
				return r;
			}
		}

		/// <summary>
		/// Straight prism at the bottom end, built on the base rectangle with height
		/// StraightOfLower. Returns null unless StraightOfLower is positive.
		/// </summary>
		public Cube CubeOfLower {
			get {
				Cube r = null;
				if(0 < this.StraightOfLower) {
					r = new Cube();
					r.ShapeOfLower = this.ShapeOfLower;
					r.Depth = this.StraightOfLower;
				}
				return r;
			}
		}

		public override bool Is2D => false;

		public CubeLean() {
		}

		/// <summary>
		/// Turns the 16 corners from GetPoints into line segments. Each segment goes to showItem
		/// when its faces are visible per direction and the hide flags, otherwise to hideItem as a
		/// hidden line. Either item may be null, and envelopeData is passed only with shown lines.
		/// The bits of direction come from GetDirectionFlag, so both must be computed from the same
		/// transformed geometry.
		/// </summary>
		private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, PointArray points, ushort direction, EnvelopeData envelopeData) {
			bool singleDirection;
			// singleDirection is true only when direction equals exactly one of the ten face bits.
			// Zero or any combination of bits counts as not single, and then every non-shown edge
			// is sent to hideItem.
			switch(direction) {
				case 1:
				case 2:
				case 4:
				case 8:
				case 0x10:
				case 0x20:
				case 0x40:
				case 0x80:
				case 0x100:
				case 0x200:
					singleDirection = true;
					break;
				default:
					singleDirection = false;
					break;
			}

			// 下面の各辺と上面の各辺のずれ量
			Math.Point xVector = (points[3] - points[2]).UnitVector();
			Math.Point yVector = (points[0] - points[3]).UnitVector();
			double backOffset = Math.Point.Valvavan(points[0] - points[12], yVector);
			double leftOffset = Math.Point.Valvavan(points[2] - points[14], -xVector);
			double frontOffset = Math.Point.Valvavan(points[2] - points[14], -yVector);
			double rightOffset = Math.Point.Valvavan(points[0] - points[12], xVector);

			// A pass edge is treated as hidden when its explicit flag is set, or when the side
			// offset is near zero and ShowEdgeLineOfPassAlways is off.
			bool hideLowerBack = this.HideEdgeLineOfPassLower || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(backOffset));
			bool hideLowerLeft = this.HideEdgeLineOfPassLower || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(leftOffset));
			bool hideLowerFront = this.HideEdgeLineOfPassLower || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(frontOffset));
			bool hideLowerRight = this.HideEdgeLineOfPassLower || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(rightOffset));
			bool hideUpperBack = this.HideEdgeLineOfPassUpper || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(backOffset));
			bool hideUpperLeft = this.HideEdgeLineOfPassUpper || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(leftOffset));
			bool hideUpperFront = this.HideEdgeLineOfPassUpper || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(frontOffset));
			bool hideUpperRight = this.HideEdgeLineOfPassUpper || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(rightOffset));

			// Lean signs use a fixed ±0.001 band, independent of Calc.IsNearZero. Offsets inside
			// the band count as Zero. Lower pass edges take the Plus flag of their side as lean,
			// and upper pass edges take the Minus flag.
			bool backPlus = 0.001 <= backOffset, leftPlus = 0.001 <= leftOffset;
			bool frontPlus = 0.001 <= frontOffset, rightPlus = 0.001 <= rightOffset;
			bool backMinus = backOffset <= -0.001, leftMinus = leftOffset <= -0.001;
			bool frontMinus = frontOffset <= -0.001, rightMinus = rightOffset <= -0.001;
			bool backZero = !backPlus && !backMinus, leftZero = !leftPlus && !leftMinus;
			bool frontZero = !frontPlus && !frontMinus, rightZero = !rightPlus && !rightMinus;
			// Straight sections are detected by exact nonzero, so negative values also count as
			// present.
			bool hasLower = this.StraightOfLower != 0, hasUpper = this.StraightOfUpper != 0;

			// True when exactly one of a side's two faces (slanted bit and straight bit) is
			// flagged, for example back slanted 8 set but back straight 128 not set.
			bool backXor = ((direction & 8) != 0) != ((direction & 128) != 0);
			bool leftXor = ((direction & 16) != 0) != ((direction & 256) != 0);
			bool frontXor = ((direction & 4) != 0) != ((direction & 64) != 0);
			bool rightXor = ((direction & 32) != 0) != ((direction & 512) != 0);

			// flat means both straight sections exist and they fill the whole Depth, leaving a
			// slanted part of near-zero height. Example: Depth 40 with both straights at 20.
			bool flat = hasLower && hasUpper && Calc.IsNearZero(this.Depth - this.StraightOfLower - this.StraightOfUpper);
			bool fromBelow = (direction & 1) != 0, fromAbove = (direction & 2) != 0;

			// Shown edges go to both items, so the hide item also carries the visible lines. A
			// non-shown edge is added to hideItem only when direction is not single, or when its
			// own hideMask shares a bit with direction. Example: with direction 2 only, a lower
			// back pass edge with mask 9 is dropped entirely.
			void AddEdge(int from, int to, bool show, int hideMask) {
				if(show) {
					if(!(showItem is null)) {
						showItem.AddLine(points[from], points[to], envelopeData);
					}
					if(!(hideItem is null)) {
						hideItem.AddLine(points[from], points[to]);
					}
				} else if(!singleDirection || (direction & hideMask) != 0) {
					if(!(hideItem is null)) {
						hideItem.AddLine(points[from], points[to]);
					}
				}
			}

			// Without a straight section the pass edge coincides with the face edge, so it follows
			// the face, the side and faceMask. With one, an edge forced hidden appears only when
			// the side is a silhouette (xor) and leans. Otherwise it appears when it leans or when
			// both or neither of the side's faces are flagged. Side visibility and sideMask must
			// agree in both cases.
			bool IsPassEdgeVisible(bool hasStraight, bool hideFace, bool hideSide, int faceMask, bool edgeHidden, bool lean, bool directionXor, int sideMask) {
				if(!hasStraight) return !hideFace && !hideSide && (direction & faceMask) != 0;
				bool visible = edgeHidden ? directionXor && lean : lean || !directionXor;
				return visible && !hideSide && (direction & sideMask) != 0;
			}

			// A ridge needs both neighbouring sides unhidden and is shown when either neighbouring
			// slanted face is flagged. Otherwise it appears only when the slanted part is flat and
			// a neighbouring straight face is flagged, with any top or bottom view also requiring
			// the matching lean.
			bool IsRidgeVisible(bool hideSideA, bool hideSideB, int sideMask, int flatMask, bool belowLean, bool aboveLean) {
				if(hideSideA || hideSideB) return false;
				if((direction & sideMask) != 0) return true;
				return flat && (direction & flatMask) != 0 && ((!fromBelow && !fromAbove) || (fromBelow && belowLean) || (fromAbove && aboveLean));
			}

			// 下面通過位置の各辺
			AddEdge(4, 5, IsPassEdgeVisible(hasLower, this.HideShapeOfLower, this.HideShapeOfBack, 9, hideLowerBack, backPlus, backXor, 136), 9);
			AddEdge(5, 6, IsPassEdgeVisible(hasLower, this.HideShapeOfLower, this.HideShapeOfLeft, 17, hideLowerLeft, leftPlus, leftXor, 272), 17);
			AddEdge(6, 7, IsPassEdgeVisible(hasLower, this.HideShapeOfLower, this.HideShapeOfFront, 5, hideLowerFront, frontPlus, frontXor, 68), 5);
			AddEdge(7, 4, IsPassEdgeVisible(hasLower, this.HideShapeOfLower, this.HideShapeOfRight, 33, hideLowerRight, rightPlus, rightXor, 544), 33);
			// 上面通過位置の各辺
			AddEdge(8, 9, IsPassEdgeVisible(hasUpper, this.HideShapeOfUpper, this.HideShapeOfBack, 10, hideUpperBack, backMinus, backXor, 136), 10);
			AddEdge(9, 10, IsPassEdgeVisible(hasUpper, this.HideShapeOfUpper, this.HideShapeOfLeft, 18, hideUpperLeft, leftMinus, leftXor, 272), 18);
			AddEdge(10, 11, IsPassEdgeVisible(hasUpper, this.HideShapeOfUpper, this.HideShapeOfFront, 6, hideUpperFront, frontMinus, frontXor, 68), 6);
			AddEdge(11, 8, IsPassEdgeVisible(hasUpper, this.HideShapeOfUpper, this.HideShapeOfRight, 34, hideUpperRight, rightMinus, rightXor, 544), 34);

			// 稜線
			AddEdge(4, 8, IsRidgeVisible(this.HideShapeOfRight, this.HideShapeOfBack, 40, 640, rightMinus || backMinus || rightZero || backZero, rightPlus || backPlus || rightZero || backZero), 40);
			AddEdge(5, 9, IsRidgeVisible(this.HideShapeOfBack, this.HideShapeOfLeft, 24, 384, backMinus || leftMinus || backZero || leftZero, backPlus || leftPlus || backZero || leftZero), 24);
			AddEdge(6, 10, IsRidgeVisible(this.HideShapeOfLeft, this.HideShapeOfFront, 20, 320, leftMinus || frontMinus || leftZero || frontZero, leftPlus || frontPlus || leftZero || frontZero), 20);
			AddEdge(7, 11, IsRidgeVisible(this.HideShapeOfFront, this.HideShapeOfRight, 36, 576, frontMinus || rightMinus || frontZero || rightZero, frontPlus || rightPlus || frontZero || rightZero), 36);

			// 下面
			AddEdge(0, 1, hasLower && !this.HideShapeOfLower && !this.HideShapeOfBack && (direction & 129) != 0, 129);
			AddEdge(1, 2, hasLower && !this.HideShapeOfLower && !this.HideShapeOfLeft && (direction & 257) != 0, 257);
			AddEdge(2, 3, hasLower && !this.HideShapeOfLower && !this.HideShapeOfFront && (direction & 65) != 0, 65);
			AddEdge(3, 0, hasLower && !this.HideShapeOfLower && !this.HideShapeOfRight && (direction & 513) != 0, 513);
			// 下端の直線部
			AddEdge(0, 4, hasLower && !this.HideShapeOfRight && !this.HideShapeOfBack && (direction & 640) != 0, 640);
			AddEdge(1, 5, hasLower && !this.HideShapeOfBack && !this.HideShapeOfLeft && (direction & 384) != 0, 384);
			AddEdge(2, 6, hasLower && !this.HideShapeOfLeft && !this.HideShapeOfFront && (direction & 320) != 0, 320);
			AddEdge(3, 7, hasLower && !this.HideShapeOfFront && !this.HideShapeOfRight && (direction & 576) != 0, 576);
			// 上面
			AddEdge(12, 13, hasUpper && !this.HideShapeOfUpper && !this.HideShapeOfBack && (direction & 130) != 0, 130);
			AddEdge(13, 14, hasUpper && !this.HideShapeOfUpper && !this.HideShapeOfLeft && (direction & 258) != 0, 258);
			AddEdge(14, 15, hasUpper && !this.HideShapeOfUpper && !this.HideShapeOfFront && (direction & 66) != 0, 66);
			AddEdge(15, 12, hasUpper && !this.HideShapeOfUpper && !this.HideShapeOfRight && (direction & 514) != 0, 514);
			// 上端の直線部
			AddEdge(8, 12, hasUpper && !this.HideShapeOfRight && !this.HideShapeOfBack && (direction & 640) != 0, 640);
			AddEdge(9, 13, hasUpper && !this.HideShapeOfBack && !this.HideShapeOfLeft && (direction & 384) != 0, 384);
			AddEdge(10, 14, hasUpper && !this.HideShapeOfLeft && !this.HideShapeOfFront && (direction & 320) != 0, 320);
			AddEdge(11, 15, hasUpper && !this.HideShapeOfFront && !this.HideShapeOfRight && (direction & 576) != 0, 576);
		}

		/// <summary>
		/// Builds the face-direction bitmask: 1 lower face, 2 upper face, 4/8/16/32 the
		/// front/back/left/right slanted faces, and 64/128/256/512 the front/back/left/right
		/// straight faces. A bit is set when that face's outward direction has Z ≥ 0.001. Example:
		/// Normal (0,0,1), base 100×100, upper 60×60, no offsets or straights, Depth 80 gives
		/// 2|4|8|16|32 = 62.
		/// </summary>
		private static ushort GetDirectionFlag(Math.Rectangle shapeOfLower, double depth, double widthOfUpper, double heightOfUpper, double offsetOfXVector, double offsetOfYVector, double straightOfLower,
		  double straightOfUpper) {
			ushort result = 0;
			// The lower face points along −Normal, so it is flagged when Normal.Z ≤ −0.001. With
			// |Normal.Z| < 0.001 neither end face is flagged.
			if(shapeOfLower.Normal.Z <= -0.001) result = 1;
			else if(shapeOfLower.Normal.Z >= 0.001) result = 2;
			Math.Point vector, temp = new Math.Point();
			// d is the height of the slanted part alone. The slanted outward directions are built
			// in the plane of the normal and one axis, perpendicular to the slanting edge.
			double d = ((depth - straightOfLower) - straightOfUpper);
			temp = shapeOfLower.YVector * d;
			// For the front face the slant edge runs YVector*a + Normal*d with a = (Height −
			// HeightOfUpper)/2 + OffsetOfYVector. Normal*a − YVector*d is perpendicular to it and
			// points to −YVector. With a = 20 and d = 80 its Z is 20/√6800 ≈ 0.24, so bit 4 is
			// set.
			vector = shapeOfLower.Normal * ((shapeOfLower.Height - heightOfUpper) * 0.5 + offsetOfYVector);
			vector -= temp;
			// A zero vector (a = 0 and d = 0) cannot be normalized and leaves its bit clear.
			if(!vector.IsNear()) {
				vector.Normalize();
				if(vector.Z >= 0.001) result |= 4;
			}
			// The back face mirrors the front: the offset enters with the opposite sign and the
			// YVector term flips.
			vector = shapeOfLower.Normal * ((shapeOfLower.Height - heightOfUpper) * 0.5 - offsetOfYVector);
			vector += temp;
			if(!vector.IsNear()) {
				vector.Normalize();
				if(vector.Z >= 0.001) result |= 8;
			}
			// Left and right repeat the construction along Vector with the width difference and
			// OffsetOfXVector.
			temp = shapeOfLower.Vector * d;
			vector = shapeOfLower.Normal * ((shapeOfLower.Width - widthOfUpper) * 0.5 + offsetOfXVector);
			vector -= temp;
			if(!vector.IsNear()) {
				vector.Normalize();
				if(vector.Z >= 0.001) result |= 16;
			}
			vector = shapeOfLower.Normal * ((shapeOfLower.Width - widthOfUpper) * 0.5 - offsetOfXVector);
			vector += temp;
			if(!vector.IsNear()) {
				vector.Normalize();
				if(vector.Z >= 0.001) result |= 32;
			}
			// Straight side faces use the bare axes, so these bits are set whether or not the
			// straight sections exist. Callers check StraightOfLower and StraightOfUpper
			// separately.
			vector = -shapeOfLower.YVector;
			if(!vector.IsNear()) {
				vector.Normalize();
				if(vector.Z >= 0.001) result |= 64;
			}
			vector = shapeOfLower.YVector;
			if(!vector.IsNear()) {
				vector.Normalize();
				if(vector.Z >= 0.001) result |= 128;
			}
			vector = -shapeOfLower.Vector;
			if(!vector.IsNear()) {
				vector.Normalize();
				if(vector.Z >= 0.001) result |= 256;
			}
			vector = shapeOfLower.Vector;
			if(!vector.IsNear()) {
				vector.Normalize();
				if(vector.Z >= 0.001) result |= 512;
			}
			return (ushort)result;
		}

		/// <summary>
		/// Returns 16 corners in four rings of four: 0–3 base, 4–7 lower pass, 8–11 upper pass,
		/// 12–15 top. Within each ring, index 0 is +Vector+YVector, 1 is −Vector+YVector, 2 is
		/// −Vector−YVector and 3 is +Vector−YVector. AddDrawItemTo, the hatch and paint code and
		/// the shading builder all index into this layout.
		/// </summary>
		private PointArray GetPoints(Math.Rectangle shapeOfLower, double depth, double widthOfUpper, double heightOfUpper, double offsetOfXVector, double offsetOfYVector, double straightOfLower,
			double straightOfUpper) {
			PointArray result = new PointArray();
			// Half extents, because the stored Width and Height are full sizes.
			Math.Point yVector = shapeOfLower.YVector * (shapeOfLower.Height * 0.5);
			Math.Point vector = shapeOfLower.Vector * (shapeOfLower.Width * 0.5), temp;
			// 下面長方形の角点を求める
			result.Add(shapeOfLower.Center + vector + yVector);
			result.Add(shapeOfLower.Center - vector + yVector);
			result.Add(shapeOfLower.Center - vector - yVector);
			result.Add(shapeOfLower.Center + vector - yVector);
			// 下端の位置から3D直方体の角点を求める
			temp = shapeOfLower.Center;
			temp += shapeOfLower.Normal * straightOfLower;
			result.Add(temp + vector + yVector);
			result.Add(temp - vector + yVector);
			result.Add(temp - vector - yVector);
			result.Add(temp + vector - yVector);
			// 上端の点から3D直方体の角点を求める
			temp = shapeOfLower.Center;
			temp += shapeOfLower.Normal * (depth - straightOfUpper);
			temp += shapeOfLower.Vector * offsetOfXVector;
			temp += shapeOfLower.YVector * offsetOfYVector;
			// Upper rings switch to the upper half extents, so corners 8–15 use WidthOfUpper and
			// HeightOfUpper.
			vector = shapeOfLower.Vector * (widthOfUpper * 0.5);
			yVector = shapeOfLower.YVector * (heightOfUpper * 0.5);
			result.Add(temp + vector + yVector);
			result.Add(temp - vector + yVector);
			result.Add(temp - vector - yVector);
			result.Add(temp + vector - yVector);
			// The top ring is the pass ring lifted StraightOfUpper, ending at Depth. With
			// StraightOfUpper 0 it repeats corners 8–11.
			temp += shapeOfLower.Normal * straightOfUpper;
			result.Add(temp + vector + yVector);
			result.Add(temp - vector + yVector);
			result.Add(temp - vector - yVector);
			result.Add(temp + vector - yVector);
			return result;
		}

		public override Math.Mesh CreateMesh(DivideSetting divideSetting) {
			// Passes the four untransformed rectangles with gap 0, which gives end caps and no gap
			// shell.
			Math.Rectangle u1 = this.ShapeOfPassUpper;
			Math.Rectangle l1 = this.ShapeOfPassLower;
			Math.Rectangle u = this.ShapeOfUpper;
			return CreateMesh(this.ShapeOfLower, l1, u1, u, this.HideShapeOfLower, this.HideShapeOfUpper, this.HideShapeOfFront, this.HideShapeOfBack, this.HideShapeOfLeft, this.HideShapeOfRight, this.HideEdgeLineOfPassLower, this.HideEdgeLineOfPassUpper, this.ShowEdgeLineOfPassAlways, 0);
		}

		/// <summary>
		/// Builds a quad mesh from four stacked rectangles. Pass rings are emitted only when their
		/// centers differ from the end rectangles, so vertex indices shift with the straight
		/// sections present. With gap ≠ 0 every rectangle grows by 2*gap, the end caps move gap
		/// outward and bands close the shell, while edge-visibility flags are applied only in the
		/// gap 0 case.
		/// </summary>
		public static Math.Mesh CreateMesh(Math.Rectangle shapeOfLower, Math.Rectangle shapeOfPassLower, Math.Rectangle shapeOfPassUpper, Math.Rectangle shapeOfUpper, bool hideShapeOfLower, bool hideShapeOfUpper, bool hideShapeOfFront, bool hideShapeOfBack, bool hideShapeOfLeft, bool hideShapeOfRight, bool hideEdgeLineOfPassLower, bool hideEdgeLineOfPassUpper, bool showEdgeLineOfPassAlways, double gap) {
			Math.Mesh.FaceEdgeFlags EdgeFlag(bool hide) => hide ? Math.Mesh.FaceEdgeFlags.None : Math.Mesh.FaceEdgeFlags.Visible;

			// Exact center comparison. It works because the pass properties return the end
			// rectangle unchanged when the straight value is 0.
			bool shapeLowerChanged = shapeOfLower.Center != shapeOfPassLower.Center;
			bool shapeUpperChanged = shapeOfUpper.Center != shapeOfPassUpper.Center;
			// Example: gap 0.5 enlarges every width and height by 1, which grows each rectangle by
			// 0.5 on every side.
			if(gap != 0) {
				double wh = gap * 2;
				shapeOfLower.Width += wh;
				shapeOfLower.Height += wh;
				shapeOfPassLower.Width += wh;
				shapeOfPassLower.Height += wh;
				shapeOfPassUpper.Width += wh;
				shapeOfPassUpper.Height += wh;
				shapeOfUpper.Width += wh;
				shapeOfUpper.Height += wh;
			}

			Math.Mesh result = new Math.Mesh();

			// v is the first vertex of the slanted section's bottom ring: 0, or 4 when a lower
			// pass ring follows the base.
			int i;
			int sideDataStart = 0;
			int v = 0;

			// 下面
			for(i = 0; i < 4; i++) {
				result.AddVertex((PointF)shapeOfLower.get_Edge(i));
			}

			// 下面通過
			if(shapeLowerChanged) {
				for(i = 0; i < 4; i++) {
					result.AddVertex((PointF)shapeOfPassLower.get_Edge(i));
				}
				v = 4;
				sideDataStart = 4;
			}

			// 上面通過
			if(shapeUpperChanged) {
				for(i = 0; i < 4; i++) {
					result.AddVertex((PointF)shapeOfPassUpper.get_Edge(i));
				}
				sideDataStart += 4;
			}

			// 上面
			for(i = 0; i < 4; i++) {
				result.AddVertex((PointF)shapeOfUpper.get_Edge(i));
			}

			// Example: both pass rings present gives sideDataStart 8 and the top ring at 12–15.
			// With neither, sideDataStart is 0 and the top ring is at 4–7.
			int upper0 = sideDataStart + 4, upper1 = sideDataStart + 5, upper2 = sideDataStart + 6, upper3 = sideDataStart + 7;

			// Gap mode adds eight more vertices after the top ring: the base corners pushed
			// −Normal*gap and the top corners pushed +Normal*gap.
			if(0 != gap) {
				Math.Point n = shapeOfLower.Normal * gap;
				for(i = 0; i < 4; i++) {
					result.AddVertex((PointF)(shapeOfLower.get_Edge(i) - n));
				}
				for(i = 0; i < 4; i++) {
					result.AddVertex((PointF)(shapeOfUpper.get_Edge(i) + n));
				}

				// These two caps replace the normal end caps, which are added only in the else
				// branch, and they carry no edge flags.
				int basePoint = sideDataStart + 8;
				int basePoint0 = basePoint + 0, basePoint1 = basePoint + 1, basePoint2 = basePoint + 2, basePoint3 = basePoint + 3;
				result.AddFace((short)basePoint3, (short)basePoint2, (short)basePoint1, (short)basePoint0);
				int basePoint4 = basePoint + 4, basePoint5 = basePoint + 5, basePoint6 = basePoint + 6, basePoint7 = basePoint + 7;
				result.AddFace((short)basePoint4, (short)basePoint5, (short)basePoint6, (short)basePoint7);

				// The bands join each inflated end ring to its shifted copy, closing the shell
				// between the original caps' positions and the new ones.
				result.AddFace((short)basePoint0, (short)basePoint1, 1, 0);
				result.AddFace((short)basePoint1, (short)basePoint2, 2, 1);
				result.AddFace((short)basePoint2, (short)basePoint3, 3, 2);
				result.AddFace((short)basePoint3, (short)basePoint0, 0, 3);

				result.AddFace((short)upper0, (short)upper1, (short)basePoint5, (short)basePoint4);
				result.AddFace((short)upper1, (short)upper2, (short)basePoint6, (short)basePoint5);
				result.AddFace((short)upper2, (short)upper3, (short)basePoint7, (short)basePoint6);
				result.AddFace((short)upper3, (short)upper0, (short)basePoint4, (short)basePoint7);
			} else {
				// In gap 0 mode each cap edge is invisible when the cap or the side it borders is
				// hidden.
				Math.Mesh.FaceEdgeFlags r0 = EdgeFlag(hideShapeOfLower || hideShapeOfRight);
				Math.Mesh.FaceEdgeFlags r1 = EdgeFlag(hideShapeOfLower || hideShapeOfBack);
				Math.Mesh.FaceEdgeFlags r2 = EdgeFlag(hideShapeOfLower || hideShapeOfLeft);
				Math.Mesh.FaceEdgeFlags r3 = EdgeFlag(hideShapeOfLower || hideShapeOfFront);
				result.AddFace(3, 2, 1, 0, r3, r2, r1, r0);

				Math.Mesh.FaceEdgeFlags r4 = EdgeFlag(hideShapeOfUpper || hideShapeOfRight);
				Math.Mesh.FaceEdgeFlags r5 = EdgeFlag(hideShapeOfUpper || hideShapeOfFront);
				Math.Mesh.FaceEdgeFlags r6 = EdgeFlag(hideShapeOfUpper || hideShapeOfLeft);
				Math.Mesh.FaceEdgeFlags r7 = EdgeFlag(hideShapeOfUpper || hideShapeOfBack);
				result.AddFace((short)upper0, (short)upper1, (short)upper2, (short)upper3, r7, r6, r5, r4);
			}

			// Compares the base and top rectangle sides through Valvavan against the matching
			// axis. A near-zero result marks that side's pass edge hidden in the straight-section
			// faces. With showEdgeLineOfPassAlways all four stay false.
			Math.Point vvv1 = shapeOfLower.YVector, vvv2 = shapeOfUpper.Top;
			bool top = showEdgeLineOfPassAlways ? false : Calc.IsNearZero(Math.Point.Valvavan(shapeOfLower.Top - vvv2, vvv1));
			vvv2 = shapeOfUpper.Left;
			vvv1 = shapeOfLower.Vector;
			bool left = showEdgeLineOfPassAlways ? false : Calc.IsNearZero(Math.Point.Valvavan(shapeOfLower.Left - vvv2, vvv1));
			vvv1 = shapeOfLower.YVector;
			vvv2 = shapeOfUpper.Bottom;
			bool bottom = showEdgeLineOfPassAlways ? false : Calc.IsNearZero(Math.Point.Valvavan(shapeOfLower.Bottom - vvv2, vvv1));
			vvv2 = shapeOfUpper.Right;
			vvv1 = shapeOfLower.Vector;
			bool right = showEdgeLineOfPassAlways ? false : Calc.IsNearZero(Math.Point.Valvavan(shapeOfLower.Right - vvv2, vvv1));

			// 下端の直線部
			if(shapeLowerChanged) {
				bool topHidden = hideEdgeLineOfPassLower || top;
				bool leftHidden = hideEdgeLineOfPassLower || left;
				bool bottomHidden = hideEdgeLineOfPassLower || bottom;
				bool rightHidden = hideEdgeLineOfPassLower || right;
				result.AddFace(0, 1, 5, 4, EdgeFlag(hideShapeOfBack || hideShapeOfLower), EdgeFlag(hideShapeOfBack || hideShapeOfLeft), EdgeFlag(hideShapeOfBack || topHidden), EdgeFlag(hideShapeOfBack || hideShapeOfRight));
				result.AddFace(1, 2, 6, 5, EdgeFlag(hideShapeOfLeft || hideShapeOfLower), EdgeFlag(hideShapeOfLeft || hideShapeOfFront), EdgeFlag(hideShapeOfLeft || leftHidden), EdgeFlag(hideShapeOfLeft || hideShapeOfBack));
				result.AddFace(2, 3, 7, 6, EdgeFlag(hideShapeOfFront || hideShapeOfLower), EdgeFlag(hideShapeOfFront || hideShapeOfRight), EdgeFlag(hideShapeOfFront || bottomHidden), EdgeFlag(hideShapeOfFront || hideShapeOfLeft));
				result.AddFace(3, 0, 4, 7, EdgeFlag(hideShapeOfRight || hideShapeOfLower), EdgeFlag(hideShapeOfRight || hideShapeOfBack), EdgeFlag(hideShapeOfRight || rightHidden), EdgeFlag(hideShapeOfRight || hideShapeOfFront));
			}

			// 傾斜部
			result.AddFace((short)v, (short)(v + 1), (short)(v + 5), (short)(v + 4), Math.Mesh.FaceEdgeFlags.None, EdgeFlag(hideShapeOfBack || hideShapeOfLeft), Math.Mesh.FaceEdgeFlags.None, EdgeFlag(hideShapeOfBack || hideShapeOfRight));
			result.AddFace((short)(v + 1), (short)(v + 2), (short)(v + 6), (short)(v + 5), Math.Mesh.FaceEdgeFlags.None, EdgeFlag(hideShapeOfLeft || hideShapeOfFront), Math.Mesh.FaceEdgeFlags.None, EdgeFlag(hideShapeOfLeft || hideShapeOfBack));
			result.AddFace((short)(v + 2), (short)(v + 3), (short)(v + 7), (short)(v + 6), Math.Mesh.FaceEdgeFlags.None, EdgeFlag(hideShapeOfFront || hideShapeOfRight), Math.Mesh.FaceEdgeFlags.None, EdgeFlag(hideShapeOfFront || hideShapeOfLeft));
			result.AddFace((short)(v + 3), (short)v, (short)(v + 4), (short)(v + 7), Math.Mesh.FaceEdgeFlags.None, EdgeFlag(hideShapeOfRight || hideShapeOfBack), Math.Mesh.FaceEdgeFlags.None, EdgeFlag(hideShapeOfRight || hideShapeOfFront));

			// 上端の直線部
			if(shapeUpperChanged) {
				bool topHidden = hideEdgeLineOfPassUpper || top;
				bool leftHidden = hideEdgeLineOfPassUpper || left;
				bool bottomHidden = hideEdgeLineOfPassUpper || bottom;
				bool rightHidden = hideEdgeLineOfPassUpper || right;
				int pass0 = sideDataStart, pass1 = sideDataStart + 1, pass2 = sideDataStart + 2, pass3 = sideDataStart + 3;
				result.AddFace((short)pass0, (short)pass1, (short)upper1, (short)upper0, EdgeFlag(hideShapeOfBack || topHidden), EdgeFlag(hideShapeOfBack || hideShapeOfLeft), EdgeFlag(hideShapeOfBack || hideShapeOfUpper), EdgeFlag(hideShapeOfBack || hideShapeOfRight));
				result.AddFace((short)pass1, (short)pass2, (short)upper2, (short)upper1, EdgeFlag(hideShapeOfLeft || leftHidden), EdgeFlag(hideShapeOfLeft || hideShapeOfFront), EdgeFlag(hideShapeOfLeft || hideShapeOfUpper), EdgeFlag(hideShapeOfLeft || hideShapeOfBack));
				result.AddFace((short)pass2, (short)pass3, (short)upper3, (short)upper2, EdgeFlag(hideShapeOfFront || bottomHidden), EdgeFlag(hideShapeOfFront || hideShapeOfRight), EdgeFlag(hideShapeOfFront || hideShapeOfUpper), EdgeFlag(hideShapeOfFront || hideShapeOfLeft));
				result.AddFace((short)pass3, (short)pass0, (short)upper0, (short)upper3, EdgeFlag(hideShapeOfRight || rightHidden), EdgeFlag(hideShapeOfRight || hideShapeOfBack), EdgeFlag(hideShapeOfRight || hideShapeOfUpper), EdgeFlag(hideShapeOfRight || hideShapeOfFront));
			}

			return result;
		}

		public override Primitive Clone() {
			// Creates an empty instance and fills it through Copy, so every field copied there
			// reaches the clone.
			CubeLean result = new CubeLean();
			result.Copy(this);
			return result;
		}

		public override void Copy(Primitive sourcePrimitive) {
			// Base fields are copied first. The CubeLean fields are copied only when the source is
			// a CubeLean, and any other Primitive leaves them untouched.
			base.Copy(sourcePrimitive);
			CubeLean cubeLean = sourcePrimitive as CubeLean;
			if(!ReferenceEquals(cubeLean, null)) {
				this.PenColor = cubeLean.PenColor;
				this.PenWidth = cubeLean.PenWidth;
				this.PenPattern = cubeLean.PenPattern;
				this.HatchStyle = cubeLean.HatchStyle;
				this.HatchPitch = cubeLean.HatchPitch;
				this.HatchWidth = cubeLean.HatchWidth;
				this.CGColor = cubeLean.CGColor;
				this.HideShapeOfLower = cubeLean.HideShapeOfLower;
				this.HideShapeOfUpper = cubeLean.HideShapeOfUpper;
				this.HideShapeOfFront = cubeLean.HideShapeOfFront;
				this.HideShapeOfBack = cubeLean.HideShapeOfBack;
				this.HideShapeOfLeft = cubeLean.HideShapeOfLeft;
				this.HideShapeOfRight = cubeLean.HideShapeOfRight;
				this.HideEdgeLineOfPassLower = cubeLean.HideEdgeLineOfPassLower;
				this.HideEdgeLineOfPassUpper = cubeLean.HideEdgeLineOfPassUpper;
				this.ShowEdgeLineOfPassAlways = cubeLean.ShowEdgeLineOfPassAlways;
				this.ShapeOfLower = cubeLean.ShapeOfLower;
				this.WidthOfUpper = cubeLean.WidthOfUpper;
				this.HeightOfUpper = cubeLean.HeightOfUpper;
				this.OffsetOfXVector = cubeLean.OffsetOfXVector;
				this.OffsetOfYVector = cubeLean.OffsetOfYVector;
				this.Depth = cubeLean.Depth;
				this.StraightOfLower = cubeLean.StraightOfLower;
				this.StraightOfUpper = cubeLean.StraightOfUpper;
			}
			return;
		}

		public override void Read(DictionaryReader reader, string key) {
			// Every key is prefixed with key, matching Write, so several primitives can share one
			// dictionary.
			base.Read(reader, key);
			byte b = 0, b1 = 0;
			reader.ReadInt16(key + "PenColor", ref this.PenColor);
			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
			// Fallback for data without a CGColor entry: the color is derived from the palette
			// entry at PenColor, or 0 if that index is not enabled.
			if(!reader.ReadUInt32(key + "CGColor", ref this.CGColor)) {
				int i = this.PenColor;
				if(Application.Colors.IsEnableIndex(i)) {
					i = this.PenColor;
					this.CGColor = (uint)Application.Colors[i].Color.ToArgb();
				} else this.CGColor = 0;
			}
			// The hide flags are packed into two bytes, decoded below after the geometry is read.
			reader.ReadByte(key + "HideShapeBits", ref b);
			reader.ReadByte(key + "EdgeLineBits", ref b1);
			// Reads straight into the fields of ShapeOfLower through ref. Only the base rectangle
			// is persisted, because the other rectangles are derived.
			reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
			reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
			reader.ReadPoint(key + "Center", ref this.ShapeOfLower.Center);
			reader.ReadDouble(key + "Width", ref this.ShapeOfLower.Width);
			reader.ReadDouble(key + "Height", ref this.ShapeOfLower.Height);
			reader.ReadDouble(key + "HeightOfUpper", ref this.HeightOfUpper);
			reader.ReadDouble(key + "WidthOfUpper", ref this.WidthOfUpper);
			reader.ReadDouble(key + "Depth", ref this.Depth);
			reader.ReadDouble(key + "OffsetOfXVector", ref this.OffsetOfXVector);
			reader.ReadDouble(key + "OffsetOfYVector", ref this.OffsetOfYVector);
			reader.ReadDouble(key + "StraightOfLower", ref this.StraightOfLower);
			reader.ReadDouble(key + "StraightOfUpper", ref this.StraightOfUpper);
			// HideShapeBits: 1 lower, 2 upper, 4 front, 8 back, 16 left, 32 right. EdgeLineBits: 1
			// pass lower, 2 pass upper, 4 show always. Both bytes start at 0 here.
			bool hideLower = ((b & 0x1) != 0), hideUpper = ((b & 0x2) >> 1) != 0, hideFront = ((b & 0x4) >> 2) != 0, hideBack = ((b & 0x8) >> 3) != 0, hideLeft = ((b & 0x10) >> 4) != 0, hideRight = ((b & 0x20) >> 5) != 0, hideEdgeOfPassLower = ((b1 & 0x1) != 0), hideEdgeOfPassUpper = ((b1 & 0x2) >> 1) != 0, showEdgeAlways = ((b1 & 0x4) >> 2) != 0;
			this.HideShapeOfLower = hideLower;
			this.HideShapeOfUpper = hideUpper;
			this.HideShapeOfFront = hideFront;
			this.HideShapeOfBack = hideBack;
			this.HideShapeOfLeft = hideLeft;
			this.HideShapeOfRight = hideRight;
			this.HideEdgeLineOfPassLower = hideEdgeOfPassLower;
			this.HideEdgeLineOfPassUpper = hideEdgeOfPassUpper;
			this.ShowEdgeLineOfPassAlways = showEdgeAlways;
		}

		public override void Write(DictionaryWriter writer, string key) {
			// The keys and bit layout must stay identical to Read, or saved data reads back with
			// wrong flags.
			base.Write(writer, key);
			// Here b1 collects the shape bits and b the edge-line bits, the reverse of the
			// variable names in Read, but each is written under the key Read expects.
			byte b = 0, b1 = (byte)(this.HideShapeOfLower ? 1 : 0);
			if(this.HideShapeOfUpper) b1 |= 2;
			if(this.HideShapeOfFront) b1 |= 4;
			if(this.HideShapeOfBack) b1 |= 8;
			if(this.HideShapeOfLeft) b1 |= 16;
			if(this.HideShapeOfRight) b1 |= 0x20;
			b = (byte)(this.HideEdgeLineOfPassLower ? 1 : 0);
			if(this.HideEdgeLineOfPassUpper) b |= 2;
			if(this.ShowEdgeLineOfPassAlways) b |= 0x4;
			short p19 = this.PenColor;
			writer.WriteInt16(key + "PenColor", p19);
			short p20 = this.PenWidth;
			writer.WriteInt16(key + "PenWidth", p20);
			short p21 = this.PenPattern;
			writer.WriteInt16(key + "PenPattern", p21);
			short p22 = this.HatchStyle;
			writer.WriteInt16(key + "HatchStyle", p22);
			float single = this.HatchPitch;
			writer.WriteSingle(key + "HatchPitch", single);
			short p23 = this.HatchWidth;
			writer.WriteInt16(key + "HatchWidth", p23);
			uint p25 = this.CGColor;
			writer.WriteUInt32(key + "CGColor", p25);
			writer.WriteByte(key + "HideShapeBits", b1);
			writer.WriteByte(key + "EdgeLineBits", b);
			writer.WriteVector(key + "Normal", this.ShapeOfLower.Normal);
			writer.WriteVector(key + "Vector", this.ShapeOfLower.Vector);
			writer.WritePoint(key + "Center", this.ShapeOfLower.Center);
			double d1 = this.ShapeOfLower.Width;
			writer.WriteDouble(key + "Width", d1);
			double d2 = this.ShapeOfLower.Height;
			writer.WriteDouble(key + "Height", d2);
			double d3 = this.HeightOfUpper;
			writer.WriteDouble(key + "HeightOfUpper", d3);
			double d4 = this.WidthOfUpper;
			writer.WriteDouble(key + "WidthOfUpper", d4);
			double d5 = this.Depth;
			writer.WriteDouble(key + "Depth", d5);
			double d6 = this.OffsetOfXVector;
			writer.WriteDouble(key + "OffsetOfXVector", d6);
			double d7 = this.OffsetOfYVector;
			writer.WriteDouble(key + "OffsetOfYVector", d7);
			double d8 = this.StraightOfLower;
			writer.WriteDouble(key + "StraightOfLower", d8);
			double d = this.StraightOfUpper;
			writer.WriteDouble(key + "StraightOfUpper", d);
			return;
		}

		public override void
		  AddDrawItemsToDrawEntity(
			DrawEntity drawEntity,
			IDrawingSurface drawingSurface,
			EnvelopeData envelopeData) {
			// Works on local copies so that transforming for the surface leaves the stored
			// geometry alone.
			Math.Rectangle s = this.ShapeOfLower;
			double depth = this.Depth;
			double widthOfUpper = this.WidthOfUpper;
			double heightOfUpper = this.HeightOfUpper;
			double offsetOfXVector = this.OffsetOfXVector;
			double offsetOfYVector = this.OffsetOfYVector;
			double straightOfLower = this.StraightOfLower;
			double straightOfUpper = this.StraightOfUpper;
			// The rectangle takes both the matrix and the scale, but the scalar lengths take only
			// the scale. Upper sizes, offsets and straights are measured along the rectangle's own
			// axes, so rotation does not change them.
			if(!(drawingSurface is null)) {
				s *= drawingSurface.TransformMatrix;
				s *= drawingSurface.TransformScale;
				depth = drawingSurface.TransformScale * depth;
				widthOfUpper = drawingSurface.TransformScale * widthOfUpper;
				heightOfUpper = drawingSurface.TransformScale * heightOfUpper;
				offsetOfXVector = drawingSurface.TransformScale * offsetOfXVector;
				offsetOfYVector = drawingSurface.TransformScale * offsetOfYVector;
				straightOfLower = drawingSurface.TransformScale * straightOfLower;
				straightOfUpper = drawingSurface.TransformScale * straightOfUpper;
			}
			// Direction and corners are computed from the transformed values, so face visibility
			// reflects the surface's view.
			ushort d1 = GetDirectionFlag(s, depth, widthOfUpper, heightOfUpper, offsetOfXVector, offsetOfYVector, straightOfLower, straightOfUpper);
			PointArray pa1 = this.GetPoints(s, depth, widthOfUpper, heightOfUpper, offsetOfXVector, offsetOfYVector, straightOfLower, straightOfUpper);
			// The show item is skipped when NoneShowPart is set. It is also skipped after
			// hidden-line processing has finished, unless this primitive opts out of hidden lines
			// or is drawn hidden anyway.
			var d2 = !this.NoneShowPart && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart) ? new GdiItem() {
				Hide = this.HideShowPart,
				PenColor = this.PenColor,
				PenWidth = this.PenWidth,
				PenPattern = this.PenPattern
			} : null;
			// A separate item collects hidden lines with Hide = true, unless NoneHidePart
			// suppresses it.
			var d3 = this.NoneHidePart ? null : new GdiItem() {
				Hide = true,
				PenColor = this.PenColor,
				PenWidth = this.PenWidth,
				PenPattern = this.PenPattern
			};
			// AddDrawItemTo fills whichever items exist, and only non-null items are handed to the
			// draw entity.
			if(!(d2 is null) || !(d3 is null)) {
				this.AddDrawItemTo(d2, d3, pa1, d1, envelopeData);
				if(!(d2 is null)) drawEntity.AddGdiItem(d2);
				if(!(d3 is null)) drawEntity.AddGdiItem(d3);
			}
			float f = this.HatchPitch;
			short a = this.HatchStyle;
			HatchStyle hs;
			// Hatching uses the same show conditions as the lines, plus a nonzero HatchStyle and a
			// resolvable hatch style.
			if(!this.NoneShowPart && a != 0 && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart) && !((hs = Application.HatchStyles.GetHatchStyle(a, f)) is null)) {
				var gi = new GdiItem() {
					Hide = this.HideShowPart,
					PenColor = this.PenColor,
					PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hs, this.HatchWidth),
					PenPattern = 1
				};
				// Each face is hatched when its direction bit is set and its hide flag is off. The
				// corner quads come from the GetPoints layout, so face 4 (front slanted) uses
				// corners 6, 7, 11, 10.
				if(0 != (d1 & 1) && !this.HideShapeOfLower) gi.AddHatch(pa1[3], pa1[2], pa1[1], pa1[0], hs);
				if(0 != (d1 & 2) && !this.HideShapeOfUpper) gi.AddHatch(pa1[12], pa1[13], pa1[14], pa1[15], hs);
				if(0 != (d1 & 4) && !this.HideShapeOfFront) gi.AddHatch(pa1[6], pa1[7], pa1[11], pa1[10], hs);
				if(0 != (d1 & 8) && !this.HideShapeOfBack) gi.AddHatch(pa1[4], pa1[5], pa1[9], pa1[8], hs);
				if(0 != (d1 & 16) && !this.HideShapeOfLeft) gi.AddHatch(pa1[5], pa1[6], pa1[10], pa1[9], hs);
				if(0 != (d1 & 32) && !this.HideShapeOfRight) gi.AddHatch(pa1[7], pa1[4], pa1[8], pa1[11], hs);
				// Straight faces share one direction bit for both ends. Each end is hatched only
				// if its straight section is nonzero, because a zero section would give a
				// degenerate quad.
				if(0 != (d1 & 64) && !this.HideShapeOfFront) { // 足前面
					if(this.StraightOfLower != 0) gi.AddHatch(pa1[2], pa1[3], pa1[7], pa1[6], hs);
					if(this.StraightOfUpper != 0) gi.AddHatch(pa1[10], pa1[11], pa1[15], pa1[14], hs);
				}
				if(0 != (d1 & 128) && !this.HideShapeOfBack) { // 足後面
					if(this.StraightOfLower != 0) gi.AddHatch(pa1[0], pa1[1], pa1[5], pa1[4], hs);
					if(this.StraightOfUpper != 0) gi.AddHatch(pa1[8], pa1[9], pa1[13], pa1[12], hs);
				}
				if(0 != (d1 & 256) && !this.HideShapeOfLeft) { // 足左面
					if(this.StraightOfLower != 0) gi.AddHatch(pa1[1], pa1[2], pa1[6], pa1[5], hs);
					if(this.StraightOfUpper != 0) gi.AddHatch(pa1[9], pa1[10], pa1[14], pa1[13], hs);
				}
				if(0 != (d1 & 512) && !this.HideShapeOfRight) { // 足右面
					if(this.StraightOfLower != 0) gi.AddHatch(pa1[3], pa1[0], pa1[4], pa1[7], hs);
					if(this.StraightOfUpper != 0) gi.AddHatch(pa1[11], pa1[8], pa1[12], pa1[15], hs);
				}
				drawEntity.AddGdiItem(gi);
			}
			// Fill polygons reuse the same face selection as the hatching, under ShowPaint unless
			// the entity disables painting.
			if(this.ShowPaint && !drawEntity.NonePaint) {
				var fii = new FillItem {
					PenColor = this.PenColor,
					Alpha = this.AlphaPaint,
					Always = this.AlwaysPaint
				};
				if(0 != (d1 & 1) && !this.HideShapeOfLower) fii.AddPolyline(pa1[3], pa1[2], pa1[1], pa1[0]);
				if(0 != (d1 & 2) && !this.HideShapeOfUpper) fii.AddPolyline(pa1[12], pa1[13], pa1[14], pa1[15]);
				if(0 != (d1 & 4) && !this.HideShapeOfFront) fii.AddPolyline(pa1[6], pa1[7], pa1[11], pa1[10]);
				if(0 != (d1 & 8) && !this.HideShapeOfBack) fii.AddPolyline(pa1[4], pa1[5], pa1[9], pa1[8]);
				if(0 != (d1 & 16) && !this.HideShapeOfLeft) fii.AddPolyline(pa1[5], pa1[6], pa1[10], pa1[9]);
				if(0 != (d1 & 32) && !this.HideShapeOfRight) fii.AddPolyline(pa1[7], pa1[4], pa1[8], pa1[11]);
				if(0 != (d1 & 64) && !this.HideShapeOfFront) { // 足前面
					if(this.StraightOfLower != 0) fii.AddPolyline(pa1[2], pa1[3], pa1[7], pa1[6]);
					if(this.StraightOfUpper != 0) fii.AddPolyline(pa1[10], pa1[11], pa1[15], pa1[14]);
				}
				if(0 != (d1 & 128) && !this.HideShapeOfBack) { // 足後面
					if(this.StraightOfLower != 0) fii.AddPolyline(pa1[0], pa1[1], pa1[5], pa1[4]);
					if(this.StraightOfUpper != 0) fii.AddPolyline(pa1[8], pa1[9], pa1[13], pa1[12]);
				}
				if(0 != (d1 & 256) && !this.HideShapeOfLeft) { // 足左面
					if(this.StraightOfLower != 0) fii.AddPolyline(pa1[1], pa1[2], pa1[6], pa1[5]);
					if(this.StraightOfUpper != 0) fii.AddPolyline(pa1[9], pa1[10], pa1[14], pa1[13]);
				}
				if(0 != (d1 & 512) && !this.HideShapeOfRight) { // 足右面
					if(this.StraightOfLower != 0) fii.AddPolyline(pa1[3], pa1[0], pa1[4], pa1[7]);
					if(this.StraightOfUpper != 0) fii.AddPolyline(pa1[11], pa1[8], pa1[12], pa1[15]);
				}
				drawEntity.AddFillItem(fii);
			}
		}


		public override void
		  AddDrawItemsToDrawEntity(
			DrawEntity drawEntity,
			IDrawingSurface drawingSurface) {
			// Forwards with a null envelope.
			this.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, null);
		}

		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData) {
			// Takes all four rectangles here, rather than corners only, because CreateMesh below
			// needs them after transformation.
			CubeLean item = this;
			Math.Rectangle shapeOfLower = item.ShapeOfLower;
			Math.Rectangle shapePassLower = item.ShapeOfPassLower;
			Math.Rectangle shapePassUpper = item.ShapeOfPassUpper;
			Math.Rectangle shapeOfUpper = item.ShapeOfUpper;
			double depth = item.Depth;
			double widthOfUpper = item.WidthOfUpper;
			double heightOfUpper = item.HeightOfUpper;
			double offsetOfXVector = item.OffsetOfXVector;
			double offsetOfYVector = item.OffsetOfYVector;
			double straightOfLower = item.StraightOfLower;
			double straightOfUpper = item.StraightOfUpper;
			// Each rectangle is transformed separately, and the scalar lengths are scaled for
			// GetDirectionFlag and GetPoints.
			if(!(drawingSurface is null)) {
				shapeOfLower *= drawingSurface.TransformMatrix;
				shapeOfLower *= drawingSurface.TransformScale;
				shapePassLower *= drawingSurface.TransformMatrix;
				shapePassLower *= drawingSurface.TransformScale;
				shapePassUpper *= drawingSurface.TransformMatrix;
				shapePassUpper *= drawingSurface.TransformScale;
				shapeOfUpper *= drawingSurface.TransformMatrix;
				shapeOfUpper *= drawingSurface.TransformScale;
				depth = drawingSurface.TransformScale * depth;
				widthOfUpper = drawingSurface.TransformScale * widthOfUpper;
				heightOfUpper = drawingSurface.TransformScale * heightOfUpper;
				offsetOfXVector = drawingSurface.TransformScale * offsetOfXVector;
				offsetOfYVector = drawingSurface.TransformScale * offsetOfYVector;
				straightOfLower = drawingSurface.TransformScale * straightOfLower;
				straightOfUpper = drawingSurface.TransformScale * straightOfUpper;
			}
			HiddenEntityItem hEItem = new HiddenEntityItem();
			// HiddenLineInEntity is the inverse of HL_NotHiddenInEntity.
			hEItem.HiddenLineInEntity = this.HL_NotHiddenInEntity ? false : true;
			hEItem.Insulation = this.InsulationMesh;
			hEItem.CrossLinePenColor = this.PenColor;
			hEItem.CrossLinePenWidth = this.PenWidth;
			hEItem.CrossLinePenPattern = this.PenPattern;
			// Hidden-line geometry is generated only for a visible, not-yet-processed primitive
			// that takes part in hidden-line removal. Only a show item is used, so no hidden lines
			// are produced here.
			if(!this.NoneShowPart && !this.HideShowPart && !this.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine) {
				ushort dfr = GetDirectionFlag(shapeOfLower, depth, widthOfUpper, heightOfUpper, offsetOfXVector, offsetOfYVector, straightOfLower, straightOfUpper);
				PointArray pA = this.GetPoints(shapeOfLower, depth, widthOfUpper, heightOfUpper, offsetOfXVector, offsetOfYVector, straightOfLower, straightOfUpper);
				HiddenLine dil = new HiddenLine();
				dil.PenColor = this.PenColor;
				dil.PenWidth = this.PenWidth;
				dil.PenPattern = this.PenPattern;
				this.AddDrawItemTo(dil, null, pA, dfr, envelopeData);
				// With any straight section the solid hides lines of itself.
				if(straightOfLower != 0 || straightOfUpper != 0) hEItem.HiddenLineInItem = true;
				hEItem.HiddenLines.Add(dil);
				float f = this.HatchPitch;
				short a = this.HatchStyle;
				HatchStyle hs;
				// Hatch lines become a second HiddenLine with the same face selection as drawing.
				// The lower face here uses corners 0, 1, 2, 3 instead of the reversed order used
				// when drawing.
				if(a != 0 && !((hs = Application.HatchStyles.GetHatchStyle(a, f)) is null)) {
					var dif = new HiddenLine {
						PenColor = this.PenColor,
						PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hs, this.HatchWidth),
						PenPattern = 1
					};
					if(0 != (dfr & 1) && !this.HideShapeOfLower) dif.AddHatch(pA[0], pA[1], pA[2], pA[3], hs);
					if(0 != (dfr & 2) && !this.HideShapeOfUpper) dif.AddHatch(pA[12], pA[13], pA[14], pA[15], hs);
					if(0 != (dfr & 4) && !this.HideShapeOfFront) dif.AddHatch(pA[6], pA[7], pA[11], pA[10], hs);
					if(0 != (dfr & 8) && !this.HideShapeOfBack) dif.AddHatch(pA[4], pA[5], pA[9], pA[8], hs);
					if(0 != (dfr & 16) && !this.HideShapeOfLeft) dif.AddHatch(pA[5], pA[6], pA[10], pA[9], hs);
					if(0 != (dfr & 32) && !this.HideShapeOfRight) dif.AddHatch(pA[7], pA[4], pA[8], pA[11], hs);
					if(0 != (dfr & 64) && !this.HideShapeOfFront) { // 足前面
						if(straightOfLower != 0) {
							dif.AddHatch(pA[2], pA[3], pA[7], pA[6], hs);
						}
						if(straightOfUpper != 0) {
							dif.AddHatch(pA[10], pA[11], pA[15], pA[14], hs);
						}
					}
					if(0 != (dfr & 128) && !this.HideShapeOfBack) { // 足後面
						if(straightOfLower != 0) {
							dif.AddHatch(pA[0], pA[1], pA[5], pA[4], hs);
						}
						if(straightOfUpper != 0) {
							dif.AddHatch(pA[8], pA[9], pA[13], pA[12], hs);
						}
					}
					if(0 != (dfr & 256) && !this.HideShapeOfLeft) { // 足左面
						if(straightOfLower != 0) {
							dif.AddHatch(pA[1], pA[2], pA[6], pA[5], hs);
						}
						if(straightOfUpper != 0) {
							dif.AddHatch(pA[9], pA[10], pA[14], pA[13], hs);
						}
					}
					if(0 != (dfr & 512) && !this.HideShapeOfRight) { // 足右面
						if(straightOfLower != 0) {
							dif.AddHatch(pA[3], pA[0], pA[4], pA[7], hs);
						}
						if(straightOfUpper != 0) {
							dif.AddHatch(pA[11], pA[8], pA[12], pA[15], hs);
						}
					}
					hEItem.HiddenLines.Add(dif);
				}
			}
			// The mesh is always built, even when the line part was skipped, because the flag
			// checks below decide where it is used.
			Math.Mesh m0 = CreateMesh(shapeOfLower, shapePassLower, shapePassUpper, shapeOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, this.HideShapeOfFront, this.HideShapeOfBack, this.HideShapeOfLeft, this.HideShapeOfRight, this.HideEdgeLineOfPassLower, this.HideEdgeLineOfPassUpper, this.ShowEdgeLineOfPassAlways, 0);
			// Back faces are deleted and unused vertices purged before the mesh is shared.
			m0.DeleteBackFace();
			m0.PurgeVertex();
			// The gap mesh is built only when a hide mesh is wanted, gap meshes are not disabled
			// and the entity gap is positive.
			if(!this.HL_NoneHideMesh) {
				hEItem.HideMeshes.Add(m0);
				if(!this.HL_NoneGapHideMesh) {
					float gap = hiddenEntity.Gap;
					if(gap > 0) {
						Math.Mesh m1 = CreateMesh(shapeOfLower, shapePassLower, shapePassUpper, shapeOfUpper, this.HideShapeOfLower, this.HideShapeOfUpper, this.HideShapeOfFront, this.HideShapeOfBack, this.HideShapeOfLeft, this.HideShapeOfRight, this.HideEdgeLineOfPassLower, this.HideEdgeLineOfPassUpper, this.ShowEdgeLineOfPassAlways, gap);
						m1.DeleteBackFace();
						m1.PurgeVertex();
						hEItem.GapHideMeshes.Add(m1);
					}
				}
			}
			// The same m0 instance is added to up to four lists, so any later change to it affects
			// all of them.
			if(!this.HL_NoneCrossLineMesh) {
				hEItem.CrossLineMeshes.Add(m0);
			}
			if(!this.HL_NoneHideMeshInEntity) {
				hEItem.HideMeshesInEntity.Add(m0);
			}
			if(!this.HL_NoneCrossLineMeshInEntity) {
				hEItem.CrossLineMeshesInEntity.Add(m0);
			}
			hiddenEntity.Add(hEItem);
		}

		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface) {
			this.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface, null);
		}

		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings) {
			// Uses untransformed geometry and builds one ShadingItem holding caps, side quads and
			// optional edge lines.
			if(!this.NoneShowPart && !this.HideShowPart) {
				ShadingItem item = new ShadingItem();
				item.Color = this.CGColor;
				item.AlphaType = this.ShadingAlphaType;
				PointArray points = this.GetPoints(this.ShapeOfLower, this.Depth, this.WidthOfUpper, this.HeightOfUpper, this.OffsetOfXVector, this.OffsetOfYVector, this.StraightOfLower, this.StraightOfUpper);

				// Pass-edge hide decisions repeat the rules in AddDrawItemTo so that shaded edge
				// lines match the drawn ones.
				Math.Point xVector = (points[3] - points[2]).UnitVector();
				Math.Point yVector = (points[0] - points[3]).UnitVector();
				double backOffset = Math.Point.Valvavan(points[0] - points[12], yVector);
				double leftOffset = Math.Point.Valvavan(points[2] - points[14], -xVector);
				double frontOffset = Math.Point.Valvavan(points[2] - points[14], -yVector);
				double rightOffset = Math.Point.Valvavan(points[0] - points[12], xVector);

				bool hideLowerBack = this.HideEdgeLineOfPassLower || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(backOffset));
				bool hideLowerLeft = this.HideEdgeLineOfPassLower || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(leftOffset));
				bool hideLowerFront = this.HideEdgeLineOfPassLower || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(frontOffset));
				bool hideLowerRight = this.HideEdgeLineOfPassLower || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(rightOffset));
				bool hideUpperBack = this.HideEdgeLineOfPassUpper || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(backOffset));
				bool hideUpperLeft = this.HideEdgeLineOfPassUpper || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(leftOffset));
				bool hideUpperFront = this.HideEdgeLineOfPassUpper || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(frontOffset));
				bool hideUpperRight = this.HideEdgeLineOfPassUpper || (!this.ShowEdgeLineOfPassAlways && Calc.IsNearZero(rightOffset));

				// 下面
				if(!this.HideShapeOfLower) {
					Math.Point normal = this.ShapeOfLower.Normal;
					normal.Reverse();
					int v = item.VertexCount;
					item.AddVertex(points[3], normal);
					item.AddVertex(points[2], normal);
					item.AddVertex(points[1], normal);
					item.AddVertex(points[0], normal);
					item.AddTriangle((short)v, (short)(v + 1), (short)(v + 2), (short)(v + 3));
					if(createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)) {
						if(!this.HideShapeOfFront) item.AddLine((short)v, (short)(v + 1));
						if(!this.HideShapeOfLeft) item.AddLine((short)(v + 1), (short)(v + 2));
						if(!this.HideShapeOfBack) item.AddLine((short)(v + 2), (short)(v + 3));
						if(!this.HideShapeOfRight) item.AddLine((short)(v + 3), (short)v);
					}
				}

				// 上面
				if(!this.HideShapeOfUpper) {
					Math.Point normal = this.ShapeOfLower.Normal;
					int v = item.VertexCount;
					item.AddVertex(points[12], normal);
					item.AddVertex(points[13], normal);
					item.AddVertex(points[14], normal);
					item.AddVertex(points[15], normal);
					item.AddTriangle((short)v, (short)(v + 1), (short)(v + 2), (short)(v + 3));
					if(createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)) {
						if(!this.HideShapeOfBack) item.AddLine((short)v, (short)(v + 1));
						if(!this.HideShapeOfLeft) item.AddLine((short)(v + 1), (short)(v + 2));
						if(!this.HideShapeOfFront) item.AddLine((short)(v + 2), (short)(v + 3));
						if(!this.HideShapeOfRight) item.AddLine((short)(v + 3), (short)v);
					}
				}

				// Side bands start at ring 0 when a lower straight exists, otherwise at ring 4.
				// They end before ring 12 when an upper straight exists, otherwise before ring 8.
				// Example: both present gives i = 0, 4, 8, which is three quads and 12 vertices
				// per side.
				bool hasLower = this.StraightOfLower != 0, hasUpper = this.StraightOfUpper != 0;
				int first = hasLower ? 0 : 4;
				int last = hasUpper ? 12 : 8;
				// Positions of the pass-edge vertex pairs inside each side's block. Example: with
				// both straights, the lower pass edge starts at baseIndex+4 and the upper at
				// baseIndex+8. With only the upper one, the upper pass edge starts at baseIndex+4.
				int lowerPassOffset = 0, upperPassOffset = 0;
				if(hasLower) {
					lowerPassOffset = 4;
					upperPassOffset = 4;
				}
				if(hasUpper) upperPassOffset += 4;

				// 前面
				if(!this.HideShapeOfFront) {
					int baseIndex = item.VertexCount;
					for(int i = first; i < last; i += 4) {
						int v = baseIndex + (i - first);
						item.AddVertex(points[i + 2], Math.Point.Empty);
						item.AddVertex(points[i + 3], Math.Point.Empty);
						item.AddVertex(points[i + 7], Math.Point.Empty);
						item.AddVertex(points[i + 6], Math.Point.Empty);
						item.AddTriangle((short)v, (short)(v + 1), (short)(v + 2), (short)(v + 3));
						// Front and back add the vertical corner lines for every band. Left and
						// right add only their pass edges, so each vertical is emitted once.
						if(createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)) {
							if(!this.HideShapeOfLeft) item.AddLine((short)v, (short)(v + 3));
							if(!this.HideShapeOfRight) item.AddLine((short)(v + 1), (short)(v + 2));
						}
					}
					// The pass edge is the first two vertices of the quad that starts on that pass
					// ring.
					if(createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)) {
						if(hasLower && !hideLowerFront) item.AddLine((short)(baseIndex + lowerPassOffset), (short)(baseIndex + lowerPassOffset + 1));
						if(hasUpper && !hideUpperFront) item.AddLine((short)(baseIndex + upperPassOffset), (short)(baseIndex + upperPassOffset + 1));
					}
				}

				// 後面
				if(!this.HideShapeOfBack) {
					int baseIndex = item.VertexCount;
					for(int i = first; i < last; i += 4) {
						int v = baseIndex + (i - first);
						item.AddVertex(points[i], Math.Point.Empty);
						item.AddVertex(points[i + 1], Math.Point.Empty);
						item.AddVertex(points[i + 5], Math.Point.Empty);
						item.AddVertex(points[i + 4], Math.Point.Empty);
						item.AddTriangle((short)v, (short)(v + 1), (short)(v + 2), (short)(v + 3));
						if(createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)) {
							if(!this.HideShapeOfLeft) item.AddLine((short)(v + 1), (short)(v + 2));
							if(!this.HideShapeOfRight) item.AddLine((short)v, (short)(v + 3));
						}
					}
					if(createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)) {
						if(hasLower && !hideLowerBack) item.AddLine((short)(baseIndex + lowerPassOffset), (short)(baseIndex + lowerPassOffset + 1));
						if(hasUpper && !hideUpperBack) item.AddLine((short)(baseIndex + upperPassOffset), (short)(baseIndex + upperPassOffset + 1));
					}
				}

				// 左面
				if(!this.HideShapeOfLeft) {
					int baseIndex = item.VertexCount;
					for(int i = first; i < last; i += 4) {
						int v = baseIndex + (i - first);
						item.AddVertex(points[i + 1], Math.Point.Empty);
						item.AddVertex(points[i + 2], Math.Point.Empty);
						item.AddVertex(points[i + 6], Math.Point.Empty);
						item.AddVertex(points[i + 5], Math.Point.Empty);
						item.AddTriangle((short)v, (short)(v + 1), (short)(v + 2), (short)(v + 3));
					}
					if(createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)) {
						if(hasLower && !hideLowerLeft) item.AddLine((short)(baseIndex + lowerPassOffset), (short)(baseIndex + lowerPassOffset + 1));
						if(hasUpper && !hideUpperLeft) item.AddLine((short)(baseIndex + upperPassOffset), (short)(baseIndex + upperPassOffset + 1));
					}
				}

				// 右面
				if(!this.HideShapeOfRight) {
					int baseIndex = item.VertexCount;
					for(int i = first; i < last; i += 4) {
						int v = baseIndex + (i - first);
						item.AddVertex(points[i + 3], Math.Point.Empty);
						item.AddVertex(points[i], Math.Point.Empty);
						item.AddVertex(points[i + 4], Math.Point.Empty);
						item.AddVertex(points[i + 7], Math.Point.Empty);
						item.AddTriangle((short)v, (short)(v + 1), (short)(v + 2), (short)(v + 3));
					}
					if(createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)) {
						if(hasLower && !hideLowerRight) item.AddLine((short)(baseIndex + lowerPassOffset), (short)(baseIndex + lowerPassOffset + 1));
						if(hasUpper && !hideUpperRight) item.AddLine((short)(baseIndex + upperPassOffset), (short)(baseIndex + upperPassOffset + 1));
					}
				}

				// Normals are recalculated after all quads are in place, then the item is added to
				// the entity.
				item.ReCalcNormal(true);
				shadingEntity.Add(item);
			}
		}

		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData) {
			// Returns an empty list when the bounding box lies wholly outside the range.
			PrimitiveList result = new PrimitiveList();
			Box box = this.GetBoundingBox();
			if(explode2DSettings.Range.Contains3D(box) != Math.Rectangle.ContainsRes.Outside) {
				ushort d1 = GetDirectionFlag(this.ShapeOfLower, this.Depth, this.WidthOfUpper, this.HeightOfUpper, this.OffsetOfXVector, this.OffsetOfYVector, this.StraightOfLower, this.StraightOfUpper);
				PointArray pa1 = this.GetPoints(this.ShapeOfLower, this.Depth, this.WidthOfUpper, this.HeightOfUpper, this.OffsetOfXVector, this.OffsetOfYVector, this.StraightOfLower, this.StraightOfUpper);
				// Lines and hatching are produced only for a visible primitive when not painting
				// only, and only before hidden-line processing unless it opts out.
				if(!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine)) {
					var lines = new PrimitiveCreator {
						PenColor = this.PenColor,
						PenWidth = this.PenWidth,
						PenPattern = this.PenPattern
					};
					// The edge selection of AddDrawItemTo collects lines into a PrimitiveCreator,
					// whose primitives are exploded in turn.
					this.AddDrawItemTo(lines, null, pa1, d1, envelopeData);
					// Each generated primitive inherits HL_NoneHiddenLine and is exploded with a
					// null envelope, so only this call's envelope sees the edges.
					foreach(Primitive primitive in lines.List) {
						primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
						result.AddRange(primitive.Explode2D(explode2DSettings, null));
					}
					short a = this.HatchStyle;
					if(a != 0) {
						float f = this.HatchPitch;
						HatchStyle hs = Application.HatchStyles.GetHatchStyle(a, f);
						if(!(hs is null)) {
							var hatch = new PrimitiveCreator {
								PenColor = this.PenColor,
								PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hs, this.HatchWidth),
								PenPattern = 1
							};
							if(0 != (d1 & 1) && !this.HideShapeOfLower) hatch.AddHatch(pa1[3], pa1[2], pa1[1], pa1[0], hs);
							if(0 != (d1 & 2) && !this.HideShapeOfUpper) hatch.AddHatch(pa1[12], pa1[13], pa1[14], pa1[15], hs);
							if(0 != (d1 & 4) && !this.HideShapeOfFront) hatch.AddHatch(pa1[6], pa1[7], pa1[11], pa1[10], hs);
							if(0 != (d1 & 8) && !this.HideShapeOfBack) hatch.AddHatch(pa1[4], pa1[5], pa1[9], pa1[8], hs);
							if(0 != (d1 & 16) && !this.HideShapeOfLeft) hatch.AddHatch(pa1[5], pa1[6], pa1[10], pa1[9], hs);
							if(0 != (d1 & 32) && !this.HideShapeOfRight) hatch.AddHatch(pa1[7], pa1[4], pa1[8], pa1[11], hs);
							if(0 != (d1 & 64) && !this.HideShapeOfFront) { // 足前面
								if(this.StraightOfLower != 0) hatch.AddHatch(pa1[2], pa1[3], pa1[7], pa1[6], hs);
								if(this.StraightOfUpper != 0) hatch.AddHatch(pa1[10], pa1[11], pa1[15], pa1[14], hs);
							}
							if(0 != (d1 & 128) && !this.HideShapeOfBack) { // 足後面
								if(this.StraightOfLower != 0) hatch.AddHatch(pa1[0], pa1[1], pa1[5], pa1[4], hs);
								if(this.StraightOfUpper != 0) hatch.AddHatch(pa1[8], pa1[9], pa1[13], pa1[12], hs);
							}
							if(0 != (d1 & 256) && !this.HideShapeOfLeft) { // 足左面
								if(this.StraightOfLower != 0) hatch.AddHatch(pa1[1], pa1[2], pa1[6], pa1[5], hs);
								if(this.StraightOfUpper != 0) hatch.AddHatch(pa1[9], pa1[10], pa1[14], pa1[13], hs);
							}
							if(0 != (d1 & 512) && !this.HideShapeOfRight) { // 足右面
								if(this.StraightOfLower != 0) hatch.AddHatch(pa1[3], pa1[0], pa1[4], pa1[7], hs);
								if(this.StraightOfUpper != 0) hatch.AddHatch(pa1[11], pa1[8], pa1[12], pa1[15], hs);
							}
							foreach(Primitive primitive in hatch.List) {
								primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
								result.AddRange(primitive.Explode2D(explode2DSettings, null));
							}
						}
					}
				}
				// Paint is emitted when ShowPaint is set and either painting is allowed or
				// AlwaysPaint overrides it. In PaintOnly mode, primitives with AlwaysPaint are
				// excluded.
				if(this.ShowPaint && (!explode2DSettings.NonePaint || this.AlwaysPaint) && (!explode2DSettings.PaintOnly || !this.AlwaysPaint)) {
					var paint = new PrimitiveCreator {
						PenColor = this.PenColor,
						AlphaPaint = this.AlphaPaint,
						AlwaysPaint = this.AlwaysPaint
					};
					if(0 != (d1 & 1) && !this.HideShapeOfLower) paint.AddPaint(pa1[3], pa1[2], pa1[1], pa1[0]);
					if(0 != (d1 & 2) && !this.HideShapeOfUpper) paint.AddPaint(pa1[12], pa1[13], pa1[14], pa1[15]);
					if(0 != (d1 & 4) && !this.HideShapeOfFront) paint.AddPaint(pa1[6], pa1[7], pa1[11], pa1[10]);
					if(0 != (d1 & 8) && !this.HideShapeOfBack) paint.AddPaint(pa1[4], pa1[5], pa1[9], pa1[8]);
					if(0 != (d1 & 16) && !this.HideShapeOfLeft) paint.AddPaint(pa1[5], pa1[6], pa1[10], pa1[9]);
					if(0 != (d1 & 32) && !this.HideShapeOfRight) paint.AddPaint(pa1[7], pa1[4], pa1[8], pa1[11]);
					if(0 != (d1 & 64) && !this.HideShapeOfFront) { // 足前面
						if(this.StraightOfLower != 0) paint.AddPaint(pa1[2], pa1[3], pa1[7], pa1[6]);
						if(this.StraightOfUpper != 0) paint.AddPaint(pa1[10], pa1[11], pa1[15], pa1[14]);
					}
					if(0 != (d1 & 128) && !this.HideShapeOfBack) { // 足後面
						if(this.StraightOfLower != 0) paint.AddPaint(pa1[0], pa1[1], pa1[5], pa1[4]);
						if(this.StraightOfUpper != 0) paint.AddPaint(pa1[8], pa1[9], pa1[13], pa1[12]);
					}
					if(0 != (d1 & 256) && !this.HideShapeOfLeft) { // 足左面
						if(this.StraightOfLower != 0) paint.AddPaint(pa1[1], pa1[2], pa1[6], pa1[5]);
						if(this.StraightOfUpper != 0) paint.AddPaint(pa1[9], pa1[10], pa1[14], pa1[13]);
					}
					if(0 != (d1 & 512) && !this.HideShapeOfRight) { // 足右面
						if(this.StraightOfLower != 0) paint.AddPaint(pa1[3], pa1[0], pa1[4], pa1[7]);
						if(this.StraightOfUpper != 0) paint.AddPaint(pa1[11], pa1[8], pa1[12], pa1[15]);
					}
					foreach(Primitive primitive in paint.List) {
						result.AddRange(primitive.Explode2D(explode2DSettings, null));
					}
				}
			}
			return result;
		}

		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface) {
			// Registers snap points and lines in world coordinates: centers, corners and edge
			// midpoints of each ring, midpoints between matching base and top corners, and the
			// vertical and ring edge lines. Pass rings are included only when their straight value
			// is nonzero.
			searchPoints.AddPrimitivePoint(this.ShapeOfLower.Center, drawingSurface);

			for(int i = 0; i < 4; i++) {
				Math.Point p = this.ShapeOfLower.get_Edge(i);
				searchPoints.AddPrimitivePoint(p, drawingSurface);
			}

			for(int i = 0; i < 4; i++) {
				Math.Point p = this.ShapeOfLower.get_EdgeLine(i).Middle;
				searchPoints.AddPrimitivePoint(p, drawingSurface);
			}

			if(0 != this.StraightOfLower) {
				for(int i = 0; i < 4; i++) {
					Math.Point p = this.ShapeOfPassLower.get_Edge(i);
					searchPoints.AddPrimitivePoint(p, drawingSurface);
				}

				for(int i = 0; i < 4; i++) {
					Math.Point p = this.ShapeOfPassLower.get_EdgeLine(i).Middle;
					searchPoints.AddPrimitivePoint(p, drawingSurface);
				}
			}

			if(0 != this.StraightOfUpper) {
				for(int i = 0; i < 4; i++) {
					Math.Point p = this.ShapeOfPassUpper.get_Edge(i);
					searchPoints.AddPrimitivePoint(p, drawingSurface);
				}

				for(int i = 0; i < 4; i++) {
					Math.Point p = this.ShapeOfPassUpper.get_EdgeLine(i).Middle;
					searchPoints.AddPrimitivePoint(p, drawingSurface);
				}
			}

			searchPoints.AddPrimitivePoint(this.ShapeOfUpper.Center, drawingSurface);

			for(int i = 0; i < 4; i++) {
				Math.Point p = this.ShapeOfUpper.get_Edge(i);
				searchPoints.AddPrimitivePoint(p, drawingSurface);
			}

			for(int i = 0; i < 4; i++) {
				Math.Point p = this.ShapeOfUpper.get_EdgeLine(i).Middle;
				searchPoints.AddPrimitivePoint(p, drawingSurface);
			}

			{
				// Midpoints between the base and ShapeOfUpper ignore the pass rings, so they lie
				// on the direct base-to-top lines.
				Math.Point p = (this.ShapeOfLower.Center + this.ShapeOfUpper.Center) * 0.5;
				searchPoints.AddPrimitivePoint(p, drawingSurface);

				for(int i = 0; i < 4; i++) {
					Math.Point p1 = this.ShapeOfLower.get_Edge(i);
					Math.Point p2 = this.ShapeOfUpper.get_Edge(i);
					Math.Point p3 = (p1 + p2) * 0.5;
					searchPoints.AddPrimitivePoint(p3, drawingSurface);
				}
			}

			if(0 != this.StraightOfLower) {
				for(int i = 0; i < 4; i++) {
					Math.Point p1 = this.ShapeOfLower.get_Edge(i);
					Math.Point p2 = this.ShapeOfPassLower.get_Edge(i);
					searchPoints.AddPrimitiveLine(p1, p2, drawingSurface);
				}
			}

			// Slanted ridges run between the pass rings, which equal the end rectangles when a
			// straight value is 0, so these lines are always added.
			for(int i = 0; i < 4; i++) {
				Math.Point p1 = this.ShapeOfPassLower.get_Edge(i);
				Math.Point p2 = this.ShapeOfPassUpper.get_Edge(i);
				searchPoints.AddPrimitiveLine(p1, p2, drawingSurface);
			}

			if(0 != this.StraightOfUpper) {
				for(int i = 0; i < 4; i++) {
					Math.Point p1 = this.ShapeOfPassUpper.get_Edge(i);
					Math.Point p2 = this.ShapeOfUpper.get_Edge(i);
					searchPoints.AddPrimitiveLine(p1, p2, drawingSurface);
				}
			}

			for(int i = 0; i < 4; i++) {
				Math.Line l = this.ShapeOfLower.get_EdgeLine(i);
				searchPoints.AddPrimitiveLine(l, drawingSurface);
			}

			if(0 != this.StraightOfLower) {
				for(int i = 0; i < 4; i++) {
					Math.Line l = this.ShapeOfPassLower.get_EdgeLine(i);
					searchPoints.AddPrimitiveLine(l, drawingSurface);
				}
			}

			if(0 != this.StraightOfUpper) {
				for(int i = 0; i < 4; i++) {
					Math.Line l = this.ShapeOfPassUpper.get_EdgeLine(i);
					searchPoints.AddPrimitiveLine(l, drawingSurface);
				}
			}

			for(int i = 0; i < 4; i++) {
				Math.Line l = this.ShapeOfUpper.get_EdgeLine(i);
				searchPoints.AddPrimitiveLine(l, drawingSurface);
			}
		}

		public override void CheckEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData) {
			// Runs the shown-edge selection only to feed envelopeData. The GdiItem built here is
			// discarded afterwards.
			Math.Rectangle s = this.ShapeOfLower;
			double depth = this.Depth;
			double widthOfUpper = this.WidthOfUpper;
			double heightOfUpper = this.HeightOfUpper;
			double offsetOfXVector = this.OffsetOfXVector;
			double offsetOfYVector = this.OffsetOfYVector;
			double straightOfLower = this.StraightOfLower;
			double straightOfUpper = this.StraightOfUpper;
			if(!(drawingSurface is null)) {
				s *= drawingSurface.TransformMatrix;
				s *= drawingSurface.TransformScale;
				depth = drawingSurface.TransformScale * depth;
				widthOfUpper = drawingSurface.TransformScale * widthOfUpper;
				heightOfUpper = drawingSurface.TransformScale * heightOfUpper;
				offsetOfXVector = drawingSurface.TransformScale * offsetOfXVector;
				offsetOfYVector = drawingSurface.TransformScale * offsetOfYVector;
				straightOfLower = drawingSurface.TransformScale * straightOfLower;
				straightOfUpper = drawingSurface.TransformScale * straightOfUpper;
			}
			ushort d1 = GetDirectionFlag(s, depth, widthOfUpper, heightOfUpper, offsetOfXVector, offsetOfYVector, straightOfLower, straightOfUpper);
			PointArray pa1 = this.GetPoints(s, depth, widthOfUpper, heightOfUpper, offsetOfXVector, offsetOfYVector, straightOfLower, straightOfUpper);
			var d2 = new GdiItem() {
				Hide = this.HideShowPart,
				PenColor = this.PenColor,
				PenWidth = this.PenWidth,
				PenPattern = this.PenPattern
			};
			this.AddDrawItemTo(d2, null, pa1, d1, envelopeData);
		}

		public override void Move(Math.Point vector) {
			// Only the base is moved. The upper and pass rectangles follow because they are
			// derived from it.
			this.ShapeOfLower.Move(vector);
		}

		public override void Rotate(Matrix mat) {
			this.ShapeOfLower.Rotate(mat);
		}

		public override void Scale(double scale) {
			// Every length scales by the same factor so the proportions hold. Direction vectors
			// live in the rectangle and are left to its own Scale.
			this.ShapeOfLower.Scale(scale);
			this.WidthOfUpper *= scale;
			this.HeightOfUpper *= scale;
			this.OffsetOfXVector *= scale;
			this.OffsetOfYVector *= scale;
			this.StraightOfLower *= scale;
			this.StraightOfUpper *= scale;
			this.Depth *= scale;
		}

		public override void Reverse(bool x, bool y, bool z) {
			this.ShapeOfLower.Reverse(x, y, z);
			// b ends true only for an odd number of mirrored axes: x alone gives true, while x and
			// y give false. An odd mirror flips the handedness, so the Y offset is negated and
			// front and back hide flags are exchanged.
			bool b = false;
			if(x) b = true;
			if(y) b = !b;
			if(z) b = !b;
			if(b) {
				this.OffsetOfYVector *= -1;
				bool work = this.HideShapeOfFront;
				this.HideShapeOfFront = this.HideShapeOfBack;
				this.HideShapeOfBack = work;
			}
		}

		public override Box GetBoundingBox() {
			Math.Point p;
			PointArray sortX, sortY, sortZ;
			// Corners are mapped into a frame built from the base normal and vector, so the box
			// aligns with the solid instead of the world axes.
			Matrix mat = Matrix.ToPlane(this.ShapeOfLower.Normal, this.ShapeOfLower.Vector);
			sortX = new PointArray();
			sortY = new PointArray();
			sortZ = new PointArray();
			for(int i = 0; i < 4; i++) {
				p = this.ShapeOfLower.get_Edge(i) * mat;
				sortX.AddXSort(p);
				sortY.AddYSort(p);
				sortZ.AddZSort(p);
				p = this.ShapeOfUpper.get_Edge(i) * mat;
				sortX.AddXSort(p);
				sortY.AddYSort(p);
				sortZ.AddZSort(p);
			}
			Box box;
			box = new Box();
			box.Normal = this.ShapeOfLower.Normal;
			box.Vector = this.ShapeOfLower.Vector;
			// Each extent is the absolute difference between the first and last sorted coordinate
			// over the eight base and top corners.
			box.Width = System.Math.Abs(sortX[0].X - sortX[sortX.Count - 1].X);
			box.Height = System.Math.Abs(sortY[0].Y - sortY[sortY.Count - 1].Y);
			box.Depth = System.Math.Abs(sortZ[0].Z - sortZ[sortZ.Count - 1].Z);
			// 直方体の中心を求める。
			box.Center = this.ShapeOfLower.get_Edge(3);
			Math.Point p1 = box.Center * mat;
			p = this.ShapeOfLower.Normal * (sortZ[0].Z - p1.Z);
			box.Center += p;
			p = this.ShapeOfLower.Vector * ((sortX[0].X - p1.X) * 0.5);
			box.Center += p;
			p = this.ShapeOfLower.Vector * ((sortX[sortX.Count - 1].X - p1.X) * 0.5);
			box.Center += p;
			p = this.ShapeOfLower.YVector * ((sortY[0].Y - p1.Y) * 0.5);
			box.Center += p;
			p = this.ShapeOfLower.YVector * ((sortY[sortY.Count - 1].Y - p1.Y) * 0.5);
			box.Center += p;
			return box;
		}

		public Box GetBeamBox() {
			// Derives a box from the bounding box through GetSameBoxforBeamCase with the world Z
			// vector.
			Box work1ret = this.GetBoundingBox();
			Math.Point p = Math.Point.ZVector;
			Box ret = work1ret.GetSameBoxforBeamCase(p);
			GC.KeepAlive(this);
			return ret;
		}

		public override void GetParameter(string targetName, SettingsProvider parameter) {
			// Exposes the same fields as Write under targetName-prefixed keys, with the base
			// rectangle split into Center, Normal, Vector, Width and Height.
			parameter.SetValue(targetName + "PenColor", this.PenColor);
			parameter.SetValue(targetName + "PenWidth", this.PenWidth);
			parameter.SetValue(targetName + "PenPattern", this.PenPattern);
			parameter.SetValue(targetName + "HatchStyle", this.HatchStyle);
			parameter.SetValue(targetName + "HatchPitch", this.HatchPitch);
			parameter.SetValue(targetName + "HatchWidth", this.HatchWidth);
			parameter.SetValue(targetName + "CGColor", this.CGColor);
			parameter.SetValue(targetName + "HideShapeOfLower", this.HideShapeOfLower);
			parameter.SetValue(targetName + "HideShapeOfUpper", this.HideShapeOfUpper);
			parameter.SetValue(targetName + "HideShapeOfFront", this.HideShapeOfFront);
			parameter.SetValue(targetName + "HideShapeOfBack", this.HideShapeOfBack);
			parameter.SetValue(targetName + "HideShapeOfLeft", this.HideShapeOfLeft);
			parameter.SetValue(targetName + "HideShapeOfRight", this.HideShapeOfRight);
			parameter.SetValue(targetName + "HideEdgeLineOfPassLower", this.HideEdgeLineOfPassLower);
			parameter.SetValue(targetName + "HideEdgeLineOfPassUpper", this.HideEdgeLineOfPassUpper);
			parameter.SetValue(targetName + "ShowEdgeLineOfPassAlways", this.ShowEdgeLineOfPassAlways);
			parameter.SetValue(targetName + "Center", this.ShapeOfLower.Center);
			parameter.SetValue(targetName + "Normal", this.ShapeOfLower.Normal);
			parameter.SetValue(targetName + "Vector", this.ShapeOfLower.Vector);
			double d1 = this.ShapeOfLower.Width;
			parameter.SetValue(targetName + "Width", d1);
			double d2 = this.ShapeOfLower.Height;
			parameter.SetValue(targetName + "Height", d2);
			double d3 = this.WidthOfUpper;
			parameter.SetValue(targetName + "WidthOfUpper", d3);
			double d4 = this.HeightOfUpper;
			parameter.SetValue(targetName + "HeightOfUpper", d4);
			double d5 = this.OffsetOfXVector;
			parameter.SetValue(targetName + "OffsetOfXVector", d5);
			double d6 = this.OffsetOfYVector;
			parameter.SetValue(targetName + "OffsetOfYVector", d6);
			double d7 = this.Depth;
			parameter.SetValue(targetName + "Depth", d7);
			double d8 = this.StraightOfLower;
			parameter.SetValue(targetName + "StraightOfLower", d8);
			double d = this.StraightOfUpper;
			parameter.SetValue(targetName + "StraightOfUpper", d);
		}

		public override void SetParameter(string targetName, SettingsProvider parameter) {
			// Mirror of GetParameter. The rectangle parts are written through ref into
			// ShapeOfLower.
			parameter.GetValue(targetName + "PenColor", ref this.PenColor);
			parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
			parameter.GetValue(targetName + "CGColor", ref this.CGColor);
			parameter.GetValue(targetName + "HideShapeOfLower", ref this.HideShapeOfLower);
			parameter.GetValue(targetName + "HideShapeOfUpper", ref this.HideShapeOfUpper);
			parameter.GetValue(targetName + "HideShapeOfFront", ref this.HideShapeOfFront);
			parameter.GetValue(targetName + "HideShapeOfBack", ref this.HideShapeOfBack);
			parameter.GetValue(targetName + "HideShapeOfLeft", ref this.HideShapeOfLeft);
			parameter.GetValue(targetName + "HideShapeOfRight", ref this.HideShapeOfRight);
			parameter.GetValue(targetName + "HideEdgeLineOfPassLower", ref this.HideEdgeLineOfPassLower);
			parameter.GetValue(targetName + "HideEdgeLineOfPassUpper", ref this.HideEdgeLineOfPassUpper);
			parameter.GetValue(targetName + "ShowEdgeLineOfPassAlways", ref this.ShowEdgeLineOfPassAlways);
			parameter.GetValue(targetName + "Center", ref this.ShapeOfLower.Center);
			parameter.GetValue(targetName + "Normal", ref this.ShapeOfLower.Normal);
			parameter.GetValue(targetName + "Vector", ref this.ShapeOfLower.Vector);
			parameter.GetValue(targetName + "Width", ref this.ShapeOfLower.Width);
			parameter.GetValue(targetName + "Height", ref this.ShapeOfLower.Height);
			parameter.GetValue(targetName + "WidthOfUpper", ref this.WidthOfUpper);
			parameter.GetValue(targetName + "HeightOfUpper", ref this.HeightOfUpper);
			parameter.GetValue(targetName + "OffsetOfXVector", ref this.OffsetOfXVector);
			parameter.GetValue(targetName + "OffsetOfYVector", ref this.OffsetOfYVector);
			parameter.GetValue(targetName + "Depth", ref this.Depth);
			parameter.GetValue(targetName + "StraightOfLower", ref this.StraightOfLower);
			parameter.GetValue(targetName + "StraightOfUpper", ref this.StraightOfUpper);
		}

		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter) {
			// Only the base center is exposed as a parametric point.
			parameter.SetValue(targetName + "Center", this.ShapeOfLower.Center);
		}

		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter) {
			Math.Point[] vectors = new Math.Point[3];
			vectors[0] = this.ShapeOfLower.Vector;
			vectors[1] = this.ShapeOfLower.YVector;
			vectors[2] = this.ShapeOfLower.Normal;
			// Picks the local axis (Vector, YVector, Normal) closest to the requested axis and
			// exposes the three lengths measured along it: widths and X offset, heights and Y
			// offset, or depth and straights.
			ParameterAxis nearAxisIndex = GetNearAxis(axis, vectorBaseAxis, vectors);
			switch(nearAxisIndex) {
				case ParameterAxis.X: {
					double d1 = this.ShapeOfLower.Width;
					parameter.SetValue(targetName + "Width", d1);
					double d2 = this.WidthOfUpper;
					parameter.SetValue(targetName + "WidthOfUpper", d2);
					double d = this.OffsetOfXVector;
					parameter.SetValue(targetName + "OffsetOfXVector", d);
					break;
				}
				case ParameterAxis.Y: {
					double d1 = this.ShapeOfLower.Height;
					parameter.SetValue(targetName + "Height", d1);
					double d2 = this.HeightOfUpper;
					parameter.SetValue(targetName + "HeightOfUpper", d2);
					double d = this.OffsetOfYVector;
					parameter.SetValue(targetName + "OffsetOfYVector", d);
					break;
				}
				case ParameterAxis.Z: {
					double d1 = this.Depth;
					parameter.SetValue(targetName + "Depth", d1);
					double d2 = this.StraightOfLower;
					parameter.SetValue(targetName + "StraightOfLower", d2);
					double d = this.StraightOfUpper;
					parameter.SetValue(targetName + "StraightOfUpper", d);
					break;
				}
				default:
				return;
			}
			return;
		}

		// MATERIAL関連
		public override short GetPenColor() { return this.PenColor; }
		public override short GetPenWidth() { return this.PenWidth; }
		public override short GetPenPattern() { return this.PenPattern; }
		public override short GetHatchStyle() { return this.HatchStyle; }
		public override float GetHatchPitch() { return this.HatchPitch; }
		public override short GetHatchWidth() { return this.HatchWidth; }
		public override uint GetCGColor() { return this.CGColor; }
		/// <summary>
		/// The setters store the value as given, with no validation.
		/// </summary>
		public override void SetPenColor(short penColor) { this.PenColor = penColor; }
		public override void SetPenWidth(short penWidth) { this.PenWidth = penWidth; }
		public override void SetPenPattern(short penPattern) { this.PenPattern = penPattern; }
		public override void SetHatchStyle(short hatchStyle) { this.HatchStyle = hatchStyle; }
		public override void SetHatchPitch(float hatchPitch) { this.HatchPitch = hatchPitch; }
		public override void SetHatchWidth(short hatchWidth) { this.HatchWidth = hatchWidth; }
		public override void SetCGColor(uint cgColor) { this.CGColor = cgColor; }

		public override bool IsIfcSweptShape() {
			// Exact comparisons: true only when the top matches the base size and has no offset,
			// so the solid is a straight prism.
			if(this.HeightOfUpper == this.ShapeOfLower.Height && this.WidthOfUpper == this.ShapeOfLower.Width && 0.0 == this.OffsetOfXVector && 0.0 == this.OffsetOfYVector) return true;
			return false;
		}
		public override bool IsIfcSurfaceModelShape() {
			// Any base, top or depth dimension under 0.1 makes this true.
			if(this.ShapeOfLower.Width < 0.1 || this.ShapeOfLower.Height < 0.1 || this.WidthOfUpper < 0.1 || this.HeightOfUpper < 0.1 || this.Depth < 0.1) return true;
			else return false;
		}

		public override Math.Point GetBasePoint() {
			return this.ShapeOfLower.Center;
		}

		public override bool IsNear(Primitive primitive, double epsilon) {
			// Only CubeLean instances can match. Pens, hatches and hide flags are not compared,
			// only geometry within epsilon.
			if(!(primitive is CubeLean t)) {
				return false;
			}
			// The base rectangle plus the seven scalars fully determine every derived rectangle,
			// so checking these covers the whole shape.
			if(!this.ShapeOfLower.IsNear(t.ShapeOfLower, epsilon)) return false;
			if(!Calc.IsNearValue(this.HeightOfUpper, t.HeightOfUpper, epsilon)) return false;
			if(!Calc.IsNearValue(this.WidthOfUpper, t.WidthOfUpper, epsilon)) return false;
			if(!Calc.IsNearValue(this.Depth, t.Depth, epsilon)) return false;
			if(!Calc.IsNearValue(this.OffsetOfXVector, t.OffsetOfXVector, epsilon)) return false;
			if(!Calc.IsNearValue(this.OffsetOfYVector, t.OffsetOfYVector, epsilon)) return false;
			if(!Calc.IsNearValue(this.StraightOfLower, t.StraightOfLower, epsilon)) return false;
			if(!Calc.IsNearValue(this.StraightOfUpper, t.StraightOfUpper, epsilon)) return false;
			return true;
		}
	}
}
