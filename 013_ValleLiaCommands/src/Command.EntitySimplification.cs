/*
 * Cleans up and merges drawing shapes at two levels: in-memory primitive lists and database
 * entities. For primitives, open polylines and spline-free paint areas are flattened to one Z
 * height taken from the transformed base point, degenerate pieces are dropped, and pieces that
 * connect are joined repeatedly until no more joins succeed. Line primitives with equal pen
 * attributes are packed into Lines groups of at most 1000 shapes. For entities, grouped Line,
 * Point and Face entities sharing layer, group, viewport and style are merged into newly created
 * composite entities, their originals are deleted, and the counts are reported. Each method builds
 * and returns a fresh result and keeps no state between calls.
 */
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Calc = ValleLia.Math.Calc;
using Database = ValleLia.Databases.Database;
using DbEntities = ValleLia.Databases.DbEntities;
using DbEntity = ValleLia.Databases.DbEntity;
using Line = ValleLia.Math.Line;
using Lines = ValleLia.Primitives.Lines;
using Point = ValleLia.Math.Point;
using Polyline = ValleLia.Primitives.Polyline;
using PaintArea = ValleLia.Primitives.PaintArea;

namespace ValleLia.Commands
{
    /// <summary>
    /// コマンドの基本クラス
    /// </summary>
    public abstract partial class Command
    {
        /// <summary>
        /// プリミティブリストを整理します（図形の次元削減など）
        /// </summary>
        protected PrimitiveList SimplifyPolyLine(PrimitiveList primList,
            Viewport viewport, Point basePoint, bool viewportCreateToShape)
        {
            Polyline polyLine;
            PrimitiveList newPrimList;
            List<Polyline> polyLines;
            Point point, pt;

            // Output collects everything that is passed through unchanged, plus closed polylines,
            // in input order; joined open polylines are appended after the join pass.
            newPrimList = new PrimitiveList();
            polyLines = new List<Polyline>();

            // Only the Z of the base point is used later. It is moved into the viewport's
            // coordinate space by matrix, then scale, then offset, in that order, so it matches
            // the space the primitives are drawn in.
            pt = basePoint;
            if (viewport != null)
            {
                pt *= viewport.TransformMatrix;
                pt *= viewport.TransformScale;
                pt += viewport.TransformOffset;
            }

            foreach (Primitive prim in primList)
            {
                polyLine = prim as Polyline;
                // Open polylines are always processed. Closed ones are processed only when
                // viewportCreateToShape is true; otherwise they fall through to the unchanged
                // output.
                if (polyLine != null && !(polyLine.Closed && !viewportCreateToShape))
                {
                    // All points are flattened to the base point's Z before removing on-line
                    // points, so collinearity is tested on the flattened shape.
                    polyLine.Points.ZClear(pt.Z);
                    polyLine.Points.RemoveOnLinePoint(polyLine.Closed);
                    // A polyline left with zero or one point is dropped entirely: it reaches
                    // neither the output nor the join pool.
                    if (polyLine.Points.Count <= 1) continue;

                    // Closed polylines cannot take part in end-to-end joining, so they go straight
                    // to the output after cleanup.
                    if (polyLine.Closed) { newPrimList.Add(polyLine); continue; }
                    polyLines.Add(polyLine); continue;
                }
                newPrimList.Add(prim);
            }

            // Greedy merge: each surviving polyline i tries to absorb every later one. A true
            // return from JoinPolyline is taken to mean polyLine2 now lives in line, so its slot
            // is set to null and skipped from then on.
            for (int i = 0; i < polyLines.Count; i++)
            {
                Polyline line = polyLines[i];
                if (line != null)
                {
                    bool isFind;
                    // The scan is repeated after any success because the grown line may now touch
                    // a later piece that was tried and rejected earlier in the same pass. For
                    // example, pieces A-B, C-D and B-C with i on A-B: the first pass rejects C-D
                    // and then joins B-C; the second pass then joins C-D.
                    do
                    {
                        isFind = false;
                        for (int k = i + 1; k < polyLines.Count; k++)
                        {
                            Polyline polyLine2 = polyLines[k];
                            if (polyLine2 != null)
                            {
                                if (line.Points.JoinPolyline(polyLine2.Points))
                                {
                                    polyLines[k] = null;
                                    isFind = true;
                                }
                            }
                        }
                    } while (isFind);
                }
            }

            // Builds the final shape for each merged result. Exactly two points become a simple
            // Line primitive; anything longer stays a polyline.
            for (int i = 0; i < polyLines.Count; i++)
            {
                polyLine = polyLines[i];
                if (polyLine != null)
                {
                    if (polyLine.Points.Count == 2)
                    {
                        // The Line carries over the polyline's pen colour, width, pattern and CG
                        // colour, so the look is unchanged.
                        var line = new Primitives.Line();
                        line.PenColor = polyLine.PenColor;
                        line.PenWidth = polyLine.PenWidth;
                        line.PenPattern = polyLine.PenPattern;
                        line.CGColor = polyLine.CGColor;

                        point = polyLine.Points[1];
                        pt = polyLine.Points[0];
                        var mline = new Line(pt, point);

                        line.Shape = mline;
                        newPrimList.Add(line);

                        // The slot is cleared so the same entry is not handled again as a
                        // polyline.
                        polyLines[i] = null;
                    }
                    else
                    {
                        // The points are copied before Clear so that they survive clearing the
                        // polyline's own collection.
                        Math.PointArray newPoints = new Math.PointArray();
                        foreach (Point p in polyLine.Points)
                            newPoints.Add(p);

                        bool isClosed = false;

                        point = newPoints[newPoints.Count - 1];
                        pt = newPoints[0];
                        // If the joined chain ends where it started, the duplicate end point is
                        // removed and the polyline is marked closed. For example, points
                        // P0,P1,P2,P3 with P3 near P0 become P0,P1,P2 with Closed set to true.
                        if (pt.IsNear(point))
                        {
                            newPoints.RemoveAt(newPoints.Count - 1);
                            isClosed = true;
                        }

                        polyLine.Points.Clear();
                        polyLine.Points.Add(newPoints);
                        // Closed is always overwritten here, so a chain whose ends are not near
                        // each other is stored as open.
                        polyLine.Closed = isClosed;

                        newPrimList.Add(polyLine);
                    }
                }
            }
            // Keeps this command object reachable until the method has finished.
            GC.KeepAlive(this);
            return newPrimList;
        }

