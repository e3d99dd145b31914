/*
 * Models a lighting symbol built from a circle with an optional rectangle on its left and right,
 * all placed in the frame of the single Circle field: its center, its X axis (Vector), its normal
 * and its radius. Width and Height size the rectangles. AddDrawItemsToDrawEntity produces screen
 * items directly. BreakeupBasicPrimitives instead produces Circle, Line, Polyline and PaintArea
 * primitives, and the hidden-line, shading and 2D-explode methods pass their work on to those
 * primitives. The private helpers GetRectPoints, GetRectHalfPoints and GetArcPoints compute the
 * outlines shared by both paths, and move the points into surface coordinates only when a drawing
 * surface is given. Read, Write, GetParameter and SetParameter carry the same fields under the
 * same prefixed names.
 */
using System;
using System.Collections.Generic;

using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Math;

namespace ValleLia.Primitives {

	/// <summary>
	/// Luminaire class.
	/// </summary>
	[Serializable]
	public class Luminaire : Primitive {
		#region Members

		/// <summary>
		/// Pen Color.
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
		/// Hatching style.
		/// </summary>
		public short HatchStyle;
		/// <summary>
		/// Hatching spacing.
		/// </summary>
		public float HatchPitch;
		/// <summary>
		/// Hatching width.
		/// </summary>
		public short HatchWidth;
		/// <summary>
		/// Color .
		/// </summary>
		public uint CGColor;

		/// <summary>
		/// Lighting circle data.
		/// </summary>
		public ValleLia.Math.Circle Circle;

		/// <summary>
		/// Lighting width.
		/// </summary>
		public double Width;
		/// <summary>
		/// Lighting height.
		/// </summary>
		public double Height;

		/// <summary>
		/// Circle hatching style.
		/// </summary>
		public CircleHatchStyles CircleStyle;
		/// <summary>
		/// Rects hatching style.
		/// </summary>
		public RectHatchStyles RectStyle;
		/// <summary>
		/// Wall Side.
		/// </summary>
		public WallSides WallSide;
		/// <summary>
		/// Brunt area type.
		/// </summary>
		public HideAreaTypes HideAreaType;
		/// <summary>
		/// Don't show the circle
		/// </summary>
		public bool HideCircle;
		/// <summary>
		/// Don't show the left rects
		/// </summary>
		public bool HideLeft;
		/// <summary>
		/// Don't show the right rects
		/// </summary>
		public bool HideRight;

		#endregion

		#region Public property

		/// <summary>
		/// Absolute normal
		/// </summary>
		public Math.Point Normal {
			// Position and orientation properties read and write straight through to Circle, so
			// the rectangles have no frame of their own and always follow the circle.
			get { return Circle.Normal; }
			set { Circle.Normal = value; }
		}

		/// <summary>
		/// Absolute Vector
		/// </summary>
		public Math.Point Vector {
			get { return Circle.Vector; }
			set { Circle.Vector = value; }
		}
		/// <summary>
		/// Absolute Y Vector
		/// </summary>
		public Math.Point YVector {
			// Read-only because the Y axis is derived by Circle from its normal and vector rather
			// than stored.
			get { return Circle.YVector; }
		}

		/// <summary>
		/// Points of the circle's center
		/// </summary>
		public Math.Point BasePoint {
			get { return Circle.Center; }
			set { Circle.Center = value; }
		}

		/// <summary>
		/// If the primitive is only in 2D, it returns true.
		/// And then, the screen can update only in 2D object.
		/// </summary>
		public override bool Is2D { get { return true; } }

		#endregion

		#region Public method

		/// <summary>
		/// Clone this instance.
		/// </summary>
		/// <returns>cloned Luminaire class object.</returns>
		public override Primitive Clone() {

			// Builds an empty instance and fills it through Copy, so Clone and Copy stay in step
			// when fields are added.
			Luminaire prim = new Luminaire();
			prim.Copy(this);

			return prim;
		}

		/// <summary>
		/// Copy member variables passed.
		/// </summary>
		/// <param name="sourcePrimitive">A source Luminaire class object.</param>
		public override void Copy(Primitive sourcePrimitive) {

			// The base fields are copied for any source. The luminaire fields are copied only when
			// the source is a Luminaire; otherwise they keep their current values.
			base.Copy(sourcePrimitive);

			if (sourcePrimitive is Luminaire srcLuminaire) {
				PenColor = srcLuminaire.PenColor;
				PenWidth = srcLuminaire.PenWidth;
				PenPattern = srcLuminaire.PenPattern;

				HatchStyle = srcLuminaire.HatchStyle;
				HatchPitch = srcLuminaire.HatchPitch;
				HatchWidth = srcLuminaire.HatchWidth;

				CGColor = srcLuminaire.CGColor;

				// The whole circle (center, normal, vector and radius) is taken over in one
				// assignment.
				Circle = srcLuminaire.Circle;

				Width = srcLuminaire.Width;
				Height = srcLuminaire.Height;

				CircleStyle = srcLuminaire.CircleStyle;
				RectStyle = srcLuminaire.RectStyle;

				WallSide = srcLuminaire.WallSide;
				HideAreaType = srcLuminaire.HideAreaType;
				HideCircle = srcLuminaire.HideCircle;
				HideLeft = srcLuminaire.HideLeft;
				HideRight = srcLuminaire.HideRight;
			}
		}

		/// <summary>
		/// Read member variables from the computer file.
		/// </summary>
		public override void Read(DictionaryReader reader, string key) {

			// Each value is stored under the caller's key prefix plus the field name, for example
			// key "P1" gives "P1PenColor". These names must stay identical to the ones Write uses.
			base.Read(reader, key);

			// Pen
			reader.ReadInt16(key + "PenColor", ref this.PenColor);
			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);

			// Hatch
			reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);

			// CG
			reader.ReadUInt32(key + "CGColor", ref this.CGColor);

			// Circle
			reader.ReadVector(key + "Normal", ref this.Circle.Normal);
			// The circle is stored as four separate values rather than as one object.
			reader.ReadVector(key + "Vector", ref this.Circle.Vector);
			reader.ReadPoint(key + "Center", ref this.Circle.Center);
			reader.ReadDouble(key + "Radius", ref this.Circle.Radius);
			
			// Size
			reader.ReadDouble(key + "Width", ref this.Width);
			reader.ReadDouble(key + "Height", ref this.Height);

