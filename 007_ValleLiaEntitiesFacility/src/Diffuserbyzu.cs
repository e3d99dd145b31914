/*
 * Builds the drawing primitives for a diffuser part from its string properties and from
 * PartsAlignmentInfo, which supplies the origin point, the face normal and the X and Y direction
 * vectors. GetPrimitivesLiner2 draws a linear outlet as a frame, a body and a row of slots picked
 * by the kind property. Some non-surface views are handed to GetPrimitivesLinerPlane, which draws
 * a flat outline with marking and an optional hidden pen pattern. GetPrimitivesGallery draws an
 * optional tapered chamber, a four-bar frame and a stack of 45-degree louvers. Each method fills a
 * new keyed Primitives collection and returns it.
 */
using System;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using StringConvert = ValleLia.Math.StringConvert;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Primitives.Rectangle;

namespace ValleLia.Entities.Facility
{
	public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
	{
		/// <summary>
		/// Returns the shapes of the linear diffuser. Surfaces of type Elevation, Plane or Section
		/// skip both view-direction tests, so they get the frame and body cubes and the openings.
		/// Any other surface that IsPlaneView accepts gets the plane outline instead. The remaining
		/// surfaces compare the normal with the view to choose between flat rectangles and cubes.
		/// </summary>
		private ValleLia.Primitives.Primitives GetPrimitivesLiner2(IDrawingSurface drawingSurface)
		{
			ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
			bool isSurfaceView = drawingSurface.Type == DrawingSurfaceType.Elevation || drawingSurface.Type == DrawingSurfaceType.Plane || drawingSurface.Type == DrawingSurfaceType.Section;
			if (!isSurfaceView && IsPlaneView(drawingSurface))
			{
				return GetPrimitivesLinerPlane(drawingSurface);
			}
			double length = StringConvert.ToDouble(base.GetPropertyValue("長さ"));
			double frameWidth = StringConvert.ToDouble(base.GetPropertyValue("FW(外枠の横)"));
			double frameHeight = StringConvert.ToDouble(base.GetPropertyValue("FH(外枠の縦)"));
			double frameDepth = StringConvert.ToDouble(base.GetPropertyValue("FD(外枠の厚み)"));
			StringConvert.ToDouble(base.GetPropertyValue("ボックス高さ"));
			StringConvert.ToDouble(base.GetPropertyValue("ボックス横サイズ(天端)"));
			StringConvert.ToDouble(base.GetPropertyValue("ボックス高さサイズ(側面)"));
			double outletHeight = StringConvert.ToDouble(base.GetPropertyValue("制気口の高さ"));
			StringConvert.ToDouble(base.GetPropertyValue("ネックの長さ"));
			int bladeCount = StringConvert.ToInt32(base.GetPropertyValue("羽根数"));
			string kind = base.GetPropertyValue("種別");
			double width = StringConvert.ToDouble(base.GetPropertyValue("幅"));
			bool facesView = false;
			// The screen Z axis is taken back into model space with the reverse transform;
			// facesView is true when the part's normal is near that direction, meaning the outlet
			// is seen face-on.
			if (!isSurfaceView)
			{
				Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
				Point viewDirection = Point.ZVector * transformReverseMatrix;
				facesView = base.PartsAlignmentInfo.Normal.IsNear(viewDirection);
			}
			// Both branches below set these, and the center lines at the end take their size from
			// them.
			double outerWidth;
			double outerHeight;
			// Face-on, two flat rectangles are drawn: the inner one is length by width, and the
			// outer one adds the frame on each side. For example, length 600, width 100, FW 20 and
			// FH 15 give an outer rectangle of 640 by 130.
			if (facesView)
			{
				Rectangle innerRect = new Rectangle();
				innerRect.Shape.Center = base.PartsAlignmentInfo.Point;
				innerRect.Shape.Normal = base.PartsAlignmentInfo.Normal;
				innerRect.Shape.Vector = base.PartsAlignmentInfo.Vector;
				innerRect.Shape.Height = width;
				innerRect.Shape.Width = length;
				primitives.Add("Rect", innerRect);
				Rectangle outerRect = new Rectangle();
				outerRect.Shape.Center = base.PartsAlignmentInfo.Point;
				outerRect.Shape.Normal = base.PartsAlignmentInfo.Normal;
				outerRect.Shape.Vector = base.PartsAlignmentInfo.Vector;
				outerHeight = frameHeight * 2.0 + width;
				outerRect.Shape.Height = outerHeight;
				outerWidth = frameWidth * 2.0 + length;
				outerRect.Shape.Width = outerWidth;
				primitives.Add("Rect1", outerRect);
			}
			else
			{
				// The frame cube's lower face uses the reversed normal with depth FD. The body
				// cube's lower face uses the normal itself with depth outletHeight, and it is 1
				// smaller than the opening in each direction.
				Cube frame = new Cube();
				frame.Depth = frameDepth;
				frame.ShapeOfLower.Center = base.PartsAlignmentInfo.Point;
				frame.ShapeOfLower.Normal = -base.PartsAlignmentInfo.Normal;
				frame.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
				outerWidth = frameWidth * 2.0 + length;
				frame.ShapeOfLower.Width = outerWidth;
				outerHeight = frameHeight * 2.0 + width;
				frame.ShapeOfLower.Height = outerHeight;
				primitives.Add("Cube3", frame);
				Cube body = new Cube();
				body.Depth = outletHeight;
				body.ShapeOfLower.Center = base.PartsAlignmentInfo.Point;
				body.ShapeOfLower.Normal = base.PartsAlignmentInfo.Normal;
				body.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
				body.ShapeOfLower.Width = length - 1.0;
				body.ShapeOfLower.Height = width - 1.0;
				primitives.Add("Cube4", body);
			}
			// Openings are drawn on every surface of the three named types. On any other surface
			// they appear only when the normal, mapped into view coordinates, has a Z within 0.001
			// of -1.
			bool showOpenings = isSurfaceView;
			if (!isSurfaceView)
			{
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				Point normalInView = base.PartsAlignmentInfo.Normal * transformMatrix;
				showOpenings = ValleLia.Math.Calc.IsNearValue(normalInView.Z, -1.0, 0.001);
			}
			if (showOpenings)
			{
				// Each kind places its slots on a plane FD back from the origin against the
				// normal. It splits the width into 2n-1 equal bands and makes every other band a
				// slot, so the slots and gaps fill the width exactly. A kind not listed here gets
				// no openings.
				if (kind == "シングル")
				{
					Rectangle opening = new Rectangle();
					Point center = base.PartsAlignmentInfo.Point - base.PartsAlignmentInfo.Normal * frameDepth;
					opening.Shape.Center = center;
					opening.Shape.Normal = base.PartsAlignmentInfo.Normal;
					opening.Shape.Vector = base.PartsAlignmentInfo.Vector;
					opening.Shape.Height = width;
					opening.Shape.Width = length;
					primitives.Add("Rectangle", opening);
				}
				else if (kind == "ダブル")
				{
					// Two slots, each a third of the width, are centered one slot height above and
					// below the origin. Width 300 gives slots 100 high spanning 50 to 150 and -150
					// to -50 along the Y vector.
					double slotHeight = width / 3.0;
					Rectangle upperSlot = new Rectangle();
					Point upperShift = base.PartsAlignmentInfo.YVector * slotHeight;
					Point center = base.PartsAlignmentInfo.Point - base.PartsAlignmentInfo.Normal * frameDepth + upperShift;
					upperSlot.Shape.Center = center;
					upperSlot.Shape.Normal = base.PartsAlignmentInfo.Normal;
					upperSlot.Shape.Vector = base.PartsAlignmentInfo.Vector;
					upperSlot.Shape.Height = slotHeight;
					upperSlot.Shape.Width = length;
					primitives.Add("Rectangle1", upperSlot);
					Rectangle lowerSlot = new Rectangle();
					Point lowerShift = base.PartsAlignmentInfo.YVector * slotHeight;
					Point depthShift = base.PartsAlignmentInfo.Normal * frameDepth;
					Point lowerCenter = base.PartsAlignmentInfo.Point - depthShift - lowerShift;
					lowerSlot.Shape.Center = lowerCenter;
					lowerSlot.Shape.Normal = base.PartsAlignmentInfo.Normal;
					lowerSlot.Shape.Vector = base.PartsAlignmentInfo.Vector;
					lowerSlot.Shape.Height = slotHeight;
					lowerSlot.Shape.Width = length;
					primitives.Add("Rectangle2", lowerSlot);
				}
				else if (kind == "トリプル")
				{
					// Five equal bands, three of them slots, with s = width/5 and centers at -2s,
					// 0 and +2s. Width 500 gives centers at -200, 0 and 200, spanning -250 to 250.
					double slotHeight = width / 5.0;
					Point firstShift = base.PartsAlignmentInfo.YVector * slotHeight * 2.0;
					Point depthShift = base.PartsAlignmentInfo.Normal * frameDepth;
					Point start = base.PartsAlignmentInfo.Point - depthShift - firstShift;
					for (int i = 0; i < 3; i++)
					{
						Rectangle slot = new Rectangle();
						Point step = base.PartsAlignmentInfo.YVector * slotHeight * 2.0 * i;
						Point center = start + step;
						slot.Shape.Center = center;
						slot.Shape.Normal = base.PartsAlignmentInfo.Normal;
						slot.Shape.Vector = base.PartsAlignmentInfo.Vector;
						slot.Shape.Height = slotHeight;
						slot.Shape.Width = length;
						primitives.Add("Rectangle" + i.ToString(), slot);
					}
				}
				else if (kind == "カルテット")
				{
					// Seven equal bands, four of them slots, with s = width/7 and centers at -3s,
					// -s, +s and +3s.
					double slotHeight = width / 7.0;
					Point firstShift = base.PartsAlignmentInfo.YVector * slotHeight * 3.0;
					Point depthShift = base.PartsAlignmentInfo.Normal * frameDepth;
					Point start = base.PartsAlignmentInfo.Point - depthShift - firstShift;
					for (int j = 0; j < 4; j++)
					{
						Rectangle slot = new Rectangle();
						Point step = base.PartsAlignmentInfo.YVector * slotHeight * 2.0 * j;
						Point center = start + step;
						slot.Shape.Center = center;
						slot.Shape.Normal = base.PartsAlignmentInfo.Normal;
						slot.Shape.Vector = base.PartsAlignmentInfo.Vector;
						slot.Shape.Height = slotHeight;
						slot.Shape.Width = length;
						primitives.Add("Rectangle" + j.ToString(), slot);
					}
				}
				else if (kind == "カームライン")
				{
					// One blade gives a single opening the full width, which matches the general
					// formula with n = 1. A blade count of 0 draws nothing. A negative count
					// reaches the general branch but skips the loop because of the positive-count
					// check.
					if (bladeCount == 1)
					{
						Rectangle opening = new Rectangle();
						Point depthShift = base.PartsAlignmentInfo.Normal * frameDepth;
						Point center = base.PartsAlignmentInfo.Point - depthShift;
						opening.Shape.Center = center;
						opening.Shape.Normal = base.PartsAlignmentInfo.Normal;
						opening.Shape.Vector = base.PartsAlignmentInfo.Vector;
						opening.Shape.Height = width;
						opening.Shape.Width = length;
						primitives.Add("Rectangle", opening);
					}
					else if (bladeCount != 0)
					{
						// General case: with 3 blades and width 250, s = 50 and the first center
						// lies 100 below the origin along the Y vector. The loop then steps 2s =
						// 100 each time, giving centers at -100, 0 and 100.
						double slotHeight = width / (bladeCount * 2 - 1);
						Point firstShift = base.PartsAlignmentInfo.YVector * slotHeight * (bladeCount - 1);
						Point depthShift = base.PartsAlignmentInfo.Normal * frameDepth;
						Point start = base.PartsAlignmentInfo.Point - depthShift - firstShift;
						int index = 0;
						if (bladeCount > 0)
						{
							do
							{
								Rectangle slot = new Rectangle();
								Point step = base.PartsAlignmentInfo.YVector * slotHeight * 2.0 * index;
								Point center = start + step;
								slot.Shape.Center = center;
								slot.Shape.Normal = base.PartsAlignmentInfo.Normal;
								slot.Shape.Vector = base.PartsAlignmentInfo.Vector;
								slot.Shape.Height = slotHeight;
								slot.Shape.Width = length;
								// Keys run Rectangle0, Rectangle1 and so on, matching the keys
								// used by the triple and quartet kinds.
								primitives.Add("Rectangle" + index.ToString(), slot);
								index++;
							}
							while (index < bladeCount);
						}
					}
				}
			}
			// Center lines need both the display check for this surface and a viewport that does
			// not hide them. They span the outer frame size computed above.
			if (IsCenterLineDiaplay(drawingSurface) && !IsHideCenterLine(drawingSurface.ViewportID))
			{
				CreateCenterLines(outerWidth, outerHeight, primitives);
			}
			return primitives;
		}

		/// <summary>
		/// Draws the plan outline of the linear diffuser: a thin cube of the opening size with its
		/// marking, plus a flat face the size of the outer frame. Unlike GetPrimitivesLiner2, this
		/// method gates the center lines only on IsHideCenterLine.
		/// </summary>
		private ValleLia.Primitives.Primitives GetPrimitivesLinerPlane(IDrawingSurface drawingSurface)
		{
			ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
			double length = StringConvert.ToDouble(base.GetPropertyValue("長さ"));
			double width = StringConvert.ToDouble(base.GetPropertyValue("幅"));
			double frameWidth = StringConvert.ToDouble(base.GetPropertyValue("FW(外枠の横)"));
			double frameHeight = StringConvert.ToDouble(base.GetPropertyValue("FH(外枠の縦)"));
			base.GetPropertyValue("種別");
			Cube cube = new Cube();
			// The cube has a fixed depth of 10. SetMarking receives this cube and the same
			// collection, so any marking it adds joins the returned shapes.
			cube.Depth = 10.0;
			cube.ShapeOfLower.Center = base.PartsAlignmentInfo.Point;
			cube.ShapeOfLower.Normal = base.PartsAlignmentInfo.Normal;
			cube.ShapeOfLower.Vector = base.PartsAlignmentInfo.Vector;
			cube.ShapeOfLower.Width = length;
			cube.ShapeOfLower.Height = width;
			primitives.Add("Cube1", cube);
			SetMarking(cube, primitives, drawingSurface);
			// From here on, width and length hold the outer sizes. The cube above has already
			// taken the inner ones, so this reassignment must stay after it.
			width = frameHeight * 2.0 + width;
			length = frameWidth * 2.0 + length;
			Point center = base.PartsAlignmentInfo.Point;
			Point right = base.PartsAlignmentInfo.Vector * (length * 0.5);
			Point up = base.PartsAlignmentInfo.YVector * (width * 0.5);
			// The corners go top-right, bottom-right, bottom-left, top-left, each half the outer
			// size from the origin along the X and Y vectors.
			Face face = new Face();
			Point topRight = center + right + up;
			face.Point0 = topRight;
			Point bottomRight = center + right - up;
			face.Point1 = bottomRight;
			Point bottomLeft = center - right - up;
			face.Point2 = bottomLeft;
			Point topLeft = center - right + up;
			face.Point3 = topLeft;
			primitives.Add("Face", face);
			// The hidden pen is applied to everything added so far, including anything SetMarking
			// added, but not to the center lines added afterwards.
			if (IsBoxOrDuctVisible(drawingSurface))
			{
				foreach (Primitive primitive in primitives.Values)
				{
					primitive.SetPenPattern(DiffuserHiddenPattern);
				}
			}
			if (!IsHideCenterLine(drawingSurface.ViewportID))
			{
				CreateCenterLines(length, width, primitives);
			}
			return primitives;
		}

		/// <summary>
		/// Draws the gallery diffuser: an optional chamber box, then a frame of four cubes around
		/// an opening that is length wide and height tall, then horizontal louvers. Without a box,
		/// the opening takes its size from the 幅 and 高さ properties and the chamber is skipped.
		/// </summary>
		private ValleLia.Primitives.Primitives GetPrimitivesGallery(IDrawingSurface drawingSurface)
		{
			ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
			double chamberWidth = StringConvert.ToDouble(base.GetPropertyValue("チャンバー幅"));
			double length = StringConvert.ToDouble(base.GetPropertyValue("チャンバー長さ"));
			double height = StringConvert.ToDouble(base.GetPropertyValue("チャンバー高さ"));
			double frameWidth = StringConvert.ToDouble(base.GetPropertyValue("FW(外枠の横)"));
			double frameHeight = StringConvert.ToDouble(base.GetPropertyValue("FH(外枠の縦)"));
			double frameDepth = StringConvert.ToDouble(base.GetPropertyValue("FD(外枠の厚み)"));
			bool showChamber = StringConvert.ToBoolean(base.GetPropertyValue("チャンバーの表示"));
			bool showOutlet = StringConvert.ToBoolean(base.GetPropertyValue("制気口の表示"));
			bool isSurfaceView = drawingSurface.Type == DrawingSurfaceType.Elevation || drawingSurface.Type == DrawingSurfaceType.Plane || drawingSurface.Type == DrawingSurfaceType.Section;
			if (!IsEnabledHaveBox())
			{
				length = StringConvert.ToDouble(base.GetPropertyValue("幅"));
				height = StringConvert.ToDouble(base.GetPropertyValue("高さ"));
			}
			else
			{
				// The chamber is a tapered box. Its upper face is narrowed by tan 15° times the
				// chamber width and shifted back by half that amount. A chamber width of 200
				// narrows it by about 53.6 and gives an offset of about -26.8.
				if (showChamber)
				{
					CubeLean cubeLean = new CubeLean();
					if (showOutlet)
					{
						// The chamber's lower face is hidden only when the outlet is drawn as
						// well.
						cubeLean.HideShapeOfLower = true;
					}
					cubeLean.ShapeOfLower.Center = base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.Normal * height * 0.5;
					cubeLean.ShapeOfLower.Normal = base.PartsAlignmentInfo.Vector;
					cubeLean.ShapeOfLower.Vector = -base.PartsAlignmentInfo.Normal;
					cubeLean.Depth = chamberWidth;
					cubeLean.ShapeOfLower.Height = length;
					cubeLean.ShapeOfLower.Width = height;
					cubeLean.HeightOfUpper = length;
					cubeLean.WidthOfUpper = height - System.Math.Tan(Angle.ToRadian(15.0)) * chamberWidth;
					cubeLean.OffsetOfXVector = System.Math.Tan(Angle.ToRadian(15.0)) * chamberWidth * -0.5;
					primitives.Add("CubeLean", cubeLean);
				}
				// With a box but no outlet, the method returns only the chamber, or an empty
				// collection when the chamber is switched off.
				if (!showOutlet)
				{
					return primitives;
				}
			}
			Point normal;
			// The frame faces along the X vector, reversed when ReverseX is set. Every frame cube
			// is set FD back against this direction.
			if (base.PartsAlignmentInfo.ReverseX)
			{
				normal = -base.PartsAlignmentInfo.Vector;
			}
			else
			{
				normal = base.PartsAlignmentInfo.Vector;
			}
			// The lower and upper bars are FH thick and length long. They are centered half a bar
			// below 0 and half a bar above height along the normal, so the opening spans 0 to
			// height.
			Cube lowerFrame = new Cube();
			Point lowerDepthShift = normal * frameDepth;
			double halfFrameHeight = frameHeight * 0.5;
			Point lowerShift = base.PartsAlignmentInfo.Normal * halfFrameHeight;
			Point lowerCenter = base.PartsAlignmentInfo.Point - lowerShift - lowerDepthShift;
			lowerFrame.ShapeOfLower.Center = lowerCenter;
			lowerFrame.ShapeOfLower.Normal = normal;
			lowerFrame.ShapeOfLower.Vector = base.PartsAlignmentInfo.Normal;
			lowerFrame.Depth = frameDepth;
			lowerFrame.ShapeOfLower.Width = frameHeight;
			lowerFrame.ShapeOfLower.Height = length;
			primitives.Add("Cube1", lowerFrame);
			Cube upperFrame = new Cube();
			Point upperDepthShift = normal * frameDepth;
			Point upperShift = base.PartsAlignmentInfo.Normal * (halfFrameHeight + height);
			Point upperCenter = base.PartsAlignmentInfo.Point + upperShift - upperDepthShift;
			upperFrame.ShapeOfLower.Center = upperCenter;
			upperFrame.ShapeOfLower.Normal = normal;
			upperFrame.ShapeOfLower.Vector = base.PartsAlignmentInfo.Normal;
			upperFrame.Depth = frameDepth;
			upperFrame.ShapeOfLower.Width = frameHeight;
			upperFrame.ShapeOfLower.Height = length;
			primitives.Add("Cube2", upperFrame);
			// The side bars sit FW/2 + length/2 out along the Y vector, at mid-height. They are
			// 2FH + height long, so they cover the ends of both horizontal bars. The left bar adds
			// the Y offset and the right bar subtracts it.
			Cube leftFrame = new Cube();
			Point leftDepthShift = normal * frameDepth;
			double sideDistance = frameWidth * 0.5 + length * 0.5;
			Point sideShift = base.PartsAlignmentInfo.YVector * sideDistance;
			double halfHeight = height * 0.5;
			Point middleShift = base.PartsAlignmentInfo.Normal * halfHeight;
			Point leftCenter = base.PartsAlignmentInfo.Point + middleShift + sideShift - leftDepthShift;
			leftFrame.ShapeOfLower.Center = leftCenter;
			leftFrame.ShapeOfLower.Normal = normal;
			leftFrame.ShapeOfLower.Vector = base.PartsAlignmentInfo.Normal;
			leftFrame.Depth = frameDepth;
			double sideWidth = frameHeight * 2.0 + height;
			leftFrame.ShapeOfLower.Width = sideWidth;
			leftFrame.ShapeOfLower.Height = frameWidth;
			primitives.Add("Cube3", leftFrame);
			Cube rightFrame = new Cube();
			Point rightDepthShift = normal * frameDepth;
			Point rightSideShift = base.PartsAlignmentInfo.YVector * sideDistance;
			Point rightMiddleShift = base.PartsAlignmentInfo.Normal * halfHeight;
			Point rightCenter = base.PartsAlignmentInfo.Point + rightMiddleShift - rightSideShift - rightDepthShift;
			rightFrame.ShapeOfLower.Center = rightCenter;
			rightFrame.ShapeOfLower.Normal = normal;
			rightFrame.ShapeOfLower.Vector = base.PartsAlignmentInfo.Normal;
			rightFrame.Depth = frameDepth;
			rightFrame.ShapeOfLower.Width = sideWidth;
			rightFrame.ShapeOfLower.Height = frameWidth;
			primitives.Add("Cube4", rightFrame);
			if (!isSurfaceView)
			{
				Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
				Point zAxis = Point.ZVector * transformReverseMatrix;
				if (base.PartsAlignmentInfo.Normal.IsNear(zAxis))
				{
					Matrix transformReverseMatrix2 = drawingSurface.TransformReverseMatrix;
					Point xAxis = Point.XVector * transformReverseMatrix2;
					if (base.PartsAlignmentInfo.Normal.IsNear(xAxis))
					{
						Matrix transformReverseMatrix3 = drawingSurface.TransformReverseMatrix;
						Point yAxis = Point.YVector * transformReverseMatrix3;
						if (base.PartsAlignmentInfo.Normal.IsNear(yAxis))
						{
							return primitives;
						}
					}
				}
			}
			// The louver pitch is 53 × cos 45°, about 37.48. The count is the number of whole
			// pitches in the height, with the fraction dropped, and margin splits the remainder
			// evenly top and bottom. Height 300 gives 8 louvers and a margin of about 0.09. A
			// height under one pitch gives no louvers.
			double pitch = System.Math.Cos(Angle.ToRadian(45.0)) * 53.0;
			int louverCount = (int)(height / pitch);
			double margin = (height - louverCount * pitch) * 0.5;
			Point louverNormal = normal;
			// Louvers are tilted 45° about the Y vector, with the sign of the angle chosen by
			// ReverseX.
			if (base.PartsAlignmentInfo.ReverseX)
			{
				Point yVector = base.PartsAlignmentInfo.YVector;
				louverNormal.RotateV(yVector, 45.0);
			}
			else
			{
				Point yVector2 = base.PartsAlignmentInfo.YVector;
				louverNormal.RotateV(yVector2, -45.0);
			}
			// The reference point is margin below the top of the opening and 30 back against the
			// frame direction. Each louver is √2·30 − 3, about 39.43, deep.
			Point backShift = normal * 30.0;
			Point topShift = base.PartsAlignmentInfo.Normal * (height - margin);
			Point origin = base.PartsAlignmentInfo.Point + topShift - backShift;
			double louverDepth = System.Math.Sqrt(2.0) * 30.0 - 3.0;
			Point upVector = base.PartsAlignmentInfo.Normal;
			if (base.PartsAlignmentInfo.ReverseX)
			{
				upVector *= -1.0;
			}
			int index = 0;
			if (louverCount > 0)
			{
				double louverWidth = length - 4.0;
				do
				{
					Cube louver = new Cube();
					Point forwardShift = normal * System.Math.Cos(Angle.ToRadian(45.0)) * 1.5;
					Point upShift = upVector * System.Math.Cos(Angle.ToRadian(45.0)) * 1.5;
					// Louver i sits (i+1) pitches below the reference point, so the last one lands
					// margin above the base. Each louver is nudged 1.5·cos 45° forward and against
					// upVector, and is a plate 3 thick and 4 shorter than the opening.
					Point stepShift = base.PartsAlignmentInfo.Normal * pitch * (index + 1);
					Point louverCenter = origin - stepShift - upShift + forwardShift;
					louver.ShapeOfLower.Center = louverCenter;
					Point louverUnitNormal = louverNormal.UnitVector();
					louver.ShapeOfLower.Normal = louverUnitNormal;
					Point louverVector = base.PartsAlignmentInfo.YVector;
					louver.ShapeOfLower.Vector = louverVector;
					louver.Depth = louverDepth;
					louver.ShapeOfLower.Width = louverWidth;
					louver.ShapeOfLower.Height = 3.0;
					// The lowercase keys cube0, cube1 and so on stay distinct from the frame keys
					// Cube1 to Cube4.
					primitives.Add("cube" + index.ToString(), louver);
					index++;
				}
				while (index < louverCount);
			}
			return primitives;
		}
	}
}
