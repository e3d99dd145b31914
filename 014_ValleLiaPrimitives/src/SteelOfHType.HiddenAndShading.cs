/*
 * Builds the hidden-line and shading forms of this part from the points of GetPoints and the
 * meshes of CreateMesh. In that layout points 0–11 are the lower end outline, 12–23 the upper one
 * (point i+12 is the partner of i), and 24–31 are extra points that are only read once either end
 * is cut. The hidden-line path copies the geometry into locals and maps them through the drawing
 * surface. It then fills one HiddenEntityItem with outline and hatch lines and with the meshes it
 * registers, sometimes adding a separate broken-line item first. The shading path reads the
 * properties untransformed and writes vertices with per-face normals, four-index faces and
 * optional edge lines into one ShadingItem.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System.Collections.Generic;

namespace ValleLia.Primitives
{
    public partial class SteelOfHType : Primitive
    {
        /// <summary>
        /// Collects everything the hidden-line pass needs for this part into hiddenEntity.
        /// envelopeData is only handed on to the AddLine, AddDrawItemTo and AddPolyline calls. The
        /// main item is added at the very end even when the part is not shown and no lines were
        /// made, so its meshes are still registered. A broken-line item, when made, is added to
        /// hiddenEntity before it.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            HiddenLine hiddenLine;
            HiddenEntityItem hiddenEntityItem;
            // Local copies let the drawing-surface transform below change positions and lengths
            // without touching the part's own properties; the two cut angles are copied but left
            // unscaled.
            Math.Point basePoint = BasePoint;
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
            // With a surface, the base point gets the matrix and then the scale, while normal and
            // vector get only the matrix, so they are turned but not stretched; every length,
            // including the cut top, center and bottom values, gets the scale. With a null surface
            // the property values are used as they are.
            if (drawingSurface != null)
            {
                basePoint *= drawingSurface.TransformMatrix;
                basePoint *= drawingSurface.TransformScale;
                normal *= drawingSurface.TransformMatrix;
                vector *= drawingSurface.TransformMatrix;
                depth *= drawingSurface.TransformScale;
                thicknessA *= drawingSurface.TransformScale;
                thicknessB *= drawingSurface.TransformScale;
                heightA *= drawingSurface.TransformScale;
                heightB *= drawingSurface.TransformScale;
                cutTopOfLower *= drawingSurface.TransformScale;
                cutTopOfUpper *= drawingSurface.TransformScale;
                cutCenterOfLower *= drawingSurface.TransformScale;
                cutCenterOfUpper *= drawingSurface.TransformScale;
                cutBottomOfLower *= drawingSurface.TransformScale;
                cutBottomOfUpper *= drawingSurface.TransformScale;
            }
            // The main item's cross-line pen comes from the part's pen, and HiddenLineInEntity is
            // the inverse of HL_NotHiddenInEntity.
            hiddenEntityItem = new HiddenEntityItem();
            hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
            hiddenEntityItem.Insulation = InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = PenColor;
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;
            // Outline, broken and hatch lines are only made when the part is shown, hidden lines
            // are not switched off for it, and the entity has not finished its hidden-line pass;
            // the meshes further down are built either way.
            if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
            {
                HiddenEntityItem brokenLineItem;
                // The flag is computed from the transformed normal and vector, so the same part
                // can yield different flags on different surfaces.
                byte directionFlag = GetDirectionFlag(normal, vector);
                PointArray points = GetPoints(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth, cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower, cutBottomOfLower, cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, cutBottomOfUpper);
                // Uncut case: both the outline and the hatch are worked out from the flat points
                // array.
                if (cutTypeOfLower == CutTypeFlag.None && cutTypeOfUpper == CutTypeFlag.None)
                {
                    // A single-bit flag (1, 2, 4, 8, 16 or 32) leaves HiddenLineInItem at its
                    // default; any other value, such as 5 (4|1) or 10 (8|2), sets it to true.
                    switch (directionFlag)
                    {
                        case 1:
                        case 2:
                        case 4:
                        case 8:
                        case 16:
                        case 32:
                            break;
                        default:
                            hiddenEntityItem.HiddenLineInItem = true;
                            break;
                    }
                    // Broken lines apply only for flags 4, 5, 6, 8, 9 and 10, that is 4 or 8 alone
                    // or with 1 or 2; 12 is not in the set, so at most one branch below runs.
                    // Drawn with pen pattern 2, they join lower outline points to their upper
                    // partners: flag 4 joins 4 to 16 and 9 to 21, flag 8 joins 3 to 15 and 10 to
                    // 22.
                    if (HaveBrokenLine && (directionFlag == 4 || directionFlag == 5 || directionFlag == 6 || directionFlag == 8 || directionFlag == 9 || directionFlag == 10))
                    {
                        hiddenLine = new HiddenLine();
                        hiddenLine.PenColor = PenColor;
                        hiddenLine.PenWidth = PenWidth;
                        hiddenLine.PenPattern = 2;
                        if ((directionFlag & 4) != 0)
                        {
                            hiddenLine.AddLine(points[4], points[16], envelopeData);
                            hiddenLine.AddLine(points[9], points[21], envelopeData);
                        }
                        else if ((directionFlag & 8) != 0)
                        {
                            hiddenLine.AddLine(points[3], points[15], envelopeData);
                            hiddenLine.AddLine(points[10], points[22], envelopeData);
                        }
                        // The broken lines get their own item with both hidden flags false, and it
                        // is added to hiddenEntity at once, ahead of the main item.
                        brokenLineItem = new HiddenEntityItem();
                        brokenLineItem.HiddenLineInEntity = false;
                        brokenLineItem.HiddenLineInItem = false;
                        brokenLineItem.CrossLinePenColor = PenColor;
                        brokenLineItem.CrossLinePenWidth = PenWidth;
                        brokenLineItem.CrossLinePenPattern = PenPattern;
                        brokenLineItem.HiddenLines.Add(hiddenLine);
                        hiddenEntity.Add(brokenLineItem);
                    }
                    hiddenLine = new HiddenLine();
                    hiddenLine.PenColor = PenColor;
                    hiddenLine.PenWidth = PenWidth;
                    hiddenLine.PenPattern = PenPattern;
                    // AddDrawItemTo turns points and the direction flag into the outline lines,
                    // with envelopeData passed through.
                    AddDrawItemTo(hiddenLine, null, points, directionFlag, envelopeData);
                    hiddenEntityItem.HiddenLines.Add(hiddenLine);
                    // Hatching needs a nonzero HatchStyle and a style returned by the lookup for
                    // HatchStyle and HatchPitch; if the lookup gives null, no hatch line is added.
                    // The hatch pen width comes from GetDrawingHatchPenWidth, narrowed to short,
                    // and uses pen pattern 1.
                    if (HatchStyle != 0)
                    {
                        HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
                        if (hatchStyle != null)
                        {
                            hiddenLine = new HiddenLine();
                            hiddenLine.PenColor = PenColor;
                            hiddenLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                            hiddenLine.PenPattern = 1;
                            AddHatchItemTo(hiddenLine, hatchStyle, points, directionFlag);
                            hiddenEntityItem.HiddenLines.Add(hiddenLine);
                        }
                    }
                }
                else
                {
                    // Cut case: the broken-line rule is the same as above, but each end picks its
                    // endpoints by comparing its cut dimensions, and the outline and hatch come
                    // from a mesh instead of from points.
                    if (HaveBrokenLine && (directionFlag == 4 || directionFlag == 5 || directionFlag == 6 || directionFlag == 8 || directionFlag == 9 || directionFlag == 10))
                    {
                        hiddenLine = new HiddenLine();
                        hiddenLine.PenColor = PenColor;
                        hiddenLine.PenWidth = PenWidth;
                        hiddenLine.PenPattern = 2;
                        if ((directionFlag & 4) != 0)
                        {
                            int lowerFirst;
                            int lowerSecond;
                            int upperFirst;
                            int upperSecond;
                            // A bottom cut greater than the center cut keeps outline points 9 and
                            // 4 (upper 21 and 16); otherwise cut points 26 and 25 (upper 30 and
                            // 29) are used. For example CutBottomOfLower 20 with CutCenterOfLower
                            // 10 picks 9 and 4, while 10 against 10 picks 26 and 25. These tests
                            // read the properties, not the scaled locals.
                            if (CutBottomOfLower > CutCenterOfLower)
                            {
                                lowerFirst = 9;
                                lowerSecond = 4;
                            }
                            else
                            {
                                lowerFirst = 26;
                                lowerSecond = 25;
                            }
                            if (CutBottomOfUpper > CutCenterOfUpper)
                            {
                                upperFirst = 21;
                                upperSecond = 16;
                            }
                            else
                            {
                                upperFirst = 30;
                                upperSecond = 29;
                            }
                            hiddenLine.AddLine(points[lowerFirst], points[upperFirst], envelopeData);
                            hiddenLine.AddLine(points[lowerSecond], points[upperSecond], envelopeData);
                        }
                        else if ((directionFlag & 8) != 0)
                        {
                            int lowerFirst;
                            int lowerSecond;
                            int upperFirst;
                            int upperSecond;
                            // The same choice on the top side: a top cut greater than the center
                            // keeps 10 and 3 (upper 22 and 15), otherwise 27 and 24 (upper 31 and
                            // 28); CutTopOfLower 5 with CutCenterOfLower 5 therefore joins 27 and
                            // 24.
                            if (CutTopOfLower > CutCenterOfLower)
                            {
                                lowerFirst = 10;
                                lowerSecond = 3;
                            }
                            else
                            {
                                lowerFirst = 27;
                                lowerSecond = 24;
                            }
                            if (CutTopOfUpper > CutCenterOfUpper)
                            {
                                upperFirst = 22;
                                upperSecond = 15;
                            }
                            else
                            {
                                upperFirst = 31;
                                upperSecond = 28;
                            }
                            hiddenLine.AddLine(points[lowerFirst], points[upperFirst], envelopeData);
                            hiddenLine.AddLine(points[lowerSecond], points[upperSecond], envelopeData);
                        }
                        brokenLineItem = new HiddenEntityItem();
                        brokenLineItem.HiddenLineInEntity = false;
                        brokenLineItem.HiddenLineInItem = false;
                        brokenLineItem.CrossLinePenColor = PenColor;
                        brokenLineItem.CrossLinePenWidth = PenWidth;
                        brokenLineItem.CrossLinePenPattern = PenPattern;
                        brokenLineItem.HiddenLines.Add(hiddenLine);
                        hiddenEntity.Add(brokenLineItem);
                    }
                    hiddenLine = new HiddenLine();
                    hiddenLine.PenColor = PenColor;
                    hiddenLine.PenWidth = PenWidth;
                    hiddenLine.PenPattern = PenPattern;
                    List<PointFArray> polyline = new List<PointFArray>();
                    // The outline mesh is built with gap 0 and kept apart from the hide mesh
                    // below, which goes through DeleteBackFace and PurgeVertex. GetDrawLine fills
                    // polyline from it, and AddPolyline turns those arrays into lines.
                    Math.Mesh outlineMesh = CreateMesh(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth, cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower, cutBottomOfLower, cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, cutBottomOfUpper, 0d);
                    outlineMesh.GetDrawLine(polyline, null);
                    hiddenLine.AddPolyline(polyline, envelopeData);
                    // Unlike the uncut case, HiddenLineInItem is set to true here whatever the
                    // direction flag.
                    hiddenEntityItem.HiddenLineInItem = true;
                    hiddenEntityItem.HiddenLines.Add(hiddenLine);
                    if (HatchStyle != 0)
                    {
                        HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
                        if (hatchStyle != null)
                        {
                            hiddenLine = new HiddenLine();
                            hiddenLine.PenColor = PenColor;
                            hiddenLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                            hiddenLine.PenPattern = 1;
                            // The hatch is laid over outlineMesh instead of being computed from
                            // points.
                            hiddenLine.AddHatch(outlineMesh, hatchStyle);
                            hiddenEntityItem.HiddenLines.Add(hiddenLine);
                        }
                    }
                }
            }
            // This mesh is built whether or not lines were made above, with gap 0, then has its
            // back faces deleted and its vertices purged. The same instance is then added to up to
            // four lists, each gated by its own HL_ flag, so nothing here copies it.
            Math.Mesh mesh = CreateMesh(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth, cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower, cutBottomOfLower, cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, cutBottomOfUpper, 0d);
            mesh.DeleteBackFace();
            mesh.PurgeVertex();
            if (!HL_NoneHideMesh)
            {
                hiddenEntityItem.HideMeshes.Add(mesh);
                // A gap mesh is only considered when the hide mesh itself was added and
                // hiddenEntity.Gap is above zero. It is CreateMesh's result with that gap as the
                // last argument, pruned the same way, and goes only to GapHideMeshes.
                if (!HL_NoneGapHideMesh)
                {
                    float gap = hiddenEntity.Gap;
                    if (gap > 0f)
                    {
                        Math.Mesh gapMesh = CreateMesh(basePoint, normal, vector, heightA, heightB, thicknessA, thicknessB, depth, cutTypeOfLower, cutAngleOfLower, cutTopOfLower, cutCenterOfLower, cutBottomOfLower, cutTypeOfUpper, cutAngleOfUpper, cutTopOfUpper, cutCenterOfUpper, cutBottomOfUpper, gap);
                        gapMesh.DeleteBackFace();
                        gapMesh.PurgeVertex();
                        hiddenEntityItem.GapHideMeshes.Add(gapMesh);
                    }
                }
            }
            if (!HL_NoneCrossLineMesh)
            {
                hiddenEntityItem.CrossLineMeshes.Add(mesh);
            }
            if (!HL_NoneHideMeshInEntity)
            {
                hiddenEntityItem.HideMeshesInEntity.Add(mesh);
            }
            if (!HL_NoneCrossLineMeshInEntity)
            {
                hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh);
            }
            hiddenEntity.Add(hiddenEntityItem);
        }

        /// <summary>
        /// Overload without envelope data; it forwards with envelopeData set to null.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface, null);
        }

        /// <summary>
        /// Builds one ShadingItem when the part is shown; when it is not, shadingEntity is left
        /// unchanged. Unlike the hidden-line path, it uses the properties directly with no
        /// drawing-surface transform.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            if (!NoneShowPart && !HideShowPart)
            {
                ShadingItem shadingItem = new ShadingItem();
                shadingItem.Color = CGColor;
                shadingItem.AlphaType = ShadingAlphaType;
                PointArray points = GetPoints(BasePoint, Normal, Vector, HeightA, HeightB, ThicknessA, ThicknessB, Depth, CutTypeOfLower, CutAngleOfLower, CutTopOfLower, CutCenterOfLower, CutBottomOfLower, CutTypeOfUpper, CutAngleOfUpper, CutTopOfUpper, CutCenterOfUpper, CutBottomOfUpper);
                Math.Point yvector = YVector;
                Math.Point point;
                Math.Point vertex;
                // Uncut case, 72 vertices: 0–11 are the lower end with normal -Normal, 12–23 the
                // upper end with Normal, then 48 side vertices, four for each side face.
                if (CutTypeOfLower == CutTypeFlag.None && CutTypeOfUpper == CutTypeFlag.None)
                {
                    point = -Normal;
                    for (int i = 0; i < 12; i++)
                    {
                        vertex = points[i];
                        shadingItem.AddVertex(vertex, point);
                    }
                    point = Normal;
                    for (int j = 12; j < 24; j++)
                    {
                        vertex = points[j];
                        shadingItem.AddVertex(vertex, point);
                    }
                    // For side k the four vertices are points k, next, next+12 and k+12, stored at
                    // 24+4k to 27+4k; next wraps 11 to 0, so side 11 closes the outline. Each side
                    // gets one flat normal by its position: 0, 4 and 8 take yvector, 2, 6 and 10
                    // take -yvector, 1, 3 and 5 take -Vector, and 7, 9 and 11 fall to the default
                    // Vector.
                    for (int k = 0; k < 12; k++)
                    {
                        int next = (k == 11) ? 0 : (k + 1);
                        switch (k)
                        {
                            case 0:
                            case 4:
                            case 8:
                                point = yvector;
                                break;
                            case 1:
                            case 3:
                            case 5:
                                point = -Vector;
                                break;
                            case 2:
                            case 6:
                            case 10:
                                point = -yvector;
                                break;
                            default:
                                point = Vector;
                                break;
                        }
                        vertex = points[k];
                        shadingItem.AddVertex(vertex, point);
                        vertex = points[next];
                        shadingItem.AddVertex(vertex, point);
                        vertex = points[next + 12];
                        shadingItem.AddVertex(vertex, point);
                        vertex = points[k + 12];
                        shadingItem.AddVertex(vertex, point);
                    }
                    // Each end is covered by three four-index faces over its outline points;
                    // HideShapeOfLower or HideShapeOfUpper drops the faces of that end.
                    if (!HideShapeOfLower)
                    {
                        shadingItem.AddTriangle(0, 11, 2, 1);
                        shadingItem.AddTriangle(8, 7, 6, 5);
                        shadingItem.AddTriangle(10, 9, 4, 3);
                    }
                    if (!HideShapeOfUpper)
                    {
                        shadingItem.AddTriangle(12, 13, 14, 23);
                        shadingItem.AddTriangle(17, 18, 19, 20);
                        shadingItem.AddTriangle(15, 16, 21, 22);
                    }
                    // faceIndex runs 26, 30 … 70, which is 12 values, so the calls use indices
                    // 24–27 up to 68–71: one face for each side quad built above.
                    for (int faceIndex = 26; faceIndex < 74; faceIndex += 4)
                    {
                        shadingItem.AddTriangle((short)(faceIndex - 2), (short)(faceIndex - 1), (short)faceIndex, (short)(faceIndex + 1));
                    }
                    // Each of the 12 outline points gets its lengthwise edge from l to l+12; the
                    // end outline edges are only added for an end whose faces are shown.
                    if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                    {
                        for (int l = 0; l < 12; l++)
                        {
                            int next = (l == 11) ? 0 : (l + 1);
                            int upper = l + 12;
                            short a = (short)l;
                            shadingItem.AddLine(a, (short)upper);
                            if (!HideShapeOfLower)
                            {
                                shadingItem.AddLine(a, (short)next);
                            }
                            if (!HideShapeOfUpper)
                            {
                                shadingItem.AddLine((short)upper, (short)(next + 12));
                            }
                        }
                    }
                }
                else
                {
                    // Cut case, 80 vertices: vertex index equals point index for 0–31. Points 0–11
                    // and 24–27 carry -Normal on the lower end, and 12–23 and 28–31 carry Normal
                    // on the upper end, with cut point i pairing with i+4.
                    point = -Normal;
                    for (int l = 0; l < 12; l++)
                    {
                        vertex = points[l];
                        shadingItem.AddVertex(vertex, point);
                    }
                    point = Normal;
                    for (int l = 12; l < 24; l++)
                    {
                        vertex = points[l];
                        shadingItem.AddVertex(vertex, point);
                    }
                    point = -Normal;
                    vertex = points[24];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[25];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[26];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[27];
                    shadingItem.AddVertex(vertex, point);
                    point = Normal;
                    vertex = points[28];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[29];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[30];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[31];
                    shadingItem.AddVertex(vertex, point);
                    // The side vertices follow in four groups of 12, three quads each: yvector at
                    // 32–43, -yvector at 44–55, Vector at 56–67 and -Vector at 68–79. Each quad
                    // lists a lower point, its neighbour, then their two upper partners, e.g. 0,
                    // 1, 13, 12.
                    vertex = points[0];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[1];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[13];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[12];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[8];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[5];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[17];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[20];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[27];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[24];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[28];
                    shadingItem.AddVertex(vertex, yvector);
                    vertex = points[31];
                    shadingItem.AddVertex(vertex, yvector);
                    point = -yvector;
                    vertex = points[2];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[11];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[23];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[14];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[6];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[7];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[19];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[18];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[25];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[26];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[30];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[29];
                    shadingItem.AddVertex(vertex, point);
                    point = Vector;
                    vertex = points[11];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[0];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[12];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[23];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[26];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[27];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[31];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[30];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[7];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[8];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[20];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[19];
                    shadingItem.AddVertex(vertex, point);
                    point = -Vector;
                    vertex = points[2];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[14];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[13];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[1];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[24];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[25];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[29];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[28];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[6];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[18];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[17];
                    shadingItem.AddVertex(vertex, point);
                    vertex = points[5];
                    shadingItem.AddVertex(vertex, point);
                    if (!HideShapeOfLower)
                    {
                        shadingItem.AddTriangle(0, 11, 2, 1);
                        shadingItem.AddTriangle(8, 7, 6, 5);
                        // The third face on each end uses cut points 24–27 or 28–31 where the
                        // uncut case used outline points 3, 4, 9 and 10.
                        shadingItem.AddTriangle(27, 26, 25, 24);
                    }
                    if (!HideShapeOfUpper)
                    {
                        shadingItem.AddTriangle(12, 13, 14, 23);
                        shadingItem.AddTriangle(17, 18, 19, 20);
                        shadingItem.AddTriangle(28, 29, 30, 31);
                    }
                    // faceIndex runs 34 to 78 in steps of 4, giving 12 side faces over vertex
                    // indices 32–35 through 76–79.
                    for (int faceIndex = 34; faceIndex < 82; faceIndex += 4)
                    {
                        shadingItem.AddTriangle((short)(faceIndex - 2), (short)(faceIndex - 1), (short)faceIndex, (short)(faceIndex + 1));
                    }
                    if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                    {
                        // Twelve lengthwise edges, each joining a lower point to its upper
                        // partner; points 3, 4, 9 and 10 get none here, and the cut points 24–27
                        // take their place.
                        shadingItem.AddLine(0, 12);
                        shadingItem.AddLine(1, 13);
                        shadingItem.AddLine(2, 14);
                        shadingItem.AddLine(24, 28);
                        shadingItem.AddLine(25, 29);
                        shadingItem.AddLine(5, 17);
                        shadingItem.AddLine(6, 18);
                        shadingItem.AddLine(7, 19);
                        shadingItem.AddLine(8, 20);
                        shadingItem.AddLine(26, 30);
                        shadingItem.AddLine(27, 31);
                        shadingItem.AddLine(11, 23);
                        // Runs for start 1 and then 13, tracing each end outline except segments
                        // 3–4 and 9–10 (15–16 and 21–22 on the upper end). For start 1 it adds
                        // 0–1, 1–2, 2–3, 4–5, 5–6, 6–7, 7–8, 8–9, 10–11 and 11–0.
                        for (int start = 1; start < 24; start += 12)
                        {
                            short index1 = (short)start;
                            short index0 = (short)(start - 1);
                            shadingItem.AddLine(index0, index1);
                            short index2 = (short)(start + 1);
                            shadingItem.AddLine(index1, index2);
                            shadingItem.AddLine(index2, (short)(start + 2));
                            short index4 = (short)(start + 4);
                            shadingItem.AddLine((short)(start + 3), index4);
                            short index5 = (short)(start + 5);
                            shadingItem.AddLine(index4, index5);
                            short index6 = (short)(start + 6);
                            shadingItem.AddLine(index5, index6);
                            short index7 = (short)(start + 7);
                            shadingItem.AddLine(index6, index7);
                            shadingItem.AddLine(index7, (short)(start + 8));
                            short index10 = (short)(start + 10);
                            shadingItem.AddLine((short)(start + 9), index10);
                            shadingItem.AddLine(index10, index0);
                        }
                        // On each end the four cut points are joined in two pairs: 24–25 and 26–27
                        // below, 28–29 and 30–31 above.
                        shadingItem.AddLine(24, 25);
                        shadingItem.AddLine(26, 27);
                        shadingItem.AddLine(28, 29);
                        shadingItem.AddLine(30, 31);
                        // When a cut's top or bottom value differs from its center, the outline
                        // segment between the matching points and the matching cut-point segment
                        // are also drawn; CutTopOfLower 8 against CutCenterOfLower 8 adds neither
                        // 10–3 nor 27–24. In this branch these edges do not check HideShapeOfLower
                        // or HideShapeOfUpper.
                        if (CutTopOfLower != CutCenterOfLower)
                        {
                            shadingItem.AddLine(10, 3);
                            shadingItem.AddLine(27, 24);
                        }
                        if (CutBottomOfLower != CutCenterOfLower)
                        {
                            shadingItem.AddLine(9, 4);
                            shadingItem.AddLine(26, 25);
                        }
                        if (CutTopOfUpper != CutCenterOfUpper)
                        {
                            shadingItem.AddLine(22, 15);
                            shadingItem.AddLine(31, 28);
                        }
                        if (CutBottomOfUpper != CutCenterOfUpper)
                        {
                            shadingItem.AddLine(21, 16);
                            shadingItem.AddLine(30, 29);
                        }
                    }
                }
                // The item is added once, after all its vertices, faces and lines are in place.
                shadingEntity.Add(shadingItem);
            }
        }
    }
}