        /// <summary>
        /// 線図形をまとめること（図形の複合化）
        /// </summary>
        protected PrimitiveList CompoundLines(PrimitiveList primList, uint layerID, string viewportName)
        {
            Lines lines = null;
            Primitives.Line line;
            int groupNum, endCnt;
            PrimitiveList newPrimList = new PrimitiveList();
            List<Primitives.Line> linelist = new List<Primitives.Line>();
            Primitives.Primitives prims = new Primitives.Primitives();
            string lyrVPkey, primkey;

            // Non-line primitives are stored under running numeric keys "1", "2", … so they keep
            // their relative order and cannot collide with the dotted line keys.
            endCnt = 1;
            for (int i = 0; i < primList.Count; i++)
            {
                if ((primList[i] as Primitives.Line) == null)
                {
                    prims.Add((endCnt++).ToString(), primList[i]);
                }
                else
                {
                    linelist.Add(primList[i] as Primitives.Line);
                }
            }

            var linesList = new Dictionary<string, Lines>();
            var lineList = new Dictionary<string, Primitives.Line>();

            groupNum = 1;
            for (int i = 0; i < linelist.Count; i++)
            {
                line = linelist[i];
                // layerID and viewportName are the same for every line in one call, so grouping is
                // decided by pen colour, width, pattern and CG colour.
                lyrVPkey = layerID + "." + viewportName;
                primkey = lyrVPkey + "." + line.PenColor + "." +
                    line.PenWidth + "." + line.PenPattern + "." + line.CGColor;
                lines = null;
                // The first line with a new key starts a Lines group that copies its pen
                // attributes. That first Line primitive is remembered in lineList so a group that
                // never gains a second shape can fall back to it.
                if (!linesList.TryGetValue(primkey, out lines))
                {
                    lines = new Lines();
                    lines.PenColor = line.PenColor;
                    lines.PenWidth = line.PenWidth;
                    lines.PenPattern = line.PenPattern;
                    lines.CGColor = line.CGColor;
                    lines.Add(line.Shape);
                    linesList.Add(primkey, lines);
                    lineList.Add(primkey, line);
                }
                else
                {
                    lines.Add(line.Shape);
                    // At 1000 shapes the group is stored under a numbered key such as "key(1)" and
                    // dropped from both dictionaries, so the next line with the same attributes
                    // starts a fresh group. groupNum is shared by all keys, so the suffixes are
                    // unique across keys.
                    if (lines.Count >= 1000)
                    {
                        prims.Add(primkey + "(" + groupNum + ")", lines);
                        prims.Remove(primkey);
                        groupNum++;

                        linesList.Remove(primkey);
                        lineList.Remove(primkey);
                        lines = null;
                    }
                }

                // Lines is null only right after a group was stored under its numbered key.
                // Otherwise the current group is added under its plain key after every line.
                if (lines != null) prims.Add(primkey, lines);
            }

            // Only groups still open at the end are checked here. A group holding a single shape
            // is given back its original Line primitive under the same key. Groups stored at 1000
            // shapes are no longer in linesList.
            foreach (string key in linesList.Keys)
            {
                lines = prims[key] as Lines;
                if (lines != null && lines.Count == 1)
                    prims.Add(key, lineList[key]);
            }

            // The result follows prims' own ordering of the non-line entries and the line groups.
            newPrimList.AddRange(prims);
            GC.KeepAlive(this);
            return newPrimList;
        }

