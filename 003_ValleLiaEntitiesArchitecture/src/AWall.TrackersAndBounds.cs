/*
 * Builds a wall's editing handles, hidden-line and shading output, viewport visibility test,
 * bounding boxes and export-selection strings, with separate paths for straight and arc-shaped
 * walls. Most members branch on Type == WallType.ArcType or IsShapeArc(). The arc branches take
 * the first primitive from GetPrimitives as a CubeBend and rebuild an Arc from its Theta,
 * Deflection and ShapeOfLower frame. Envelope work is done on clones: one copy is transformed to
 * the surface and checked by the primitives, and the lines it flags are removed from another copy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Architecture
{
	public partial class AWall : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IOpeningEdit, IFireCompartmentArchitecture
	{
		/// <summary>
		/// Client colour number given to each handle made by CreateModifyNoMenuOnAxisTracker in
		/// CreateTrackers, meaning the two height arrows, the arc centre handle and the upper
		/// centre offset arrow.
		/// </summary>
		private const SystemColorNo NoMenuTrackerColorNo = (SystemColorNo)60;

		/// <summary>
		/// Builds handles in a fixed order and adds each one only when the base factory returns
		/// non-null, so the list length varies. Straight walls get height arrows and an upper
		/// offset arrow. Arc walls get a centre handle and, when IsShapeArc(), six semicircle
		/// handles set from the bend. Plain straight walls also get cut-angle handles. Both kinds
		/// then get centre, end, top/bottom, move and rotate handles.
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();
			bool isStraight = this.Type != WallType.ArcType;
			if (isStraight)
			{
				// Both height arrows sit on the upper end corners and move along Normal. The same
				// point is passed for both position arguments.
				Tracker tracker = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftHeightPointOfUpper", this.LeftPointOfUpper, this.LeftPointOfUpper, this.Normal);
				bool hasTracker = tracker != null;
				if (hasTracker)
				{
					tracker.ClientColorNo = NoMenuTrackerColorNo;
					tracker.Type = TrackerType.Arrow;
					trackers.Add(tracker);
				}
				Tracker tracker2 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightHeightPointOfUpper", this.RightPointOfUpper, this.RightPointOfUpper, this.Normal);
				bool hasTracker2 = tracker2 != null;
				if (hasTracker2)
				{
					tracker2.ClientColorNo = NoMenuTrackerColorNo;
					tracker2.Type = TrackerType.Arrow;
					trackers.Add(tracker2);
				}
			}
			// This test is the exact complement of isStraight. Arc walls get the arc centre handle
			// moving along YVector, and every other type takes the else branch, which adds the
			// upper centre offset arrow.
			bool isArc = this.Type == WallType.ArcType;
			if (isArc)
			{
				Tracker tracker3 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfArc", this.CenterPoint, this.CenterPoint, this.YVector);
				bool hasTracker3 = tracker3 != null;
				if (hasTracker3)
				{
					tracker3.ClientColorNo = NoMenuTrackerColorNo;
					tracker3.Mode = TrackerMode.Eyebrow;
					trackers.Add(tracker3);
				}
				bool shapeIsArc = this.IsShapeArc();
				if (shapeIsArc)
				{
					// The bend is rebuilt as an Arc whose sweep is Theta and whose normal is
					// ShapeOfLower.YVector. Its start direction is ShapeOfLower.Vector rotated by
					// Theta about -YVector.
					CubeBend cubeBend = this.GetPrimitives(drawingSurface)[0] as CubeBend;
					Arc arc = default(Arc);
					arc.StartAngle = 0.0;
					arc.SweepAngle = cubeBend.Theta;
					arc.Vector = cubeBend.ShapeOfLower.Vector;
					arc.Vector.RotateV(-cubeBend.ShapeOfLower.YVector, cubeBend.Theta);
					arc.Normal = cubeBend.ShapeOfLower.YVector;
					double halfThickness = 0.5 * this.ThicknessOfWall;
					// The radius is taken to the middle of the wall thickness. For example,
					// Deflection 2000 and thickness 200 give 2100.
					arc.Radius = cubeBend.Deflection + halfThickness;
					Point v = cubeBend.ShapeOfLower.YVector * this.Depth / 2.0;
					Point v2 = cubeBend.ShapeOfLower.Vector * cubeBend.Deflection;
					// The centre lies Deflection back along ShapeOfLower.Vector from the lower
					// shape's centre and half the Depth down YVector. For example, with Depth 3000
					// it drops 1500.
					Point point = cubeBend.ShapeOfLower.Center - v2 - v;
					arc.Center = point;
					Point zero = default(Point);
					Point zero2 = default(Point);
					// The sign of OffsetOfArc picks the branch, and an offset of zero falls to the
					// else branch. There the rotation axes are negated and each handle keeps its
					// position but reports the mirrored parameter name, for example
					// LeftBottomPointOfLower at the RightTopPointOfLower corner.
					bool offsetPositive = this.OffsetOfArc > 0.0;
					string text;
					string leftAngleName;
					string rightTopName;
					string rightBottomName;
					string leftTopName;
					string leftBottomName;
					if (offsetPositive)
					{
						text = "RightPointOfLower";
						zero = -this.Normal;
						leftAngleName = "LeftPointOfLower";
						zero2 = this.Normal;
						rightTopName = "RightTopPointOfLower";
						rightBottomName = "RightBottomPointOfLower";
						leftTopName = "LeftTopPointOfLower";
						leftBottomName = "LeftBottomPointOfLower";
					}
					else
					{
						text = "LeftPointOfLower";
						zero = this.Normal;
						leftAngleName = "RightPointOfLower";
						zero2 = -this.Normal;
						rightTopName = "LeftBottomPointOfLower";
						rightBottomName = "LeftTopPointOfLower";
						leftTopName = "RightBottomPointOfLower";
						leftBottomName = "RightTopPointOfLower";
					}
					// YVector is tilted by half of Theta about zero, so the right pair of
					// semicircle handles moves along a direction halfway through the bend. The
					// left pair below uses zero2, the opposite axis.
					Point yvector = this.YVector;
					yvector.RotateV(zero, cubeBend.Theta * 0.5);
					Tracker tracker4 = base.CreateModifyOnAxisTracker(drawingSurface, rightTopName, this.RightTopPointOfLower, this.RightTopPointOfLower, yvector);
					bool hasTracker4 = tracker4 != null;
					if (hasTracker4)
					{
						tracker4.Mode = TrackerMode.Semicircle;
						trackers.Add(tracker4);
					}
					Tracker tracker5 = base.CreateModifyOnAxisTracker(drawingSurface, rightBottomName, this.RightBottomPointOfLower, this.RightBottomPointOfLower, -yvector);
					bool hasTracker5 = tracker5 != null;
					if (hasTracker5)
					{
						tracker5.Mode = TrackerMode.Semicircle;
						trackers.Add(tracker5);
					}
					Point yvector2 = this.YVector;
					yvector2.RotateV(zero2, cubeBend.Theta * 0.5);
					Tracker tracker6 = base.CreateModifyOnAxisTracker(drawingSurface, leftTopName, this.LeftTopPointOfLower, this.LeftTopPointOfLower, yvector2);
					bool hasTracker6 = tracker6 != null;
					if (hasTracker6)
					{
						tracker6.Mode = TrackerMode.Semicircle;
						trackers.Add(tracker6);
					}
					Tracker tracker7 = base.CreateModifyOnAxisTracker(drawingSurface, leftBottomName, this.LeftBottomPointOfLower, this.LeftBottomPointOfLower, -yvector2);
					bool hasTracker7 = tracker7 != null;
					if (hasTracker7)
					{
						tracker7.Mode = TrackerMode.Semicircle;
						trackers.Add(tracker7);
					}
					// Angle handles at each end turn about arc.Center around zero or zero2. The
					// reference direction is the radius line from the centre to that end point,
					// and the names in text and leftAngleName follow the same swap as above.
					Line line = new Line(arc.Center, this.RightPointOfLower);
					Tracker tracker8 = base.CreateModifyAngleTracker(drawingSurface, text, this.RightPointOfLower, arc.Center, zero, line.Vector, 0.0);
					bool hasTracker8 = tracker8 != null;
					if (hasTracker8)
					{
						tracker8.Mode = TrackerMode.Semicircle;
						trackers.Add(tracker8);
					}
					Line line2 = new Line(arc.Center, this.LeftPointOfLower);
					Tracker tracker9 = base.CreateModifyAngleTracker(drawingSurface, leftAngleName, this.LeftPointOfLower, arc.Center, zero2, line2.Vector, 0.0);
					bool hasTracker9 = tracker9 != null;
					if (hasTracker9)
					{
						tracker9.Mode = TrackerMode.Semicircle;
						trackers.Add(tracker9);
					}
				}
			}
			else
			{
				Tracker tracker10 = base.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterOffsetPointOfUpper", this.CenterPointOfUpper, this.CenterPointOfUpper, this.YVector);
				bool hasTracker10 = tracker10 != null;
				if (hasTracker10)
				{
					tracker10.ClientColorNo = NoMenuTrackerColorNo;
					tracker10.Type = TrackerType.Arrow;
					tracker10.Mode = TrackerMode.Eyebrow;
					trackers.Add(tracker10);
				}
			}
			// Cut-angle handles appear only on a non-arc wall with no depth offset, no thickness
			// offset and no openings.
			bool showCutAngles = this.Type != WallType.ArcType && this.OffsetOfDepth == 0.0 && this.OffsetOfThickness == 0.0 && this.openingList.Count() == 0;
			if (showCutAngles)
			{
				// Each cut handle sits a quarter thickness in from its end corner along YVector
				// and is slid along Vector by a quarter thickness times tan(CutAngle), so it
				// follows the end's slope. For example, thickness 200 and CutAngle1 of 45 give 50
				// inward and 50 along.
				double quarterThickness = this.ThicknessOfWall * 0.25;
				Tracker tracker11 = base.CreateModifyAngleTracker(drawingSurface, "CutAngleLeftBottom", this.LeftBottomPointOfLower - this.YVector * quarterThickness + this.Vector * quarterThickness * System.Math.Tan(Angle.ToRadian(this.CutAngle1)), this.LeftTopPointOfLower, this.Normal, -this.YVector, 0.0);
				bool hasTracker11 = tracker11 != null;
				if (hasTracker11)
				{
					tracker11.ToolTipText = "端部の角度を変更します。";
					tracker11.Mode = TrackerMode.Eyebrow;
					trackers.Add(tracker11);
				}
				Tracker tracker12 = base.CreateModifyAngleTracker(drawingSurface, "CutAngleLeftTop", this.LeftTopPointOfLower + this.YVector * quarterThickness - this.Vector * quarterThickness * System.Math.Tan(Angle.ToRadian(this.CutAngle1)), this.LeftBottomPointOfLower, -this.Normal, this.YVector, 0.0);
				bool hasTracker12 = tracker12 != null;
				if (hasTracker12)
				{
					tracker12.ToolTipText = "端部の角度を変更します。";
					tracker12.Mode = TrackerMode.Eyebrow;
					trackers.Add(tracker12);
				}
				Tracker tracker13 = base.CreateModifyAngleTracker(drawingSurface, "CutAngleRightBottom", this.RightBottomPointOfLower - this.YVector * quarterThickness + this.Vector * quarterThickness * System.Math.Tan(Angle.ToRadian(this.CutAngle2)), this.RightTopPointOfLower, -this.Normal, -this.YVector, 0.0);
				bool hasTracker13 = tracker13 != null;
				if (hasTracker13)
				{
					tracker13.ToolTipText = "端部の角度を変更します。";
					tracker13.Mode = TrackerMode.Eyebrow;
					trackers.Add(tracker13);
				}
				Tracker tracker14 = base.CreateModifyAngleTracker(drawingSurface, "CutAngleRightTop", this.RightTopPointOfLower + this.YVector * quarterThickness - this.Vector * quarterThickness * System.Math.Tan(Angle.ToRadian(this.CutAngle2)), this.RightBottomPointOfLower, this.Normal, this.YVector, 0.0);
				bool hasTracker14 = tracker14 != null;
				if (hasTracker14)
				{
					tracker14.ToolTipText = "端部の角度を変更します。";
					tracker14.Mode = TrackerMode.Eyebrow;
					trackers.Add(tracker14);
				}
			}
			// The remaining handles are offered for both wall kinds. The upper and lower centres
			// move along ±Normal, and the two ends move along ±Vector, shown as eyebrows when the
			// shape is an arc.
			Tracker tracker15 = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", this.CenterPointOfUpper, this.CenterPointOfUpper, this.Normal);
			bool hasTracker15 = tracker15 != null;
			if (hasTracker15)
			{
				tracker15.Mode = TrackerMode.Semicircle;
				trackers.Add(tracker15);
			}
			Tracker tracker16 = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", this.CenterPointOfLower, this.CenterPointOfLower, -this.Normal);
			bool hasTracker16 = tracker16 != null;
			if (hasTracker16)
			{
				trackers.Add(tracker16);
			}
			Tracker tracker17 = base.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", this.RightPointOfLower, this.RightPointOfLower, this.Vector);
			bool hasTracker17 = tracker17 != null;
			if (hasTracker17)
			{
				bool shapeIsArc2 = this.IsShapeArc();
				if (shapeIsArc2)
				{
					tracker17.Mode = TrackerMode.Eyebrow;
				}
				trackers.Add(tracker17);
			}
			Tracker tracker18 = base.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", this.LeftPointOfLower, this.LeftPointOfLower, -this.Vector);
			bool hasTracker18 = tracker18 != null;
			if (hasTracker18)
			{
				bool shapeIsArc3 = this.IsShapeArc();
				if (shapeIsArc3)
				{
					tracker18.Mode = TrackerMode.Eyebrow;
				}
				trackers.Add(tracker18);
			}
			// Top and bottom handles along ±YVector are left out for arc shapes.
			bool isNotShapeArc = !this.IsShapeArc();
			if (isNotShapeArc)
			{
				Tracker tracker19 = base.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", this.TopPointOfLower, this.TopPointOfLower, this.YVector);
				bool hasTracker19 = tracker19 != null;
				if (hasTracker19)
				{
					trackers.Add(tracker19);
				}
				Tracker tracker20 = base.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", this.BottomPointOfLower, this.BottomPointOfLower, -this.YVector);
				bool hasTracker20 = tracker20 != null;
				if (hasTracker20)
				{
					trackers.Add(tracker20);
				}
			}
			Tracker tracker21 = base.CreateMoveTracker(drawingSurface, this.BasePoint);
			bool hasTracker21 = tracker21 != null;
			if (hasTracker21)
			{
				tracker21.Mode = TrackerMode.Semicircle;
				trackers.Add(tracker21);
			}
			// The rotate handle sits at BasePoint, with its starting angle derived from Normal and
			// Vector by the base helper.
			Tracker tracker22 = base.CreateRotateTracker(drawingSurface, this.BasePoint, base.GetRotateTrackerAngle(this.Normal, this.Vector, null));
			bool hasTracker22 = tracker22 != null;
			if (hasTracker22)
			{
				tracker22.Mode = TrackerMode.Semicircle;
				trackers.Add(tracker22);
			}
			// GC.KeepAlive keeps this object reachable until this point. The other members repeat
			// this after their primitive work.
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// Returns null when the base creates no hidden entity. Otherwise each primitive adds
		/// hidden items measured against an envelope in surface space.
		/// </summary>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
			bool noHiddenEntity = hiddenEntity == null;
			HiddenEntity result;
			if (noHiddenEntity)
			{
				result = null;
			}
			else
			{
				EnvelopeData envelopeData = base.GetEnvelopeData(drawingSurface);
				bool hasEnvelope = envelopeData != null;
				if (hasEnvelope)
				{
					// The stored envelope is moved into the drawing surface's space before lines
					// are added or primitives use it.
					envelopeData.Transform(drawingSurface, false);
				}
				List<Line> list = new List<Line>();
				// The list starts empty, so any lines in it come from this GetPrimitives call.
				PrimitiveList primitives = this.GetPrimitives(drawingSurface, true, list);
				bool hasLines = list.Count != 0;
				if (hasLines)
				{
					bool noEnvelope = envelopeData == null;
					if (noEnvelope)
					{
						// A new envelope is made only when there are lines to add. With no stored
						// envelope and no lines, primitives receive null.
						envelopeData = new EnvelopeData();
					}
					foreach (Line item in list)
					{
						Line line = item;
						Matrix transformMatrix = drawingSurface.TransformMatrix;
						// Each extra line is transformed by TransformMatrix first and then by
						// TransformScale, matching the space the envelope was moved into.
						line *= transformMatrix;
						line *= drawingSurface.TransformScale;
						envelopeData.AddLine(line.S, line.E);
					}
				}
				foreach (Primitive primitive in primitives)
				{
					primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface, envelopeData);
				}
				GC.KeepAlive(this);
				result = hiddenEntity;
			}
			return result;
		}

		/// <summary>
		/// Returns null when the base creates no shading entity. In check mode, every primitive is
		/// first recoloured with the display check colour. A perforation sleeve drill is added only
		/// when the settings ask for it.
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			bool noShadingEntity = shadingEntity == null;
			ShadingEntity result;
			if (noShadingEntity)
			{
				result = null;
			}
			else
			{
				System.Drawing.Color cgcolor = default(System.Drawing.Color);
				bool checkMode = this.CheckMode;
				if (checkMode)
				{
					cgcolor = base.GetDisplayCheckColor();
				}
				// Primitives are built with a null surface here.
				foreach (Primitive primitive in this.GetPrimitives(null))
				{
					bool checkMode2 = this.CheckMode;
					if (checkMode2)
					{
						primitive.SetCGColor(cgcolor);
					}
					primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
				}
				ShadingSettings settings = shadingDocument.Settings;
				bool addSleeve = settings.CreatePerforateSleeve;
				if (addSleeve)
				{
					base.AddDrillToShadingEntity(shadingEntity, settings);
				}
				result = shadingEntity;
			}
			return result;
		}

		/// <summary>
		/// Returns a box centred on BasePoint, and every other field keeps its default.
		/// </summary>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			Box result = default(Box);
			result.Center = this.BasePoint;
			return result;
		}

		/// <summary>
		/// Arc shapes are measured from the unclipped arc base primitive. Other shapes are measured
		/// from the solid built with openings or offsets.
		/// </summary>
		public override Box GetBoundingBox()
		{
			bool isArc = this.IsShapeArc();
			Box result;
			if (isArc)
			{
				Box boundingBox = this.GetBasePrimitiveForNoClip_TypeArc().GetBoundingBox();
				GC.KeepAlive(this);
				result = boundingBox;
			}
			else
			{
				Box boundingBox2 = this.CreatePolyfaceSolidBase_OpningOrOffset().GetBoundingBox();
				GC.KeepAlive(this);
				result = boundingBox2;
			}
			return result;
		}

		/// <summary>
		/// A thin box for measuring, centred on the given point projected through ToPaperMatrix
		/// onto the StartPoint–EndPoint line. Its Normal is the wall's Vector, its width is the
		/// thickness and its height is the depth, read from the backing fields.
		/// </summary>
		public override Box GetBoundingBoxForMeasureTracker(Viewport viewport, Point point)
		{
			Box result = default(Box);
			Point point2 = Line.Project(viewport.ToPaperMatrix, this.StartPoint, this.EndPoint, point);
			result.Center = point2;
			Point normal = this.Vector;
			result.Normal = normal;
			Point yvector = this.YVector;
			result.Vector = yvector;
			result.Width = this.thicknessOfWall;
			result.Height = this.depth;
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			// Arc shapes are tested as a chain of flat rectangles along the bend. Straight shapes
			// are tested as one rectangle, built from the wall frame or from its four stored
			// corner points.
			bool isArc = this.IsShapeArc();
			bool result;
			if (isArc)
			{
				CubeBend cubeBend = this.GetPrimitives(null)[0] as CubeBend;
				Arc arc = default(Arc);
				arc.StartAngle = 0.0;
				arc.SweepAngle = cubeBend.Theta;
				arc.Vector = cubeBend.ShapeOfLower.Vector;
				arc.Vector.RotateV(-cubeBend.ShapeOfLower.YVector, cubeBend.Theta);
				arc.Normal = cubeBend.ShapeOfLower.YVector;
				// This radius is Deflection without the half-thickness added by CreateTrackers, so
				// these rectangles follow the bend's reference arc.
				arc.Radius = cubeBend.Deflection;
				// The segment count grows with the sweep and is clamped to 3..12. For example,
				// Theta 90 gives 1-(-3)=4, Theta 180 gives 7, Theta 30 gives 2 and is raised to 3,
				// and Theta 360 gives 13 and is cut to 12.
				int val = 1 - (int)(arc.SweepAngle / -360.0 * 12.0);
				int segmentCount;
				if (val < 3)
				{
					segmentCount = 3;
				}
				else
				{
					bool withinMax = val <= 12;
					if (withinMax)
					{
						segmentCount = val;
					}
					else
					{
						segmentCount = 12;
					}
				}
				int val2 = segmentCount;
				// The arc is divided twice, once with its centre raised half the Depth along
				// YVector (pointArray) and once lowered by the same amount (pointArray2).
				Point v = cubeBend.ShapeOfLower.YVector * this.Depth * 0.5;
				Point v2 = cubeBend.ShapeOfLower.Vector * cubeBend.Deflection;
				Point point = cubeBend.ShapeOfLower.Center - v2 + v;
				arc.Center = point;
				PointArray pointArray = arc.Divide(val2);
				Point v3 = cubeBend.ShapeOfLower.YVector * this.Depth * 0.5;
				Point v4 = cubeBend.ShapeOfLower.Vector * cubeBend.Deflection;
				Point point2 = cubeBend.ShapeOfLower.Center - v4 - v3;
				arc.Center = point2;
				PointArray pointArray2 = arc.Divide(val2);
				bool anyHit = false;
				Rectangle rectangle = default(Rectangle);
				rectangle.Height = this.Depth;
				// Each chord of the raised arc becomes a rectangle of height Depth and width equal
				// to the chord length. It is centred midway between raised point index and lowered
				// point index+1, and its normal is Normal crossed with the chord. The loop stops
				// at the first rectangle that hits the clip box.
				for (int index = 0; index < pointArray.Count - 1; index++)
				{
					Point point3 = pointArray2[index + 1];
					Point point4 = pointArray[index];
					Point point5 = (point4 + point3) * 0.5;
					rectangle.Center = point5;
					Point b = pointArray[index];
					Point a = pointArray[index + 1] - b;
					Point point6 = a.UnitVector();
					rectangle.Vector = point6;
					Point normal = Point.Cross(this.Normal, rectangle.Vector);
					rectangle.Normal = normal;
					Point point8 = pointArray[index];
					Point a2 = pointArray[index + 1] - point8;
					rectangle.Width = a2.Length();
					anyHit = viewport.ClipBox.Intersects(rectangle, true);
					bool found = anyHit;
					if (found)
					{
						break;
					}
				}
				GC.KeepAlive(this);
				result = anyHit;
			}
			else
			{
				// With no thickness offset, the box is centred half the Depth along Normal from
				// BasePoint. It lies in the plane with normal YVector, spans BreadthOfWall along
				// Vector and spans Depth.
				bool noThicknessOffset = this.OffsetOfThickness == 0.0;
				if (noThicknessOffset)
				{
					Rectangle box = default(Rectangle);
					Point v5 = this.Normal * this.Depth * 0.5;
					Point point9 = this.BasePoint + v5;
					box.Center = point9;
					Point yvector = this.YVector;
					box.Normal = yvector;
					Point vector = this.Vector;
					box.Vector = vector;
					box.Width = this.BreadthOfWall;
					box.Height = this.Depth;
					bool intersects2 = viewport.ClipBox.Intersects(box, true);
					GC.KeepAlive(this);
					result = intersects2;
				}
				else
				{
					// With a thickness offset, the four corners are read back as parameter strings
					// and parsed. The reused text variable is overwritten by each GetParameter
					// call.
					Rectangle rectangle2 = default(Rectangle);
					string text = null;
					this.GetParameter("RightPointOfLower", ref text);
					Point point10 = Point.Parse(text);
					this.GetParameter("RightPointOfUpper", ref text);
					Point point11 = Point.Parse(text);
					this.GetParameter("LeftPointOfUpper", ref text);
					Point point12 = Point.Parse(text);
					this.GetParameter("LeftPointOfLower", ref text);
					Point point13 = Point.Parse(text);
					// The centre is the midpoint of the lower right and upper left corners. The
					// width is the lower edge length and the height is the right edge length, and
					// the normal is the up direction crossed with the along direction.
					Point point14 = (point10 + point12) * 0.5;
					rectangle2.Center = point14;
					Point point15 = point10 - point13;
					Point point16 = point15.UnitVector();
					rectangle2.Vector = point16;
					Point a3 = point11 - point10;
					Point point17 = a3.UnitVector();
					Point point18 = Point.Cross(point17, rectangle2.Vector);
					rectangle2.Normal = point18;
					Point point19 = point10 - point13;
					Point a4 = point19;
					rectangle2.Width = a4.Length();
					Point point20 = point11 - point10;
					Point point21 = point20;
					rectangle2.Height = point21.Length();
					bool intersects3 = viewport.ClipBox.Intersects(rectangle2, true);
					GC.KeepAlive(this);
					result = intersects3;
				}
			}
			return result;
		}

		/// <summary>
		/// For a route crossing an arc wall, builds a box around the crossing point that is aligned
		/// radially. A route that meets the arc other than once or twice yields a default Box.
		/// Straight walls return GetBoundingBox() and ignore the route.
		/// </summary>
		public override Box GetSleeveBoundingBox(Point routeVector, Point routePoint, [MarshalAs(UnmanagedType.U1)] bool isMaxBox)
		{
			bool isArc = this.IsShapeArc();
			Box result;
			if (isArc)
			{
				CubeBend cubeBend = this.GetPrimitives(null)[0] as CubeBend;
				Arc arc = default(Arc);
				arc.StartAngle = 0.0;
				arc.SweepAngle = cubeBend.Theta;
				arc.Vector = cubeBend.ShapeOfLower.Vector;
				arc.Vector.RotateV(-cubeBend.ShapeOfLower.YVector, cubeBend.Theta);
				arc.Normal = cubeBend.ShapeOfLower.YVector;
				// The crossing is sought on the bend's reference arc, with radius Deflection and
				// no shift along YVector.
				arc.Radius = cubeBend.Deflection;
				Point v = cubeBend.ShapeOfLower.Vector * cubeBend.Deflection;
				Point point = cubeBend.ShapeOfLower.Center - v;
				arc.Center = point;
				Point p = routePoint;
				Point p2 = routePoint + routeVector;
				PointArray crossPoint = arc.GetCrossPoint(p, p2);
				Point point2;
				bool singleCross = crossPoint.Count == 1;
				if (singleCross)
				{
					point2 = crossPoint[0];
				}
				else
				{
					bool notTwoCrosses = crossPoint.Count != 2;
					if (notTwoCrosses)
					{
						GC.KeepAlive(this);
						return default(Box);
					}
					Point point3 = crossPoint[0];
					Line line = new Line(p, point3);
					Point vector = line.Vector;
					double angle1 = (-routeVector).Angle(vector);
					Point s = crossPoint[0];
					double distance1 = p.Distance(s);
					Point point4 = crossPoint[1];
					Line line2 = new Line(p, point4);
					Point vector2 = line2.Vector;
					double angle2 = (-routeVector).Angle(vector2);
					Point point5 = crossPoint[1];
					double distance2 = p.Distance(point5);
					// When the two hits differ by more than 45 in their angle from the reversed
					// route direction, the one more in line with -routeVector wins. Otherwise the
					// hit nearer routePoint wins. For example, angles 10 and 170 pick the first,
					// while angles 20 and 40 pick the nearer.
					bool anglesDiffer = System.Math.Abs(angle1 - angle2) > 45.0;
					if (anglesDiffer)
					{
						bool firstCloserInAngle = angle1 < angle2;
						if (firstCloserInAngle)
						{
							point2 = crossPoint[0];
						}
						else
						{
							point2 = crossPoint[1];
						}
					}
					else
					{
						bool firstNearer = distance1 < distance2;
						if (firstNearer)
						{
							point2 = crossPoint[0];
						}
						else
						{
							point2 = crossPoint[1];
						}
					}
				}
				// The box Normal runs radially from the arc centre through the hit, and its Vector
				// is that direction crossed with the wall Normal. The box is pulled back by half
				// the thickness plus 10. For example, thickness 200 gives an inset of 110 and a
				// box Depth of 220.
				Box result2 = default(Box);
				Line line3 = new Line(arc.Center, point2);
				Point vector3 = line3.Vector;
				result2.Normal = vector3;
				Point normal = this.Normal;
				Point v2 = Point.Cross(result2.Normal, normal);
				Point point6 = v2.UnitVector();
				result2.Vector = point6;
				double inset = this.ThicknessOfWall * 0.5 + 10.0;
				Point v3 = result2.Normal * inset;
				Point point7 = point2 - v3;
				result2.Center = point7;
				result2.Depth = this.ThicknessOfWall + 20.0;
				result2.Height = this.Depth;
				Point p3 = arc.Center;
				Point p4 = arc.Center + result2.Vector;
				// The width is found from where a line through the arc centre along the box Vector
				// meets the arc.
				PointArray crossPoint2 = arc.GetCrossPoint(p3, p4);
				Point s2 = arc.S;
				Point v4 = arc.Center - s2;
				Point point8 = v4.UnitVector();
				// The arc ends are pulled toward the centre by the same half thickness plus 10.
				// startOffset and endOffset are then their tangential offsets from the crossing point.
				Point point9 = point8 * (this.ThicknessOfWall * 0.5 + 10.0);
				Point a = arc.E;
				Point v5 = arc.Center - a;
				Point point10 = v5.UnitVector();
				Point point11 = point10 * (this.ThicknessOfWall * 0.5 + 10.0);
				double startOffset = Point.Valvavan(arc.S + point9 - point2, result2.Vector);
				double endOffset = Point.Valvavan(arc.E + point11 - point2, result2.Vector);
				bool twoCuts = crossPoint2.Count == 2;
				if (twoCuts)
				{
					Point a2 = crossPoint2[0];
					double val = System.Math.Abs(Point.Valvavan(a2 - arc.Center, result2.Vector));
					result2.Width = System.Math.Abs(val) * 2.0;
				}
				else
				{
					bool oneCut = crossPoint2.Count == 1;
					if (oneCut)
					{
						Point v6 = crossPoint2[0] - result2.Center;
						double cutOffset = Point.Valvavan(v6, result2.Vector);
						double oppositeEnd;
						// With one cut, the far edge is an arc end on the opposite side of the box
						// centre. startOffset is used when it lies opposite, otherwise endOffset.
						if (cutOffset > 0.0)
						{
							bool startBehind = startOffset < 0.0;
							if (startBehind)
							{
								oppositeEnd = startOffset;
							}
							else
							{
								oppositeEnd = endOffset;
							}
						}
						else
						{
							bool startAhead = startOffset >= 0.0;
							if (startAhead)
							{
								oppositeEnd = startOffset;
							}
							else
							{
								oppositeEnd = endOffset;
							}
						}
						// The box then spans from that end to the cut, and its centre moves to
						// their midpoint. For example, cutOffset 300 and startOffset -500 give
						// width 800 and a shift of -100 along Vector.
						result2.Width = System.Math.Abs(oppositeEnd) + System.Math.Abs(cutOffset);
						Point v7 = result2.Vector * ((oppositeEnd + cutOffset) * 0.5);
						result2.Center += v7;
					}
					else
					{
						// With no cut, the box spans between the two arc ends and is centred
						// between them.
						result2.Width = System.Math.Abs(endOffset) + System.Math.Abs(startOffset);
						Point v8 = result2.Vector * ((endOffset + startOffset) * 0.5);
						result2.Center += v8;
					}
				}
				GC.KeepAlive(this);
				result = result2;
			}
			else
			{
				result = this.GetBoundingBox();
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsExpSelItem()
		{
			// Walls report false here and true for architecture info, so the export selection
			// reads the floor, group, item and material members.
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsExpSelArchitectureInfo()
		{
			return true;
		}

		public override string GetExpSelFloor()
		{
			return this.BaseFloorName;
		}

		/// <summary>
		/// The group path is EntityType and the wall type joined by a backslash.
		/// </summary>
		public override string GetExpSelGroup()
		{
			string text = this.EntityType + "\\" + this.Type.ToString();
			GC.KeepAlive(this);
			return text;
		}

		/// <summary>
		/// The item path is the group path followed by a backslash and the thickness. For example,
		/// a thickness of 150 ends the path in \150.
		/// </summary>
		public override string GetExpSelItem()
		{
			string text = "\\";
			string typePath = this.EntityType + "\\" + this.Type.ToString();
			string result = typePath + text + this.ThicknessOfWall;
			GC.KeepAlive(this);
			return result;
		}

		public override string GetExpSelArchitectureInfoMaterialName()
		{
			return this.WallMaterialName;
		}

		/// <summary>
		/// Returns null for a null or empty envelope. Otherwise a transformed clone goes through
		/// StartCheck, each primitive's CheckEnvelopeData and EndCheck, which yields one flag per
		/// line.
		/// </summary>
		public override EnvelopeData GetNormalizedEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			bool hasEnvelope = envelopeData != null && !envelopeData.IsEmpty;
			EnvelopeData result;
			if (hasEnvelope)
			{
				EnvelopeData envelopeData2 = envelopeData.Clone();
				envelopeData2.Transform(drawingSurface, false);
				envelopeData2.StartCheck();
				PrimitiveList primitives = this.GetPrimitives(drawingSurface, true);
				bool hasPrimitives = primitives != null && primitives.Count > 0;
				if (hasPrimitives)
				{
					foreach (Primitive primitive in primitives)
					{
						primitive.CheckEnvelopeData(drawingSurface, envelopeData2);
					}
				}
				bool[] removeLines = envelopeData2.EndCheck();
				// The flags are applied to a second clone of the untransformed input, so the
				// returned envelope stays in the input's coordinates.
				EnvelopeData envelopeData3 = envelopeData.Clone();
				envelopeData3.RemoveLines(removeLines);
				GC.KeepAlive(this);
				result = envelopeData3;
			}
			else
			{
				GC.KeepAlive(this);
				result = null;
			}
			return result;
		}
	}
}
