/*
 * Builds the named snap points and snap lines that a diffuser offers on a view surface, with the
 * geometry chosen by diffuser kind. CreateSearchPoints starts from the base class's points plus
 * BasePoint, then runs two dispatch chains. The first derives corners, face centers and center
 * lines from the connectable box and alignment data. The second adds kind-specific extras inline
 * or passes the collection by ref to helper builders. Center-line edge points are appended last.
 * CopyViewportInfo copies the per-viewport hidden-center-line setting from one viewport to
 * another.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
	public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
	{
		/// <summary>
		/// Returns null for any surface that is not a View, and otherwise returns a new collection.
		/// Each entry is added under a fixed name, so the name arrays below must keep the same
		/// order as the corners or planes they are paired with.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints searchPoints = null;
			// Only View surfaces get search points; every other surface type returns null, so
			// callers must accept a null result.
			if (drawingSurface.Type != DrawingSurfaceType.View)
			{
				GC.KeepAlive(this);
				return null;
			}
			searchPoints = new SearchPoints();
			// The base class points go in first, and every later name is added on top of them.
			searchPoints.Add(base.CreateSearchPoints(drawingSurface));
			Point basePoint = BasePoint;
			searchPoints.AddPoint("BasePoint", basePoint, drawingSurface);
			// When the part is drawn as a single mark on this surface, only the base points and
			// BasePoint are offered, and none of the box geometry below is added.
			if (canSingleDepiction(drawingSurface) && IsShowSingleMark())
			{
				return searchPoints;
			}
			// In the first chain, kinds other than anemo, pan, register and smoke get
			// shape-specific geometry, tested as linear, then hood, then gallery; a kind matching
			// none of these adds nothing here. The four excluded kinds take the else branch, which
			// works from the six faces of the connectable box.
			if (!IsAnemo() && !IsPan() && !IsRegister() && !IsSmoke())
			{
				if (IsLinear())
				{
					// Each center line joins the midpoints of two edges of the connectable box;
					// for example, the front line runs from the middle of edge 10 to the middle of
					// edge 11.
					Box connectableBox = GetConnectableBox();
					Line frontEndEdge = connectableBox.GetEdgeLine(11);
					Point frontEnd = frontEndEdge.Middle;
					Line frontStartEdge = connectableBox.GetEdgeLine(10);
					Point frontStart = frontStartEdge.Middle;
					Line frontLine = new Line(frontStart, frontEnd);
					searchPoints.AddOnLine("CenterLineOfFront", frontLine, drawingSurface);
					Line verticalFrontEndEdge = connectableBox.GetEdgeLine(6);
					Point verticalFrontEnd = verticalFrontEndEdge.Middle;
					Line verticalFrontStartEdge = connectableBox.GetEdgeLine(2);
					Point verticalFrontStart = verticalFrontStartEdge.Middle;
					Line verticalFrontLine = new Line(verticalFrontStart, verticalFrontEnd);
					searchPoints.AddOnLine("CenterLineOfVerticalFront", verticalFrontLine, drawingSurface);
					Line backEndEdge = connectableBox.GetEdgeLine(9);
					Point backEnd = backEndEdge.Middle;
					Line backStartEdge = connectableBox.GetEdgeLine(8);
					Point backStart = backStartEdge.Middle;
					Line backLine = new Line(backStart, backEnd);
					searchPoints.AddOnLine("CenterLineOfBack", backLine, drawingSurface);
					Line verticalBackEndEdge = connectableBox.GetEdgeLine(4);
					Point verticalBackEnd = verticalBackEndEdge.Middle;
					Line verticalBackStartEdge = connectableBox.GetEdgeLine(0);
					Point verticalBackStart = verticalBackStartEdge.Middle;
					Line verticalBackLine = new Line(verticalBackStart, verticalBackEnd);
					searchPoints.AddOnLine("CenterLineOfVerticalBack", verticalBackLine, drawingSurface);
					// The rectangle describes the box top, and its four corners become named
					// points.
					Rectangle boxRectangle = default(Rectangle);
					double boxHeight = StringConvert.ToDouble(base.GetPropertyValue("\u30dc\u30c3\u30af\u30b9\u9ad8\u3055"));
					double boxSideHeight = StringConvert.ToDouble(base.GetPropertyValue("\u30dc\u30c3\u30af\u30b9\u9ad8\u3055\u30b5\u30a4\u30ba(\u5074\u9762)"));
					// The larger of the two box heights is used. With a box height of 100 and a
					// side height of 150, boxHeight becomes 150 and totalHeight below becomes 300,
					// so the side centers sit 150 along the normal.
					if (boxHeight < boxSideHeight)
					{
						boxHeight = boxSideHeight;
					}
					double boxWidth = StringConvert.ToDouble(base.GetPropertyValue("\u30dc\u30c3\u30af\u30b9\u306e\u5e45"));
					double boxTopWidth = StringConvert.ToDouble(base.GetPropertyValue("\u30dc\u30c3\u30af\u30b9\u6a2a\u30b5\u30a4\u30ba(\u5929\u7aef)"));
					double length = StringConvert.ToDouble(base.GetPropertyValue("\u9577\u3055"));
					double totalHeight = boxSideHeight + boxHeight;
					// The left and right side centers are offset half the box width in each
					// direction along YVector, and half of totalHeight along Normal, from the
					// alignment point.
					Point boxLeftCenter = base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.YVector * boxWidth * 0.5 + base.PartsAlignmentInfo.Normal * totalHeight * 0.5;
					Point boxRightCenter = base.PartsAlignmentInfo.Point - base.PartsAlignmentInfo.YVector * boxWidth * 0.5 + base.PartsAlignmentInfo.Normal * totalHeight * 0.5;
					// The top center sits boxHeight along Normal, using the value possibly raised
					// to the side height above.
					Point boxTopCenter = base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.Normal * boxHeight;
					boxRectangle.Center = boxTopCenter;
					boxRectangle.Normal = base.PartsAlignmentInfo.Normal;
					boxRectangle.Vector = base.PartsAlignmentInfo.Vector;
					// Width takes the top-side size and Height takes the box width. The corner
					// order returned by GetEdgePointArray decides which corner gets which name,
					// because names are paired by index.
					boxRectangle.Width = boxTopWidth;
					boxRectangle.Height = boxWidth;
					string[] boxCornerNames = new string[4]
					{
						"RightTopPointOfBox",
						"LeftTopPointOfBox",
						"LeftBottomPointOfBox",
						"RightBottomPointOfBox"
					};
					PointArray boxCorners = boxRectangle.GetEdgePointArray();
					int index = 0;
					Point corner;
					// The loop count is fixed at four, matching both the name array and the
					// rectangle's corner array.
					do
					{
						corner = boxCorners[index];
						searchPoints.AddPoint(boxCornerNames[index], corner, drawingSurface);
						index = index + 1;
					}
					while (index < 4);
					// The side points sit one eighth of (length + top width) on each side of each
					// side center, along Vector. With a length of 1000 and a top width of 200,
					// each point sits 150 from its center.
					double offsetBase = length + boxTopWidth;
					Point boxLeftLeftPoint = boxLeftCenter - base.PartsAlignmentInfo.Vector * offsetBase * 0.125;
					Point boxLeftRightPoint = boxLeftCenter + base.PartsAlignmentInfo.Vector * offsetBase * 0.125;
					Point boxRightLeftPoint = boxRightCenter - base.PartsAlignmentInfo.Vector * offsetBase * 0.125;
					Point boxRightRightPoint = boxRightCenter + base.PartsAlignmentInfo.Vector * offsetBase * 0.125;
					string[] boxSideNames = new string[6]
					{
						"LeftPointOfBoxLeft",
						"CenterPointOfBoxLeft",
						"RightPointOfBoxLeft",
						"LeftPointOfBoxRight",
						"CenterPointOfBoxRight",
						"RightPointOfBoxRight"
					};
					// The points are added left, center, right for the left side, then the same
					// for the right side, matching boxSideNames.
					searchPoints.AddPoint(boxSideNames[0], boxLeftLeftPoint, drawingSurface);
					searchPoints.AddPoint(boxSideNames[1], boxLeftCenter, drawingSurface);
					searchPoints.AddPoint(boxSideNames[2], boxLeftRightPoint, drawingSurface);
					searchPoints.AddPoint(boxSideNames[3], boxRightLeftPoint, drawingSurface);
					searchPoints.AddPoint(boxSideNames[4], boxRightCenter, drawingSurface);
					searchPoints.AddPoint(boxSideNames[5], boxRightRightPoint, drawingSurface);
				}
				else if (this.IsHood())
				{
					Box hoodBox = GetConnectableBox();
					string[] upperCornerNames = new string[4]
					{
						"RightTopPointOfHoodUpper",
						"LeftTopPointOfHoodUpper",
						"LeftBottomPointOfHoodUpper",
						"RightBottomPointOfHoodUpper"
					};
					int index = 0;
					Point corner;
					// Corners 4 to 7 of the box are named as the hood's upper corners; index + 4
					// maps name slots 0 to 3 onto them.
					do
					{
						corner = hoodBox.GetEdge(index + 4);
						searchPoints.AddPoint(upperCornerNames[index], corner, drawingSurface);
						index = index + 1;
					}
					while (index < 4);
					// The upper center lines run from the middle of edge 5 to edge 7 and from the
					// middle of edge 4 to edge 6.
					Line upperEndEdge = hoodBox.GetEdgeLine(7);
					Point upperEnd = upperEndEdge.Middle;
					Line upperStartEdge = hoodBox.GetEdgeLine(5);
					Point upperStart = upperStartEdge.Middle;
					Line upperLine = new Line(upperStart, upperEnd);
					searchPoints.AddOnLine("CenterLineOfUpper", upperLine, drawingSurface);
					Line verticalUpperEndEdge = hoodBox.GetEdgeLine(6);
					Point verticalUpperEnd = verticalUpperEndEdge.Middle;
					Line verticalUpperStartEdge = hoodBox.GetEdgeLine(4);
					Point verticalUpperStart = verticalUpperStartEdge.Middle;
					Line verticalUpperLine = new Line(verticalUpperStart, verticalUpperEnd);
					searchPoints.AddOnLine("CenterLineOfVerticalUpper", verticalUpperLine, drawingSurface);
					// The taper resizes the local box only after the upper corners and upper lines
					// have been taken. Those therefore keep the connectable box size, while the
					// face centers and face lines below use the taper width and height.
					if (HoodTaper)
					{
						double taperWidth = StringConvert.ToDouble(base.GetPropertyValue("W2(\u6a2a)"));
						double taperHeight = StringConvert.ToDouble(base.GetPropertyValue("H2(\u7e26)"));
						hoodBox.Width = taperWidth;
						hoodBox.Height = taperHeight;
					}
					string[] planeCenterNames = new string[4]
					{
						"CenterPointOfFront",
						"CenterPointOfLeft",
						"CenterPointOfBack",
						"CenterPointOfRight"
					};
					// Planes 2 to 5 are walked, and planeIndex - 2 maps them onto name slots 0 to
					// 3, so plane 2 becomes CenterPointOfFront and plane 5 becomes
					// CenterPointOfRight.
					int planeIndex = 2;
					do
					{
						Rectangle plane = hoodBox.GetPlane(planeIndex);
						searchPoints.AddPoint(planeCenterNames[planeIndex - 2], plane.Center, drawingSurface);
						planeIndex = planeIndex + 1;
					}
					while (planeIndex < 6);
					string[] centerLineNames = new string[4]
					{
						"CenterLineOfFront",
						"CenterLineOfLeft",
						"CenterLineOfBack",
						"CenterLineOfRight"
					};
					int lineIndex = 2;
					do
					{
						// For each side plane, the center line runs from the middle of its edge 1
						// to the middle of its edge 3; both calls fetch the same plane index.
						Rectangle endPlane = hoodBox.GetPlane(lineIndex);
						Line endEdge = endPlane.get_EdgeLine(3);
						Point end = endEdge.Middle;
						Rectangle startPlane = hoodBox.GetPlane(lineIndex);
						Line startEdge = startPlane.get_EdgeLine(1);
						Point start = startEdge.Middle;
						Line centerLine = new Line(start, end);
						searchPoints.AddOnLine(centerLineNames[lineIndex - 2], centerLine, drawingSurface);
						lineIndex = lineIndex + 1;
					}
					while (lineIndex < 6);
					string[] verticalLineNames = new string[4]
					{
						"CenterLineOfVerticalFront",
						"CenterLineOfVerticalLeft",
						"CenterLineOfVerticalBack",
						"CenterLineOfVerticalRight"
					};
					int verticalIndex = 2;
					do
					{
						// The vertical lines use edges 0 and 2 of the same planes, with the same
						// index-to-name mapping as the loops above.
						Rectangle endPlane = hoodBox.GetPlane(verticalIndex);
						Line endEdge = endPlane.get_EdgeLine(2);
						Point end = endEdge.Middle;
						Rectangle startPlane = hoodBox.GetPlane(verticalIndex);
						Line startEdge = startPlane.get_EdgeLine(0);
						Point start = startEdge.Middle;
						Line verticalLine = new Line(start, end);
						searchPoints.AddOnLine(verticalLineNames[verticalIndex - 2], verticalLine, drawingSurface);
						verticalIndex = verticalIndex + 1;
					}
					while (verticalIndex < 6);
				}
				else if (IsGallery())
				{
					double chamberWidth = StringConvert.ToDouble(base.GetPropertyValue("\u30c1\u30e3\u30f3\u30d0\u30fc\u5e45"));
					double chamberHeight = StringConvert.ToDouble(base.GetPropertyValue("\u30c1\u30e3\u30f3\u30d0\u30fc\u9ad8\u3055"));
					double chamberLength = StringConvert.ToDouble(base.GetPropertyValue("\u30c1\u30e3\u30f3\u30d0\u30fc\u9577\u3055"));
					// slopeHeight is the rise of a 15-degree slope across the chamber width; with
					// a width of 300, tan 15° ≈ 0.268 gives about 80.4.
					double slopeHeight = System.Math.Tan(Angle.ToRadian(15.0)) * chamberWidth;
					Rectangle barRectangle = default(Rectangle);
					barRectangle.Height = chamberLength;
					// The bar is as long as the chamber, and its width is the chamber height minus
					// the slope rise, for example 400 - 80.4 = 319.6.
					barRectangle.Width = chamberHeight - slopeHeight;
					// The bar center lies a full chamber width along Vector, halfway between
					// slopeHeight and chamberHeight along Normal.
					Point barCenter = base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.Normal * (slopeHeight + chamberHeight) * 0.5 + base.PartsAlignmentInfo.Vector * chamberWidth;
					barRectangle.Center = barCenter;
					barRectangle.Normal = base.PartsAlignmentInfo.Vector;
					// The bar faces along Vector, and its own axis points against Normal, so its
					// corner order, and therefore which name each corner gets, follows these axes.
					barRectangle.Vector = -base.PartsAlignmentInfo.Normal;
					string[] barCornerNames = new string[4]
					{
						"RightBottomPointOfBar",
						"RightTopPointOfBar",
						"LeftTopPointOfBar",
						"LeftBottomPointOfBar"
					};
					PointArray barCorners = barRectangle.GetEdgePointArray();
					int index = 0;
					Point corner;
					do
					{
						corner = barCorners[index];
						searchPoints.AddPoint(barCornerNames[index], corner, drawingSurface);
						index = index + 1;
					}
					while (index < 4);
					Box galleryBox = GetConnectableBox();
					string[] barCenterNames = new string[5]
					{
						"CenterPointOfBarUpper",
						"CenterPointOfBarLower",
						"CenterPointOfBarBack",
						"CenterPointOfBarFront",
						"CenterPointOfBarRight"
					};
					// The lower bar center is placed directly, half the chamber width along Vector
					// and half the slope rise along Normal; box planes 0, 2, 4 and 5 give the
					// other four centers.
					Point barLowerCenter = base.PartsAlignmentInfo.Point + base.PartsAlignmentInfo.Vector * chamberWidth * 0.5 + base.PartsAlignmentInfo.Normal * slopeHeight * 0.5;
					searchPoints.AddPoint(barCenterNames[0], galleryBox.GetPlane(0).Center, drawingSurface);
					searchPoints.AddPoint(barCenterNames[1], barLowerCenter, drawingSurface);
					searchPoints.AddPoint(barCenterNames[2], galleryBox.GetPlane(2).Center, drawingSurface);
					searchPoints.AddPoint(barCenterNames[3], galleryBox.GetPlane(4).Center, drawingSurface);
					searchPoints.AddPoint(barCenterNames[4], galleryBox.GetPlane(5).Center, drawingSurface);
					// Ten center lines follow, each joining the midpoints of two box edges; the
					// box branch below uses the same edge pairs under the same names.
					Line upperEndEdge = galleryBox.GetEdgeLine(7);
					Point upperEnd = upperEndEdge.Middle;
					Line upperStartEdge = galleryBox.GetEdgeLine(5);
					Point upperStart = upperStartEdge.Middle;
					Line upperLine = new Line(upperStart, upperEnd);
					searchPoints.AddOnLine("CenterLineOfUpper", upperLine, drawingSurface);
					Line verticalUpperEndEdge = galleryBox.GetEdgeLine(6);
					Point verticalUpperEnd = verticalUpperEndEdge.Middle;
					Line verticalUpperStartEdge = galleryBox.GetEdgeLine(4);
					Point verticalUpperStart = verticalUpperStartEdge.Middle;
					Line verticalUpperLine = new Line(verticalUpperStart, verticalUpperEnd);
					searchPoints.AddOnLine("CenterLineOfVerticalUpper", verticalUpperLine, drawingSurface);
					Line frontEndEdge = galleryBox.GetEdgeLine(11);
					Point frontEnd = frontEndEdge.Middle;
					Line frontStartEdge = galleryBox.GetEdgeLine(10);
					Point frontStart = frontStartEdge.Middle;
					Line frontLine = new Line(frontStart, frontEnd);
					searchPoints.AddOnLine("CenterLineOfFront", frontLine, drawingSurface);
					Line verticalFrontEndEdge = galleryBox.GetEdgeLine(6);
					Point verticalFrontEnd = verticalFrontEndEdge.Middle;
					Line verticalFrontStartEdge = galleryBox.GetEdgeLine(2);
					Point verticalFrontStart = verticalFrontStartEdge.Middle;
					Line verticalFrontLine = new Line(verticalFrontStart, verticalFrontEnd);
					searchPoints.AddOnLine("CenterLineOfVerticalFront", verticalFrontLine, drawingSurface);
					Line backEndEdge = galleryBox.GetEdgeLine(9);
					Point backEnd = backEndEdge.Middle;
					Line backStartEdge = galleryBox.GetEdgeLine(8);
					Point backStart = backStartEdge.Middle;
					Line backLine = new Line(backStart, backEnd);
					searchPoints.AddOnLine("CenterLineOfBack", backLine, drawingSurface);
					Line verticalBackEndEdge = galleryBox.GetEdgeLine(4);
					Point verticalBackEnd = verticalBackEndEdge.Middle;
					Line verticalBackStartEdge = galleryBox.GetEdgeLine(0);
					Point verticalBackStart = verticalBackStartEdge.Middle;
					Line verticalBackLine = new Line(verticalBackStart, verticalBackEnd);
					searchPoints.AddOnLine("CenterLineOfVerticalBack", verticalBackLine, drawingSurface);
					Line leftEndEdge = galleryBox.GetEdgeLine(9);
					Point leftEnd = leftEndEdge.Middle;
					Line leftStartEdge = galleryBox.GetEdgeLine(10);
					Point leftStart = leftStartEdge.Middle;
					Line leftLine = new Line(leftStart, leftEnd);
					searchPoints.AddOnLine("CenterLineOfLeft", leftLine, drawingSurface);
					Line verticalLeftEndEdge = galleryBox.GetEdgeLine(5);
					Point verticalLeftEnd = verticalLeftEndEdge.Middle;
					Line verticalLeftStartEdge = galleryBox.GetEdgeLine(1);
					Point verticalLeftStart = verticalLeftStartEdge.Middle;
					Line verticalLeftLine = new Line(verticalLeftStart, verticalLeftEnd);
					searchPoints.AddOnLine("CenterLineOfVerticalLeft", verticalLeftLine, drawingSurface);
					Line rightEndEdge = galleryBox.GetEdgeLine(8);
					Point rightEnd = rightEndEdge.Middle;
					Line rightStartEdge = galleryBox.GetEdgeLine(11);
					Point rightStart = rightStartEdge.Middle;
					Line rightLine = new Line(rightStart, rightEnd);
					searchPoints.AddOnLine("CenterLineOfRight", rightLine, drawingSurface);
					Line verticalRightEndEdge = galleryBox.GetEdgeLine(7);
					Point verticalRightEnd = verticalRightEndEdge.Middle;
					Line verticalRightStartEdge = galleryBox.GetEdgeLine(3);
					Point verticalRightStart = verticalRightStartEdge.Middle;
					Line verticalRightLine = new Line(verticalRightStart, verticalRightEnd);
					searchPoints.AddOnLine("CenterLineOfVerticalRight", verticalRightLine, drawingSurface);
				}
			}
			else
			{
				Box box = GetConnectableBox();
				string[] boxCenterNames = new string[6]
				{
					"CenterPointOfBoxUpper",
					"CenterPointOfBoxLower",
					"CenterPointOfBoxBack",
					"CenterPointOfBoxLeft",
					"CenterPointOfBoxFront",
					"CenterPointOfBoxRight"
				};
				// Planes 0 to 5 are named in order, so boxCenterNames must follow the plane
				// numbering of GetPlane.
				int planeIndex = 0;
				do
				{
					Rectangle plane = box.GetPlane(planeIndex);
					searchPoints.AddPoint(boxCenterNames[planeIndex], plane.Center, drawingSurface);
					planeIndex = planeIndex + 1;
				}
				while (planeIndex < 6);
				// Register and smoke reach this test and get only corners 4 to 7, under the plain
				// box names. Anemo and pan get all eight corners, with 0 to 3 named Lower and 4 to
				// 7 named Upper.
				if (!IsAnemo() && !IsPan())
				{
					Box upperBox = GetConnectableBox();
					string[] upperCornerNames = new string[4]
					{
						"RightTopPointOfBox",
						"LeftTopPointOfBox",
						"LeftBottomPointOfBox",
						"RightBottomPointOfBox"
					};
					int index = 0;
					Point corner;
					do
					{
						corner = upperBox.GetEdge(index + 4);
						searchPoints.AddPoint(upperCornerNames[index], corner, drawingSurface);
						index = index + 1;
					}
					while (index < 4);
				}
				else
				{
					string[] cornerNames = new string[8]
					{
						"RightTopPointOfBoxLower",
						"LeftTopPointOfBoxLower",
						"LeftBottomPointOfBoxLower",
						"RightBottomPointOfBoxLower",
						"RightTopPointOfBoxUpper",
						"LeftTopPointOfBoxUpper",
						"LeftBottomPointOfBoxUpper",
						"RightBottomPointOfBoxUpper"
					};
					int index = 0;
					Point corner;
					do
					{
						corner = box.GetEdge(index);
						searchPoints.AddPoint(cornerNames[index], corner, drawingSurface);
						index = index + 1;
					}
					while (index < 8);
				}
				// These are the same ten edge-midpoint center lines as in the gallery branch.
				Line upperEndEdge = box.GetEdgeLine(7);
				Point upperEnd = upperEndEdge.Middle;
				Line upperStartEdge = box.GetEdgeLine(5);
				Point upperStart = upperStartEdge.Middle;
				Line upperLine = new Line(upperStart, upperEnd);
				searchPoints.AddOnLine("CenterLineOfUpper", upperLine, drawingSurface);
				Line verticalUpperEndEdge = box.GetEdgeLine(6);
				Point verticalUpperEnd = verticalUpperEndEdge.Middle;
				Line verticalUpperStartEdge = box.GetEdgeLine(4);
				Point verticalUpperStart = verticalUpperStartEdge.Middle;
				Line verticalUpperLine = new Line(verticalUpperStart, verticalUpperEnd);
				searchPoints.AddOnLine("CenterLineOfVerticalUpper", verticalUpperLine, drawingSurface);
				Line frontEndEdge = box.GetEdgeLine(11);
				Point frontEnd = frontEndEdge.Middle;
				Line frontStartEdge = box.GetEdgeLine(10);
				Point frontStart = frontStartEdge.Middle;
				Line frontLine = new Line(frontStart, frontEnd);
				searchPoints.AddOnLine("CenterLineOfFront", frontLine, drawingSurface);
				Line verticalFrontEndEdge = box.GetEdgeLine(6);
				Point verticalFrontEnd = verticalFrontEndEdge.Middle;
				Line verticalFrontStartEdge = box.GetEdgeLine(2);
				Point verticalFrontStart = verticalFrontStartEdge.Middle;
				Line verticalFrontLine = new Line(verticalFrontStart, verticalFrontEnd);
				searchPoints.AddOnLine("CenterLineOfVerticalFront", verticalFrontLine, drawingSurface);
				Line backEndEdge = box.GetEdgeLine(9);
				Point backEnd = backEndEdge.Middle;
				Line backStartEdge = box.GetEdgeLine(8);
				Point backStart = backStartEdge.Middle;
				Line backLine = new Line(backStart, backEnd);
				searchPoints.AddOnLine("CenterLineOfBack", backLine, drawingSurface);
				Line verticalBackEndEdge = box.GetEdgeLine(4);
				Point verticalBackEnd = verticalBackEndEdge.Middle;
				Line verticalBackStartEdge = box.GetEdgeLine(0);
				Point verticalBackStart = verticalBackStartEdge.Middle;
				Line verticalBackLine = new Line(verticalBackStart, verticalBackEnd);
				searchPoints.AddOnLine("CenterLineOfVerticalBack", verticalBackLine, drawingSurface);
				Line leftEndEdge = box.GetEdgeLine(9);
				Point leftEnd = leftEndEdge.Middle;
				Line leftStartEdge = box.GetEdgeLine(10);
				Point leftStart = leftStartEdge.Middle;
				Line leftLine = new Line(leftStart, leftEnd);
				searchPoints.AddOnLine("CenterLineOfLeft", leftLine, drawingSurface);
				Line verticalLeftEndEdge = box.GetEdgeLine(5);
				Point verticalLeftEnd = verticalLeftEndEdge.Middle;
				Line verticalLeftStartEdge = box.GetEdgeLine(1);
				Point verticalLeftStart = verticalLeftStartEdge.Middle;
				Line verticalLeftLine = new Line(verticalLeftStart, verticalLeftEnd);
				searchPoints.AddOnLine("CenterLineOfVerticalLeft", verticalLeftLine, drawingSurface);
				Line rightEndEdge = box.GetEdgeLine(8);
				Point rightEnd = rightEndEdge.Middle;
				Line rightStartEdge = box.GetEdgeLine(11);
				Point rightStart = rightStartEdge.Middle;
				Line rightLine = new Line(rightStart, rightEnd);
				searchPoints.AddOnLine("CenterLineOfRight", rightLine, drawingSurface);
				Line verticalRightEndEdge = box.GetEdgeLine(7);
				Point verticalRightEnd = verticalRightEndEdge.Middle;
				Line verticalRightStartEdge = box.GetEdgeLine(3);
				Point verticalRightStart = verticalRightStartEdge.Middle;
				Line verticalRightLine = new Line(verticalRightStart, verticalRightEnd);
				searchPoints.AddOnLine("CenterLineOfVerticalRight", verticalRightLine, drawingSurface);
			}
			// The second chain tests register/smoke, anemo/pan, linear, gallery, then hood, each
			// together with its suffix-2 variant, and the first match wins. The helpers receive
			// the collection by ref and add to it; only the hood case adds points inline, and a
			// kind matching none of these adds nothing.
			if (!IsRegister() && !IsSmoke() && !IsRegister2() && !IsSmoke2())
			{
				if (!IsAnemo() && !IsPan() && !IsAnemo2() && !IsPan2())
				{
					if (!IsLinear() && !IsLinear2())
					{
						if (!IsGallery() && !IsGallery2())
						{
							if (this.IsHood())
							{
								Rectangle hoodLowerRectangle = default(Rectangle);
								double hoodHeight = StringConvert.ToDouble(base.GetPropertyValue("\u9ad8\u3055"));
								// The lower hood rectangle is centered the hood height below the
								// alignment point, against Normal, and its size comes from two
								// further properties.
								Point hoodLowerCenter = base.PartsAlignmentInfo.Point - base.PartsAlignmentInfo.Normal * hoodHeight;
								hoodLowerRectangle.Center = hoodLowerCenter;
								hoodLowerRectangle.Normal = base.PartsAlignmentInfo.Normal;
								hoodLowerRectangle.Vector = base.PartsAlignmentInfo.Vector;
								hoodLowerRectangle.Width = StringConvert.ToDouble(base.GetPropertyValue("\u6a2a"));
								hoodLowerRectangle.Height = StringConvert.ToDouble(base.GetPropertyValue("\u7e26"));
								string[] lowerCornerNames = new string[4]
								{
									"RightTopPointOfHoodLower",
									"LeftTopPointOfHoodLower",
									"LeftBottomPointOfHoodLower",
									"RightBottomPointOfHoodLower"
								};
								PointArray lowerCorners = hoodLowerRectangle.GetEdgePointArray();
								int index = 0;
								Point corner;
								// The four lower corners are named in the order returned by
								// GetEdgePointArray.
								do
								{
									corner = lowerCorners[index];
									searchPoints.AddPoint(lowerCornerNames[index], corner, drawingSurface);
									index = index + 1;
								}
								while (index < 4);
							}
						}
						else
						{
							CreateGallerySearchPoints(ref searchPoints, drawingSurface);
						}
					}
					else
					{
						CreateLinerSearchPoints(ref searchPoints, drawingSurface);
					}
				}
				else
				{
					CreateAnemoSearchPoints(ref searchPoints, drawingSurface);
				}
			}
			else
			{
				CreateRegisterSearchPoints(ref searchPoints, drawingSurface);
			}
			// Center-line edge points are offered only for the suffix-2 kinds and hood, and only
			// when IsCenterLineDiaplay allows it on this surface.
			if (IsAnemo2() || IsPan2() || IsRegister2() || IsLinear2() || IsSmoke2() || this.IsHood())
			{
				if (IsCenterLineDiaplay(drawingSurface))
				{
					Point centerLineEdgePointRight = CenterLineEdgePointRight;
					searchPoints.AddPoint("CenterLineEdgePointRight", centerLineEdgePointRight, drawingSurface);
					Point centerLineEdgePointLeft = CenterLineEdgePointLeft;
					searchPoints.AddPoint("CenterLineEdgePointLeft", centerLineEdgePointLeft, drawingSurface);
					Point centerLineEdgePointTop = CenterLineEdgePointTop;
					searchPoints.AddPoint("CenterLineEdgePointTop", centerLineEdgePointTop, drawingSurface);
					Point centerLineEdgePointBottom = CenterLineEdgePointBottom;
					searchPoints.AddPoint("CenterLineEdgePointBottom", centerLineEdgePointBottom, drawingSurface);
				}
			}
			// GC.KeepAlive keeps this instance reachable until this point, as the early return
			// above also does.
			GC.KeepAlive(this);
			return searchPoints;
		}

		/// <summary>
		/// Makes the copy viewport take the source viewport's entry in hideCenterLineViews, after
		/// the base class has copied its own viewport data.
		/// </summary>
		public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{
			base.CopyViewportInfo(sourceViewportID, copyViewportID);
			Backup(BackupHiddenLinesMode.Off);
			// When the table is null, nothing is copied.
			if (hideCenterLineViews != null)
			{
				// Any entry for the target is removed first, so the Add below never meets an
				// existing key. If the source has no entry, the target ends with no entry as well.
				if (hideCenterLineViews.ContainsKey(copyViewportID))
				{
					hideCenterLineViews.Remove(copyViewportID);
				}
				if (hideCenterLineViews.ContainsKey(sourceViewportID))
				{
					// The target gets the same value that the source viewport holds.
					hideCenterLineViews.Add(copyViewportID, hideCenterLineViews[sourceViewportID]);
				}
			}
			GC.KeepAlive(this);
		}
	}
}