        /// <summary>
        /// プリミティブリストを整理します（図形の次元削減など）
        /// </summary>
        protected PrimitiveList SimplifyPaintArea(PrimitiveList primList,
            Viewport viewport, Point basePoint)
        {
            PaintArea paintArea;
            PrimitiveList newPrimList;
            List<PaintArea> paintAreas;
            Point pt;

            // Output first collects the prims that are not handled here, including paint areas
            // with splines. The cleaned and joined paint areas are appended at the end.
            newPrimList = new PrimitiveList();
            paintAreas = new List<PaintArea>();

            pt = basePoint;
            if (viewport != null)
            {
                pt *= viewport.TransformMatrix;
                pt *= viewport.TransformScale;
                pt += viewport.TransformOffset;
            }

            foreach (Primitive prim in primList)
            {
                paintArea = prim as PaintArea;
                if (paintArea != null && !paintArea.ContainsSpline())
                {
                    // Points are flattened to the base point's Z, then on-line points are removed
                    // with the outline treated as closed.
                    paintArea.Points.ZClear(pt.Z);
                    paintArea.Points.RemoveOnLinePoint(true);
                    // When points were removed, IsSplines is trimmed from its front until it has
                    // as many entries as Points.
                    if (paintArea.Points.Count != paintArea.IsSplines.Count)
                    {
                        int length = paintArea.IsSplines.Count - paintArea.Points.Count;
                        if (length > 0)
                        {
                            for (int i = 0; i < length; i++)
                                paintArea.IsSplines.RemoveAt(0);
                        }
                    }

                    // An area with near-zero XY area is dropped. It is neither output nor kept for
                    // joining.
                    if (Calc.IsNearZero(paintArea.Points.AreaXY()))
                        paintArea = null;

                    // A non-null area with two or fewer points is also dropped, because the
                    // continue below skips the output.
                    if (paintArea != null && paintArea.Points.Count > 2)
                    {
                        // Every kept outline is turned clockwise, so the duplicate test and Join
                        // compare outlines that run the same way.
                        if (!paintArea.Points.IsClockwiseXY())
                            paintArea.Points.Reverse();

                        bool isSame = false;
                        // An outline near one already collected is treated as a duplicate and
                        // dropped, so overlapping copies collapse to one area.
                        for (int i = 0; i < paintAreas.Count; i++)
                        {
                            if (paintArea.Points.IsNear(paintAreas[i].Points))
                            {
                                isSame = true;
                                break;
                            }
                        }
                        if (!isSame)
                            paintAreas.Add(paintArea);
                    }
                    continue;
                }
                newPrimList.Add(prim);
            }


            // Same greedy, repeat-until-stable merge as for polylines. Join uses a 0.001
            // tolerance, and a true return discards area k as merged into area. The four index
            // outputs are not read afterwards.
            for (int i = 0; i < paintAreas.Count; i++)
            {
                PaintArea area = paintAreas[i];
                if (area != null)
                {
                    bool isFind;
                    do
                    {
                        isFind = false;
                        for (int k = i + 1; k < paintAreas.Count; k++)
                        {
                            PaintArea paintArea2 = paintAreas[k];
                            if (paintArea2 != null)
                            {
                                int startIndex1 = 0, beforeIndex1 = 0, endIndex2 = 0, afterIndex2 = 0;

                                if (area.Points.Join(paintArea2.Points, 0.001,
                                    ref startIndex1, ref beforeIndex1, ref endIndex2, ref afterIndex2))
                                {
                                    paintAreas[k] = null;
                                    isFind = true;
                                }
                            }
                        }
                    } while (isFind);

                    // After joining, the point count may have changed. IsSplines is made the same
                    // length by removing entries from its front or appending false at its end.
                    if (area.IsSplines.Count > area.Points.Count)
                    {
                        int length = area.IsSplines.Count - area.Points.Count;
                        if (length > 0)
                        {
                            for (int cnt1 = 0; cnt1 < length; cnt1++)
                                area.IsSplines.RemoveAt(0);
                        }
                    }
                    else if (area.IsSplines.Count < area.Points.Count)
                    {
                        int length = area.Points.Count - area.IsSplines.Count;
                        if (length > 0)
                        {
                            for (int cnt2 = 0; cnt2 < length; cnt2++)
                                area.IsSplines.Add(false);
                        }
                    }
                }
            }

            // Every area that survived merging is appended after the pass-through primitives.
            for (int i = 0; i < paintAreas.Count; i++)
            {
                paintArea = paintAreas[i];
                if (paintArea != null)
                {
                    newPrimList.Add(paintArea);
                }
            }

            GC.KeepAlive(this);
            return newPrimList;
        }

