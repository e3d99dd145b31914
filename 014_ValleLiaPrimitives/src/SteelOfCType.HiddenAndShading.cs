/*
 * Turns a C-shaped steel primitive into hidden-line items and a shaded polygon item. Both methods
 * take their geometry from GetPoints, an indexed outline in which points 0–7 form one end face and
 * 8–15 the other; points 16–27 are read only when an end is cut. The hidden-line path also asks
 * CreateMesh for solid meshes that hide or cross other geometry. The hidden-line method works in
 * drawing-surface space when a surface is given, while the shading method always uses the stored
 * model values. Each method appends its items to the entity passed in.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	public partial class SteelOfCType : Primitive
	{
		/// <summary>
		/// Builds one main HiddenEntityItem, and sometimes an extra broken-line item, from the
		/// section geometry and adds them to the hidden entity.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			Math.Point point = BasePoint;
			Math.Point normal = Normal;
			Math.Point vector = Vector;
			double depth = Depth;
			double thicknessA = ThicknessA;
			double thicknessB = ThicknessB;
			double heightA = HeightA;
			double heightB = HeightB;
			CutTypeFlag cutTypeOfLower = CutTypeOfLower;
			double cutAngleOfLower = CutAngleOfLower;
			double cutTopOfLower = CutTopOfLower;
			double cutCenterOfLower = CutCenterOfLower;
			double cutBottomOfLower = CutBottomOfLower;
			CutTypeFlag cutTypeOfUpper = CutTypeOfUpper;
			double cutAngleOfUpper = CutAngleOfUpper;
			double cutTopOfUpper = CutTopOfUpper;
			double cutCenterOfUpper = CutCenterOfUpper;
			double cutBottomOfUpper = CutBottomOfUpper;
			// Positions get the surface matrix and then its scale; normal and vector get only the
			// matrix, since they are directions. Cut angles are left as they are.
			if (drawingSurface != null)
			{
				point.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
				point.op_MultiplicationAssignment(drawingSurface.TransformScale);
				normal.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
				vector.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
				// Every length uses the same factor, so with scale 2 a depth of 50 becomes 100 and
				// all proportions between lengths stay the same.
				depth = drawingSurface.TransformScale * depth;
				thicknessA = drawingSurface.TransformScale * thicknessA;
				thicknessB = drawingSurface.TransformScale * thicknessB;
				heightA = drawingSurface.TransformScale * heightA;
				heightB = drawingSurface.TransformScale * heightB;
				cutTopOfLower = drawingSurface.TransformScale * cutTopOfLower;
				cutTopOfUpper = drawingSurface.TransformScale * cutTopOfUpper;
				cutCenterOfLower = drawingSurface.TransformScale * cutCenterOfLower;
				cutCenterOfUpper = drawingSurface.TransformScale * cutCenterOfUpper;
				cutBottomOfLower = drawingSurface.TransformScale * cutBottomOfLower;
				cutBottomOfUpper = drawingSurface.TransformScale * cutBottomOfUpper;
			}
			HiddenEntityItem item = new HiddenEntityItem();
			item.HiddenLineInEntity = !HL_NotHiddenInEntity;
			item.Insulation = InsulationMesh;
			item.CrossLinePenColor = PenColor;
			item.CrossLinePenWidth = PenWidth;
			item.CrossLinePenPattern = PenPattern;
			// When any of these flags is set, no visible lines are produced, but the hide and
			// cross-line meshes below are still built and added.
			if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				byte value = GetDirectionFlag(normal, vector);
				PointArray points = GetPoints(point, normal, vector, heightA, heightB, thicknessA, thicknessB, depth, cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower, cutBottomOfLower, cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, cutBottomOfUpper);
				if (cutTypeOfLower == CutTypeFlag.None && cutTypeOfUpper == CutTypeFlag.None)
				{
					// Only a flag with exactly one of bits 1 to 32 set leaves HiddenLineInItem
					// false. Zero or a combined value such as 5 (4|1) marks the item's own lines
					// as hideable.
					switch (value)
					{
					case 1:
					case 2:
					case 4:
					case 8:
					case 16:
					case 32:
						break;
					default:
						item.HiddenLineInItem = true;
						break;
					}
					// The dashed line goes into its own item whose two hidden flags are both
					// false. It is added before the main item, which is only added at the end of
					// the method.
					if (HaveBrokenLine)
					{
						switch (value)
						{
						case 4:
						case 5:
						case 6:
						case 8:
						case 9:
						case 10:
						case 16:
						case 17:
						case 18:
						{
							HiddenLine brokenLine = new HiddenLine();
							brokenLine.PenColor = PenColor;
							brokenLine.PenWidth = PenWidth;
							brokenLine.PenPattern = 2;
							// Bits are tested in the order 4, 8, 0x10. Value 6 (4|2) draws only
							// 5–13, and 17 (0x10|1) draws both lines.
							if ((value & 4) != 0)
							{
								brokenLine.AddLine(points[5], points[13]);
							}
							else if ((value & 8) != 0)
							{
								brokenLine.AddLine(points[6], points[14]);
							}
							else if ((value & 0x10) != 0)
							{
								brokenLine.AddLine(points[6], points[14]);
								brokenLine.AddLine(points[5], points[13]);
							}
							HiddenEntityItem brokenItem = new HiddenEntityItem();
							brokenItem.HiddenLineInEntity = false;
							brokenItem.HiddenLineInItem = false;
							brokenItem.CrossLinePenColor = PenColor;
							brokenItem.CrossLinePenWidth = PenWidth;
							brokenItem.CrossLinePenPattern = PenPattern;
							brokenItem.HiddenLines.Add(brokenLine);
							hiddenEntity.Add(brokenItem);
							break;
						}
						}
					}
					HiddenLine drawLine = new HiddenLine();
					drawLine.PenColor = PenColor;
					drawLine.PenWidth = PenWidth;
					drawLine.PenPattern = PenPattern;
					// For uncut ends the outline comes straight from the point array and the
					// direction flag, with no mesh involved.
					AddDrawItemTo(drawLine, null, points, value);
					item.HiddenLines.Add(drawLine);
					short hatchStyle = HatchStyle;
					// Style 0 means no hatch. A style number that does not resolve to a HatchStyle
					// also skips the hatch silently.
					if (hatchStyle != 0)
					{
						HatchStyle hatchStyle2 = Application.HatchStyles.GetHatchStyle(hatchStyle, HatchPitch);
						if (hatchStyle2 != null)
						{
							HiddenLine hatchLine = new HiddenLine();
							hatchLine.PenColor = PenColor;
							hatchLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle2, HatchWidth);
							// Hatch lines always use pattern 1, whatever the part's own pen
							// pattern is.
							hatchLine.PenPattern = 1;
							AddHatchItemTo(hatchLine, hatchStyle2, points, value);
							item.HiddenLines.Add(hatchLine);
						}
					}
				}
				else
				{
					// Same value set and bit order as the uncut branch, but each end point may
					// move to a cut corner.
					if (HaveBrokenLine)
					{
						switch (value)
						{
						case 4:
						case 5:
						case 6:
						case 8:
						case 9:
						case 10:
						case 16:
						case 17:
						case 18:
						{
							HiddenLine brokenLine = new HiddenLine();
							brokenLine.PenColor = PenColor;
							brokenLine.PenWidth = PenWidth;
							brokenLine.PenPattern = 2;
							if ((value & 4) != 0)
							{
								// When the bottom cut does not rise above the centre cut, the cut
								// corner points (22 for lower, 26 for upper) replace the uncut
								// corners 5 and 13.
								int lowerIndex = ((!(CutBottomOfLower > CutCenterOfLower)) ? 22 : 5);
								// For example, with CutBottomOfUpper 10 and CutCenterOfUpper 20
								// the upper index is 26. With a bottom of 30 it stays 13.
								int upperIndex = ((!(CutBottomOfUpper > CutCenterOfUpper)) ? 26 : 13);
								brokenLine.AddLine(points[lowerIndex], points[upperIndex]);
							}
							else if ((value & 8) != 0)
							{
								// Top-side equivalent: 23 and 27 replace 6 and 14 when the top cut
								// does not rise above the centre cut.
								int lowerIndex = ((!(CutTopOfLower > CutCenterOfLower)) ? 23 : 6);
								int upperIndex = ((!(CutTopOfUpper > CutCenterOfUpper)) ? 27 : 14);
								brokenLine.AddLine(points[lowerIndex], points[upperIndex]);
							}
							else if ((value & 0x10) != 0)
							{
								// Both edges are drawn, and each of the four end points is chosen
								// independently by the same comparison.
								double centerOfLower = CutCenterOfLower;
								int lowerTopIndex = ((!(CutTopOfLower > centerOfLower)) ? 23 : 6);
								int lowerBottomIndex = ((!(CutBottomOfLower > centerOfLower)) ? 22 : 5);
								double centerOfUpper = CutCenterOfUpper;
								int upperTopIndex = ((!(CutTopOfUpper > centerOfUpper)) ? 27 : 14);
								int upperBottomIndex = ((!(CutBottomOfUpper > centerOfUpper)) ? 26 : 13);
								brokenLine.AddLine(points[lowerTopIndex], points[upperTopIndex]);
								brokenLine.AddLine(points[lowerBottomIndex], points[upperBottomIndex]);
							}
							HiddenEntityItem brokenItem = new HiddenEntityItem();
							brokenItem.HiddenLineInEntity = false;
							brokenItem.HiddenLineInItem = false;
							brokenItem.CrossLinePenColor = PenColor;
							brokenItem.CrossLinePenWidth = PenWidth;
							brokenItem.CrossLinePenPattern = PenPattern;
							brokenItem.HiddenLines.Add(brokenLine);
							hiddenEntity.Add(brokenItem);
							break;
						}
						}
					}
					HiddenLine drawLine = new HiddenLine();
					drawLine.PenColor = PenColor;
					drawLine.PenWidth = PenWidth;
					drawLine.PenPattern = PenPattern;
					System.Collections.Generic.List<PointFArray> list = new System.Collections.Generic.List<PointFArray>();
					// Cut ends have no fixed point outline, so the visible edges are taken from a
					// mesh built with gap 0 and passed in as polylines.
					Math.Mesh mesh = CreateMesh(point, normal, vector, heightA, heightB, thicknessA, thicknessB, depth, cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower, cutBottomOfLower, cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, cutBottomOfUpper, 0.0);
					mesh.GetDrawLine(list, (System.Collections.Generic.List<PointFArray>)null);
					drawLine.AddPolyline(list);
					// Unlike the uncut branch, no direction flag test is made here, so cut parts
					// always mark their own lines as hideable.
					item.HiddenLineInItem = true;
					item.HiddenLines.Add(drawLine);
					short hatchStyle3 = HatchStyle;
					if (hatchStyle3 != 0)
					{
						HatchStyle hatchStyle4 = Application.HatchStyles.GetHatchStyle(hatchStyle3, HatchPitch);
						if (hatchStyle4 != null)
						{
							HiddenLine hatchLine = new HiddenLine();
							hatchLine.PenColor = PenColor;
							hatchLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle4, HatchWidth);
							hatchLine.PenPattern = 1;
							// The hatch is generated from the mesh instead of the point array,
							// which matches the mesh-based outline above.
							hatchLine.AddHatch(mesh, hatchStyle4);
							item.HiddenLines.Add(hatchLine);
						}
					}
				}
			}
			// This mesh is built even when the visibility gate above skipped all lines, so an
			// invisible part can still hide other geometry.
			Math.Mesh hideMesh = CreateMesh(point, normal, vector, heightA, heightB, thicknessA, thicknessB, depth, cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower, cutBottomOfLower, cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, cutBottomOfUpper, 0.0);
			// Back faces are removed first, and then vertices that no longer belong to any face
			// are dropped.
			hideMesh.DeleteBackFace();
			hideMesh.PurgeVertex();
			if (!HL_NoneHideMesh)
			{
				item.HideMeshes.Add(hideMesh);
				if (!HL_NoneGapHideMesh)
				{
					float gap = hiddenEntity.Gap;
					// The gap mesh is CreateMesh called with the entity's gap as its last
					// argument. It is built only for a positive gap, and it is cleaned the same
					// way as the hide mesh.
					if (gap > 0f)
					{
						Math.Mesh gapMesh = CreateMesh(point, normal, vector, heightA, heightB, thicknessA, thicknessB, depth, cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower, cutBottomOfLower, cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, cutBottomOfUpper, gap);
						gapMesh.DeleteBackFace();
						gapMesh.PurgeVertex();
						item.GapHideMeshes.Add(gapMesh);
					}
				}
			}
			if (!HL_NoneCrossLineMesh)
			{
				// One mesh instance is shared by up to four lists, so any change made to it
				// through one list shows in the others.
				item.CrossLineMeshes.Add(hideMesh);
			}
			if (!HL_NoneHideMeshInEntity)
			{
				item.HideMeshesInEntity.Add(hideMesh);
			}
			if (!HL_NoneCrossLineMeshInEntity)
			{
				item.CrossLineMeshesInEntity.Add(hideMesh);
			}
			// The main item goes in after any broken-line item.
			hiddenEntity.Add(item);
		}

		/// <summary>
		/// Builds one shaded polygon item with per-face normals. It uses the untransformed
		/// properties and returns without adding anything when the part is hidden.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			if (NoneShowPart || HideShowPart)
			{
				return;
			}
			ShadingItem item = new ShadingItem();
			item.Color = CGColor;
			item.AlphaType = ShadingAlphaType;
			PointArray points = GetPoints(BasePoint, Normal, Vector, HeightA, HeightB, ThicknessA, ThicknessB, Depth, CutTypeOfLower, CutAngleOfLower, CutTopOfLower, CutCenterOfLower, CutBottomOfLower, CutTypeOfUpper, CutAngleOfUpper, CutTopOfUpper, CutCenterOfUpper, CutBottomOfUpper);
			Math.Point yVector = YVector;
			Math.Point vertexNormal = default(Math.Point);
			// In both branches the first 16 vertices repeat points 0–15, with -Normal on points
			// 0–7 and Normal on 8–15, so cap faces can use point numbers as vertex indices.
			if (CutTypeOfLower == CutTypeFlag.None && CutTypeOfUpper == CutTypeFlag.None)
			{
				vertexNormal = -Normal;
				for (int i = 0; i < 8; i++)
				{
					item.AddVertex(points[i], vertexNormal);
				}
				vertexNormal = Normal;
				for (int j = 8; j < 16; j++)
				{
					item.AddVertex(points[j], vertexNormal);
				}
				// Each side face gets its own four vertices so that it can carry a flat normal.
				// Side k starts at vertex 16 + 4k, so side 7 uses 44–47 and wraps back to points 0
				// and 8.
				for (int k = 0; k < 8; k++)
				{
					int next;
					if (k == 7)
					{
						next = 0;
					}
					else
					{
						next = k + 1;
					}
					int nextUpper = next + 8;
					int upper = k + 8;
					// Sides 0 and 4 face yVector, 2 and 6 face -yVector, 1 faces -Vector, and 3, 5
					// and 7 face Vector.
					switch (k)
					{
					case 0:
					case 4:
						vertexNormal = yVector;
						break;
					case 1:
						vertexNormal = -Vector;
						break;
					case 2:
					case 6:
						vertexNormal = -yVector;
						break;
					case 3:
					case 5:
						vertexNormal = Vector;
						break;
					case 7:
						vertexNormal = Vector;
						break;
					}
					item.AddVertex(points[k], vertexNormal);
					item.AddVertex(points[next], vertexNormal);
					item.AddVertex(points[nextUpper], vertexNormal);
					item.AddVertex(points[upper], vertexNormal);
				}
				// AddTriangle receives four indices, and each end cap is split into three of these
				// quads. The upper cap lists its corners in the reverse order of the lower cap.
				item.AddTriangle(0, 7, 6, 1);
				item.AddTriangle(1, 6, 5, 2);
				item.AddTriangle(2, 5, 4, 3);
				item.AddTriangle(8, 9, 14, 15);
				item.AddTriangle(9, 10, 13, 14);
				item.AddTriangle(10, 11, 12, 13);
				// Starting at 18 makes the first call (16,17,18,19), and the last, at l = 46, is
				// (44,45,46,47). That gives eight side quads matching the vertex loop above.
				for (int l = 18; l < 50; l += 4)
				{
					item.AddTriangle((short)(l - 2), (short)(l - 1), (short)l, (short)(l + 1));
				}
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
				{
					// Edges use the cap vertices: a long edge m to m+8 plus a ring edge on each
					// end, with 7 wrapping to 0.
					for (int m = 0; m < 8; m++)
					{
						int next;
						if (m == 7)
						{
							next = 0;
						}
						else
						{
							next = m + 1;
						}
						int upper = m + 8;
						short lower = (short)m;
						item.AddLine(lower, (short)upper);
						item.AddLine(lower, (short)next);
						item.AddLine((short)upper, (short)(next + 8));
					}
				}
			}
			else
			{
				// Cut case: vertices 0–27 repeat points 0–27 in order, and each end's cut corners
				// (16–17 and 20–23 below, 18–19 and 24–27 above) take that end's cap normal.
				vertexNormal = -Normal;
				for (int n = 0; n < 8; n++)
				{
					item.AddVertex(points[n], vertexNormal);
				}
				vertexNormal = Normal;
				for (int index = 8; index < 16; index++)
				{
					item.AddVertex(points[index], vertexNormal);
				}
				vertexNormal = -Normal;
				item.AddVertex(points[16], vertexNormal);
				item.AddVertex(points[17], vertexNormal);
				vertexNormal = Normal;
				item.AddVertex(points[18], vertexNormal);
				item.AddVertex(points[19], vertexNormal);
				vertexNormal = -Normal;
				item.AddVertex(points[20], vertexNormal);
				item.AddVertex(points[21], vertexNormal);
				item.AddVertex(points[22], vertexNormal);
				item.AddVertex(points[23], vertexNormal);
				vertexNormal = Normal;
				item.AddVertex(points[24], vertexNormal);
				item.AddVertex(points[25], vertexNormal);
				item.AddVertex(points[26], vertexNormal);
				item.AddVertex(points[27], vertexNormal);
				// The side faces follow in groups of 12 vertices, three quads per direction:
				// yVector at 28–39, -yVector at 40–51, Vector at 52–63 and -Vector at 64–75.
				item.AddVertex(points[0], yVector);
				item.AddVertex(points[1], yVector);
				item.AddVertex(points[9], yVector);
				item.AddVertex(points[8], yVector);
				item.AddVertex(points[4], yVector);
				item.AddVertex(points[17], yVector);
				item.AddVertex(points[19], yVector);
				item.AddVertex(points[12], yVector);
				item.AddVertex(points[23], yVector);
				item.AddVertex(points[20], yVector);
				item.AddVertex(points[24], yVector);
				item.AddVertex(points[27], yVector);
				vertexNormal = -yVector;
				item.AddVertex(points[16], vertexNormal);
				item.AddVertex(points[7], vertexNormal);
				item.AddVertex(points[15], vertexNormal);
				item.AddVertex(points[18], vertexNormal);
				item.AddVertex(points[2], vertexNormal);
				item.AddVertex(points[3], vertexNormal);
				item.AddVertex(points[11], vertexNormal);
				item.AddVertex(points[10], vertexNormal);
				item.AddVertex(points[21], vertexNormal);
				item.AddVertex(points[22], vertexNormal);
				item.AddVertex(points[26], vertexNormal);
				item.AddVertex(points[25], vertexNormal);
				vertexNormal = Vector;
				item.AddVertex(points[7], vertexNormal);
				item.AddVertex(points[0], vertexNormal);
				item.AddVertex(points[8], vertexNormal);
				item.AddVertex(points[15], vertexNormal);
				item.AddVertex(points[3], vertexNormal);
				item.AddVertex(points[4], vertexNormal);
				item.AddVertex(points[12], vertexNormal);
				item.AddVertex(points[11], vertexNormal);
				item.AddVertex(points[22], vertexNormal);
				item.AddVertex(points[23], vertexNormal);
				item.AddVertex(points[27], vertexNormal);
				item.AddVertex(points[26], vertexNormal);
				vertexNormal = -Vector;
				item.AddVertex(points[1], vertexNormal);
				item.AddVertex(points[16], vertexNormal);
				item.AddVertex(points[18], vertexNormal);
				item.AddVertex(points[9], vertexNormal);
				item.AddVertex(points[17], vertexNormal);
				item.AddVertex(points[2], vertexNormal);
				item.AddVertex(points[10], vertexNormal);
				item.AddVertex(points[19], vertexNormal);
				item.AddVertex(points[20], vertexNormal);
				item.AddVertex(points[21], vertexNormal);
				item.AddVertex(points[25], vertexNormal);
				item.AddVertex(points[24], vertexNormal);
				// Each end is closed by three quads that mix plain corners with cut corners. The
				// upper three are at 8–27, mirroring the lower.
				item.AddTriangle(0, 7, 16, 1);
				item.AddTriangle(4, 3, 2, 17);
				item.AddTriangle(23, 22, 21, 20);
				item.AddTriangle(15, 8, 9, 18);
				item.AddTriangle(11, 12, 19, 10);
				item.AddTriangle(26, 27, 24, 25);
				// From 30 to 74 in steps of 4 gives 12 quads, the first (28,29,30,31) and the last
				// (72,73,74,75), covering every side vertex added above.
				for (int triangle = 30; triangle < 78; triangle += 4)
				{
					item.AddTriangle((short)(triangle - 2), (short)(triangle - 1), (short)triangle, (short)(triangle + 1));
				}
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
				{
					// These are the long edges between the two ends, including the cut-corner
					// pairs 22–26 and 23–27.
					item.AddLine(0, 8);
					item.AddLine(1, 9);
					item.AddLine(2, 10);
					item.AddLine(3, 11);
					item.AddLine(4, 12);
					item.AddLine(22, 26);
					item.AddLine(23, 27);
					item.AddLine(7, 15);
					item.AddLine(0, 1);
					item.AddLine(7, 6);
					item.AddLine(0, 7);
					item.AddLine(1, 16);
					item.AddLine(3, 2);
					item.AddLine(4, 5);
					item.AddLine(4, 3);
					item.AddLine(17, 2);
					item.AddLine(8, 9);
					item.AddLine(15, 14);
					item.AddLine(8, 15);
					item.AddLine(9, 18);
					item.AddLine(11, 10);
					item.AddLine(12, 13);
					item.AddLine(12, 11);
					item.AddLine(19, 10);
					item.AddLine(23, 22);
					item.AddLine(21, 20);
					item.AddLine(27, 26);
					item.AddLine(25, 24);
					// When a top or bottom cut equals the centre cut, no extra cut edge is added
					// for that corner, so the three edges to its cut points are left out.
					if (CutTopOfLower != CutCenterOfLower)
					{
						item.AddLine(20, 16);
						item.AddLine(6, 16);
						item.AddLine(20, 23);
					}
					if (CutTopOfUpper != CutCenterOfUpper)
					{
						item.AddLine(24, 18);
						item.AddLine(14, 18);
						item.AddLine(24, 27);
					}
					if (CutBottomOfLower != CutCenterOfLower)
					{
						item.AddLine(21, 17);
						item.AddLine(5, 17);
						item.AddLine(21, 22);
					}
					if (CutBottomOfUpper != CutCenterOfUpper)
					{
						item.AddLine(25, 19);
						item.AddLine(13, 19);
						item.AddLine(25, 26);
					}
				}
			}
			// The item is added only once all its vertices, faces and any edge lines are in place.
			shadingEntity.Add(item);
		}
	}
}
