/*
 * Models a solid cylinder as a lower circle (center, normal, in-plane vector, radius) extruded by
 * Depth along that circle's normal, and turns it into each output the primitive framework asks
 * for. AddDrawItemTo chooses the outline edges from the normal's orientation: full circles, half
 * arcs or straight lines, plus two side lines. GetPaintAre builds the matching fill outline.
 * Drawing and 2D explode use both of these, and hidden-line output uses the first. The hidden-line
 * and shading meshes divide the same circle into a ring and lay out vertices as lower ring, upper
 * ring, then the two cap centres. HideShapeOfLower and HideShapeOfUpper decide at each step
 * whether a cap goes to visible output, hidden output, fills and mesh edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System.Drawing;

using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;
using Box = ValleLia.Math.Box;
using Circle = ValleLia.Math.Circle;
using Rectangle = ValleLia.Math.Rectangle;
using Image = System.Drawing.Image;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Serializable cylinder primitive whose geometry lives entirely in ShapeOfLower plus the
	/// scalar Depth; the upper cap is always derived, never stored.
	/// </summary>
	[Serializable]
	public class Cylinder : Primitive
	{
		/// <summary>
		/// When non-null, AddShadingItemsToShadingEntity emits a textured cylinder instead of a
		/// coloured mesh. Copy assigns the same Image instance to the target rather than creating a
		/// new image.
		/// </summary>
		public System.Drawing.Image Bitmap = null;

		/// <summary>
		/// Index into Application.Colors; Read looks it up to derive CGColor when that key is
		/// absent, and every outline, hatch and fill item takes it as its pen colour.
		/// </summary>
		public short PenColor = 0;
		public short PenWidth = 0;
		public short PenPattern = 0;

		/// <summary>
		/// Zero means no hatch. Any other value is resolved together with HatchPitch through
		/// Application.HatchStyles.GetHatchStyle, and HatchWidth becomes a pen width via
		/// GetDrawingHatchPenWidth.
		/// </summary>
		public short HatchStyle = 0;
		public float HatchPitch = 0.0f;
		public short HatchWidth = 0;
		/// <summary>
		/// Colour of the non-textured shading mesh; Read falls back to the ARGB of the PenColor
		/// palette entry, or 0 if that index is not enabled.
		/// </summary>
		public uint CGColor = 0;

		/// <summary>
		/// True sends that cap's edges to the hidden item instead of the visible one, clears its
		/// edge flag in the meshes and drops it from the shading caps.
		/// </summary>
		public bool HideShapeOfLower = false;
		public bool HideShapeOfUpper = false;

		/// <summary>
		/// Length of the extrusion along ShapeOfLower.Normal. Scale multiplies it, while Move,
		/// Rotate and Reverse leave it unchanged.
		/// </summary>
		public double Depth = 0;

		/// <summary>
		/// The only positional state; Move, Rotate, Scale and Reverse all act on this circle.
		/// </summary>
		public Math.Circle ShapeOfLower = new Math.Circle();


		/// <summary>
		///		上辺の円
		/// </summary>
		public Math.Circle ShapeOfUpper
		{
			// Offsets the lower circle's centre by Normal * Depth and keeps its radius, normal and
			// vector. Example: centre (0,0,0), normal (0,0,1), Depth 50 gives an upper centre at
			// (0,0,50).
			get
			{
				Math.Circle circle = ShapeOfLower;
				circle.Center += ShapeOfLower.Normal * Depth;
				GC.KeepAlive( this );
				return circle;
			}
		}


		/// <summary>
		/// Always false, so the framework treats the cylinder as a 3D solid.
		/// </summary>
		public override Boolean Is2D
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		///		下辺、上辺、内側の円筒面をアイテムに登録します。
		/// </summary>
		/// <param name="showItem">上辺と下辺を表示状態で登録するアイテムです。</param>
		/// <param name="hideItem">下辺を表示状態で、上辺を非表示で登録するアイテムです。</param>
		/// <param name="shapeOfLower">下辺の円パラメータです。</param>
		/// <param name="depth">厚みです。</param>
		/// <param name="simple">正常に円描画できない場合に簡易的に線描画します。(True 簡易は線描画，False 円描画)</param>
		private void AddDrawItemTo( IAddDrawItem showItem, IAddDrawItem hideItem, Math.Circle shapeOfLower, double depth, bool simple )
		{
			// Three cases follow from the normal. When IsNearXY holds, only one cap circle is
			// emitted: the lower one if Z < 0, otherwise the upper one. When Z is near zero, both
			// caps show as straight segments (simple) or half arcs. Otherwise one cap is drawn
			// whole and the other is split into a visible half and a hidden half. A cap goes to
			// showItem unless its Hide flag routes it to hideItem, and a null item simply receives
			// nothing.
			if( shapeOfLower.Normal.IsNearXY() )
			{
				if( shapeOfLower.Normal.Z < 0 )
				{
					if( HideShapeOfLower == false )
					{
						if( showItem != null ) showItem.AddCircle( shapeOfLower );
					}
					else
					{
						if( hideItem != null ) hideItem.AddCircle( shapeOfLower );
					}
				}
				else
				{
					// Moves this method's circle parameter up to the upper cap before it is added.
					shapeOfLower.Center += shapeOfLower.Normal * depth;

					if( HideShapeOfUpper == false )
					{
						if( showItem != null ) showItem.AddCircle( shapeOfLower );
					}
					else
					{
						if( hideItem != null ) hideItem.AddCircle( shapeOfLower );
					}
				}
			}
			else
			{
				// The side lines run from centre ± Vector * Radius to the same points shifted by
				// Normal * depth. Example: if Vertical() gives (1,0,0) with radius 10 and a depth
				// vector of (0,30,0), the bottoms are (10,0,0) and (-10,0,0) and the tops are
				// (10,30,0) and (-10,30,0).
				shapeOfLower.Vector = shapeOfLower.Normal.Vertical();

				Math.Point vect = shapeOfLower.Vector * shapeOfLower.Radius;

				Math.Point depthVector = shapeOfLower.Normal * depth;

				Math.Point leftPoint = shapeOfLower.Center + vect;
				Math.Point rightPoint = shapeOfLower.Center - vect;

				Math.Point leftTop = leftPoint + depthVector;
				Math.Point rightTop = rightPoint + depthVector;

				// The two side lines only ever go to showItem; hideItem never receives them.
				if( showItem != null )
				{
					showItem.AddLine( leftPoint, leftTop );
					showItem.AddLine( rightPoint, rightTop );
				}

				// With Z near zero, each cap is seen edge-on, so it is drawn either as the chord
				// leftPoint–rightPoint or as the half arc starting at 180° and sweeping 180°.
				if( Calc.IsNearZero( shapeOfLower.Normal.Z ) )
				{
					if( simple )
					{
						if( HideShapeOfLower == false )
						{
							if( showItem != null ) showItem.AddLine( leftPoint, rightPoint );
						}
						else
						{
							if( hideItem != null ) hideItem.AddLine( leftPoint, rightPoint );
						}

						if( HideShapeOfUpper == false )
						{
							if( showItem != null ) showItem.AddLine( leftTop, rightTop );
						}
						else
						{
							if( hideItem != null ) hideItem.AddLine( leftTop, rightTop );
						}
					}
					else
					{
						Math.Arc arc = new Math.Arc();
						arc.Center = shapeOfLower.Center;
						arc.Normal = shapeOfLower.Normal;
						arc.Vector = shapeOfLower.Vector;
						arc.Radius = shapeOfLower.Radius;
						arc.StartAngle = 180;
						arc.SweepAngle = 180;

						if( HideShapeOfLower == false )
						{
							if( showItem != null ) showItem.AddArc( arc );
						}
						else
						{
							if( hideItem != null ) hideItem.AddArc( arc );
						}

						// Shifting the same arc by depthVector reuses the lower half arc as the
						// upper one.
						arc.Center += depthVector;

						if( HideShapeOfUpper == false )
						{
							if( showItem != null ) showItem.AddArc( arc );
						}
						else
						{
							if( hideItem != null ) hideItem.AddArc( arc );
						}
					}
				}
				else
				{
					// Tilted case: the half arc that starts at 180° and sweeps 180° is shared by
					// both caps' split drawing below.
					Math.Arc arc = new Math.Arc();
					arc.Center = shapeOfLower.Center;
					arc.Normal = shapeOfLower.Normal;
					arc.Vector = shapeOfLower.Vector;
					arc.Radius = shapeOfLower.Radius;
					arc.StartAngle = 180;
					arc.SweepAngle = 180;

					// With Z < 0 the lower cap is drawn whole and the upper cap is split; the else
					// branch mirrors this for Z > 0.
					if( shapeOfLower.Normal.Z < 0 )
					{
						if( HideShapeOfLower == false )
						{
							if( showItem != null ) showItem.AddCircle( shapeOfLower );
						}
						else
						{
							if( hideItem != null ) hideItem.AddCircle( shapeOfLower );
						}

						if( HideShapeOfUpper == false )
						{
							arc.Center += depthVector;

							if( showItem != null ) showItem.AddArc( arc );

							// Switching StartAngle to 0 after the showItem call gives hideItem the
							// complementary half. The order matters, because the arc is added to
							// showItem before it is changed.
							arc.StartAngle = 0;

							if( hideItem != null ) hideItem.AddArc( arc );
						}
						else
						{
							// A hidden upper cap goes whole to hideItem; here there is no split.
							shapeOfLower.Center += depthVector;

							if( hideItem != null ) hideItem.AddCircle( shapeOfLower );
						}
					}
					else
					{
						// Z > 0: the lower cap is split into a visible half and a hidden half, or
						// is sent whole to hideItem when hidden.
						if( HideShapeOfLower == false )
						{
							if( showItem != null ) showItem.AddArc( arc );

							arc.StartAngle = 0;

							if( hideItem != null ) hideItem.AddArc( arc );
						}
						else
						{
							if( hideItem != null ) hideItem.AddCircle( shapeOfLower );
						}

						// The same circle parameter is moved to the top so the upper cap is drawn
						// whole.
						shapeOfLower.Center += depthVector;

						if( HideShapeOfUpper == false )
						{
							if( showItem != null ) showItem.AddCircle( shapeOfLower );
						}
						else
						{
							if( hideItem != null ) hideItem.AddCircle( shapeOfLower );
						}
					}
				}
			}

			GC.KeepAlive( this );
		}


		/// <summary>
		///		指定された下辺円と厚みから塗り領域を取得します。
		/// </summary>
		/// <param name="shapeOfLower">下辺円です。</param>
		/// <param name="depth">厚みです。</param>
		/// <returns>塗り領域が返ります。</returns>
		private PointArray GetPaintAre( Math.Circle shapeOfLower, double depth )
		{
			// Returns null when IsNearXY holds and the cap facing that way is hidden; callers then
			// skip hatch and fill. Otherwise it returns one closed outline: a divided cap circle,
			// a four-corner rectangle, or two half arcs joined.
			PointArray sa = null;

			if( shapeOfLower.Normal.IsNearXY() )
			{
				if( shapeOfLower.Normal.Z < 0 )
				{
					if( HideShapeOfLower == false )
					{
						// The normal is reversed before Divide for the lower cap only; the
						// upper-cap branch divides with the normal as it is.
						shapeOfLower.Normal.Reverse();
						sa = shapeOfLower.Divide();
					}
				}
				else
				{
					if( HideShapeOfUpper == false )
					{
						shapeOfLower.Center += shapeOfLower.Normal * depth;
						sa = shapeOfLower.Divide();
					}
				}
			}
			else if( Calc.IsNearZero( shapeOfLower.Normal.Z ) )
			{
				// Edge-on case: the outline is the side rectangle, traced bottom-left, top-left,
				// top-right, bottom-right. Example: centre origin, Vertical*radius (10,0,0), depth
				// vector (0,30,0) gives (10,0,0), (10,30,0), (-10,30,0), (-10,0,0).
				Math.Point vector = shapeOfLower.Normal.Vertical();
				vector *= shapeOfLower.Radius;

				Math.Point leftBottom = shapeOfLower.Center + vector;
				Math.Point rightBottom = shapeOfLower.Center - vector;

				Math.Point vectorDepth = shapeOfLower.Normal;
				vectorDepth *= depth;

				sa = new PointArray();
				sa.Add( leftBottom );
				sa.Add( leftBottom + vectorDepth );
				sa.Add( rightBottom + vectorDepth );
				sa.Add( rightBottom );
			}
			else
			{
				Math.Arc downCircle = new Math.Arc();
				Math.Arc upCircle = new Math.Arc();

				downCircle.Center = shapeOfLower.Center;
				downCircle.Normal = shapeOfLower.Normal;
				downCircle.Vector = shapeOfLower.Normal.Vertical();
				downCircle.Radius = shapeOfLower.Radius;
				downCircle.StartAngle = 180;
				downCircle.SweepAngle = 180;

				// upCircle starts from downCircle's values, is moved by Normal * depth and takes
				// the other half (StartAngle 0), so the lower and upper half arcs are appended one
				// after the other into one outline.
				upCircle = downCircle;

				upCircle.Center += shapeOfLower.Normal * depth;
				upCircle.StartAngle = 0;
				upCircle.SweepAngle = 180;

				sa = new PointArray();

				// Which normals are reversed before dividing depends on the sign of Z and the
				// matching Hide flag. Keep each pair as it is when changing the order of the
				// halves.
				if( shapeOfLower.Normal.Z < 0 )
				{
					if( HideShapeOfLower == false )
					{
						downCircle.Normal.Reverse();
						upCircle.Normal.Reverse();

						sa.Add( downCircle.Divide() );
						sa.Add( upCircle.Divide() );
					}
					else
					{
						upCircle.Normal.Reverse();

						sa.Add( downCircle.Divide() );
						sa.Add( upCircle.Divide() );
					}
				}
				else
				{
					if( HideShapeOfUpper == false )
					{
						sa.Add( downCircle.Divide() );
						sa.Add( upCircle.Divide() );
					}
					else
					{
						upCircle.Normal.Reverse();

						sa.Add( downCircle.Divide() );
						sa.Add( upCircle.Divide() );
					}
				}
			}

			GC.KeepAlive( this );
			return sa;
		}


		public static Math.Mesh CreateMeshSideFace( Math.Circle shapeOfLower, double depth, bool hideShapeOfLower, bool hideShapeOfUpper )
		{
			// Side-wall-only mesh: ring vertices for the lower circle, then the same ring shifted
			// by Normal * depth, joined by a single loop face with no cap faces. The hidden-line
			// hatch passes true for both hide flags, so both edge flags stay 0 there.
			Math.Mesh mesh = new Math.Mesh();

			// Uses the parameterless Divide, so the ring size here does not follow any
			// DivideSetting.
			PointArray ta = shapeOfLower.Divide();

			for( int i = 0; i < ta.Count; i++ )
			{
				PointF p = (PointF)ta[i];
				mesh.AddVertex( p );
			}

			Math.Point vect = shapeOfLower.Normal * depth;

			for( int i = 0; i < ta.Count; i++ )
			{
				PointF p = (PointF)(ta[i] + vect);
				mesh.AddVertex( p );
			}

			// Lower-ring edge flag. Example: Z = -1 gives Hide, Z = 0 or 1 gives Show, and
			// hideShapeOfLower true leaves 0. The upper flag below is the mirror: Hide once Z ≥
			// 0.001.
			Math.Mesh.FaceEdgeFlags f1 = 0;

			if( hideShapeOfLower == false )
			{
				if( shapeOfLower.Normal.Z <= -0.001 )
				{
					f1 = Math.Mesh.FaceEdgeFlags.Hide;
				}
				else
				{
					f1 = Math.Mesh.FaceEdgeFlags.Show;
				}
			}

			Math.Mesh.FaceEdgeFlags f2 = 0;

			if( hideShapeOfUpper == false )
			{
				if( shapeOfLower.Normal.Z >= 0.001 )
				{
					f2 = Math.Mesh.FaceEdgeFlags.Hide;
				}
				else
				{
					f2 = Math.Mesh.FaceEdgeFlags.Show;
				}
			}

			short count = (short)ta.Count;
			// Loop face from ring 0..N-1 to ring N..2N-1, with N = ta.Count; indices are shorts,
			// so 2N must fit in a short.
			mesh.AddLoopFace( 0, (short)ta.Count, count, f1, f2 );

			return mesh;
		}


		public override Math.Mesh CreateMesh( DivideSetting divideSetting )
		{
			// Instance mesh with no gap, built from the current circle and Depth.
			Math.Mesh mesh = CreateMesh( divideSetting, ShapeOfLower, Depth, HideShapeOfLower, HideShapeOfUpper, 0 );

			GC.KeepAlive( this );
			return mesh;
		}


		/// <summary>
		///		指定された円、厚さから円筒の隠線用メッシュを作成します。
		/// </summary>
		/// <param name="divideSetting">円分割設定です。</param>
		/// <param name="shapeOfLower">円です。</param>
		/// <param name="depth">高さです。</param>
		/// <param name="hideShapeOfLower">True 非表示，False 表示</param>
		/// <param name="hideShapeOfUpper">True 非表示，False 表示</param>
		/// <param name="gap">円および高さの広げる、または削る隙間</param>
		public static Math.Mesh CreateMesh( DivideSetting divideSetting, Math.Circle shapeOfLower, double depth, bool hideShapeOfLower, bool hideShapeOfUpper, double gap )
		{
			// A gap inflates the cylinder on every side. Example: radius 10, depth 50, gap 1 moves
			// the bottom 1 back along the normal and gives radius 11 and depth 52, so the top also
			// ends 1 beyond the original.
			if( gap != 0 )
			{
				shapeOfLower.Center -= shapeOfLower.Normal * gap;
				shapeOfLower.Radius = shapeOfLower.Radius + gap;
				depth = gap * 2 + depth;
			}

			PointArray sa = shapeOfLower.Divide( divideSetting );

			Math.Mesh mesh = new Math.Mesh();

			for( int i = 0; i < sa.Count; i++ )
			{
				PointF p = (PointF)sa[i];
				mesh.AddVertex( p );
			}

			Math.Point vect = shapeOfLower.Normal * depth;

			for( int i = 0; i < sa.Count; i++ )
			{
				PointF p = (PointF)(sa[i] + vect);
				mesh.AddVertex( p );
			}

			// The centres follow the rings, so the lower centre is vertex 2N and the upper is
			// 2N+1; the cap faces below reach them as Vertexs.Count - 2 and Count - 1.
			PointF lower = (PointF)shapeOfLower.Center;
			mesh.AddVertex( lower );

			PointF upper = (PointF)(shapeOfLower.Center + vect);
			mesh.AddVertex( upper );

			// Unlike CreateMeshSideFace, the flags ignore the normal's direction: a visible cap's
			// edges get Show, a hidden cap's get 0.
			Math.Mesh.FaceEdgeFlags f1 = hideShapeOfLower ? 0 : Math.Mesh.FaceEdgeFlags.Show;
			Math.Mesh.FaceEdgeFlags f2 = hideShapeOfUpper ? 0 : Math.Mesh.FaceEdgeFlags.Show;

			short count = (short)sa.Count;
			mesh.AddLoopFace( 0, (short)sa.Count, count, f1, f2 );

			count = (short)sa.Count;
			// The bottom cap fans from the lower centre over ring 0 with winding true; the top cap
			// fans over ring N with winding false, so the two caps face opposite ways.
			mesh.AddCircleFace( (short)(mesh.Vertexs.Count - 2), 0, count, true, f1 );

			short s1 = (short)sa.Count;
			short s2 = (short)sa.Count;

			mesh.AddCircleFace( (short)(mesh.Vertexs.Count - 1), s2, s1, false, f2 );

			return mesh;
		}


		public static Math.Mesh CreateMeshSimple( DivideSetting divideSetting, Math.Circle shapeOfLower, double depth, double gap )
		{
			// Vector is set from Normal.Vertical(), the same direction AddDrawItemTo and
			// GetPaintAre use for the side lines.
			if( shapeOfLower.Normal.IsNearXY() == false )
			{
				shapeOfLower.Vector = shapeOfLower.Normal.Vertical();
			}

			// A gap inflates the shape as in CreateMesh. With no gap, a tilted cylinder deeper
			// than 0.01 is shortened by 0.01 at one end.
			if( gap != 0 )
			{
				shapeOfLower.Center -= shapeOfLower.Normal * gap;
				shapeOfLower.Radius = shapeOfLower.Radius + gap;
				depth = gap * 2 + depth;
			}
			else if( shapeOfLower.Normal.IsNearXY() == false && Calc.IsNearZero( shapeOfLower.Normal.Z ) == false && depth > 0.01 )
			{
				// Example: depth 50 with Z > 0 moves the bottom up 0.01 and sets depth 49.99, so
				// the top stays where it was. With Z < 0 the bottom stays and the top moves in by
				// 0.01.
				if( shapeOfLower.Normal.Z > 0 ) shapeOfLower.Center += shapeOfLower.Normal * 0.01;
				depth = depth - 0.01;
			}

			PointArray sa = shapeOfLower.Divide( divideSetting );

			Math.Mesh mesh = new Math.Mesh();

			for( int i = 0; i < sa.Count; i++ )
			{
				PointF p = (PointF)sa[i];
				mesh.AddVertex( p );
			}

			Math.Point vect = shapeOfLower.Normal * depth;

			for( int i = 0; i < sa.Count; i++ )
			{
				PointF p = (PointF)(sa[i] + vect);
				mesh.AddVertex( p );
			}

			PointF lower = (PointF)shapeOfLower.Center;
			mesh.AddVertex( lower );

			PointF upper = (PointF)(shapeOfLower.Center + vect);
			mesh.AddVertex( upper );

			// Instead of a side wall, this builds the axial cross-section rectangle through ring
			// points 0 and N/2 and their upper copies, once in each winding. Example: N = 36 gives
			// faces (0,36,54,18) and (0,18,54,36).
			short ss = (short)(sa.Count / 2);
			int sc = sa.Count / 2;
			short sp = (short)(sa.Count + sc);
			mesh.AddFace( 0, (short)sa.Count, sp, ss );

			short s1 = (short)sa.Count;

			int lc = sa.Count / 2;
			short l = (short)(sa.Count + lc);
			mesh.AddFace( 0, (short)(sa.Count / 2), l, s1 );

			// Both caps share one winding flag, chosen by the sign of Z, unlike CreateMesh where
			// the two caps differ.
			bool wise = false;

			if( shapeOfLower.Normal.Z < 0 )
			{
				wise = true;
			}

			short count = (short)sa.Count;
			mesh.AddCircleFace( (short)(mesh.Vertexs.Count - 2), 0, count, wise );

			short s2 = (short)sa.Count;
			short s3 = (short)sa.Count;

			mesh.AddCircleFace( (short)(mesh.Vertexs.Count - 1), s3, s2, wise );

			return mesh;
		}


		public override Primitive Clone()
		{
			// New instance filled through Copy, so it gets the same fields, including the shared
			// Bitmap reference.
			Cylinder value = new Cylinder();
			value.Copy( this );

			return value;
		}


		public override void Copy( Primitive sourcePrimitive )
		{
			// Base fields are copied first. The cylinder fields are copied only when the source is
			// also a Cylinder; for another type only the base part changes.
			base.Copy( sourcePrimitive );

			Cylinder src = sourcePrimitive as Cylinder;

			if( src != null )
			{
				this.Bitmap = src.Bitmap;

				this.PenColor = src.PenColor;
				this.PenWidth = src.PenWidth;
				this.PenPattern = src.PenPattern;

				this.HatchStyle = src.HatchStyle;
				this.HatchPitch = src.HatchPitch;
				this.HatchWidth = src.HatchWidth;
				this.CGColor = src.CGColor;

				this.HideShapeOfLower = src.HideShapeOfLower;
				this.HideShapeOfUpper = src.HideShapeOfUpper;

				this.ShapeOfLower = src.ShapeOfLower;
				this.Depth = src.Depth;
			}
		}


		public override void Read( DictionaryReader reader, string key )
		{
			object value = null;

			// PenColor must be read before CGColor, because the CGColor fallback looks up the
			// palette entry of the PenColor just read.
			base.Read( reader, key );

			byte bits = 0;

			reader.ReadInt16( key + "PenColor", ref this.PenColor );
			reader.ReadInt16( key + "PenWidth", ref this.PenWidth );
			reader.ReadInt16( key + "PenPattern", ref this.PenPattern );

			reader.ReadInt16( key + "HatchStyle", ref this.HatchStyle );
			reader.ReadSingle( key + "HatchPitch", ref this.HatchPitch );
			reader.ReadInt16( key + "HatchWidth", ref this.HatchWidth );

			// When the CGColor key is not read, the colour is derived from the palette entry for
			// PenColor, or set to 0 if that index is not enabled.
			if( reader.ReadUInt32( key + "CGColor", ref this.CGColor ) == false )
			{
				if( Application.Colors.IsEnableIndex( this.PenColor ) == true )
				{
					this.CGColor = (uint)Application.Colors[this.PenColor].Color.ToArgb();
				}
				else
				{
					this.CGColor = 0;
				}
			}

			// Both hide flags come from one byte: bit 0 is the lower cap, bit 1 the upper.
			// Example: 3 hides both, 2 hides only the upper.
			reader.ReadByte( key + "HideShapeBits", ref bits );
			reader.ReadVector( key + "Normal", ref this.ShapeOfLower.Normal );
			reader.ReadVector( key + "Vector", ref this.ShapeOfLower.Vector );
			reader.ReadPoint( key + "Center", ref this.ShapeOfLower.Center );
			reader.ReadDouble( key + "Radius", ref this.ShapeOfLower.Radius );
			reader.ReadDouble( key + "Depth", ref this.Depth );

			value = null;
			// Anything stored under the Bitmap key that is not an Image ends up as null, which
			// switches shading to the coloured mesh.
			reader.ReadObject( key + "Bitmap", ref value );
			this.Bitmap = value as System.Drawing.Image;

			Boolean lower = ((bits & 0x1) >> 0) != 0;
			this.HideShapeOfLower = lower;

			Boolean upper = ((bits & 0x2) >> 1) != 0;
			this.HideShapeOfUpper = upper;
		}


		public override void Write( DictionaryWriter writer, string key )
		{
			base.Write( writer, key );

			// Packs the hide flags in the same layout Read unpacks; both true gives 1 | (1 << 1) =
			// 3. The keys written below mirror the ones Read reads.
			byte bits = 0;
			bits |= (byte)(this.HideShapeOfLower == false ? 0 : 1);
			bits |= (byte)((this.HideShapeOfUpper == false ? 0 : 1) << 1);

			short penColor = this.PenColor;
			writer.WriteInt16( key + "PenColor", penColor );

			short penWidth = this.PenWidth;
			writer.WriteInt16( key + "PenWidth", penWidth );

			short penPattern = this.PenPattern;
			writer.WriteInt16( key + "PenPattern", penPattern );

			short hatchStyle = this.HatchStyle;
			writer.WriteInt16( key + "HatchStyle", hatchStyle );

			float hatchPitch = this.HatchPitch;
			writer.WriteSingle( key + "HatchPitch", hatchPitch );

			short hatchWidth = this.HatchWidth;
			writer.WriteInt16( key + "HatchWidth", hatchWidth );

			uint cgColor = this.CGColor;
			writer.WriteUInt32( key + "CGColor", cgColor );

			writer.WriteByte( key + "HideShapeBits", bits );
			writer.WriteVector( key + "Normal", this.ShapeOfLower.Normal );
			writer.WriteVector( key + "Vector", this.ShapeOfLower.Vector );
			writer.WritePoint( key + "Center", this.ShapeOfLower.Center );
			double radius = this.ShapeOfLower.Radius;
			writer.WriteDouble( key + "Radius", radius );
			double depth = this.Depth;
			writer.WriteDouble( key + "Depth", depth );
			System.Drawing.Image img = this.Bitmap;
			writer.WriteObject( key + "Bitmap", img );

			GC.KeepAlive( this );
		}


		public override void AddDrawItemsToDrawEntity( DrawEntity drawEntity, IDrawingSurface drawingSurface )
		{
			// showItem and hideItem stay null when their parts are suppressed; AddDrawItemTo then
			// skips them.
			GdiItem showItem = null, hideItem = null;

			Math.Circle cir = this.ShapeOfLower;
			double depth = this.Depth;

			// Drawing works on the circle and depth after the surface transform and scale; Depth
			// is scaled by the same factor as the circle.
			if( drawingSurface != null )
			{
				cir *= drawingSurface.TransformMatrix;
				cir *= drawingSurface.TransformScale;

				depth *= drawingSurface.TransformScale;
			}

			if( this.NoneShowPart == false )
			{
				// A visible item is made only while hidden-line processing is unfinished for the
				// entity, or when this primitive opts out of hidden lines, or when its visible
				// part is drawn as hidden.
				if( drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true )
				{
					showItem = new GdiItem();

					showItem.Hide = this.HideShowPart;

					showItem.PenColor = this.PenColor;
					showItem.PenWidth = this.PenWidth;
					showItem.PenPattern = this.PenPattern;
				}
			}

			if( this.NoneHidePart == false )
			{
				// The hidden item is always flagged Hide and receives the split-off half arcs and
				// any caps whose Hide flag is set.
				hideItem = new GdiItem();

				hideItem.Hide = true;

				hideItem.PenColor = this.PenColor;
				hideItem.PenWidth = this.PenWidth;
				hideItem.PenPattern = this.PenPattern;
			}

			if( showItem != null || hideItem != null )
			{
				// Simple mode is passed, so edge-on caps become straight chords here.
				AddDrawItemTo( showItem, hideItem, cir, depth, true );

				if( showItem != null ) drawEntity.AddGdiItem( showItem );
				if( hideItem != null ) drawEntity.AddGdiItem( hideItem );
			}

			// The outline is computed at most once and shared between hatch and fill.
			PointArray aa = null;

			if( this.NoneShowPart == false && this.HatchStyle != 0 )
			{
				if( drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true )
				{
					aa = GetPaintAre( cir, depth ); 

					if( aa != null )
					{
						float pitch = this.HatchPitch;
						short style = this.HatchStyle;

						HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle( style, pitch );
						if( hatchStyle != null )
						{
							GdiItem item = new GdiItem();

							item.Hide = this.HideShowPart;

							item.PenColor = this.PenColor;
							item.PenWidth = (short)Primitive.GetDrawingHatchPenWidth( hatchStyle, this.HatchWidth );
							// Hatch lines always use pattern 0x1 and a width derived from the
							// hatch style, not the outline's PenPattern and PenWidth.
							item.PenPattern = 0x1;

							item.AddHatch( aa, hatchStyle );

							drawEntity.AddGdiItem( item );
						}
					}
				}
			}

			// Fill reuses the hatch outline when one was built; if GetPaintAre returns null, no
			// fill item is added.
			if( this.ShowPaint == true && drawEntity.NonePaint == false )
			{
				if( aa == null )
				{
					aa = GetPaintAre( cir, depth );
				}

				if( aa != null )
				{
					FillItem item = new FillItem();

					item.PenColor = this.PenColor;
					item.Alpha = this.AlphaPaint;
					item.Always = this.AlwaysPaint;
					item.AddPolyline( aa );

					drawEntity.AddFillItem( item );
				}
			}

			GC.KeepAlive( this );
		}


		public override void AddHiddenItemsToHiddenEntity( HiddenEntity hiddenEntity, IDrawingSurface drawingSurface )
		{
			// HiddenLineInEntity is the negation of HL_NotHiddenInEntity, and the cross-line pen
			// matches the outline pen.
			HiddenEntityItem item = new HiddenEntityItem();
			item.HiddenLineInEntity = this.HL_NotHiddenInEntity == true ? false : true;
			item.Insulation = this.InsulationMesh;
			item.CrossLinePenColor = this.PenColor;
			item.CrossLinePenWidth = this.PenWidth;
			item.CrossLinePenPattern = this.PenPattern;

			Math.Circle cir = this.ShapeOfLower;
			double depth = this.Depth;

			// Same surface transform as in drawing, so the lines and meshes share one coordinate
			// space.
			if( drawingSurface != null )
			{
				cir *= drawingSurface.TransformMatrix;
				cir *= drawingSurface.TransformScale;

				depth *= drawingSurface.TransformScale;
			}

			// Outline and hatch lines are produced only if the visible part is shown as visible,
			// takes part in hidden-line processing and the entity has not finished it.
			if( this.NoneShowPart == false && this.HideShowPart == false && this.HL_NoneHiddenLine == false && hiddenEntity.FinishedHiddenLine == false )
			{
				HiddenLine line = new HiddenLine();

				line.PenColor = this.PenColor;
				line.PenWidth = this.PenWidth;
				line.PenPattern = this.PenPattern;

				// Non-simple mode, so edge-on caps are drawn as half arcs. No hidden item is
				// passed, so split-off halves and hidden caps are dropped.
				AddDrawItemTo( line, null, cir, depth, false );

				item.HiddenLines.Add( line );

				short pitch = this.HatchStyle;

				if( pitch != 0 )
				{
					float hatchPitch = this.HatchPitch;

					HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle( pitch, hatchPitch );
					if( hatchStyle != null )
					{
						HiddenLine hatch = new HiddenLine();

						hatch.PenColor = this.PenColor;
						hatch.PenWidth = (short)Primitive.GetDrawingHatchPenWidth( hatchStyle, this.HatchWidth );
						hatch.PenPattern = 0x1;

						// Only the cap whose normal has Z of at least 0.001 in magnitude is
						// hatched: the lower cap when Z ≤ -0.001, the upper when Z ≥ 0.001.
						// Between those bounds neither cap is hatched.
						double angle = cir.Normal.Z;
						if( angle <= -0.001 )
						{
							if( HideShapeOfLower == false ) hatch.AddHatch( cir, hatchStyle );
						}
						else if( angle >= 0.001 )
						{
							if( HideShapeOfUpper == false )
							{
								Math.Circle upperCirle = cir;
								Math.Point vect = upperCirle.Normal * depth;
								upperCirle.Center += vect;

								hatch.AddHatch( upperCirle, hatchStyle );
							}
						}

						// For any normal that is not near XY, the side wall is also hatched, using
						// a side-only mesh with both edge flags cleared.
						if( cir.Normal.IsNearXY() == false )
						{
							Math.Mesh mesh = CreateMeshSideFace( cir, depth, true, true );

							if( mesh != null )
							{
								hatch.AddHatch( mesh, hatchStyle );
							}
						}

						item.HiddenLines.Add( hatch );
					}
				}
			}

			bool simple = false;

			// Simple meshes are used only when both the entity and the global setting allow them.
			if( hiddenEntity.EnabledSimpleMode == true && Application.StaticSettings.HiddenLineSimpleMode == true )
			{
				simple = true;
			}

			Boolean hideUpper = HideShapeOfUpper;
			Boolean hideLower = HideShapeOfLower;

			// This mesh is always built and stripped of back faces, even when HL_NoneHideMesh
			// skips the hide list, because the cross-line and in-entity lists below add the same
			// instance.
			Math.Mesh mesh_HideMesh = CreateMesh( Calc.DefaultDivideSetting, cir, depth, hideLower, hideUpper, 0 );

			mesh_HideMesh.DeleteBackFace();
			mesh_HideMesh.PurgeVertex();

			if( this.HL_NoneHideMesh == false )
			{
				if( simple == true )
				{
					Math.Mesh simpleMesh = CreateMeshSimple( Calc.DefaultDivideSetting, cir, depth, 0 );

					simpleMesh.DeleteBackFace();
					simpleMesh.PurgeVertex();

					item.HideMeshes.Add( simpleMesh );
				}
				else
				{
					item.HideMeshes.Add( mesh_HideMesh );
				}

				// A gap mesh is made only for a positive entity gap, in the same simple or full
				// form as the main hide mesh.
				if( this.HL_NoneGapHideMesh == false )
				{
					float gap = hiddenEntity.Gap;

					// GapMeshを作成する
					if( gap > 0 )
					{
						if( simple == true )
						{
							Math.Mesh gapSimpleMesh = CreateMeshSimple( Calc.DefaultDivideSetting, cir, depth, gap );

							gapSimpleMesh.DeleteBackFace();
							gapSimpleMesh.PurgeVertex();

							item.GapHideMeshes.Add( gapSimpleMesh );
						}
						else
						{
							Boolean upper = HideShapeOfUpper;
							Boolean lower = HideShapeOfLower;

							Math.Mesh gapMesh = CreateMesh( Calc.DefaultDivideSetting, cir, depth, lower, upper, gap );

							gapMesh.DeleteBackFace();
							gapMesh.PurgeVertex();

							item.GapHideMeshes.Add( gapMesh );
						}
					}
				}
			}

			// Each of these lists receives the same mesh object, not separate copies.
			if( this.HL_NoneCrossLineMesh == false )
			{
				item.CrossLineMeshes.Add( mesh_HideMesh );
			}

			if( this.HL_NoneHideMeshInEntity == false )
			{
				item.HideMeshesInEntity.Add( mesh_HideMesh );
			}

			if( this.HL_NoneCrossLineMeshInEntity == false )
			{
				item.CrossLineMeshesInEntity.Add( mesh_HideMesh );
			}

			hiddenEntity.Add( item );

			GC.KeepAlive( this );
		}


		public override void AddShadingItemsToShadingEntity( ShadingEntity shadingEntity, ShadingCreateSettings createSettings )
		{
			// With a bitmap, the texture branch is used regardless of NoneShowPart and
			// HideShowPart, and back faces are hidden.
			if( this.Bitmap != null )
			{
				ShadingTextureItem item = new ShadingTextureItem();

				item.Bitmap = this.Bitmap;
				item.HideBack = true;
				item.AlphaType = this.ShadingAlphaType;

				Math.Circle circle = this.ShapeOfLower;
				circle.Radius += 2; // 描画できるように微妙に大きくする。

				double depth = this.Depth;
				item.AddCylinder( circle, Application.ShadingSettings.DivideSetting, depth );

				shadingEntity.Add( item );
			}
			else if( NoneShowPart == false && HideShowPart == false )
			{
				// The coloured mesh is built from the untransformed circle, with CGColor as its
				// colour.
				ShadingItem item = new ShadingItem();

				item.Color = this.CGColor;
				item.AlphaType = this.ShadingAlphaType;

				ShadingMeasurePointInfo info = new ShadingMeasurePointInfo();
				item.MeasurePointInfo = info;

				// The measure rectangle is a square of side 2r on the lower cap, with Depth as its
				// thickness.
				info.Rectangle.Center = this.ShapeOfLower.Center;
				info.Rectangle.Normal = this.ShapeOfLower.Normal;
				info.Rectangle.Vector = this.ShapeOfLower.Normal.Vertical();
				info.Rectangle.Width = this.ShapeOfLower.Radius * 2;
				info.Rectangle.Height = this.ShapeOfLower.Radius * 2;
				info.Depth = this.Depth;

				Math.Circle upper = this.ShapeOfLower;
				Math.Point depth = this.ShapeOfLower.Normal * Depth;
				upper.Center += depth;

				if( HideShapeOfLower == false )
				{
					// The lower cap's normal is reversed so it faces away from the upper cap.
					Math.Circle circle = this.ShapeOfLower;
					circle.Normal.Reverse();
					item.AddPrimitive( circle, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) );
				}

				if( HideShapeOfUpper == false )
				{
					item.AddPrimitive( upper, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType) );
				}

				Math.Point normal = new Math.Point();
				PointArray sa = this.ShapeOfLower.Divide( Application.ShadingSettings.DivideSetting );

				PointArray tb = new PointArray();

				int i;

				// Each side normal is the unit radial direction from the centre to the ring point;
				// the same list serves both rings.
				for( i = 0; i < sa.Count; i++ )
				{
					normal = sa[i] - this.ShapeOfLower.Center;
					normal.Normalize();

					tb.Add( normal );
				}

				int first = item.VertexCount;
				item.AddVertex( sa, tb );

				Math.Point v = this.ShapeOfLower.Normal * this.Depth;

				// The ring is moved in place by Normal * Depth, so the second AddVertex adds the
				// upper ring with the same normals.
				sa.Move( v );

				item.AddVertex( sa, tb );
				short count = (short)sa.Count;

				// Triangles join the lower ring at first..first+N-1 to the upper ring at first+N
				// onward.
				item.AddTriangleLoop( (short)first, (short)(sa.Count + first), count );

				if( this.DrillMesh == false )
				{
					shadingEntity.Add( item );
				}
				else
				{
					// A drill mesh is anchored at mid-height. Example: Depth 100 puts the point 50
					// along the normal from the lower centre.
					Math.Point temp = this.ShapeOfLower.Normal * (this.Depth / 2);
					Math.Point center = this.ShapeOfLower.Center + temp;

					shadingEntity.AddDrill( item, center );
				}
			}

			GC.KeepAlive( this );
		}


		public override PrimitiveList Explode2D( Explode2DSettings explode2DSettings, EnvelopeData envelopeData )
		{
			PrimitiveList list = new PrimitiveList();

			// Nothing is produced when the bounding box lies fully outside the range; a partial
			// overlap still produces output.
			Box box = GetBoundingBox();

			if( explode2DSettings.Range.Contains3D( box ) != Math.Rectangle.ContainsRes.Outside )
			{
				PointArray sa = null;

				if( this.NoneShowPart == false && this.HideShowPart == false && explode2DSettings.PaintOnly == false )
				{
					if( explode2DSettings.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true )
					{
						PrimitiveCreator creator = new PrimitiveCreator();

						creator.PenColor = this.PenColor;
						creator.PenWidth = this.PenWidth;
						creator.PenPattern = this.PenPattern;

						// Explode uses the untransformed ShapeOfLower and Depth, in simple mode,
						// and each generated line or arc is exploded again with no envelope.
						AddDrawItemTo( creator, null, this.ShapeOfLower, this.Depth, true );

						foreach( Primitive primitive in creator.List )
						{
							primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;

							list.AddRange( primitive.Explode2D( explode2DSettings, null ) );
						}

						if( this.HatchStyle != 0 )
						{
							sa = GetPaintAre( this.ShapeOfLower, this.Depth );

							if( sa != null )
							{
								float pitch = this.HatchPitch;
								short style = this.HatchStyle;

								HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle( style, pitch );
								if( hatchStyle != null )
								{
									PrimitiveCreator hatcher = new PrimitiveCreator();

									hatcher.PenColor = this.PenColor;
									hatcher.PenWidth = (short)Primitive.GetDrawingHatchPenWidth( hatchStyle, this.HatchWidth );
									hatcher.PenPattern = 0x1;

									hatcher.AddHatch( sa, hatchStyle );

									foreach( Primitive primitive in hatcher.List )
									{
										primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;

										list.AddRange( primitive.Explode2D( explode2DSettings, null ) );
									}
								}
							}
						}
					}
				}

				// Fill is skipped when the settings ask for no paint and AlwaysPaint is false. It
				// is also skipped when PaintOnly is set and AlwaysPaint is true. Example:
				// PaintOnly true with AlwaysPaint false still paints.
				if( this.ShowPaint == true )
				{
					if( explode2DSettings.NonePaint == false || this.AlwaysPaint == true )
					{
						if( explode2DSettings.PaintOnly == false || this.AlwaysPaint == false )
						{
							PrimitiveCreator creator = new PrimitiveCreator();

							creator.PenColor = this.PenColor;
							creator.AlphaPaint = this.AlphaPaint;
							creator.AlwaysPaint = this.AlwaysPaint;

							if( sa == null )
							{
								sa = GetPaintAre( this.ShapeOfLower, this.Depth );
							}

							if( sa != null )
							{
								creator.AddPaint( sa );
							}

							foreach( Primitive primitive in creator.List )
							{
								list.AddRange( primitive.Explode2D( explode2DSettings, null ) );
							}
						}
					}
				}
			}

			GC.KeepAlive( this );

			return list;
		}


		public override void AddSearchPoints( SearchPoints searchPoints, IDrawingSurface drawingSurface )
		{
			// 下辺の中心
			searchPoints.AddPrimitivePoint( this.ShapeOfLower.Center, drawingSurface );

			// 下辺の４方向
			for( int i = 0; i < 4; i++ )
			{
				// Snap points: for each cap, its centre, four edge points and four points at 45°,
				// 135°, 225° and 315°. With the midpoint between the centres this makes 19 points,
				// and the two cap circles and two side lines make 4 lines.
				Math.Point p = this.ShapeOfLower.get_Edge(i);
				searchPoints.AddPrimitivePoint( p, drawingSurface );
			}

			// 下辺の４方向(45度)
			for( int i = 0; i < 4; i++ )
			{
				Math.Point p = this.ShapeOfLower.GetPointInCircumference( (i * 90) + 45 );
				searchPoints.AddPrimitivePoint( p, drawingSurface );
			}

			// 上辺の中心
			Math.Circle circle = this.ShapeOfUpper;
			searchPoints.AddPrimitivePoint( circle.Center, drawingSurface );

			// 上辺の４方向
			for( int i = 0; i < 4; i++ )
			{
				Math.Point p = circle.get_Edge(i);
				searchPoints.AddPrimitivePoint( p, drawingSurface );
			}

			// 上辺の４方向(45度)
			for( int i = 0; i < 4; i++ )
			{
				Math.Point p = circle.GetPointInCircumference( (i * 90) + 45 );
				searchPoints.AddPrimitivePoint( p, drawingSurface );
			}

			// 上辺円と下辺円の中心点
			Math.Point s = (this.ShapeOfLower.Center + circle.Center) * 0.5;
			searchPoints.AddPrimitivePoint( s, drawingSurface );

			// 上辺円と下辺円
			searchPoints.AddPrimitiveLine( this.ShapeOfLower, drawingSurface );
			searchPoints.AddPrimitiveLine( circle, drawingSurface );

			// 筒の外周高さ線
			Math.Point vector = this.ShapeOfLower.Vector;

			// With a surface, the side direction comes from the transformed normal's Vertical(),
			// brought back through the reverse matrix, so the snap lines sit on the outline as
			// viewed.
			if( drawingSurface != null )
			{
				Math.Point normal = this.ShapeOfLower.Normal;
				normal *= drawingSurface.TransformMatrix;

				vector = normal.Vertical();
				vector *= drawingSurface.TransformReverseMatrix;
			}

			Math.Point temp = vector + this.ShapeOfLower.Center;

			double angle = this.ShapeOfLower.GetAngle(temp);
			angle = Angle.Revise360( angle );

			double angle2 = Angle.Revise360( angle + 180 );

			// The angles are rounded so both side lines land at matching rounded positions on the
			// two caps.
			angle = Calc.Round( angle );
			angle2 = Calc.Round( angle2 );

			Math.Point p1 = this.ShapeOfLower.GetPointInCircumference(angle);
			Math.Point p2 = circle.GetPointInCircumference(angle);
			searchPoints.AddPrimitiveLine( p1, p2, drawingSurface );

			Math.Point p3 = this.ShapeOfLower.GetPointInCircumference(angle2);
			Math.Point p4 = circle.GetPointInCircumference(angle2);
			searchPoints.AddPrimitiveLine( p3, p4, drawingSurface );

			GC.KeepAlive( this );
		}


		public override void Move( Math.Point vector )
		{
			// Only the circle moves; Depth is a length along the normal, so the top follows.
			this.ShapeOfLower.Move( vector );
			GC.KeepAlive( this );
		}


		public override void Rotate( Matrix mat )
		{
			this.ShapeOfLower.Rotate( mat );
			GC.KeepAlive( this );
		}


		public override void Scale( double scale )
		{
			// Unlike Move and Rotate, Scale also changes Depth. Example: factor 2 takes Depth 50
			// to 100.
			this.ShapeOfLower.Scale( scale );
			this.Depth *= scale;
		}


		public override void Reverse( Boolean x, Boolean y, Boolean z )
		{
			this.ShapeOfLower.Reverse( x, y, z );
			GC.KeepAlive( this );
		}


		public override Box GetBoundingBox( Math.Point normal, Math.Point vector )
		{
			// Expands a box with the given axes by six rim points on each cap. Those points lie in
			// the cap plane, in the directions of normal, vector and their cross product, each
			// with its component along the cylinder's axis removed.
			Box guideBox = new Box();
			guideBox.Normal = normal;
			guideBox.Vector = vector;

			guideBox.Center = ShapeOfLower.Center;

			double r = ShapeOfLower.Radius;

			Math.Point o = ShapeOfLower.Center;
			Math.Point vt = ShapeOfLower.Normal * Depth;
			Math.Point tt = ShapeOfLower.Center + vt;

			// The double cross product cross(cross(a, N), N) gives a direction in the circle's
			// plane; it is then made unit length so the offset equals the radius.
			Math.Point tempVect1 = Math.Point.Cross( normal, ShapeOfLower.Normal );
			Math.Point vectLongAxis = Math.Point.Cross( tempVect1.UnitVector(), ShapeOfLower.Normal );
			Math.Point vectShortAxis = vectLongAxis.UnitVector();

			Math.Point tempVect2 = Math.Point.Cross( vector, ShapeOfLower.Normal );
			Math.Point vectLongAxis2 = Math.Point.Cross( tempVect2.UnitVector(), ShapeOfLower.Normal );
			Math.Point vectShortAxis2 = vectLongAxis2.UnitVector();

			Math.Point tempVect3 = Math.Point.Cross( Math.Point.Cross( normal, vector ), ShapeOfLower.Normal );
			Math.Point vectShortAxis3 = Math.Point.Cross( tempVect3.UnitVector(), ShapeOfLower.Normal );
			Math.Point vectLongAxis3 = vectShortAxis3.UnitVector();

			Math.Point highAngle, lowOngle;

			highAngle = o + (vectShortAxis * r);
			guideBox.ExpandArea( highAngle );

			lowOngle = o - (vectShortAxis * r);
			guideBox.ExpandArea( lowOngle );

			highAngle = o + (vectShortAxis2 * r);
			guideBox.ExpandArea( highAngle );

			lowOngle = o - (vectShortAxis2 * r);
			guideBox.ExpandArea( lowOngle );

			highAngle = o + (vectLongAxis3 * r);
			guideBox.ExpandArea( highAngle );

			lowOngle = o - (vectLongAxis3 * r);
			guideBox.ExpandArea( lowOngle );

			// The same six offsets are applied around the upper centre tt.
			highAngle = tt + (vectShortAxis * r);
			guideBox.ExpandArea( highAngle );

			lowOngle = tt - (vectShortAxis * r);
			guideBox.ExpandArea( lowOngle );

			highAngle = tt + (vectShortAxis2 * r);
			guideBox.ExpandArea( highAngle );

			lowOngle = tt - (vectShortAxis2 * r);
			guideBox.ExpandArea( lowOngle );

			highAngle = tt + (vectLongAxis3 * r);
			guideBox.ExpandArea( highAngle );

			lowOngle = tt - (vectLongAxis3 * r);
			guideBox.ExpandArea( lowOngle );

			GC.KeepAlive( this );
			return guideBox;
		}


		public override Box GetBoundingBox()
		{
			// A box of width and height 2r and depth Depth, sharing the circle's centre, normal
			// and vector.
			var box = new Box();
			var height = ShapeOfLower.Radius * 2;
			box.Width = height;
			box.Height = height;
			box.Depth = Depth;
			box.Center = ShapeOfLower.Center;
			box.Normal = ShapeOfLower.Normal;
			box.Vector = ShapeOfLower.Vector;

			return box;
		}


		public Box GetBeamBox()
		{
			Box box = GetBoundingBox();

			// An upright cylinder returns the plain bounding box unchanged.
			Math.Point zVect = Math.Point.ZVector;

			if( ShapeOfLower.Normal.IsParallel( zVect ) == true )
			{
				GC.KeepAlive( this );
				return box;
			}

			// vect is the unit direction in the circle's plane nearest to +Z, flipped when needed
			// so its Z is not negative. It becomes the box vector before the beam conversion.
			Math.Point tempNv = Math.Point.Cross( ShapeOfLower.Normal, Math.Point.ZVector );
			Math.Point nv = tempNv.UnitVector();

			Math.Point tempVect = Math.Point.Cross( ShapeOfLower.Normal, nv );
			Math.Point vect = tempVect.UnitVector();

			if( vect.Z < 0 ) vect = -vect;
			box.Vector = vect;
			box = box.GetSameBoxforBeamCase( Math.Point.ZVector );

			GC.KeepAlive( this );
			return box;
		}


		public override void GetParameter( string targetName, SettingsProvider parameter )
		{
			// Parameter keys store the hide flags as two separate booleans, unlike the single bit
			// byte used by Read and Write.
			short penColor = this.PenColor;
			parameter.SetValue<short>( targetName + "PenColor", penColor );

			short penWidth = this.PenWidth;
			parameter.SetValue<short>( targetName + "PenWidth", penWidth );

			short penPattern = this.PenPattern;
			parameter.SetValue<short>( targetName + "PenPattern", penPattern );

			short hatchStyle = this.HatchStyle;
			parameter.SetValue<short>( targetName + "HatchStyle", hatchStyle );

			float hatchPitch = this.HatchPitch;
			parameter.SetValue<float>( targetName + "HatchPitch", hatchPitch );

			short hatchWidth = this.HatchWidth;
			parameter.SetValue<short>( targetName + "HatchWidth", hatchWidth );

			uint cgColor = this.CGColor;
			parameter.SetValue<uint>( targetName + "CGColor", cgColor );

			Boolean boolValue = this.HideShapeOfLower;
			parameter.SetValue<Boolean>( targetName + "HideShapeOfLower", boolValue );

			boolValue = this.HideShapeOfUpper;
			parameter.SetValue<Boolean>( targetName + "HideShapeOfUpper", boolValue );


			Math.Point pointValue = this.ShapeOfLower.Center;
			parameter.SetValue<Math.Point>( targetName + "Center", pointValue );

			pointValue = this.ShapeOfLower.Normal;
			parameter.SetValue<Math.Point>( targetName + "Normal", pointValue );

			pointValue = this.ShapeOfLower.Vector;
			parameter.SetValue<Math.Point>( targetName + "Vector", pointValue );

			double radius = this.ShapeOfLower.Radius;
			parameter.SetValue<double>( targetName + "Radius", radius );

			double depth = this.Depth;
			parameter.SetValue<double>( targetName + "Depth", depth );

			GC.KeepAlive( this );
		}


		public override void SetParameter( string targetName, SettingsProvider parameter )
		{
			// Mirror of GetParameter, using the same key names.
			parameter.GetValue( targetName + "PenColor", ref this.PenColor );
			parameter.GetValue( targetName + "PenWidth", ref this.PenWidth );
			parameter.GetValue( targetName + "PenPattern", ref this.PenPattern );

			parameter.GetValue( targetName + "HatchStyle", ref this.HatchStyle );
			parameter.GetValue( targetName + "HatchPitch", ref this.HatchPitch );
			parameter.GetValue( targetName + "HatchWidth", ref this.HatchWidth );
			parameter.GetValue( targetName + "CGColor", ref this.CGColor );

			parameter.GetValue( targetName + "HideShapeOfLower", ref this.HideShapeOfLower );
			parameter.GetValue( targetName + "HideShapeOfUpper", ref this.HideShapeOfUpper );

			parameter.GetValue( targetName + "Center", ref this.ShapeOfLower.Center );
			parameter.GetValue( targetName + "Normal", ref this.ShapeOfLower.Normal );
			parameter.GetValue( targetName + "Vector", ref this.ShapeOfLower.Vector );
			parameter.GetValue( targetName + "Radius", ref this.ShapeOfLower.Radius );
			parameter.GetValue( targetName + "Depth", ref this.Depth );

			GC.KeepAlive( this );
		}


		public override void GetParametricPointParameter( string targetName, SettingsProvider parameter )
		{
			// Only the lower centre is exposed as a parametric point.
			parameter.SetValue<Math.Point>( targetName + "Center", ShapeOfLower.Center );

			GC.KeepAlive( this );
		}


		public override void GetParametricAxisParameter( Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter )
		{
			// The order Vector, YVector, Normal is the order GetNearAxis matches against
			// vectorBaseAxis. An XY match exposes Radius and a Z match exposes Depth; any other
			// result sets nothing.
			Math.Point[] vectors = new Math.Point[]
			{
				ShapeOfLower.Vector,
				ShapeOfLower.YVector,
				ShapeOfLower.Normal,
			};

			Primitive.ParameterAxis ang = GetNearAxis( axis, vectorBaseAxis, vectors );

			switch( ang )
			{
			case Primitive.ParameterAxis.XY:
				{
					double radius = ShapeOfLower.Radius;
					parameter.SetValue<double>( targetName + "Radius", radius );
				}
				break;

			case Primitive.ParameterAxis.Z:
				{
					double depth = Depth;
					parameter.SetValue<double>( targetName + "Depth", depth );
				}
				break;
			}

			GC.KeepAlive( this );
		}


		public override short GetPenColor()
		{
			// The pen and hatch getters and setters below read and write the public fields
			// directly, with no checks.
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


		public override void SetPenColor( short penColor )
		{
			PenColor = penColor;
		}


		public override void SetPenWidth( short penWidth )
		{
			PenWidth = penWidth;
		}


		public override void SetPenPattern( short penPattern )
		{
			PenPattern = penPattern;
		}


		public override void SetHatchStyle( short hatchStyle )
		{
			HatchStyle = hatchStyle;
		}


		public override void SetHatchPitch( float hatchPitch )
		{
			HatchPitch = hatchPitch;
		}


		public override void SetHatchWidth( short hatchWidth )
		{
			HatchWidth = hatchWidth;
		}


		public override void SetCGColor( uint cgColor )
		{
			CGColor = cgColor;
		}


		public override Boolean IsIfcSweptShape()
		{
			// Always reports a swept shape.
			return true;
		}


		public override Boolean IsIfcSurfaceModelShape()
		{
			// True when the radius or the depth is below 0.1. Example: radius 5 with depth 0.05
			// returns true, and radius 5 with depth 10 returns false.
			double radius = ShapeOfLower.Radius;

			if ((radius < 0.1) == false)
			{
				double depth = this.Depth;
				if ((depth < 0.1) == false)
				{
					return false;
				}
			}
			return true;
		}


		public override Math.Point GetBasePoint()
		{
			// The lower cap's centre is the base point.
			return ShapeOfLower.Center;
		}


		public override Boolean IsNear( Primitive primitive, double epsilon )
		{
			// Only geometry is compared: the circle and Depth within epsilon. Pen, hatch, hide
			// flags and bitmap are not compared.
			Cylinder src = primitive as Cylinder;
			if( src == null )
			{
				return false;
			}

			if( ShapeOfLower.IsNear( src.ShapeOfLower, epsilon ) == false )
			{
				GC.KeepAlive( this );
				return false;
			}

			if( Calc.IsNearValue( Depth, src.Depth, epsilon ) == false )
			{
				GC.KeepAlive( this );
				return false;
			}

			return true;
		}
	}
}