        /// <summary>
        /// 図形の複合化
        /// </summary>
        protected DbEntities EntityComposition(DbEntities dbEntities, CompositionTypes type)
        {
            ValleLia.Entities.General.Lines lines = null;
            ValleLia.Entities.General.Points points = null;
            ValleLia.Entities.General.Faces faces = null;
            string str, headStr;
            int lineCnt, ptCnt, faceCnt;
            int lineNumCnt, ptNumCnt, faceNumCnt;
            // Holds the IDs of composites that have received at least two members. Only these are
            // kept and returned.
            UInt32Collection IDcol = new UInt32Collection();
            Dictionary<string, ValleLia.Entities.General.Lines> linesList =
                new Dictionary<string, ValleLia.Entities.General.Lines>();
            Dictionary<string, ValleLia.Entities.General.Points> ptsList =
                new Dictionary<string, ValleLia.Entities.General.Points>();
            Dictionary<string, ValleLia.Entities.General.Faces> facesList =
                new Dictionary<string, ValleLia.Entities.General.Faces>();
            // Maps a new composite's ID to the first entity added to it. That entity is deleted
            // only when a second member arrives, so a group with one member can be undone without
            // losing its original.
            Dictionary<uint, DbEntity> eraseList = new Dictionary<uint, DbEntity>();
            DbEntities newEnts;
            lineCnt = ptCnt = faceCnt = 0;
            lineNumCnt = ptNumCnt = faceNumCnt = 0;

            newEnts = new DbEntities();
            foreach (DbEntity dbEnt in dbEntities.Values)
            {
                // For the two command modes the progress bar advances once per entity, and a true
                // return from PerformStep ends the scan. Entities merged up to that point stay
                // merged.
                if ((type == CompositionTypes.CommandAll ||
                    type == CompositionTypes.CommandSel) &&
                    Application.ProgressBar.PerformStep()) break;

                // The type is matched exactly, so subclasses of Line, Point and Face are never
                // composed.
                if (dbEnt.GetType() == typeof(ValleLia.Entities.General.Line) ||
                    dbEnt.GetType() == typeof(ValleLia.Entities.General.Point) ||
                    dbEnt.GetType() == typeof(ValleLia.Entities.General.Face))
                {
                    CommonEntity entity = dbEnt as CommonEntity;
                    // Only grouped entities (GroupID not 0) that can produce primitives are
                    // merged. All others are left in place untouched.
                    if (entity != null && entity.GroupID != 0)
                    {
                        ICreatePrimitiveList createPrim = entity as ICreatePrimitiveList;
                        if (createPrim != null)
                        {
                            // The key combines layer, group and viewport. The branches below
                            // append style fields, so only entities that match on all of them
                            // share a composite.
                            headStr = entity.LayerID + "." + entity.GroupID + "." + entity.ViewportName;

                            if (entity.GetType() == typeof(ValleLia.Entities.General.Line))
                            {
                                ValleLia.Entities.General.Line line = entity as ValleLia.Entities.General.Line;
                                str = headStr + "." + line.PenColor + "." +
                                    line.PenWidth + "." + line.PenPattern + "." + line.CGColor;

                                lines = null;
                                // The first Line for a key creates a Lines entity in the database
                                // that copies layout, layer, viewport, group, pen, CG colour and
                                // base floor, and records the original in eraseList.
                                if (!linesList.TryGetValue(str, out lines))
                                {
                                    lines = database.CreateEntity(typeof(ValleLia.Entities.General.Lines)) as ValleLia.Entities.General.Lines;
                                    lines.LayoutID = line.LayoutID;
                                    lines.LayerID = line.LayerID;
                                    lines.ViewportName = line.ViewportName;
                                    lines.GroupID = line.GroupID;
                                    lines.PenColor = line.PenColor;
                                    lines.PenWidth = line.PenWidth;
                                    lines.PenPattern = line.PenPattern;
                                    lines.CGColor = line.CGColor;
                                    lines.BaseFloor = line.BaseFloor;
                                    linesList.Add(str, lines);
                                    eraseList.Add(lines.ID, dbEnt);
                                }
                                else
                                {
                                    // A second member confirms that the composite is needed: the
                                    // pending first original is deleted and the composite is
                                    // marked in IDcol. The current original is deleted in every
                                    // case where a composite already exists.
                                    if (eraseList.ContainsKey(lines.ID))
                                    {
                                        eraseList[lines.ID].Delete();
                                        eraseList.Remove(lines.ID);
                                        IDcol.Add(lines.ID);
                                    }
                                    dbEnt.Delete();
                                }

                                // Each member's primitives are copied into the composite before
                                // its entity is deleted or left pending.
                                lines.AddPrimitive(createPrim.CreatePrimitiveList());
                                // A composite reaching 1000 is emitted now and removed from the
                                // dictionary, so later lines with the same key start a new
                                // composite. Such a composite already has many members, so its ID
                                // is in IDcol.
                                if (lines.Count >= 1000)
                                {
                                    newEnts.Add(linesList[str]);
                                    linesList.Remove(str);
                                    ++lineNumCnt;
                                }
                                ++lineCnt;
                                continue;
                            }
                            else if (entity.GetType() == typeof(ValleLia.Entities.General.Point))
                            {
                                ValleLia.Entities.General.Point pt = entity as ValleLia.Entities.General.Point;
                                // Points also key on their point Type, so differently shaped
                                // points are never combined.
                                str = headStr + "." + pt.PenColor + "." +
                                    pt.PenWidth + "." + pt.PenPattern + "." + pt.CGColor + "." + pt.Type;

                                points = null;
                                if (!ptsList.TryGetValue(str, out points))
                                {
                                    points = database.CreateEntity(typeof(ValleLia.Entities.General.Points)) as ValleLia.Entities.General.Points;
                                    points.LayoutID = pt.LayoutID;
                                    points.LayerID = pt.LayerID;
                                    points.ViewportName = pt.ViewportName;
                                    points.GroupID = pt.GroupID;
                                    points.PenColor = pt.PenColor;
                                    points.PenWidth = pt.PenWidth;
                                    points.PenPattern = pt.PenPattern;
                                    points.CGColor = pt.CGColor;
                                    points.BaseFloor = pt.BaseFloor;
                                    points.Type = pt.Type;
                                    ptsList.Add(str, points);
                                    eraseList.Add(points.ID, dbEnt);
                                }
                                else
                                {
                                    if (eraseList.ContainsKey(points.ID))
                                    {
                                        eraseList[points.ID].Delete();
                                        eraseList.Remove(points.ID);
                                        IDcol.Add(points.ID);
                                    }
                                    dbEnt.Delete();
                                }

                                points.AddPrimitive(createPrim.CreatePrimitiveList());
                                if (points.Count >= 1000)
                                {
                                    newEnts.Add(ptsList[str]);
                                    ptsList.Remove(str);
                                    ++ptNumCnt;
                                }
                                ++ptCnt;
                                continue;
                            }
                            else if (entity.GetType() == typeof(ValleLia.Entities.General.Face))
                            {
                                ValleLia.Entities.General.Face face = entity as ValleLia.Entities.General.Face;
                                // Faces also key on paint and hatch settings. Hatch style, pitch
                                // and width are concatenated without separators between them.
                                str = headStr + "." + face.PenColor + "." +
                                    face.PenWidth + "." + face.PenPattern + "." +
                                    face.Paint + "." + face.HatchStyle + face.HatchPitch + face.HatchWidth + "." +
                                    face.CGColor;

                                faces = null;
                                if (!facesList.TryGetValue(str, out faces))
                                {
                                    faces = database.CreateEntity(typeof(ValleLia.Entities.General.Faces)) as ValleLia.Entities.General.Faces;
                                    faces.LayoutID = face.LayoutID;
                                    faces.LayerID = face.LayerID;
                                    faces.ViewportName = face.ViewportName;
                                    faces.GroupID = face.GroupID;
                                    faces.PenColor = face.PenColor;
                                    faces.PenWidth = face.PenWidth;
                                    faces.PenPattern = face.PenPattern;
                                    faces.HatchStyle = face.HatchStyle;
                                    faces.HatchPitch = face.HatchPitch;
                                    faces.HatchWidth = face.HatchWidth;
                                    faces.Paint = face.Paint;
                                    faces.CGColor = face.CGColor;
                                    faces.BaseFloor = face.BaseFloor;
                                    facesList.Add(str, faces);
                                    eraseList.Add(faces.ID, dbEnt);
                                }
                                else
                                {
                                    if (eraseList.ContainsKey(faces.ID))
                                    {
                                        eraseList[faces.ID].Delete();
                                        eraseList.Remove(faces.ID);
                                        IDcol.Add(faces.ID);
                                    }
                                    dbEnt.Delete();
                                }

                                faces.AddPrimitive(createPrim.CreatePrimitiveList());
                                if (faces.Count >= 1000)
                                {
                                    newEnts.Add(facesList[str]);
                                    facesList.Remove(str);
                                    ++faceNumCnt;
                                }
                                ++faceCnt;
                                continue;
                            }
                        }
                    }
                }
            }

            // Composites still open with a single member are deleted. Their original entity was
            // never deleted, so the drawing is unchanged for that group. delNum counts them.
            int delNum = 0;
            foreach (DbEntity ent in linesList.Values)
            {
                if (!IDcol.Contains(ent.ID))
                {
                    ent.Delete();
                    ++delNum;
                }
            }

            int delPtNum = 0;
            foreach (DbEntity ent in ptsList.Values)
            {
                if (!IDcol.Contains(ent.ID))
                {
                    ent.Delete();
                    ++delPtNum;
                }
            }

            int delFaceNum = 0;
            foreach (DbEntity ent in facesList.Values)
            {
                if (!IDcol.Contains(ent.ID))
                {
                    ent.Delete();
                    ++delFaceNum;
                }
            }

            switch (type)
            {
                case CompositionTypes.Import:
                case CompositionTypes.CommandAll:
                case CompositionTypes.CommandSel:
                    str = "";
                    bool isWarning = false;
                    // Subtracting the single-member groups gives the number of originals actually
                    // merged. For example, 3 matching lines plus 1 unmatched line give lineCnt 4
                    // and delNum 1, so 3 lines merged into 2 + 0 − 1 = 1 composite line.
                    int lCnt = lineCnt - delNum;
                    int ptCnt1 = ptCnt - delPtNum;
                    int faceCnt1 = faceCnt - delFaceNum;
                    // If nothing was merged, a warning text lists the grouping and matching-style
                    // conditions instead of the counts.
                    if (lCnt == 0 && ptCnt1 == 0 &&
                        faceCnt1 == 0)
                    {
                        isWarning = true;
                        str += "複合図形に変換できませんでした\n";
                        str += "複合図形に変換できる線、点、面は";
                        if (type == CompositionTypes.Import)
                            str += "Rebroに読み込んだ後､";
                        str += "グループ化されており､\n";
                        str += "色､太さ､線種､ハッチング､ペイント､CG色､ポイントの形状(点のみ)が同じである必要があります。";
                    }
                    else
                    {
                        str += "複合図形に変換しました\n";
                        // The composite count equals the composites still open, plus those emitted
                        // at 1000, minus the deleted single-member ones.
                        str += "・線( " + ((lCnt).ToString("#,##0個")) + " ) -> " +
                            "複合線( " + ((linesList.Count + (lineNumCnt - delNum)).ToString("#,##0個")) + " )\n";
                        str += "・点( " + ((ptCnt - delPtNum).ToString("#,##0個")) + " ) -> " +
                            "複合点( " + ((ptsList.Count + (ptNumCnt - delPtNum)).ToString("#,##0個")) + " )\n";
                        str += "・面( " + ((faceCnt1).ToString("#,##0個")) + " ) -> " +
                            "複合面( " + ((facesList.Count + (faceNumCnt - delFaceNum)).ToString("#,##0個")) + " )";
                    }
                    // The report goes to the message output for all three listed types. Any other
                    // CompositionTypes value produces no report.
                    Application.Message.Information("\n ");
                    Application.Message.Information(str);
                    Application.Message.Information("\n ");

                    // Only the command run on all entities also shows a dialog, as a warning when
                    // nothing was merged.
                    if (type == CompositionTypes.CommandAll)
                    {
                        if (isWarning)
                            Application.MessageBox.ShowWarning(str, "複合図形に変換");
                        else
                            Application.MessageBox.ShowInformation(str, "複合図形に変換");
                    }
                    break;
            }

            // Open composites with at least two members join those emitted at 1000. Together they
            // form the set of new entities returned.
            foreach (var item in linesList.Values)
                if (IDcol.Contains(item.ID)) newEnts.Add(item);

            foreach (var item in ptsList.Values)
                if (IDcol.Contains(item.ID)) newEnts.Add(item);

            foreach (var item in facesList.Values)
                if (IDcol.Contains(item.ID)) newEnts.Add(item);
            GC.KeepAlive(this);
            return newEnts;
        }

        /// <summary>
        /// 指定した図形に紐づいた図形をエンティティに追加
        /// </summary>
        protected void AddLinkedEntitiesByType(DbEntities entities, Type type)
        {
            // Linked entities are gathered separately and added after the loop so the collection
            // being enumerated is not changed during the scan.
            DbEntities addEntities = new DbEntities();
            foreach (DbEntity entity in entities.Values)
            {
                DbEntities newEnts = GetLinkedEntitiesWithExternalByType(entity, type);
                if (newEnts != null && newEnts.Count > 0)
                {
                    addEntities.Add(newEnts);
                }
            }
            // Nothing is added when no entity had linked entities of the given type.
            if (addEntities != null && addEntities.Count > 0) entities.Add(addEntities);
        }
    }
}