			// Style
			reader.ReadEnum(key + "CircleStyle", ref this.CircleStyle);
			reader.ReadEnum(key + "RectStyle", ref this.RectStyle);
			reader.ReadEnum(key + "WallSide", ref this.WallSide);
			reader.ReadEnum(key + "HideAreaType", ref this.HideAreaType);
			reader.ReadBoolean(key + "HideCircle", ref this.HideCircle);
			reader.ReadBoolean(key + "HideLeft", ref this.HideLeft);
			reader.ReadBoolean(key + "HideRight", ref this.HideRight);
		}

		/// <summary>
		/// Write member variables to the computer file.
		/// </summary>
		public override void Write(DictionaryWriter writer, string key) {

			// Uses the same prefixed names as Read. Renaming any key on one side only would make
			// saved values unreadable.
			base.Write(writer, key);

			// Pen
			short penColor = this.PenColor;
			writer.WriteInt16(key + "PenColor", penColor);
			short penWidth = this.PenWidth;
			writer.WriteInt16(key + "PenWidth", penWidth);
			short penPattern = this.PenPattern;
			writer.WriteInt16(key + "PenPattern", penPattern);

			// Hatch
			short hatchStyle = this.HatchStyle;
			writer.WriteInt16(key + "HatchStyle", hatchStyle);
			float hatchPitch = this.HatchPitch;
			writer.WriteSingle(key + "HatchPitch", hatchPitch);
			short hatchWidth = this.HatchWidth;
			writer.WriteInt16(key + "HatchWidth", hatchWidth);

			// CG
			uint cgColor = this.CGColor;
			writer.WriteUInt32(key + "CGColor", cgColor);

			// Circle
			writer.WriteVector(key + "Normal", Circle.Normal);
			// The circle is written as the same four parts Read expects: Normal, Vector, Center
			// and Radius.
			writer.WriteVector(key + "Vector", Circle.Vector);
			writer.WritePoint(key + "Center", Circle.Center);
			double radius = Circle.Radius;
			writer.WriteDouble(key + "Radius", radius);
			
			// Size
			double width = this.Width;
			writer.WriteDouble(key + "Width", width);
			double height = this.Height;
			writer.WriteDouble(key + "Height", height);

			// Style
			CircleHatchStyles circleStyle = this.CircleStyle;
			writer.WriteEnum(key + "CircleStyle", circleStyle);
			RectHatchStyles rectStyle = this.RectStyle;
			writer.WriteEnum(key + "RectStyle", rectStyle);
			WallSides wallSide = this.WallSide;
			writer.WriteEnum(key + "WallSide", wallSide);
			HideAreaTypes hideArea = HideAreaType;
			writer.WriteEnum(key + "HideAreaType", hideArea);
			bool hideCircle = HideCircle;
			writer.WriteBoolean(key + "HideCircle", hideCircle);
			bool hideLeft = HideLeft;
			writer.WriteBoolean(key + "HideLeft", hideLeft);
			bool hideRight = HideRight;
			writer.WriteBoolean(key + "HideRight", hideRight);
		}

		/// <summary>
		/// Add the drawing items to the draw entity.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface) {
			// A local circle is used so that the transform and scale below apply only to what is
			// drawn. With no surface, the items are emitted in model coordinates.
			ValleLia.Math.Circle circle = Circle;
			if (drawingSurface != null) {
				Matrix matrix = drawingSurface.TransformMatrix;
				// Matrix first, then scale. The helper methods apply the same order, so outlines,
				// hatches and fills all end up in the same coordinates.
				circle.op_MultiplicationAssignment(matrix);
				circle.op_MultiplicationAssignment(drawingSurface.TransformScale);
			}

			// Draw a circle for light.
			if (!NoneShowPart) {
				// Outlines are emitted while hidden-line removal has not yet finished, or when
				// this primitive is excluded from it, or when it is drawn as a hidden part.
				if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart) {
					// Circle
					if (!HideCircle) {
						GdiItem gItem = new GdiItem();
						gItem.NotSearch = NotSearch;
						gItem.Hide = HideShowPart;
						gItem.PenColor = PenColor;
						gItem.PenWidth = PenWidth;
						gItem.PenPattern = PenPattern;
						gItem.AddCircle(circle);
						drawEntity.AddGdiItem(gItem);
						// A HatchStyle of 0 means no hatch. Any other value is resolved with the
						// pitch through Application.HatchStyles, and a null result silently drops
						// the hatch.
						short style = HatchStyle;
						if (style != 0 && CircleStyle == CircleHatchStyles.Hatching) {
							float pitch = HatchPitch;
							HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(style, pitch);
							if (hatchStyle != null) {
								GdiItem hatch = new GdiItem();
								hatch.NotSearch = NotSearch;
								hatch.Hide = HideShowPart;
								hatch.PenColor = PenColor;
								hatch.PenWidth = (short) GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
								// Hatch strokes always use pen pattern 1, whatever PenPattern
								// holds.
								hatch.PenPattern = 1;
								hatch.AddHatch(circle, hatchStyle);
								drawEntity.AddGdiItem(hatch);
							}
						}
						// Draws the two diagonals of the circle. Each axis component is
						// radius·√2/2, so each endpoint lies on the circle at 45°. For radius 10
						// the component is 7.071, and the offset (7.071, 7.071) has length 10. The
						// first pass uses X+Y and the second uses X−Y.
						if (CircleStyle == CircleHatchStyles.Cross || CircleStyle == CircleHatchStyles.CrossPaint || CircleStyle == CircleHatchStyles.CrossHatch) {
							// Cross
							double radius = circle.Radius * System.Math.Sqrt(2.0) * 0.5;
							Math.Point dY = circle.YVector * radius;
							Math.Point vect = circle.Vector * radius + dY;
							for (int cnt = 0; cnt < 2; cnt++) {
								GdiItem cross = new GdiItem();
								cross.NotSearch = NotSearch;
								cross.Hide = HideShowPart;
								cross.PenColor = PenColor;
								cross.PenWidth = PenWidth;
								cross.PenPattern = PenPattern;
								Math.Point s = circle.Center + vect;
								Math.Point e = circle.Center - vect;
								cross.AddLine(s, e);
								drawEntity.AddGdiItem(cross);
								dY = circle.YVector * radius;
								vect = circle.Vector * radius - dY;
							}
						}
						// For CrossHatch, only the top and bottom quarters between the diagonals
						// are hatched. Each is closed as a wedge by adding the center to its arc.
						if (style != 0 && CircleStyle == CircleHatchStyles.CrossHatch) {
							float pitch = HatchPitch;
							HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(style, pitch);
							if (hatchStyle != null) {
								for (int cnt = 0; cnt < 2; cnt++) {
									// Top is the 45°–135° arc and Bottom is the 225°–315° arc (see
									// GetArcPoints).
									WallSides arcSide = cnt == 0 ? WallSides.Top : WallSides.Bottom;
									PointArray points = GetArcPoints(drawingSurface, arcSide);
									points.Add(circle.Center);
									GdiItem hatch = new GdiItem();
									hatch.NotSearch = NotSearch;
									hatch.Hide = HideShowPart;
									hatch.PenColor = PenColor;
									hatch.PenWidth = (short) GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
									hatch.PenPattern = 1;
									hatch.AddHatch(points, hatchStyle);
									drawEntity.AddGdiItem(hatch);
								}
							}
						}
					}

					// Rects
					for (int cnt = 0; cnt < 2; cnt++) {
						// Left is handled first, then Right. A hidden side produces neither an
						// outline nor a hatch.
						Side side = cnt == 0 ? Side.Left : Side.Right;
						if (side == Side.Left && HideLeft || side == Side.Right && HideRight) {
							continue;
						}
						
						// paintArea false yields only the four corners: inner top, outer top,
						// outer bottom, inner bottom. The arc is added only for fill shapes.
						PointArray points = GetRectPoints(drawingSurface, side, false);
						GdiItem gItem = new GdiItem();
						gItem.Hide = HideShowPart;
						gItem.PenColor = PenColor;
						gItem.PenWidth = PenWidth;
						gItem.PenPattern = PenPattern;
						gItem.AddPolyline(points, false);
						drawEntity.AddGdiItem(gItem);
						short style = HatchStyle;
						// Rectangle hatching also needs a non-zero HatchStyle. Hatching fills the
						// whole rectangle, including its arc-trimmed inner edge. The half styles
						// hatch just one half.
						if (style != 0) {
							if (RectStyle == RectHatchStyles.Hatching) {
								// Hatch ( Left and Right side )
								points = GetRectPoints(drawingSurface, side, true);
								float pitch = HatchPitch;
								HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(style, pitch);
								if (hatchStyle != null) {
									GdiItem gItem2 = new GdiItem();
									gItem2.Hide = HideShowPart;
									gItem2.PenColor = PenColor;
									gItem2.PenWidth = (short) GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
									gItem2.PenPattern = 1;
									gItem2.AddHatch(points, hatchStyle);
									drawEntity.AddGdiItem(gItem2);
								}
							} else if (RectStyle == RectHatchStyles.HalfHatchL || RectStyle == RectHatchStyles.HalfHatchU || RectStyle == RectHatchStyles.HatchAndPaint || RectStyle == RectHatchStyles.PaintAndHatch) {
								float pitch2 = HatchPitch;
								HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(style, pitch2);
								if (hatchStyle2 != null) {
									// HalfHatchU and HatchAndPaint hatch the upper half.
									// HalfHatchL and PaintAndHatch hatch the lower half. For the
									// two combined styles, the paint section fills the opposite
									// half.
									bool upper = RectStyle == RectHatchStyles.HalfHatchU || RectStyle == RectHatchStyles.HatchAndPaint;
									PointArray hatchPoints = GetRectHalfPoints(drawingSurface, side, upper);
									GdiItem gItem3 = new GdiItem();
									gItem3.Hide = HideShowPart;
									gItem3.PenColor = PenColor;
									gItem3.PenWidth = (short) GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
									gItem3.PenPattern = 1;
									gItem3.AddHatch(hatchPoints, hatchStyle2);
									drawEntity.AddGdiItem(gItem3);
								}
							}
						}
					}
				}
			}

			// Paint parts
			if (!drawEntity.NonePaint && !Calc.IsNearZero(circle.Normal.Z)) {
				if (!HideCircle) {
					switch (CircleStyle) {
						// A full-circle fill in PenColor, not CGColor.
						case CircleHatchStyles.Paint: {
							FillItem fItem = new FillItem();
							fItem.PenColor = PenColor;
							fItem.Alpha = false;
							fItem.Always = AlwaysPaint;
							fItem.AddCircle(circle);
							drawEntity.AddFillItem(fItem);
							break;
						}
						// Fills the top and bottom quarter wedges, the same areas that CrossHatch
						// hatches.
						case CircleHatchStyles.CrossPaint:
							for (int cnt = 0; cnt < 2; cnt++) {
								WallSides arcSide = cnt == 0 ? WallSides.Top : WallSides.Bottom;
								PointArray points = GetArcPoints(drawingSurface, arcSide);
								points.Add(circle.Center);
								FillItem fItem = new FillItem();
								fItem.PenColor = PenColor;
								fItem.Alpha = false;
								fItem.Always = AlwaysPaint;
								fItem.AddPolyline(points);
								drawEntity.AddFillItem(fItem);
							}
							break;
					}
					// The wall quarter is filled from its arc points alone, without the center, so
					// the outline is the arc rather than a wedge.
					if (WallSide != WallSides.None) {
						PointArray points = GetArcPoints(drawingSurface, WallSide);
						FillItem fItem = new FillItem();
						fItem.PenColor = PenColor;
						fItem.Alpha = false;
						fItem.Always = AlwaysPaint;
						fItem.AddPolyline(points);
						drawEntity.AddFillItem(fItem);
					}
				}
				// The same side loop as the outlines. Paint fills the whole arc-trimmed rectangle,
				// and the half styles fill one half.
				for (int cnt = 0; cnt < 2; cnt++) {
					Side sideP = cnt == 0 ? Side.Left : Side.Right;
					if (sideP == Side.Left && HideLeft || sideP == Side.Right && HideRight) {
						continue;
					}
					switch (RectStyle) {
						case RectHatchStyles.Paint: {
							PointArray points = GetRectPoints(drawingSurface, sideP, true);
							FillItem fItem = new FillItem();
							fItem.PenColor = PenColor;
							fItem.Alpha = false;
							fItem.Always = AlwaysPaint;
							fItem.AddPolyline(points);
							drawEntity.AddFillItem(fItem);
							break;
						}
						case RectHatchStyles.HalfPaintL:
						case RectHatchStyles.HalfPaintU:
						case RectHatchStyles.HatchAndPaint:
						case RectHatchStyles.PaintAndHatch: {
							// Paint goes to the upper half for HalfPaintU and PaintAndHatch, and
							// to the lower half otherwise. This is the complement of the hatch
							// choice made for the combined styles above.
							bool upper = RectStyle == RectHatchStyles.HalfPaintU || RectStyle == RectHatchStyles.PaintAndHatch;
							PointArray points = GetRectHalfPoints(drawingSurface, sideP, upper);
							FillItem fItem = new FillItem();
							fItem.PenColor = PenColor;
							fItem.Alpha = false;
							fItem.Always = AlwaysPaint;
							fItem.AddPolyline(points);
							drawEntity.AddFillItem(fItem);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Add lines for hidden-line processing to HiddenEntity.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface) {
			// Hidden-line items come from the model-space basic primitives, not from the drawing
			// code above.
			List<Primitive> primlst = BreakeupBasicPrimitives();
			foreach (Primitive prim in primlst) {
				prim.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			}
		}

		/// <summary>
		/// Add the shading items to the shading entity.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings) {
			// Shading contributes nothing when the part is either not shown or shown as hidden.
			if (!NoneShowPart && !HideShowPart) {
				List<Primitive> primlst = BreakeupBasicPrimitives();
				foreach (Primitive prim in primlst) {
					prim.AddShadingItemsToShadingEntity(shadingEntity, createSettings);
				}
			}
		}

		/// <summary>
		/// Update BreakeupBasicPrimitives and add BreakeupBasicPrimitives to primlst.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData) {
			// Each basic primitive explodes itself, and the results are concatenated in breakdown
			// order.
			PrimitiveList primlst = new PrimitiveList();

			List<Primitive> lstprim = BreakeupBasicPrimitives();
			foreach (Primitive prim in lstprim) {
				primlst.AddRange(prim.Explode2D(explode2DSettings, envelopeData));
			}
			return primlst;
		}

		/// <summary>
		/// Add the basic shape element object belonging to the instance to lstprim.
		/// </summary>
		public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints) {
			// Cutting works the same way: each basic primitive is cut by the points and the
			// results are gathered.
			PrimitiveList primlst = new PrimitiveList();

			List<Primitive> lstprim = BreakeupBasicPrimitives();
			foreach (Primitive prim in lstprim) {
				primlst.AddRange(prim.CuttingForExplode2D(explode2DSettings, cuttingPoints));
			}
			return primlst;
		}

		/// <summary>
		/// Add points for search.
		/// </summary>
		/// <param name="searchPoints">Collection of the searchable points.</param>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface) {
			// Snap targets on the circle: its center, the four get_Edge points, four more at 45°
			// past each of those, and the circle outline itself.
			if (!HideCircle) {
				searchPoints.AddPrimitivePoint(Circle.Center, drawingSurface);
				for (int i = 0; i < 4; i++) {
					Math.Point edget = Circle.get_Edge(i);
					searchPoints.AddPrimitivePoint(edget, drawingSurface);
				}
				for (int i = 0; i < 4; i++) {
					Math.Point next = Circle.get_Edge(i);
					Math.Point middle = Circle.GetPointInCircumference(Circle.GetAngle(next) + 45.0);
					searchPoints.AddPrimitivePoint(middle, drawingSurface);
				}
				searchPoints.AddPrimitiveLine(Circle, drawingSurface);
			}

			if (!HideLeft || !HideRight) {
				// Side
				ValleLia.Math.Rectangle sideRect = default;
				sideRect.Center = Circle.Center;
				sideRect.Vector = Circle.Vector;
				sideRect.Normal = Circle.Normal;
				sideRect.Width = Width;
				sideRect.Height = Height;
				Math.Point[] edges = sideRect.Edges;

				if (!HideLeft) {
					searchPoints.AddPrimitivePoint(edges[1], drawingSurface);
					searchPoints.AddPrimitivePoint(edges[2], drawingSurface);
					Math.Point middle = sideRect.Left;
					searchPoints.AddPrimitivePoint(middle, drawingSurface);
				}

				if (!HideRight) {
					searchPoints.AddPrimitivePoint(edges[0], drawingSurface);
					searchPoints.AddPrimitivePoint(edges[3], drawingSurface);
					Math.Point middle = sideRect.Right;
					searchPoints.AddPrimitivePoint(middle, drawingSurface);
				}
			}
		}

		/// <summary>
		/// Move - Luminaire.
		/// </summary>
		/// <param name="vector">変位先の座標方向ベクトル。</param>
		public override void Move(Math.Point vector) {
			// Only the circle moves. The rectangles are computed from its center each time, so
			// they follow.
			Circle.Move(vector);
		}

		/// <summary>
		/// Rotate the rotaion matrix.
		/// </summary>
		/// <param name="mat">Rotaion matrix.</param>
		public override void Rotate(Matrix mat) {
			// Rotating the circle's frame also rotates the rectangles, since their axes are
			// Circle.Vector and YVector.
			Circle.Rotate(mat);
		}

		/// <summary>
		/// Scale x,y,z.
		/// </summary>
		/// <param name="scaleX">X scaling factor.</param>
		/// <param name="scaleY">Y scaling factor.</param>
		/// <param name="scaleZ">Z scaling factor.</param>
		public override void Scale(double scaleX, double scaleY, double scaleZ) {
			// Circle
			Circle.Center.Scale(scaleX, scaleY, scaleZ);

			// Width
			Math.Point v = Circle.Vector;
			// Width is scaled by the factor of whichever world axis Circle.Vector lies along,
			// judged by an absolute component near 1. For example, a vector of (0, −1, 0) gives
			// Width *= scaleY. An oblique vector leaves Width unchanged.
			if (Calc.IsNearValue(System.Math.Abs(v.X), 1.0)) {
				Width *= scaleX;
			} else {
				v = Circle.Vector;
				if (Calc.IsNearValue(System.Math.Abs(v.Y), 1.0)) {
					Width *= scaleY;
				} else {
					v = Circle.Vector;
					if (Calc.IsNearValue(System.Math.Abs(v.Z), 1.0)) {
						Width *= scaleZ;
					}
				}
			}

			// Height
			v = YVector;
			// Height follows the same rule using the derived YVector.
			if (Calc.IsNearValue(System.Math.Abs(v.X), 1.0)) {
				Height *= scaleX;
			} else if (Calc.IsNearValue(System.Math.Abs(v.Y), 1.0)) {
				Height *= scaleY;
			} else if (Calc.IsNearValue(System.Math.Abs(v.Z), 1.0)) {
				Height *= scaleZ;
			}

			// The radius factor is chosen by which center coordinates are non-zero. Only X
			// non-zero uses scaleX. X with another non-zero uses scaleY. Only Z non-zero (Y zero)
			// uses scaleZ. Everything else, including a center of (0, 0, 0), uses scaleY. For
			// example, (5, 0, 0) gives scaleX and (0, 0, 4) gives scaleZ.
			bool bX = !Calc.IsNearZero(Circle.Center.X);
			bool bY = !Calc.IsNearZero(Circle.Center.Y);
			bool bZ = !Calc.IsNearZero(Circle.Center.Z);
			if (bX) {
				if (!bY && !bZ) {
					Circle.Radius *= scaleX;
				} else {
					Circle.Radius *= scaleY;
				}
			} else if (!bY && bZ) {
				Circle.Radius *= scaleZ;
			} else {
				Circle.Radius *= scaleY;
			}
		}

		/// <summary>
		/// Scale.
		/// </summary>
		/// <param name="scale">Scaling factor.</param>
		public override void Scale(double scale) {
			// A uniform factor scales the circle's geometry and both rectangle sizes together.
			Circle.Scale(scale);
			Width *= scale;
			Height *= scale;
		}

		/// <summary>
		/// Reverse x,y and z.
		/// </summary>
		public override void Reverse(bool x, bool y, bool z) {

			// Circle
			Math.Point c = Circle.Center;
			// The center and both in-plane axes are mirrored, and the normal is rebuilt as Vector
			// × YVector instead of being mirrored. For example, reversing x only turns a vector
			// (1, 0, 0) into (−1, 0, 0) with Y (0, 1, 0), so the new normal is (0, 0, −1). Radius,
			// Width and Height are unchanged.
			Math.Point v = Circle.Vector;
			Math.Point yVtect = Circle.YVector;
			c.Reverse(x, y, z);
			v.Reverse(x, y, z);
			yVtect.Reverse(x, y, z);
			Circle.Center = c;
			Circle.Vector = v;
			Math.Point normal = Math.Point.Cross(v, yVtect);
			Circle.Normal = normal;
		}

		/// <summary>
		/// Create and get the bounding box of the primitive.
		/// </summary>
		public override ValleLia.Math.Box GetBoundingBox() {
			// A flat box (depth 0) in the circle's frame, with four cases. Circle hidden gives
			// Width × Height. Both rectangles hidden gives a square of the diameter. Both shown
			// takes the larger of the diameter and each size. For example, radius 5, Width 30 and
			// Height 6 give 30 × 10. With one side shown, the diameter square is grown by that
			// side's model-space corners.
			ValleLia.Math.Box box = default;
			box.Depth = 0.0;
			box.Center = Circle.Center;
			box.Normal = Circle.Normal;
			box.Vector = Circle.Vector;
			if (HideCircle) {
				box.Width = Width;
				box.Height = Height;
			} else {
				bool hideRight = HideRight;
				if (hideRight && HideLeft) {
					double radius = Circle.Radius * 2.0;
					box.Width = radius;
					box.Height = radius;
				} else if (!hideRight && !HideLeft) {
					double radius = Circle.Radius * 2.0;
					box.Width = System.Math.Max(radius, Width);
					box.Height = System.Math.Max(radius, Height);
				} else {
					double radius = Circle.Radius * 2.0;
					box.Width = radius;
					box.Height = radius;
					PointArray points;
					if (hideRight) {
						points = GetRectPoints(null, Side.Left, false);
					} else {
						points = GetRectPoints(null, Side.Right, false);
					}
					box.ExpandArea(points);
				}
			}
			return box;
		}

		/// <summary>
		/// Parameterize some properties.
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter) {
			// Pen
			short penColor = this.PenColor;
			// Uses the same name suffixes as Read and Write, with the prefix taken from
			// targetName.
			parameter.SetValue(targetName + "PenColor", penColor);
			short penWidth = this.PenWidth;
			parameter.SetValue(targetName + "PenWidth", penWidth);
			short penPattern = this.PenPattern;
			parameter.SetValue(targetName + "PenPattern", penPattern);

			// Hatch
			short hatchStyle = this.HatchStyle;
			parameter.SetValue(targetName + "HatchStyle", hatchStyle);
			float hatchPitch = this.HatchPitch;
			parameter.SetValue(targetName + "HatchPitch", hatchPitch);
			short hatchWidth = this.HatchWidth;
			parameter.SetValue(targetName + "HatchWidth", hatchWidth);

			// Paint
			uint cgColor = this.CGColor;
			parameter.SetValue(targetName + "CGColor", cgColor);

			// Circle
			parameter.SetValue(targetName + "Center", Circle.Center);
			parameter.SetValue(targetName + "Normal", Circle.Normal);
			parameter.SetValue(targetName + "Vector", Circle.Vector);
			double radius = Circle.Radius;
			parameter.SetValue(targetName + "Radius", radius);

			// Size
			double width = this.Width;
			parameter.SetValue(targetName + "Width", width);
			double height = this.Height;
			parameter.SetValue(targetName + "Height", height);

			// Style
			CircleHatchStyles circleStyle = this.CircleStyle;
			parameter.SetValue(targetName + "CircleStyle", circleStyle);
			RectHatchStyles rectStyle = this.RectStyle;
			parameter.SetValue(targetName + "RectStyle", rectStyle);
			WallSides wallSide = this.WallSide;
			parameter.SetValue(targetName + "WallSide", wallSide);
			HideAreaTypes hideArea = HideAreaType;
			parameter.SetValue(targetName + "HideAreaType", hideArea);
			bool hideCircle = HideCircle;
			parameter.SetValue(targetName + "HideCircle", hideCircle);
			bool hideLeft = HideLeft;
			parameter.SetValue(targetName + "HideLeft", hideLeft);
			bool hideRight = HideRight;
			parameter.SetValue(targetName + "HideRight", hideRight);
		}

		/// <summary>
		/// Set various properties of the primitive parameter.
		/// </summary>
		public override void SetParameter(string targetName, SettingsProvider parameter) {
			// Pen
			parameter.GetValue(targetName + "PenColor", ref this.PenColor);
			// The counterpart of GetParameter. Each value is looked up under the same prefixed
			// name and written into its field by reference.
			parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);

			// Paint
			parameter.GetValue(targetName + "CGColor", ref this.CGColor);

			// Hatch
			parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);

			// Circle
			parameter.GetValue(targetName + "Center", ref this.Circle.Center);
			parameter.GetValue(targetName + "Normal", ref this.Circle.Normal);
			parameter.GetValue(targetName + "Vector", ref this.Circle.Vector);
			parameter.GetValue(targetName + "Radius", ref this.Circle.Radius);

			// Size
			parameter.GetValue(targetName + "Width", ref this.Width);
			parameter.GetValue(targetName + "Height", ref this.Height);

			// Style
			parameter.GetValue(targetName + "CircleStyle", ref this.CircleStyle);
			parameter.GetValue(targetName + "RectStyle", ref this.RectStyle);
			parameter.GetValue(targetName + "WallSide", ref this.WallSide);
			parameter.GetValue(targetName + "HideAreaType", ref this.HideAreaType);
			parameter.GetValue(targetName + "HideCircle", ref this.HideCircle);
			parameter.GetValue(targetName + "HideLeft", ref this.HideLeft);
			parameter.GetValue(targetName + "HideRight", ref this.HideRight);
		}

		/// <summary>
		/// Parameterize the position of the parametric transformation.
		/// </summary>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter) {
			// Only the circle center is exposed as the parametric position.
			parameter.SetValue(targetName + "Center", Circle.Center);
		}

		/// <summary>
		/// About the true shortened parametric transformation size.
		/// </summary>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter) {
			// Passes the luminaire's own X, Y and normal axes to GetNearAxis. The requested axis
			// is mapped to one of them, and X exposes Width while Y exposes Height. Any other
			// result exposes nothing.
			Math.Point[] vector = new Math.Point[3];
			vector[0] = Circle.Vector;
			vector[1] = Circle.YVector;
			vector[2] = Circle.Normal;
			switch (GetNearAxis(axis, vectorBaseAxis, vector)) {
				case ParameterAxis.X: {
					double width = Width;
					parameter.SetValue(targetName + "Width", width);
					break;
				}
				case ParameterAxis.Y: {
					double height = Height;
					parameter.SetValue(targetName + "Height", height);
					break;
				}
			}
		}

		/// <summary>
		/// Get the pen color constant.
		/// </summary>
		/// <returns>penColor constant.</returns>
		public override short GetPenColor() { return PenColor; }

		/// <summary>
		/// Get the pen width constant.
		/// </summary>
		/// <returns>penWidth constant.</returns>
		public override short GetPenWidth() { return PenWidth; }

		/// <summary>
		/// Get the pen pattern constant.
		/// </summary>
		/// <returns>penPatten constant.</returns>
		public override short GetPenPattern() { return PenPattern; }

		/// <summary>
		/// Get the hatch style constant.
		/// </summary>
		/// <returns>hatchStyle constant.</returns>
		public override short GetHatchStyle() { return HatchStyle; }

		/// <summary>
		/// Get the hatch pitch constant.
		/// </summary>
		/// <returns>hatchPitch constant.</returns>
		public override float GetHatchPitch() { return HatchPitch; }

		/// <summary>
		/// Get the hatch width constant.
		/// </summary>
		/// <returns>hatchWidth constant.</returns>
		public override short GetHatchWidth() { return HatchWidth; }

		/// <summary>
		/// Get the color constant.
		/// </summary>
		/// <returns>cgColor constant.</returns>
		public override uint GetCGColor() { return CGColor; }

		/// <summary>
		/// Set the pen color constant.
		/// </summary>
		/// <param name="penColor">PenColor constant.</param>
		public override void SetPenColor(short penColor) { PenColor = penColor; }

		/// <summary>
		/// Set the pen width constant.
		/// </summary>
		/// <param name="penWidth">PenWidth constant.</param>
		public override void SetPenWidth(short penWidth) { PenWidth = penWidth; }

		/// <summary>
		/// Set the pen pattern constant.
		/// </summary>
		/// <param name="penPattern">PenPattern constant.</param>
		public override void SetPenPattern(short penPattern) { PenPattern = penPattern; }

		/// <summary>
		/// Set the hatch style constant.
		/// </summary>
		/// <param name="hatchStyle">HatchStyle constant.</param>
		public override void SetHatchStyle(short hatchStyle) { HatchStyle = hatchStyle; }

		/// <summary>
		/// Set the hatch pitch constant.
		/// </summary>
		/// <param name="hatchPitch">HatchPitch constant.</param>
		public override void SetHatchPitch(float hatchPitch) { HatchPitch = hatchPitch; }

		/// <summary>
		/// Set the hatch width constant.
		/// </summary>
		/// <param name="hatchWidth">HatchWidth constant.</param>
		public override void SetHatchWidth(short hatchWidth) { HatchWidth = hatchWidth; }

		/// <summary>
		/// Set the cg color constant.
		/// </summary>
		/// <param name="cgColor">CGColor constant.</param>
		public override void SetCGColor(uint cgColor) { CGColor = cgColor; }

		/// <summary>
		/// Get the base point.
		/// </summary>
		/// <returns>The base point.</returns>
		public override Math.Point GetBasePoint() { return Circle.Center; }

		/// <summary>
		/// Get an array of points that intersect with the two-dimensional segment.
		/// </summary>
		/// <param name="s">segment start point</param>
		/// <param name="e">segment end  point</param>
		public override PointArray GetCrossPointXY(Math.Point s, Math.Point e) {
			// Returns the XY intersections of segment s–e with the parts named by HideAreaType.
			// None gives an empty array. Any other value takes the visible circle's crossings, and
			// All adds the rectangle crossings. The gathered points are passed through
			// Line.ProjectXY with s and e before being returned.
			PointArray pnts = new PointArray();

			if (HideAreaType == HideAreaTypes.None) {
				return pnts;
			}

			// Circle
			if (!HideCircle) {
				pnts = Circle.GetCrossPoint(s, e);
			}

			if (HideAreaType == HideAreaTypes.All) {
				// Spuare
				if (!HideLeft || !HideRight) {
					ValleLia.Math.Box box = GetBoundingBox();
					ValleLia.Math.Rectangle rect = box.CentralPlaneByVectorNormal;
					// The rectangle is the central plane of the bounding box, so it spans the
					// circle as well as any shown side. Crossings use a tolerance of 0.001.
					PointArray points = rect.GetEdgePointArray().GetCrossPointXY(true, s, e, 0.001, false);

					// Remote the composition of circle.
					if (!HideCircle) {
						// Stepping i back after RemoveAt re-examines the element that slid into
						// the removed slot.
						for (int i = 0; i < points.Count; i++) {
							Math.Point point = points[i];
							double radius = Circle.Radius;
							// Rectangle crossings at or inside the circle radius in XY are
							// dropped, so only crossings on the rectangles' outer parts remain.
							if (point.DistanceXY(Circle.Center) <= radius) {
								points.RemoveAt(i);
								i--;
							}
						}
					}
					pnts.Add(points);
				}
			}
			return ValleLia.Math.Line.ProjectXY(s, e, pnts);
		}

		/// <summary>
		/// Determine if squares can be combined when the overlap entity is created.
		/// </summary>
		public override bool IsNearPrimitiveForOverlapEntity(Primitive prim) {
			// Two luminaires can merge only if the sizes, visibility flags and every style and
			// area setting match, and their circles agree within 0.001. Pen and hatch values are
			// not compared.
			if (!(prim is Luminaire srcLuminaire)) {
				return false;
			}
			if (!Calc.IsNearValue(Width, srcLuminaire.Width)) {
				return false;
			}
			if (!Calc.IsNearValue(Height, srcLuminaire.Height)) {
				return false;
			}
			if (HideCircle != srcLuminaire.HideCircle) {
				return false;
			}
			if (HideLeft != srcLuminaire.HideLeft) {
				return false;
			}
			if (HideRight != srcLuminaire.HideRight) {
				return false;
			}
			if (CircleStyle != srcLuminaire.CircleStyle) {
				return false;
			}
			if (RectStyle != srcLuminaire.RectStyle) {
				return false;
			}
			if (WallSide != srcLuminaire.WallSide) {
				return false;
			}
			if (HideAreaType != srcLuminaire.HideAreaType) {
				return false;
			}
			return Circle.IsNear(srcLuminaire.Circle, 0.001);
		}

		/// <summary>
		/// Break down the primitives that make up the primitive and return the list.
		/// </summary>
		public PrimitiveList BreakeupBasicPrimitives() {
			// Output order is the circle, the cross lines, the quarter fills, the wall fill, then
			// per side (left before right) the outline followed by its fills. All points stay in
			// model coordinates because null is passed as the surface.
			PrimitiveList primlst = new PrimitiveList();
			// Circle
			if (!HideCircle) {
				Circle circleC = new Circle();
				circleC.Shape = Circle;
				circleC.PenColor = PenColor;
				circleC.PenPattern = PenPattern;
				circleC.PenWidth = PenWidth;
				circleC.CGColor = CGColor;
				circleC.AlwaysPaint = AlwaysPaint;
				circleC.ShowPaint = ShowPaint;
				// Hatch settings are carried onto the circle primitive only for the Hatching style
				// with a non-zero HatchStyle.
				short style = HatchStyle;
				if (style != 0 && CircleStyle == CircleHatchStyles.Hatching) {
					circleC.HatchStyle = style;
					circleC.HatchPitch = HatchPitch;
					circleC.HatchWidth = HatchWidth;
				}
				// Paint turns on CG paint and forces it to be shown always, overriding the flags
				// copied from this luminaire just above.
				if (CircleStyle == CircleHatchStyles.Paint) {
					circleC.Paint = PaintFlags.Cg;
					circleC.AlphaPaint = false;
					circleC.ShowPaint = true;
					circleC.AlwaysPaint = true;
				}
				primlst.Add(circleC);
				switch (CircleStyle) {
					case CircleHatchStyles.Cross:
					case CircleHatchStyles.CrossPaint:
					case CircleHatchStyles.CrossHatch: {
						// The same 45° diagonal geometry as the drawing path, here as two Line
						// primitives.
						double length = Circle.Radius * System.Math.Sqrt(2.0) * 0.5;
						Math.Point dY = YVector * length;
						Math.Point vect = Circle.Vector * length + dY;
						for (int cnt = 0; cnt < 2; cnt++) {
							Line line = new Line();
							line.PenColor = PenColor;
							line.PenPattern = PenPattern;
							line.PenWidth = PenWidth;
							line.CGColor = CGColor;
							Math.Point s = Circle.Center + vect;
							line.Shape.S = s;
							Math.Point e = Circle.Center - vect;
							line.Shape.E = e;
							primlst.Add(line);
							dY = YVector * length;
							vect = Circle.Vector * length - dY;
						}
						break;
					}
				}
				// && binds tighter than ||, so CrossPaint always qualifies while CrossHatch also
				// needs a non-zero HatchStyle.
				if (HatchStyle != 0 && CircleStyle == CircleHatchStyles.CrossHatch || CircleStyle == CircleHatchStyles.CrossPaint) {
					for (int cnt = 0; cnt < 2; cnt++) {
						WallSides arcSide = cnt == 0 ? WallSides.Top : WallSides.Bottom;
						PointArray points = GetArcPoints(null, arcSide);
						Math.Point center = Circle.Center;
						points.Add(center);
						FillStyles fillStyle;
						// CrossPaint produces painted wedges and CrossHatch produces hatched
						// wedges.
						if (CircleStyle != CircleHatchStyles.CrossHatch) {
							fillStyle = FillStyles.Paint;
						} else {
							fillStyle = FillStyles.Hatching;
						}
						PaintArea circH = CreatePaintAreaPrimitive(fillStyle);
						circH.SetPoints(points);
						primlst.Add(circH);
					}

				}
				// A wall side adds one painted quarter segment, bounded by the arc alone.
				WallSides wall_s = WallSide;
				if (wall_s != WallSides.None) {
					PointArray w_points = GetArcPoints(null, wall_s);
					PaintArea wallH = CreatePaintAreaPrimitive(FillStyles.Paint);
					wallH.SetPoints(w_points);
					primlst.Add(wallH);
				}
			}

			for (int cnt = 0; cnt < 2; cnt++) {
				Side side = cnt == 0 ? Side.Left : Side.Right;
				if (side == Side.Left && HideLeft || side == Side.Right && HideRight) {
					continue;
				}
				// The outline is the four-corner open shape, and the left side comes back reversed
				// from GetRectPoints.
				PointArray points = GetRectPoints(null, side, false);
				Polyline srcPlgn = new Polyline();
				srcPlgn.PenColor = PenColor;
				srcPlgn.PenPattern = PenPattern;
				srcPlgn.PenWidth = PenWidth;
				srcPlgn.CGColor = CGColor;
				srcPlgn.Points.Add(points);
				primlst.Add(srcPlgn);
				// Full-rectangle fills use the arc-trimmed shape. Hatching hatches it and Paint
				// paints it.
				if (RectStyle == RectHatchStyles.Hatching || RectStyle == RectHatchStyles.Paint) {
					// Hatch
					points = GetRectPoints(null, side, true);
					FillStyles fillStyle = RectStyle != RectHatchStyles.Hatching ? FillStyles.Paint : FillStyles.Hatching;
					PaintArea polyH = CreatePaintAreaPrimitive(fillStyle);
					polyH.SetPoints(points);
					primlst.Add(polyH);
				}else if (RectStyle != RectHatchStyles.None) {
					// Fill
					bool upper = false;
					// The lower half is tried first, then the upper. GetHalfRectFillStyle returns
					// None for the half that stays empty, which is skipped. For example,
					// HalfPaintU yields one painted upper half, while HatchAndPaint yields a
					// painted lower half and a hatched upper half. Rect and Transparent reach this
					// loop but produce no fill.
					for (int half = 0; half < 2; half++) {
						FillStyles style = GetHalfRectFillStyle(upper);
						if (style == FillStyles.None) {
							upper = true;
							continue;
						}
						PointArray rPoints = GetRectHalfPoints(null, side, upper);
						PaintArea fPloln = CreatePaintAreaPrimitive(style);
						fPloln.SetPoints(rPoints);
						primlst.Add(fPloln);
						upper = true;
					}
				}
			}
			return primlst;
		}

		#endregion

		#region Private method

		/// <summary>
		/// Create the points of a side rect.
		/// </summary>
		private PointArray GetRectPoints(IDrawingSurface drawingSurface, Side side, bool paintArea) {
			// halfX is the offset along Vector where the rectangle's top and bottom edges meet the
			// circle: √(r² − (H/2)²) when the diameter exceeds Height, otherwise 0. For r = 5 and
			// H = 6, halfY = 3 and halfX = 4. With the circle hidden, the inner edge sits on the
			// center line.
			PointArray points = new PointArray();
			double height = Height;
			double halfY = height * 0.5;
			double halfX = 0.0;
			if (!HideCircle) {
				double radius = Circle.Radius;
				if ((radius * 2.0) > height) {
					halfX = System.Math.Sqrt((radius * radius) - (halfY * halfY));
				}
			}
			Math.Point dX = Circle.Vector;
			Math.Point dY = YVector;

			// Negating the X axis mirrors the right-side construction to build the left side.
			if (side == Side.Left) {
				dX.op_MultiplicationAssignment(-1.0);
			}

			// Corners are added in the order inner top, outer top, outer bottom, inner bottom. The
			// arc code and the reversal below rely on this order.
			Math.Point co1 = Circle.Center + (dX * halfX) + dY * halfY;
			points.Add(co1);
			Math.Point co2 = Circle.Center + (dX * (Width * 0.5)) + dY * halfY;
			points.Add(co2);
			Math.Point co3 = Circle.Center + (dX * (Width * 0.5)) - dY * halfY;
			points.Add(co3);
			Math.Point co4 = Circle.Center + (dX * halfX) - dY * halfY;
			points.Add(co4);

			// Arc
			if (paintArea && !HideCircle) {
				ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
				arc.Center = Circle.Center;
				arc.Normal = Circle.Normal;
				arc.Vector = Circle.Vector;
				double radius = Circle.Radius;
				arc.Radius = radius;
				// When the rectangle is at least as tall as the circle, a half circle is traced
				// from 270° with a sweep of +180° for Right or −180° for Left. Otherwise the arc
				// runs from the inner-bottom corner's angle to the inner-top corner's angle, with
				// the difference adjusted by Angle.Revise.
				if ((radius * 2.0) <= Height + 0.001) {
					if (side == Side.Right) {
						arc.StartAngle = 270.0;
						arc.SweepAngle = 180.0;
					} else {
						arc.StartAngle = 270.0;
						arc.SweepAngle = -180.0;
					}
				} else {
					Math.Point co7 = points[3];
					arc.StartAngle = Circle.GetAngle(co7);
					Math.Point co0 = points[0];
					double angle = arc.StartAngle;
					arc.SweepAngle = Angle.Revise(Circle.GetAngle(co0) - angle);
				}
				PointArray arcPoints = arc.Divide();
				points.Add(arcPoints);
			}

			// Localize
			if (drawingSurface != null) {
				// Each point is moved into surface coordinates by the transform matrix and then
				// the transform scale, the same order used for the circle in drawing.
				for (int i = 0; i < points.Count; i++) {
					Matrix transformMatrix = drawingSurface.TransformMatrix;
					Math.Point point2 = points[i] * transformMatrix;
					points[i] = point2;
					point2 = points[i] * drawingSurface.TransformScale;
					points[i] = point2;
				}
			}

			// reverse
			if (!paintArea && side == Side.Left) {
				points.Reverse();
			}
			return points;
		}

		/// <summary>
		/// Create the points for hatching.
		/// </summary>
		private PointArray GetRectHalfPoints(IDrawingSurface drawingSurface, Side side, bool upper) {
			// Builds one half of a side rectangle, between the center line and the top edge
			// (upper) or the bottom edge. dX is the same circle-intersection offset as halfX in
			// GetRectPoints.
			PointArray points = new PointArray();
			double height = Height;
			double dY = height * 0.5;
			double dX = 0.0;
			if (!HideCircle) {
				double radius = Circle.Radius;
				if ((radius * 2.0) > height) {
					dX = System.Math.Sqrt((radius * radius) - (dY * dY));
				}
			}
			Math.Point vector = Circle.Vector;
			Math.Point dir = YVector;

			if (side == Side.Left) {
				vector.op_MultiplicationAssignment(-1.0);
			}

			// Points are added in the order inner point on the center line, outer point on the
			// center line, outer edge corner, inner edge corner. The arc below starts from
			// points[3].
			if (upper) {
				// Upper part
				Math.Point p1 = vector * dX;
				Math.Point p = Circle.Center + p1;
				points.Add(p);
				Math.Point p2 = vector * (Width * 0.5);
				Math.Point p3 = Circle.Center + p2;
				points.Add(p3);
				Math.Point p4 = dir * dY;
				Math.Point p5 = vector * (Width * 0.5);
				Math.Point p6 = Circle.Center + p5 + p4;
				points.Add(p6);
				Math.Point p7 = dir * dY;
				Math.Point p8 = vector * dX;
				Math.Point p9 = Circle.Center + p8 + p7;
				points.Add(p9);
			} else {
				// Lower part
				Math.Point p10 = vector * dX;
				Math.Point p11 = Circle.Center + p10;
				points.Add(p11);
				Math.Point p12 = vector * (Width * 0.5);
				Math.Point p13 = Circle.Center + p12;
				points.Add(p13);
				Math.Point p14 = dir * dY;
				Math.Point p15 = vector * (Width * 0.5);
				Math.Point p16 = Circle.Center + p15 - p14;
				points.Add(p16);
				Math.Point p17 = dir * dY;
				Math.Point p18 = vector * dX;
				Math.Point p19 = Circle.Center + p18 - p17;
				points.Add(p19);
			}

			// Arc
			if (!HideCircle) {
				ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
				arc.Center = Circle.Center;
				arc.Normal = Circle.Normal;
				arc.Vector = Circle.Vector;
				double radius = Circle.Radius;
				arc.Radius = radius;
				// A tall rectangle gets a quarter arc from 270° of ±90°. For the upper half the
				// arc's normal is negated, mirroring its angles so the same start and sweep trace
				// the upper quarter.
				if ((radius * 2.0) <= Height + 0.001) {
					if (upper) {
						arc.Normal.op_MultiplicationAssignment(-1.0);
					}
					if (side == Side.Right) {
						arc.StartAngle = 270.0;
						arc.SweepAngle = 90.0;
					} else {
						arc.StartAngle = 270.0;
						arc.SweepAngle = -90.0;
					}
				} else {
					// Otherwise the arc runs from the inner edge corner to the inner center-line
					// point, with the sweep adjusted by Angle.Revise.
					Math.Point co7 = points[3];
					arc.StartAngle = Circle.GetAngle(co7);
					Math.Point co0 = points[0];
					double angle = arc.StartAngle;
					arc.SweepAngle = Angle.Revise(Circle.GetAngle(co0) - angle);
				}
				PointArray arcPoints = arc.Divide();
				points.Add(arcPoints);
			}

			// Localize
			if (drawingSurface != null) {
				// The same matrix-then-scale localization as GetRectPoints.
				for (int i = 0; i < points.Count; i++) {
					Matrix tfm = drawingSurface.TransformMatrix;
					Math.Point p20 = points[i] * tfm;
					points[i] = p20;
					p20 = points[i] * drawingSurface.TransformScale;
					points[i] = p20;
				}
			}
			return points;
		}

		/// <summary>
		/// Creates the points of a half circle.
		/// </summary>
		private PointArray GetArcPoints(IDrawingSurface drawingSurface, WallSides side) {
			// A 90° arc centered on the named side: Bottom 225°–315°, Left 135°–225°, Top
			// 45°–135°, Right 315°–45°. Callers here never pass None.
			ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
			arc.Center = Circle.Center;
			arc.Normal = Circle.Normal;
			arc.Vector = Circle.Vector;
			arc.Radius = Circle.Radius;
			arc.SweepAngle = 90.0;
			switch (side) {
				case WallSides.Bottom:
					arc.StartAngle = 225.0;
					break;
				case WallSides.Left:
					arc.StartAngle = 135.0;
					break;
				case WallSides.Top:
					arc.StartAngle = 45.0;
					break;
				case WallSides.Right:
					arc.StartAngle = 315.0;
					break;
			}
			PointArray points = arc.Divide();
			if (drawingSurface != null) {
				for (int i = 0; i < points.Count; i++) {
					Matrix transformMatrix = drawingSurface.TransformMatrix;
					Math.Point point = points[i] * transformMatrix;
					points[i] = point;
					point = points[i] * drawingSurface.TransformScale;
					points[i] = point;
				}
			}
			return points;
		}

		/// <summary>
		/// Return painting-specific constants.
		/// </summary>
		private FillStyles GetHalfRectFillStyle(bool upper) {
			// A suffix of L selects the lower half and U the upper half. The combined styles fill
			// both halves in opposite ways, and any other style fills neither.
			switch (RectStyle) {
				case RectHatchStyles.HalfPaintL:
					return upper ? FillStyles.None : FillStyles.Paint;
				case RectHatchStyles.HalfPaintU:
					return upper ? FillStyles.Paint : FillStyles.None;
				case RectHatchStyles.HalfHatchL:
					return upper ? FillStyles.None : FillStyles.Hatching;
				case RectHatchStyles.HalfHatchU:
					return upper ? FillStyles.Hatching : FillStyles.None;
				case RectHatchStyles.HatchAndPaint:
					return upper ? FillStyles.Hatching : FillStyles.Paint;
				case RectHatchStyles.PaintAndHatch:
					return upper ? FillStyles.Paint : FillStyles.Hatching;
				default:
					return FillStyles.None;
			}
		}

		/// <summary>
		/// Create PaintArea primitive according to request constant.
		/// </summary>
		private PaintArea CreatePaintAreaPrimitive(FillStyles style) {
			// Returns null for None, so every caller first filters that value out.
			if (style == FillStyles.None) {
				return null;
			}

			PaintArea primPaint = new PaintArea();
			primPaint.PenColor = PenColor;
			primPaint.AlwaysPaint = AlwaysPaint;
			primPaint.ShowPaint = ShowPaint;
			// A hatch area takes this luminaire's hatch settings. A paint area instead gets CG
			// paint, forced shown and always painted, overriding the flags copied above.
			if (style == FillStyles.Hatching) {
				primPaint.HatchPitch = HatchPitch;
				primPaint.HatchStyle = HatchStyle;
				primPaint.HatchWidth = HatchWidth;
			} else {
				primPaint.Paint = PaintFlags.Cg;
				primPaint.AlphaPaint = false;
				primPaint.ShowPaint = true;
				primPaint.AlwaysPaint = true;
			}
			return primPaint;
		}

		#endregion

		#region Nested type

		/// <summary>
		/// An enumerated type that depicts the lighting on the circle.
		/// </summary>
		public enum CircleHatchStyles {
			/// <summary>
			/// Only Paint, Hatching and the three Cross values trigger fills, hatches or lines.
			/// Circle and Transparent draw just the circle outline.
			/// </summary>
			None,
			Paint,
			Hatching,
			Cross,
			CrossPaint,
			CrossHatch,
			Circle = 6,
			Transparent = 7,
		}

		/// <summary>
		/// An enumerated type that depicts the lighting of the rects.
		/// </summary>
		public enum RectHatchStyles {
			/// <summary>
			/// Rect and Transparent produce only the rectangle outlines, both when drawing and when
			/// breaking down.
			/// </summary>
			None,
			Paint,
			Hatching,
			HalfPaintL,
			HalfPaintU,
			HalfHatchL,
			HalfHatchU,
			HatchAndPaint,
			PaintAndHatch,
			Rect = 9,
			Transparent = 10,
		}

		/// <summary>
		/// An enumerated type indicating which side of the illumination.
		/// </summary>
		public enum WallSides {
			/// <summary>
			/// None means no wall fill. Each other value picks a quarter arc in GetArcPoints.
			/// </summary>
			None,
			Bottom,
			Left,
			Top,
			Right
		}

		/// <summary>
		/// An enumerated type that depicts a hidden area.
		/// </summary>
		public enum HideAreaTypes {
			/// <summary>
			/// Read by GetCrossPointXY. None gives no crossings, All adds rectangle crossings to
			/// the circle's, and any other value uses the circle alone.
			/// </summary>
			None,
			Circle,
			All
		}

		/// <summary>
		/// Left is produced by negating Circle.Vector in the point helpers.
		/// </summary>
		private enum Side {
			Left,
			Right
		}

		/// <summary>
		/// None marks an empty half and must never reach CreatePaintAreaPrimitive's callers as a
		/// primitive.
		/// </summary>
		private enum FillStyles {
			None,
			Paint,
			Hatching
		}

		#endregion
	}
}
