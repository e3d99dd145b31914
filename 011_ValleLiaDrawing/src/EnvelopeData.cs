/*
 * Keeps a list of straight delete segments and uses them to cut drawn shapes down to the pieces
 * that remain. The AddLines overloads build these segments for pairs of shapes: thick arcs,
 * circles, closed point arrays and rectangles. Each check splits the first shape's outline where
 * it meets the second and keeps every piece whose midpoint is inside or on the second shape. The
 * FindEnvelopeLine overloads run the same checks with no target and stop at the first such piece.
 * The Envelope overloads pass each stored segment in turn to the shape's PartialDeletionXY;
 * StartCheck and EndCheck wrap them to record which segments changed anything, and RemoveLines can
 * then keep only those.
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
    [Serializable()]
    public class EnvelopeData
    {
        /// <summary>
        /// Tolerance of 0.100 passed to the on-edge, on-segment and near-equal tests in the pair
        /// checks, so a point this close to a boundary is treated as lying on it.
        /// </summary>
        const double epsilonEnvAuto = 0.100;
        /// <summary>
        /// Per-segment flags set by the Envelope overloads between StartCheck and EndCheck; flag k
        /// belongs to deleteLines[k]. It is not serialized because it only lasts for one check
        /// pass.
        /// </summary>
        [NonSerialized] private bool[] checker;
        /// <summary>
        /// Stored delete segments in the order they were added. Null and an empty list both mean no
        /// segments; Read turns a zero count back into null, and RemoveLines needs the list to
        /// exist.
        /// </summary>
        private List<Line> deleteLines;
        public EnvelopeData()
        {
        }
        /// <summary>
        /// Null and empty both report as empty, with a count of 0.
        /// </summary>
        public bool IsEmpty => (deleteLines == null || deleteLines.Count==0);
        public int Count => ((deleteLines == null) ? 0 : deleteLines.Count);
        /// <summary>
        /// The new instance is filled through Copy, so it gets its own list holding the same
        /// segments in the same order.
        /// </summary>
        public EnvelopeData Clone()
        {
            var data = new EnvelopeData();
            data.Copy(this);
            return data;
        }
        public void Copy(EnvelopeData source)
        {
            // A null source list stays null rather than becoming empty, so IsEmpty and Count match
            // the source; source itself must not be null.
            if (source.deleteLines == null) {
                deleteLines = null;
            }
            else {
                deleteLines = new List<Line>();
                foreach (var deleteLine in source.deleteLines) {
                    deleteLines.Add(deleteLine);
                }
            }
        }
        public bool IsEqual(EnvelopeData source)
        {
            bool result = false;
            // With both lists present, the lengths must match and each position must hold equal
            // segments under the != operator; order matters, so [a, b] and [b, a] are not equal.
            if (deleteLines != null && source.deleteLines != null) {
                if (deleteLines.Count == source.deleteLines.Count) {
                    result = true;
                    for (int i = 0; i < deleteLines.Count; i++) {
                        var deleteLine = source.deleteLines[i];
                        if (deleteLines[i] != deleteLine) {
                            result = false;
                            break;
                        }
                    }
                }
            }
            else {
                // Reached when at least one list is null. The result is true when the other list
                // is null or empty, so an empty list equals a null one, and false when the
                // non-null side holds segments.
                if (deleteLines != null && deleteLines.Count == 0) result = true;
                if (source.deleteLines != null && source.deleteLines.Count == 0) result = true;
                if (deleteLines == null && source.deleteLines == null) result = true;
            }
            return result;
        }
        /// <summary>
        /// Appends the source segments after the current ones. A null source list leaves this
        /// instance unchanged, so a null list here stays null.
        /// </summary>
        public void AddRange(EnvelopeData source)
        {
            if (source.deleteLines != null) {
                if (deleteLines == null) deleteLines = new List<Line>();
                foreach (var deleteLine in source.deleteLines) {
                    deleteLines.Add(deleteLine);
                }
            }
        }
        public void AddLine(Point s, Point e)
        {
            // The list is created on first use, so a fresh instance goes from null to one segment.
            if(deleteLines==null) deleteLines = new List<Line>();
            var deleteLine = new Line(s, e);
            deleteLines.Add(deleteLine);
        }
        /// <summary>
        /// Keeps segment i only when useFlags[i] is true, in the original order. The flags normally
        /// come from EndCheck after the Envelope calls, so only segments that cut something
        /// survive. Example: three segments with flags [true, false] keep only segment 0.
        /// </summary>
        public void RemoveLines(bool[] useFlags)
        {
            int i;
            var lines = new List<Line>();
            for(i=0;i< deleteLines.Count;i++) {
                // Segments past the end of useFlags are dropped, because the loop stops there and
                // the new list replaces the old one.
                if (i >= useFlags.Length) break;
                if (useFlags[i]) {
                    var overlapLine = deleteLines[i];
                    lines.Add(overlapLine);
                }
            }
            deleteLines = lines;
        }
        /// <summary>
        /// Key layout: key + "Count" holds the number of segments, and segment i stores its ends
        /// under key + i + ".S" and key + i + ".E". For key "Env", segment 0 uses "Env0.S" and
        /// "Env0.E".
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            int i;
            int count = 0;


            // count starts at 0 and is passed by ref, so it stays 0 unless ReadInt32 stores a
            // value.
            reader.ReadInt32(key + "Count", ref count);
            // A count of 0 or less leaves the list null, so an empty list that was written reads
            // back as null; IsEqual treats the two as equal.
            if (count > 0) {
                deleteLines = new List<Line>();
                for (i = 0; i < count; i++) {
                    string subKey;
                    Line l=new Line();

                    // The trailing dot separates the index from the S/E suffix, which keeps
                    // segment 1 ("Env1.S") apart from segment 11 ("Env11.S").
                    subKey = key + i.ToString() + ".";
                    reader.ReadPoint(subKey + "S", ref l.S);
                    reader.ReadPoint(subKey + "E", ref l.E);
                    deleteLines.Add(l);
                }
            }
            else {
                deleteLines = null;
            }
        }
        /// <summary>
        /// Writes the layout that Read expects.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            int i;

            // A null list is written as count 0 with no segment entries.
            if (deleteLines == null) {
                writer.WriteInt32(key + "Count", 0);
            }
            else {
                writer.WriteInt32(key + "Count", deleteLines.Count);
                for (i = 0; i < deleteLines.Count; i++) {
                    string subKey;
                    var deleteLine = deleteLines[i];
                    subKey = key + i.ToString() + ".";
                    writer.WritePoint(subKey + "S", deleteLine.S);
                    writer.WritePoint(subKey + "E", deleteLine.E);
                }
            }
        }
        /// <summary>
        /// Each segment is read, moved and stored back into the same slot; the list object and the
        /// order of the segments do not change.
        /// </summary>
        public void Move(Point vector)
        {
            int i;

            if (deleteLines != null) {
                for (i = 0; i < deleteLines.Count; i++) {
                    var line = deleteLines[i];
                    line.Move(vector);
                    deleteLines[i] = line;
                }
            }
        }
        /// <summary>
        /// Same read, change and store-back pattern as Move, using Line.Rotate with mat.
        /// </summary>
        public void Rotate(Matrix mat)
        {
            int i;

            if (deleteLines != null) {
                for (i = 0; i < deleteLines.Count; i++) {
                    var line = deleteLines[i];
                    line.Rotate(mat);
                    deleteLines[i] = line;
                }
            }
        }
        /// <summary>
        /// Same pattern as Move, using Line.Scale.
        /// </summary>
        public void Scale(double scale)
        {
            int i;

            if (deleteLines != null) {
                for (i = 0; i < deleteLines.Count; i++) {
                    var line = deleteLines[i];
                    line.Scale(scale);
                    deleteLines[i] = line;
                }
            }
        }
        /// <summary>
        /// Same pattern as Move; the three flags are passed through to Line.Reverse for every
        /// segment.
        /// </summary>
        public void Reverse(bool x, bool y, bool z)
        {
            int i;

            if (deleteLines != null) {
                for (i = 0; i < deleteLines.Count; i++) {
                    var line = deleteLines[i];
                    line.Reverse(x, y, z);
                    deleteLines[i] = line;
                }
            }
        }
        /// <summary>
        /// Does nothing when there is no surface or no list. The surface's transform is applied in
        /// a fixed order: matrix first, then scale, then the offset only when offset is true.
        /// </summary>
        public void Transform(IDrawingSurface drawingSurface, bool offset)
        {
            int i;

            if (drawingSurface != null) {
                if (deleteLines != null) {
                    for (i = 0; i < deleteLines.Count; i++) {
                        var line = deleteLines[i];
                        line *= drawingSurface.TransformMatrix;
                        line *= drawingSurface.TransformScale;
                        if (offset) {
                            line += drawingSurface.TransformOffset;
                        }
                        deleteLines[i] = line;
                    }
                }
            }
        }
        /// <summary>
        /// Builds a box with baseBox's Normal, Vector, Height and Depth whose extent comes from the
        /// segment endpoints. A null list returns a box with width, height and depth all 0.
        /// </summary>
        public Box GetBox(Box baseBox)
        {
            Point vector;
            int i;
            uint k;
            bool initSw;
            Box box = new Box();

            box.Width = 0.0;
            box.Height = 0.0;
            box.Depth = 0.0;

            if (deleteLines != null) {
                box.Normal = baseBox.Normal;
                box.Vector = baseBox.Vector;
                box.Height = baseBox.Height;
                box.Depth = baseBox.Depth;

                Point s, normalAway;
                Line line;
                Plane topPlane, heightPlane;

                // Endpoints are projected along the Z axis onto topPlane (normal baseBox.Normal),
                // then onto heightPlane, which passes through baseBox.Center with normal
                // baseBox.YVector.
                heightPlane.Normal = baseBox.YVector;
                heightPlane.Point = baseBox.Center;
                topPlane.Normal = baseBox.Normal;
                topPlane.Point = baseBox.Center;

                initSw = false;

                // Runs exactly two passes, with k = 2 and then 1. The first pass projects onto a
                // top plane through baseBox.Center. The top plane is then moved by Normal times
                // Depth, so the second pass projects the same endpoints onto that shifted plane.
                for (k = 2; k > 0; k--) {
                    for (i = 0; i < deleteLines.Count; i++) {
                        line = deleteLines[i];
                        s = topPlane.Project(line.S, Point.ZVector);
                        s = heightPlane.Project(s);
                        vector = topPlane.Project(line.E, Point.ZVector);
                        vector = heightPlane.Project(vector);
                        // initSw makes the first projected start point the box center instead of
                        // expanding a default box; every later point, including the end point of
                        // that same segment, goes through ExpandArea.
                        if (!initSw) {
                            box.Center = s;
                            initSw = true;
                        }
                        else {
                            box.ExpandArea(s);
                        }
                        box.ExpandArea(vector);
                    }
                    normalAway = baseBox.Normal * baseBox.Depth;
                    s = baseBox.Center + normalAway;
                    topPlane.Point = s;
                }
                // When the resulting width is near zero, for example because every endpoint
                // projects to the same point, all three sizes are reset to 0, even though Height
                // and Depth were copied from baseBox.
                if (Calc.IsNearZero(box.Width)) {
                    box.Width = 0.0;
                    box.Height = 0.0;
                    box.Depth = 0.0;

                    return box;
                }
            }
            return box;
        }
        /// <summary>
        /// Creates one false flag per stored segment. With no segments the checker is null, and the
        /// Envelope overloads then skip all marking. Call this before the Envelope overloads and
        /// follow them with EndCheck.
        /// </summary>
        public void StartCheck()
        {
            if (deleteLines != null && deleteLines.Count > 0) {
                checker = new bool[deleteLines.Count];
            }
            else {
                checker = null;
            }
        }
        /// <summary>
        /// Returns the flags and clears the field, so a second EndCheck returns null and later
        /// Envelope calls mark nothing until StartCheck runs again. Pass the array to RemoveLines
        /// to keep only the segments that were used.
        /// </summary>
        public bool[] EndCheck()
        {
            bool[] flg =checker;
            checker = null;
            return flg;
        }
        /// <summary>
        /// Cuts the elliptic arc with each stored segment in turn. Returns null when no segment
        /// changed the arc, an empty list when the arc was removed entirely, and otherwise the
        /// remaining pieces in order.
        /// </summary>
        public List<EllipseArc> Envelope(EllipseArc ellipseArc)
        {
            if (deleteLines == null) return null;

            List<EllipseArc> ellipseArcs = null;
            int k = 0;

            foreach (var line in deleteLines) {
                // Segments whose ends are near the same XY point are skipped, but k still
                // advances, so k always equals the segment's index in deleteLines and in checker.
                if (line.S.IsNearXY(line.E)) {
                    k++;
                    continue;
                }
                // While no segment has returned a list yet, each segment is tried on the original
                // arc. A null result leaves ellipseArcs null, and the next segment gets another
                // first try.
                if (ellipseArcs == null) {
                    //1回目
                    ellipseArcs = ellipseArc.PartialDeletionXY(line);
                    // A segment is flagged as used only when its cut returned a list.
                    if (checker != null) {
                        if (ellipseArcs != null) {
                            if (k < checker.Length) {
                                checker[k] = true;
                            }
                        }
                    }
                    k++;
                    continue;
                }
                // For each current piece: a null result keeps it; an empty list removes it and
                // steps i back so the next piece is not skipped; a longer list replaces the piece
                // with its first part and inserts the other parts right after it. Example: pieces
                // [A, B], with A split into A1 and A2, become [A1, A2, B].
                for (int i = 0; i < ellipseArcs.Count; i++) {
                    var arc = ellipseArcs[i];
                    var wArc = arc.PartialDeletionXY(line);
                    if (wArc != null) {
                        if (wArc.Count == 0) {
                            //全部なくなったので削除
                            ellipseArcs.RemoveAt(i);
                            i--;
                        }
                        else {
                            if (wArc.Count > 0) {
                                //1番目を入れ替え
                                var warc = wArc[0];
                                ellipseArcs[i] = warc;
                                //それ以降は挿入
                                for (int k2 = 1; k2 < wArc.Count; k2++) {
                                    var warc2 = wArc[k2];
                                    // i moves past each inserted part, so the same segment does
                                    // not cut its own output again, and the loop continues with
                                    // the next original piece.
                                    ellipseArcs.Insert(i + 1, warc2);
                                    i++;
                                }
                            }
                        }
                        // Segment k is marked as used when its cut returned a list for any piece,
                        // whether that piece was removed or split.
                        if (checker != null) {
                            if (k < checker.Length) {
                                checker[k] = true;
                            }
                        }
                    }
                }
                // Once nothing is left, the remaining segments are not tried. They stay unflagged,
                // so a later RemoveLines with these flags drops them.
                if (ellipseArcs != null && ellipseArcs.Count==0) {
                    //図形が無くなった
                    break;
                }
                k++;
            }
            return ellipseArcs;
        }
        /// <summary>
        /// Same cutting pass as the EllipseArc overload. The first effective cut turns the whole
        /// ellipse into a list of EllipseArc pieces, and later segments cut those pieces.
        /// </summary>
        public List<EllipseArc> Envelope(Ellipse ellipse)
        {
            if (deleteLines == null) return null;

            List<EllipseArc> ellipseArcs = null;
            int k = 0;

            foreach (var line in deleteLines) {
                if (line.S.IsNearXY(line.E)) {
                    k++;
                    continue;
                }
                // Same first-cut rule: the ellipse is cut again by each segment until one of them
                // returns a list.
                if (ellipseArcs == null) {
                    //1回目
                    ellipseArcs = ellipse.PartialDeletionXY(line);
                    if (checker != null) {
                        if (ellipseArcs != null) {
                            if (k < checker.Length) {
                                checker[k] = true;
                            }
                        }
                    }
                    k++;
                    continue;
                }
                for (int i = 0; i < ellipseArcs.Count; i++) {
                    var arc = ellipseArcs[i];
                    var wArc = arc.PartialDeletionXY(line);
                    if (wArc != null) {
                        if (wArc.Count == 0) {
                            //全部なくなったので削除
                            ellipseArcs.RemoveAt(i);
                            i--;
                        }
                        else {
                            if (wArc.Count > 0) {
                                //1番目を入れ替え
                                var warc = wArc[0];
                                ellipseArcs[i] = warc;
                                //それ以降は挿入
                                for (int k2 = 1; k2 < wArc.Count; k2++) {
                                    var warc2 = wArc[k2];
                                    ellipseArcs.Insert(i + 1, warc2);
                                    i++;
                                }
                            }
                        }
                        if (checker != null) {
                            if (k < checker.Length) {
                                checker[k] = true;
                            }
                        }
                    }
                }
                if (ellipseArcs != null && ellipseArcs.Count == 0) {
                    //図形が無くなった
                    break;
                }
                k++;
            }
            return ellipseArcs;
        }
        /// <summary>
        /// Same cutting pass for a circular arc. The pieces are Arc values, and the null, empty and
        /// split results are handled as in the EllipseArc overload.
        /// </summary>
        public List<Arc> Envelope(Arc arc)
        {
            if (deleteLines == null) return null;

            List<Arc> arcs = null;
            int k = 0;

            foreach (var line in deleteLines) {
                if (line.S.IsNearXY(line.E)) {
                    k++;
                    continue;
                }
                if (arcs == null) {
                    //1回目
                    arcs = arc.PartialDeletionXY(line);
                    if (checker != null) {
                        if (arcs != null) {
                            if (k < checker.Length) {
                                checker[k] = true;
                            }
                        }
                    }
                    k++;
                    continue;
                }
                for (int i = 0; i < arcs.Count; i++) {
                    var wArc = arcs[i];
                    var wArcs = wArc.PartialDeletionXY(line);
                    if (wArcs != null) {
                        if (wArcs.Count == 0) {
                            //全部なくなったので削除
                            arcs.RemoveAt(i);
                            i--;
                        }
                        else {
                            if (wArcs.Count > 0) {
                                //1番目を入れ替え
                                var warc = wArcs[0];
                                arcs[i] = warc;
                                //それ以降は挿入
                                for (int k2 = 1; k2 < wArcs.Count; k2++) {
                                    var warc2 = wArcs[k2];
                                    arcs.Insert(i + 1, warc2);
                                    i++;
                                }
                            }
                        }
                        if (checker != null) {
                            if (k < checker.Length) {
                                checker[k] = true;
                            }
                        }
                    }
                }
                if (arcs != null && arcs.Count == 0) {
                    //図形が無くなった
                    break;
                }
                k++;
            }
            return arcs;
        }
        /// <summary>
        /// Same pass for a full circle. The first effective segment turns the circle into arcs,
        /// which later segments keep cutting.
        /// </summary>
        public List<Arc> Envelope(Circle circle)
        {
            if (deleteLines == null) return null;

            List<Arc> arcs = null;
            int k = 0;

            foreach (var line in deleteLines) {
                if (line.S.IsNearXY(line.E)) {
                    k++;
                    continue;
                }
                if (arcs == null) {
                    //1回目
                    arcs = circle.PartialDeletionXY(line);
                    if (checker != null) {
                        if (arcs != null) {
                            if (k < checker.Length) {
                                checker[k] = true;
                            }
                        }
                    }
                    k++;
                    continue;
                }
                for (int i = 0; i < arcs.Count; i++) {
                    var arc = arcs[i];
                    var wArc = arc.PartialDeletionXY(line);
                    if (wArc != null) {
                        if (wArc.Count == 0) {
                            //全部なくなったので削除
                            arcs.RemoveAt(i);
                            i--;
                        }
                        else {
                            if (wArc.Count > 0) {
                                //1番目を入れ替え
                                var warc = wArc[0];
                                arcs[i] = warc;
                                //それ以降は挿入
                                for (int k2 = 1; k2 < wArc.Count; k2++) {
                                    var warc2 = wArc[k2];
                                    arcs.Insert(i + 1, warc2);
                                    i++;
                                }
                            }
                        }
                        if (checker != null) {
                            if (k < checker.Length) {
                                checker[k] = true;
                            }
                        }
                    }
                }
                if (arcs != null && arcs.Count == 0) {
                    //図形が無くなった
                    break;
                }
                k++;
            }
            return arcs;
        }
        /// <summary>
        /// Same cutting pass for the straight segment s–e, with the pieces produced by
        /// Line.PartialDeletionXY.
        /// </summary>
        public List<Line> Envelope(Point s, Point e)
        {
            int k = 0;
            List<Line> lines = null;

            // Returns null without cutting when there are no stored segments or when s and e are
            // near the same XY point.
            if (deleteLines == null || s.IsNearXY(e)) return null;
            var line = new Line(s, e);

            Line wLine;
            foreach (var deleteLine in deleteLines) {
                if (deleteLine.S.IsNearXY(deleteLine.E)) {
                    k++;
                    continue;
                }
                // As in the curve overloads, the original segment is tried again until some delete
                // segment returns a list, and only a list result marks the flag.
                if (lines == null) {
                    //1回目
                    lines = line.PartialDeletionXY(deleteLine);

                    if (checker != null) {
                        if (lines != null) {
                            if (k < checker.Length) {
                                checker[k] = true;
                            }
                        }
                    }
                    k++;
                    continue;
                }
                for (int i = 0; i < lines.Count; i++) {
                    var oldLine = lines[i];
                    var woldLine = oldLine.PartialDeletionXY(deleteLine);
                    if (woldLine != null) {
                        if (woldLine.Count == 0) {
                            //全部なくなったので削除
                            lines.RemoveAt(i);
                            i--;
                        }
                        else {
                            if (woldLine.Count > 0) {
                                //1番目を入れ替え
                                wLine = woldLine[0];
                                lines[i] = wLine;
                                //それ以降は挿入
                                for (int k2 = 1; k2 < woldLine.Count; k2++) {
                                    wLine = woldLine[k2];
                                    lines.Insert(i + 1, wLine);
                                    i++;
                                }
                            }
                        }
                        if (checker != null) {
                            if (k < checker.Length) {
                                checker[k] = true;
                            }
                        }
                    }
                }
                if (lines != null && lines.Count == 0) {
                    //図形が無くなった
                    break;
                }

                k++;
            }
            return lines;
        }
        /// <summary>
        /// Each AddLines overload runs the matching pair check with this instance as the target.
        /// Every covered piece of the first shape is appended with AddLine, and the boolean result
        /// is not returned.
        /// </summary>
        public void AddLines(Arc arc1, double thicknessOfArc1, Circle circle2)
        {
            CheckEnvelopeLines(this, arc1, thicknessOfArc1, circle2);
        }
        public void AddLines(Circle circle1, Arc arc2, double thicknessOfArc2)
        {
            CheckEnvelopeLines(this, circle1, arc2, thicknessOfArc2);
        }
        public void AddLines(Arc arc1, double thicknessOfArc1, Arc arc2, double thicknessOfArc2)
        {
            CheckEnvelopeLines(this, arc1, thicknessOfArc1, arc2, thicknessOfArc2);
        }
        public void AddLines(PointArray points1,Arc arc2,double thicknessOfArc2)
        {           
             CheckEnvelopeLines(this, points1, arc2, thicknessOfArc2);            
        }
        public void AddLines(Arc arc1, double thicknessOfArc1, PointArray points2)
        {
             CheckEnvelopeLines(this, arc1, thicknessOfArc1, points2);
        }
        public void AddLines(PointArray points1, Circle circle2)
        {
                CheckEnvelopeLines(this, points1, circle2);
        }
        public void AddLines(Circle circle1, PointArray points2)
        {
            CheckEnvelopeLines(this, circle1, points2);
        }
        public void AddLines(PointArray points1, PointArray points2)
        {
            CheckEnvelopeLines(this, points1, points2);
        }
        public void AddLines(Rectangle rect1, Rectangle rect2)
        { 
            CheckEnvelopeLines(this, rect1, rect2);
        }
        /// <summary>
        /// Each FindEnvelopeLine overload runs the same check with no target. The check then
        /// returns true at the first covered piece, and nothing is stored anywhere.
        /// </summary>
        public static bool FindEnvelopeLine(Arc arc1, double thicknessOfArc1, Circle circle2)
        {
            return CheckEnvelopeLines(null, arc1, thicknessOfArc1, circle2);
        }
        public static bool FindEnvelopeLine(Circle circle1, Arc arc2, double thicknessOfArc2)
        {
            return CheckEnvelopeLines(null, circle1, arc2, thicknessOfArc2);
        }
        public static bool FindEnvelopeLine(Arc arc1, double thicknessOfArc1, Arc arc2, double thicknessOfArc2)
        {
            return CheckEnvelopeLines(null, arc1, thicknessOfArc1, arc2, thicknessOfArc2);
        }
        public static bool FindEnvelopeLine(PointArray points1, Arc arc2, double thicknessOfArc2)
        {
            return CheckEnvelopeLines(null, points1, arc2, thicknessOfArc2);
        }
        public static bool FindEnvelopeLine(Arc arc1, double thicknessOfArc1, PointArray points2)
        {
            return CheckEnvelopeLines(null, arc1, thicknessOfArc1, points2);
        }
        public static bool FindEnvelopeLine(PointArray points1, Circle circle2)
        {
            return CheckEnvelopeLines(null, points1, circle2);
        }
        public static bool FindEnvelopeLine(Circle circle1, PointArray points2)
        {
            return CheckEnvelopeLines(null, circle1, points2);
        }
        public static bool FindEnvelopeLine(PointArray points1, PointArray points2)
        {
            return CheckEnvelopeLines(null, points1, points2);
        }
        public static bool FindEnvelopeLine(Rectangle rect1, Rectangle rect2)
        {
            return CheckEnvelopeLines(null, rect1, rect2);
        }
        /// <summary>
        /// 円のチェック
        /// </summary>
        private static bool CheckEnvelopeLines(EnvelopeData envelopeData, Arc arc1, double thicknessOfArc1, Circle circle2)
        {
            double wd;
            Circle wCircle1, wCircle2;
            List<double> phis1, phis2;
            Arc warc1, warc2;
            bool sameCenter;

            // checkLines exists only when a target is given. When it is null, every test below
            // returns true at the first covered piece instead of collecting pieces; the later pair
            // checks follow the same rule.
            List<Line> checkLines = null;
            if(envelopeData!=null) 
                checkLines = new List<Line>();

            // arc1 is treated as a band of width thicknessOfArc1. warc1 is its inner edge at
            // radius minus half the thickness, and warc2 its outer edge at radius plus half.
            // Example: radius 10 and thickness 2 give edges at 9 and 11.
            warc1 = arc1;
            wd = thicknessOfArc1 * 0.5;

            warc1.Radius = warc1.Radius - wd;
            warc2 = arc1;
            warc2.Radius = warc2.Radius + wd;

            // wCircle1 and wCircle2 are full circles along the two edges. They supply crossing
            // points with circle2, which are then kept only when they lie on the arc itself.
            wCircle1 = new Circle();
            wCircle1.Center = warc1.Center;
            wCircle1.Vector = warc1.Vector;
            wCircle1.Normal = warc1.Normal;
            wCircle1.Radius = warc1.Radius;
            wCircle2 = wCircle1;
            wCircle2.Radius = warc2.Radius;

            // When the centers match and the inner edge's radius equals circle2's radius within
            // the tolerance, the inner edge lies on circle2's rim. It is stored as two chords,
            // start to middle and middle to end, and no other piece is examined.
            sameCenter = arc1.Center.IsNearXY(circle2.Center);
            if (sameCenter && Calc.IsNearValue(warc1.Radius, circle2.Radius, epsilonEnvAuto)) {
                if (checkLines==null) {
                    return true;
                }
                Line wLine1, wLine2;

                wLine1 = new Line(warc1.S, warc1.Middle);
                checkLines.Add(wLine1);
                wLine2 = new Line(warc1.Middle, warc1.E);
                checkLines.Add(wLine2);
            }
            else {
                // Angles on the inner edge where it meets circle2, kept only when the point is on
                // the arc and shifted into the arc's range by ReviseAngleToArc, so that sorting
                // orders them along the arc.
                phis1 = new List<double>();
                foreach (Point wPoint in wCircle1.GetCrossPointXY(circle2)) {
                    if (warc1.IsOnLineXY(wPoint, epsilonEnvAuto)) phis1.Add(ReviseAngleToArc(warc1.GetAngle(wPoint), warc1.StartAngle, warc1.SweepAngle));
                }
                // The arc's own start and end angles are added, so that after sorting each pair of
                // neighbouring angles bounds one piece, including the end pieces.
                phis1.Add(warc1.StartAngle);
                phis1.Add(warc1.SweepAngle + warc1.StartAngle);
                phis1.Sort();

                phis2 = new List<double>();
                foreach (Point wPoint in wCircle2.GetCrossPointXY(circle2)) {
                    if (warc2.IsOnLineXY(wPoint, epsilonEnvAuto)) phis2.Add(ReviseAngleToArc(warc2.GetAngle(wPoint), warc2.StartAngle, warc2.SweepAngle));
                }
                phis2.Add(warc2.StartAngle);
                phis2.Add(warc2.SweepAngle + warc2.StartAngle);
                phis2.Sort();

                // Crossings of circle2 with the start cap, which is the radial segment from the
                // inner to the outer start point. Only points on that segment are kept.
                var pts21 = circle2.GetCrossPointXY(warc1.S, warc2.S);
                var line2 = new PointArray();
                foreach (Point wPoint in pts21) {
                    if (Line.IsOnLineXY(warc1.S, warc2.S, wPoint, epsilonEnvAuto)) {
                        line2.Add(wPoint);
                    }
                }

                line2.Add(warc1.S);
                line2.Add(warc2.S);
                // The cap's own ends are added and all points are sorted along the inner-to-outer
                // direction, so neighbouring points bound the cap pieces; the end cap below is
                // built the same way.
                var wp1 = warc2.S - warc1.S;
                var vecA = wp1.UnitVector();
                line2.Sort(vecA);

                pts21 = circle2.GetCrossPointXY(warc1.E, warc2.E);
                var line3 = new PointArray();
                foreach (Point wPoint in pts21) {
                    if (Line.IsOnLineXY(warc1.E, warc2.E, wPoint, epsilonEnvAuto)) {
                        line3.Add(wPoint);
                    }
                }
                line3.Add(warc1.E);
                line3.Add(warc2.E);
                var wp2 = warc2.E - warc1.E;
                var vecB = wp2.UnitVector();
                line3.Sort(vecB);

                // Each inner-edge piece is judged by the point at its middle angle: inside or on
                // circle2 means covered, and the piece is stored as two chords through that point.
                // Example: angles [0, 35, 90] give pieces 0–35 tested at 17.5 and 35–90 tested at
                // 62.5.
                for (int i = 0; i < phis1.Count - 1; i++) {
                    var ang2 = phis1[i + 1];
                    var ang1 = phis1[i];
                    var ang = (ang1 + ang2) * 0.5;
                    var point = warc1.GetPointInCircumference(ang);
                    if ((circle2.SpatialXY(point, epsilonEnvAuto) & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                        if (checkLines == null) {
                            return true;
                        }
                        var p1 = warc1.GetPointInCircumference(ang1);
                        var p2 = warc1.GetPointInCircumference(ang2);
                        var line11 = new Line(p1, point);
                        checkLines.Add(line11);
                        var line12 = new Line(point, p2);
                        checkLines.Add(line12);
                    }
                }

                // The outer edge is walked the same way as the inner edge.
                for (int i = 0; i < phis2.Count - 1; i++) {
                    var ang2 = phis2[i + 1];
                    var ang1 = phis2[i];
                    var ang = (ang1 + ang2) * 0.5;
                    var point = warc2.GetPointInCircumference(ang);
                    // The outer edge uses a stricter test than the inner edge. Its middle point
                    // must be reported as exactly Inside, so a piece that only touches circle2's
                    // rim is not stored.
                    if (circle2.SpatialXY(point, epsilonEnvAuto) == SpatialResult.Inside) {
                        if (checkLines == null) {
                            return true;
                        }
                        var p1 = warc2.GetPointInCircumference(ang1);
                        var p2 = warc2.GetPointInCircumference(ang2);
                        var line11 = new Line(p1, point);
                        checkLines.Add(line11);
                        var line12 = new Line(point, p2);
                        checkLines.Add(line12);
                    }
                }

                // Start-cap pieces whose midpoint is inside or on circle2 are stored as two halves
                // split at that midpoint.
                for (int i = 0; i < line2.Count - 1; i++) {
                    var wpA = line2[i];
                    var wpB = line2[i + 1];
                    var wp3 = (wpA + wpB) * 0.5;
                    if ((circle2.SpatialXY(wp3, epsilonEnvAuto) & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                        if (checkLines == null) {
                            return true;
                        }
                        var line11 = new Line(wpA, wp3);
                        checkLines.Add(line11);
                        var line12 = new Line(wp3, wpB);
                        checkLines.Add(line12);
                    }
                }

                // The end cap is handled in the same way as the start cap.
                for (int i = 0; i < line3.Count - 1; i++) {
                    var wpA = line3[i];
                    var wpB = line3[i + 1];
                    var wp3 = (wpA + wpB) * 0.5;
                    if ((circle2.SpatialXY(wp3, epsilonEnvAuto) & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                        if (checkLines == null) {
                            return true;
                        }
                        var line11 = new Line(wpA, wp3);
                        checkLines.Add(line11);
                        var line12 = new Line(wp3, wpB);
                        checkLines.Add(line12);
                    }
                }
            }
            // Collected segments are passed to the target through AddLine, and the result tells
            // whether any were found. Without a target, reaching this point means nothing was
            // covered; the other pair checks end the same way.
            if (checkLines != null) {
                foreach (var checkLine in checkLines) {
                    envelopeData.AddLine(checkLine.S, checkLine.E);
                }
                return (checkLines.Count > 0);
            }
            return false;
        }
        /// <summary>
        /// Brings an angle into the arc's own range, lifting it above the start angle so that an
        /// arc crossing 0 degrees is ordered as one range. An angle just before the start stays
        /// below it.
        /// </summary>
        private static double ReviseAngleToArc(double angle, double startAngle, double sweepAngle)
        {
            // The angle is first normalized with Angle.Revise360 and then compared with
            // startAngle.
            var a = Angle.Revise360(angle);
            if (a < startAngle) a += 360.0;
            // If the lifted angle lies farther past the arc's end than it lies short of start +
            // 360, it is lowered by 360 again. Example: start 300 and sweep 90 give an end of 390.
            // Angle 10 becomes 370 and stays there. Angle 290 becomes 650, which is 260 past the
            // end but only 10 short of 660, so 290 is returned.
            if (a - (startAngle + sweepAngle) > startAngle + 360.0 - a) a -= 360.0;
            return a;
        }
        /// <summary>
        /// Finds the pieces of the full circle circle1 that are covered by arc2 taken as a band of
        /// width thicknessOfArc2.
        /// </summary>
        private static bool CheckEnvelopeLines(EnvelopeData envelopeData, Circle circle1, Arc arc2, double thicknessOfArc2)
        {
            int k3 = 0;
            double wd;
            Circle wCircle1, wCircle2;
            List<double> phis;
            SpatialResult sr;
            Point mid;
            Arc warc1, warc2;
            bool sameCenter;

            List<Line> checkLines = null;
            if (envelopeData != null)
                checkLines = new List<Line>();

            // Here the band is arc2: warc2 is its inner edge and warc1 its outer edge, the reverse
            // of the names used in the arc-versus-circle check.
            warc2 = arc2;
            wd = thicknessOfArc2 * 0.5;

            warc2.Radius = warc2.Radius - wd;
            warc1 = arc2;
            warc1.Radius = warc1.Radius + wd;

            // wCircle2 and wCircle1 are full circles along the inner and outer edges, used to find
            // where circle1 meets them.
            wCircle2 = new Circle();
            wCircle2.Center = warc2.Center;
            wCircle2.Vector = warc2.Vector;
            wCircle2.Normal = warc2.Normal;
            wCircle2.Radius = warc2.Radius;
            wCircle1 = wCircle2;
            wCircle1.Radius = warc1.Radius;

            // With matching centers and circle1's radius near the inner edge's radius, the band's
            // inner edge is stored as two chords through its middle, and no angles are collected.
            sameCenter = circle1.Center.IsNearXY(arc2.Center);
            if (sameCenter && Calc.IsNearValue(circle1.Radius, warc2.Radius, epsilonEnvAuto)) {
                if (checkLines == null) {
                    return true;
                }
                var line1 = new Line(warc2.S, warc2.Middle);
                checkLines.Add(line1);
                var line2 = new Line(warc2.Middle, warc2.E);
                checkLines.Add(line2);
            }
            else {
                // Angles on circle1 where it meets the band's inner edge, outer edge, start cap
                // and end cap. Each point is kept only when it lies on the matching part of the
                // band, and each angle is normalized with Revise360.
                phis = new List<double>();
                foreach (Point wPoint in circle1.GetCrossPointXY(wCircle2)) {
                    if (warc2.IsOnLineXY(wPoint, epsilonEnvAuto)) {
                        phis.Add(Angle.Revise360(circle1.GetAngle(wPoint)));
                    }
                }
                foreach (Point wPoint in circle1.GetCrossPointXY(wCircle1)) {
                    if (warc1.IsOnLineXY(wPoint, epsilonEnvAuto)) {
                        phis.Add(Angle.Revise360(circle1.GetAngle(wPoint)));
                    }
                }
                foreach (Point wPoint in circle1.GetCrossPointXY(warc2.S, warc1.S)) {
                    if (Line.IsOnLineXY(warc2.S, warc1.S, wPoint, epsilonEnvAuto)) {
                        phis.Add(Angle.Revise360(circle1.GetAngle(wPoint)));
                    }
                }
                foreach (Point wPoint in circle1.GetCrossPointXY(warc2.E, warc1.E)) {
                    if (Line.IsOnLineXY(warc2.E, warc1.E, wPoint, epsilonEnvAuto)) {
                        phis.Add(Angle.Revise360(circle1.GetAngle(wPoint)));
                    }
                }
                // After sorting, the angles split circle1 into arcs that are each either wholly
                // covered or wholly uncovered, so one test point per arc is enough.
                phis.Sort();

                // The angles are walked as a closed loop, with the last interval running from the
                // largest angle to the smallest plus 360. Example: [30, 200] gives 30–200 tested
                // at 115 and 200–390 tested at 295. With no crossings the list is empty and no
                // piece is tested.
                for (int i = 0; i < phis.Count; i++) {
                    int k1;

                    if (i == phis.Count - 1) {
                        k1 = 0;
                    }
                    else {
                        k1 = i + 1;
                    }
                    var ang1 = phis[i];
                    var ang2 = phis[k1];
                    // Adding 360 to the wrapped end keeps the middle angle on the short way round
                    // instead of the midpoint of the raw values.
                    if (k1 == 0) ang2 = ang2 + 360.0;
                    var ang = (ang1 + ang2) * 0.5;
                    var point = circle1.GetPointInCircumference(ang);

                    // SpatialXYOfArcs tests the middle point against the whole band and writes a
                    // boundary code into k3.
                    sr = SpatialXYOfArcs(arc2, thicknessOfArc2, point, ref k3);
                    if ((sr & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                        var p1 = circle1.GetPointInCircumference(phis[i]);
                        mid = circle1.GetPointInCircumference(ang);
                        var p2 = circle1.GetPointInCircumference(phis[k1]);
                        // A covered piece is stored unless its middle point is on the band's
                        // boundary and lies on the outer edge, so circle1 running along arc2's
                        // outer rim is not stored.
                        if ((sr & SpatialResult.Edge) == 0 || !warc1.IsOnLineXY(mid, epsilonEnvAuto)) {
                            if (checkLines == null) {
                                return true;
                            }
                            var line11 = new Line(p1, mid);
                            checkLines.Add(line11);
                            var line12 = new Line(mid, p2);
                            checkLines.Add(line12);
                        }
                    }
                }
            }
            if (checkLines != null) {
                foreach (var checkLine in checkLines) {
                    envelopeData.AddLine(checkLine.S, checkLine.E);
                }
                return (checkLines.Count > 0);
            }
            return false;
        }
        /// <summary>
        /// 円弧のチェック
        /// </summary>
        private static bool CheckEnvelopeLines(EnvelopeData envelopeData, Arc arc1, double thicknessOfArc1, Arc arc2, double thicknessOfArc2)
        {
            int i, k3;
            int indexOfEdgeLine = 0;
            double wd;
            Circle wCircle1, wCircle2, wCircle3, wCircle4;
            List<double> phis;
            SpatialResult sr;
            Arc warc1, warc2, warc3, warc4;
            Point mid, cross;
            PointArray line12, line13;
            bool sameCenter, isArc1Rotate;

            List<Line> checkLines = null;
            if(envelopeData!=null) 
                checkLines = new List<Line>();

            // Both arcs become bands: warc1 and warc2 are arc1's inner and outer edges, and warc3
            // and warc4 are arc2's inner and outer edges. Each band also gets full circles for
            // computing crossing points.
            warc1 = arc1;
            wd = thicknessOfArc1 * 0.5;
            warc1.Radius = warc1.Radius - wd;
            warc2 = arc1;
            warc2.Radius = warc2.Radius + wd;

            wCircle1 = new Circle();
            wCircle1.Center = warc1.Center;
            wCircle1.Vector = warc1.Vector;
            wCircle1.Normal = warc1.Normal;
            wCircle1.Radius = warc1.Radius;
            wCircle2 = wCircle1;
            wCircle2.Radius = warc2.Radius;

            // arc2's band is built from its own thickness, the same way as arc1's.
            warc3 = arc2;
            wd = thicknessOfArc2 * 0.5;
            warc3.Radius = warc3.Radius - wd;
            warc4 = arc2;
            warc4.Radius = warc4.Radius + wd;

            wCircle3 = new Circle();
            wCircle3.Center = warc3.Center;
            wCircle3.Vector = warc3.Vector;
            wCircle3.Normal = warc3.Normal;
            wCircle3.Radius = warc3.Radius;
            wCircle4 = wCircle3;
            wCircle4.Radius = warc4.Radius;

            sameCenter = arc1.Center.IsNearXY(arc2.Center);
            // isArc1Rotate is true when Valvavan of the two normals is negative; it only flips the
            // sign tests on the caps in the #S and #E parts.
            if (Point.Valvavan(arc1.Normal, arc2.Normal) < 0.0) isArc1Rotate = true;
            else isArc1Rotate = false;

            //#1
            phis = new List<double>();
            // #1 splits arc1's inner edge. With distinct centers, it uses crossings with both of
            // arc2's edges that lie on both arcs.
            if (!sameCenter) {
                foreach (Point wPoint in wCircle1.GetCrossPointXY(wCircle3)) {
                    if (warc1.IsOnLineXY(wPoint, epsilonEnvAuto) && warc3.IsOnLineXY(wPoint, epsilonEnvAuto)) {
                        phis.Add(ReviseAngleToArc(warc1.GetAngle(wPoint), warc1.StartAngle, warc1.SweepAngle));
                    }
                }
                foreach (Point wPoint in wCircle1.GetCrossPointXY(wCircle4)) {
                    if (warc1.IsOnLineXY(wPoint, epsilonEnvAuto) && warc4.IsOnLineXY(wPoint, epsilonEnvAuto)) {
                        phis.Add(ReviseAngleToArc(warc1.GetAngle(wPoint), warc1.StartAngle, warc1.SweepAngle));
                    }
                }
            }
            else {
                // Edges with a shared center give no crossing points, so the split points come
                // from overlapping ends. The code uses arc1's inner start or end when it lies on
                // arc2's outer edge, and otherwise arc2's outer start or end when it lies on
                // arc1's inner edge.
                if (warc4.IsOnLineXY(warc1.S, epsilonEnvAuto))
                    phis.Add(warc1.StartAngle);
                else if (warc1.IsOnLineXY(warc4.S, epsilonEnvAuto))
                    phis.Add(ReviseAngleToArc(warc1.GetAngle(warc4.S), warc1.StartAngle, warc1.SweepAngle));
                if (warc4.IsOnLineXY(warc1.E, epsilonEnvAuto))
                    phis.Add(warc1.SweepAngle + warc1.StartAngle);
                else if (warc1.IsOnLineXY(warc4.E, epsilonEnvAuto))
                    phis.Add(ReviseAngleToArc(warc1.GetAngle(warc4.E), warc1.StartAngle, warc1.SweepAngle));
            }
            // Crossings with arc2's start and end caps are added in both cases, kept only when
            // they lie on arc1's inner edge and on the cap.
            foreach (Point wPoint in wCircle1.GetCrossPointXY(warc3.S, warc4.S)) {
                if (warc1.IsOnLineXY(wPoint, epsilonEnvAuto) 
                    && Line.IsOnLineXY(warc3.S, warc4.S, wPoint, epsilonEnvAuto)) {
                    phis.Add(ReviseAngleToArc(warc1.GetAngle(wPoint), warc1.StartAngle, warc1.SweepAngle));
                }
            }
            foreach (Point wPoint in wCircle1.GetCrossPointXY(warc3.E, warc4.E)) {
                if (warc1.IsOnLineXY(wPoint, epsilonEnvAuto) 
                    && Line.IsOnLineXY(warc3.E, warc4.E, wPoint, epsilonEnvAuto)) {
                    phis.Add(ReviseAngleToArc(warc1.GetAngle(wPoint), warc1.StartAngle, warc1.SweepAngle));
                }
            }
            // arc1's own start and end angles bound the outermost pieces, so the sorted list
            // always has at least one interval.
            phis.Add(warc1.StartAngle);
            phis.Add(warc1.SweepAngle + warc1.StartAngle);
            phis.Sort();
            // Each piece is tested by its middle-angle point against arc2's band. A covered piece
            // is stored as two chords through that point.
            for (i = 0; i < phis.Count - 1; i++) {
                var ang2 = phis[i + 1];
                var ang1 = phis[i];
                var ang = (ang1 + ang2) * 0.5;
                var point = wCircle1.GetPointInCircumference(ang);
                sr = SpatialXYOfArcs(arc2, thicknessOfArc2, point, ref indexOfEdgeLine);
                if ((sr & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                    var p1 = wCircle1.GetPointInCircumference(ang1);
                    mid = wCircle1.GetPointInCircumference(ang);
                    var p2 = wCircle1.GetPointInCircumference(ang2);
                    // A covered piece is stored unless its middle point is on arc2's boundary and
                    // lies on arc2's inner edge, so an inner edge running along arc2's inner rim
                    // is not stored.
                    if ((sr & SpatialResult.Edge) == 0 || !warc3.IsOnLineXY(mid, epsilonEnvAuto)) {
                        if (checkLines == null) {
                            return true;
                        }
                        var line1 = new Line(p1, mid);
                        checkLines.Add(line1);
                        var line2 = new Line(mid, p2);
                        checkLines.Add(line2);
                    }
                }
            }

            //#2
            phis = new List<double>();
            // #2 repeats #1 for arc1's outer edge. The shared-center case compares ends with
            // arc2's inner edge.
            if (!sameCenter) {
                foreach (Point wPoint in wCircle2.GetCrossPointXY(wCircle3)) {
                    if (warc2.IsOnLineXY(wPoint, epsilonEnvAuto) && warc3.IsOnLineXY(wPoint, epsilonEnvAuto)) {
                        phis.Add(ReviseAngleToArc(warc2.GetAngle(wPoint), warc2.StartAngle, warc2.SweepAngle));
                    }
                }
                foreach (Point wPoint in wCircle2.GetCrossPointXY(wCircle4)) {
                    if (warc2.IsOnLineXY(wPoint, epsilonEnvAuto) && warc4.IsOnLineXY(wPoint, epsilonEnvAuto)) {
                        phis.Add(ReviseAngleToArc(warc2.GetAngle(wPoint), warc2.StartAngle, warc2.SweepAngle));
                    }
                }
            }
            else {
                // With a shared center, the outer edge's start or end counts when it lies on
                // arc2's inner edge; otherwise arc2's inner start or end counts when it lies on
                // arc1's outer edge.
                if (warc3.IsOnLineXY(warc2.S, epsilonEnvAuto))
                    phis.Add(warc2.StartAngle);
                else if (warc2.IsOnLineXY(warc3.S, epsilonEnvAuto))
                    phis.Add(ReviseAngleToArc(warc2.GetAngle(warc3.S), warc2.StartAngle, warc2.SweepAngle));
                if (warc3.IsOnLineXY(warc2.E, epsilonEnvAuto))
                    phis.Add(warc2.SweepAngle + warc2.StartAngle);
                else if (warc2.IsOnLineXY(warc3.E, epsilonEnvAuto))
                    phis.Add(ReviseAngleToArc(warc2.GetAngle(warc3.E), warc2.StartAngle, warc2.SweepAngle));
            }
            foreach (Point wPoint in wCircle2.GetCrossPointXY(warc3.S, warc4.S)) {
                if (warc2.IsOnLineXY(wPoint, epsilonEnvAuto)
                    && Line.IsOnLineXY(warc3.S, warc4.S, wPoint, epsilonEnvAuto)) {
                    phis.Add(ReviseAngleToArc(warc2.GetAngle(wPoint), warc2.StartAngle, warc2.SweepAngle));
                }
            }
            foreach (Point wPoint in wCircle2.GetCrossPointXY(warc3.E, warc4.E)) {
                if (warc2.IsOnLineXY(wPoint, epsilonEnvAuto)
                    && Line.IsOnLineXY(warc3.E, warc4.E, wPoint, epsilonEnvAuto)) {
                    phis.Add(ReviseAngleToArc(warc2.GetAngle(wPoint), warc2.StartAngle, warc2.SweepAngle));
                }
            }
            phis.Add(warc2.StartAngle);
            phis.Add(warc2.SweepAngle + warc2.StartAngle);
            phis.Sort();
            for (i = 0; i < phis.Count - 1; i++) {
                var ang2 = phis[i + 1];
                var ang1 = phis[i];
                var ang = (ang1 + ang2) * 0.5;
                var point = wCircle2.GetPointInCircumference(ang);
                sr = SpatialXYOfArcs(arc2, thicknessOfArc2, point, ref indexOfEdgeLine);
                if ((sr & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                    var p1 = wCircle2.GetPointInCircumference(ang1);
                    mid = wCircle2.GetPointInCircumference(ang);
                    var p2 = wCircle2.GetPointInCircumference(ang2);
                    // Here a boundary piece is skipped when it lies on arc2's outer edge, the
                    // counterpart of the inner-edge rule in #1.
                    if ((sr & SpatialResult.Edge) == 0 || !warc4.IsOnLineXY(mid, epsilonEnvAuto)) {
                        if (checkLines == null) {
                            return true;
                        }
                        var line1 = new Line(p1, mid);
                        checkLines.Add(line1);
                        var line2 = new Line(mid, p2);
                        checkLines.Add(line2);
                    }
                }
            }

            //#S
            cross = new Point();
            // #S splits arc1's start cap, the segment from the inner to the outer start point, at
            // its crossings with arc2's inner and outer edges. Each crossing is kept only when it
            // lies on the cap and on the matching arc.
            line12 = new PointArray();
            foreach (Point wPoint in wCircle3.GetCrossPointXY(warc1.S, warc2.S)) {
                if (Line.IsOnLineXY(warc1.S, warc2.S, wPoint, epsilonEnvAuto) && warc3.IsOnLineXY(wPoint, epsilonEnvAuto)) {
                    line12.Add(wPoint);
                }
            }
            foreach (Point wPoint in wCircle4.GetCrossPointXY(warc1.S, warc2.S)) {
                if (Line.IsOnLineXY(warc1.S, warc2.S, wPoint, epsilonEnvAuto) && warc4.IsOnLineXY(wPoint, epsilonEnvAuto)) {
                    line12.Add(wPoint);
                }
            }
            // When the start cap meets one of arc2's caps at a point on both segments, that point
            // is used. Otherwise, as with parallel or collinear caps, the ends of arc2's cap that
            // lie on this cap are used instead.
            if (Line.GetCrossPointXY(warc1.S, warc2.S, warc3.S, warc4.S, ref cross)
                && Line.IsOnLineXY(warc1.S, warc2.S, cross, epsilonEnvAuto)
                && Line.IsOnLineXY(warc3.S, warc4.S, cross, epsilonEnvAuto)) {
                line12.Add(cross);
            }
            else {
                if (Line.IsOnLineXY(warc1.S, warc2.S, warc3.S, epsilonEnvAuto)) {
                    line12.Add(warc3.S);
                }
                if (Line.IsOnLineXY(warc1.S, warc2.S, warc4.S, epsilonEnvAuto)) {
                    line12.Add(warc4.S);
                }
            }
            if (Line.GetCrossPointXY(warc1.S, warc2.S, warc3.E, warc4.E, ref cross)
                && Line.IsOnLineXY(warc1.S, warc2.S, cross, epsilonEnvAuto)
                && Line.IsOnLineXY(warc3.E, warc4.E, cross, epsilonEnvAuto)) {
                line12.Add(cross);
            }
            else {
                if (Line.IsOnLineXY(warc1.S, warc2.S, warc3.E, epsilonEnvAuto)) {
                    line12.Add(warc3.E);
                }
                if (Line.IsOnLineXY(warc1.S, warc2.S, warc4.E, epsilonEnvAuto)) {
                    line12.Add(warc4.E);
                }
            }
            // The cap's own ends are added, and all points are sorted along the cap so that
            // neighbouring points bound the pieces. Each covered piece is stored as one segment
            // rather than two halves.
            line12.Add(warc1.S);
            line12.Add(warc2.S);
            var vecA = warc2.S - warc1.S;
            line12.Sort(vecA);
            // Pieces whose midpoint falls outside arc2's band are skipped at once; the boundary
            // case then goes through the cap-direction test.
            for (k3 = 0; k3 < line12.Count - 1; k3++) {
                var wp1 = line12[k3];
                var wp2 = line12[k3 + 1];
                var mid2 = (wp1 + wp2) * 0.5;
                sr = SpatialXYOfArcs(arc2, thicknessOfArc2, mid2, ref indexOfEdgeLine);
                if ((sr & (SpatialResult.Edge | SpatialResult.Inside)) == 0) continue;
                // The midpoint lies on arc2's boundary. Codes 7 and 3 mean arc2's start or end
                // cap. The piece is skipped when the cap directions, compared by valvavan product, show
                // that the caps face the way that leaves it unhidden. The sign test flips when the
                // arcs turn in opposite directions.
                if ((sr & SpatialResult.Edge) != 0) {
                    var valvavanS = Point.Valvavan(warc2.S - warc1.S, warc4.S - warc3.S);
                    var valvavanE = Point.Valvavan(warc2.S - warc1.S, warc4.E - warc3.E);
                    if (!isArc1Rotate) {
                        if (indexOfEdgeLine == 7) {
                            if (valvavanS >= 0.0) continue;
                        }
                        else if (indexOfEdgeLine == 3 && valvavanE <= 0.0) continue;
                    }
                    else {
                        if (indexOfEdgeLine == 7) {
                            if (valvavanS <= 0.0) continue;
                        }
                        else if (indexOfEdgeLine == 3 && valvavanE >= 0.0) continue;
                    }
                }
                if (checkLines == null) {
                    return true;
                }
                var wLine = new Line(wp1, wp2);
                checkLines.Add(wLine);
            }

            //#E
            line13 = new PointArray();
            // #E does the same for arc1's end cap, the segment from the inner to the outer end
            // point.
            foreach (Point wPoint in wCircle3.GetCrossPointXY(warc1.E, warc2.E)) {
                if (Line.IsOnLineXY(warc1.E, warc2.E, wPoint, epsilonEnvAuto) && warc3.IsOnLineXY(wPoint, epsilonEnvAuto)) {
                    line13.Add(wPoint);
                }
            }
            foreach (Point wPoint in wCircle4.GetCrossPointXY(warc1.E, warc2.E)) {
                if (Line.IsOnLineXY(warc1.E, warc2.E, wPoint, epsilonEnvAuto) && warc4.IsOnLineXY(wPoint, epsilonEnvAuto)) {
                    line13.Add(wPoint);
                }
            }
            if (Line.GetCrossPointXY(warc1.E, warc2.E, warc3.S, warc4.S, ref cross)
                && Line.IsOnLineXY(warc1.E, warc2.E, cross, epsilonEnvAuto)
                && Line.IsOnLineXY(warc3.S, warc4.S, cross, epsilonEnvAuto)) {
                line13.Add(cross);
            }
            else {
                if (Line.IsOnLineXY(warc1.E, warc2.E, warc3.S, epsilonEnvAuto)) {
                    line13.Add(warc3.S);
                }
                if (Line.IsOnLineXY(warc1.E, warc2.E, warc4.S, epsilonEnvAuto)) {
                    line13.Add(warc4.S);
                }
            }
            if (Line.GetCrossPointXY(warc1.E, warc2.E, warc3.E, warc4.E, ref cross)
                && Line.IsOnLineXY(warc1.E, warc2.E, cross, epsilonEnvAuto)
                && Line.IsOnLineXY(warc3.E, warc4.E, cross, epsilonEnvAuto)) {
                line13.Add(cross);
            }
            else {
                if (Line.IsOnLineXY(warc1.E, warc2.E, warc3.E, epsilonEnvAuto)) {
                    line13.Add(warc3.E);
                }
                if (Line.IsOnLineXY(warc1.E, warc2.E, warc4.E, epsilonEnvAuto)) {
                    line13.Add(warc4.E);
                }
            }
            line13.Add(warc1.E);
            line13.Add(warc2.E);
            var vecB = warc2.E - warc1.E;
            line13.Sort(vecB);
            // Same piece walk as #S, along the end cap.
            for (k3 = 0; k3 < line13.Count - 1; k3++) {
                var wp1 = line13[k3];
                var wp2 = line13[k3 + 1];
                var mid3 = (wp1 + wp2) * 0.5;
                sr = SpatialXYOfArcs(arc2, thicknessOfArc2, mid3, ref indexOfEdgeLine);
                if ((sr & (SpatialResult.Edge | SpatialResult.Inside)) == 0) continue;
                // Mirror of the #S boundary test. Code 3 (arc2's end cap) uses valvavanE and code
                // 7 (start cap) uses valvavanS, each with the opposite sign to the matching test
                // in #S, and both flip again when isArc1Rotate is set.
                if ((sr & SpatialResult.Edge) != 0) {
                    var valvavanE = Point.Valvavan(warc2.E - warc1.E, warc4.E - warc3.E);
                    var valvavanS = Point.Valvavan(warc2.E - warc1.E, warc4.S - warc3.S);
                    if (!isArc1Rotate) {
                        if (indexOfEdgeLine == 3) {
                            if (valvavanE >= 0.0) continue;
                        }
                        else if (indexOfEdgeLine == 7 && valvavanS <= 0.0) continue;
                    }
                    else {
                        if (indexOfEdgeLine == 3) {
                            if (valvavanE <= 0.0) continue;
                        }
                        else if (indexOfEdgeLine == 7 && valvavanS >= 0.0) continue;
                    }
                }
                if (checkLines == null) {
                    return true;
                }
                var wLine = new Line(wp1, wp2);
                checkLines.Add(wLine);
            }

            if (checkLines != null) {
                foreach (var checkLine in checkLines) {
                    envelopeData.AddLine(checkLine.S, checkLine.E);
                }
                return (checkLines.Count > 0);
            }
            return false;
        }
        /// <summary>
        /// Finds the pieces of the closed polygon points1 that lie inside or on arc2 taken as a
        /// band of width thicknessOfArc2.
        /// </summary>
        private static bool CheckEnvelopeLines(EnvelopeData envelopeData, PointArray points1, Arc arc2, double thicknessOfArc2)
        {
            List<Line> checkLines = null;
            if(envelopeData!=null) checkLines = new List<Line>();
            int k3, i;
            int indexOfEdgeLine = 0;
            double wd;
            Circle wCircle1, wCircle2;
            Point p;
            SpatialResult sr;

            Arc warc1, warc2;

            // warc1 and warc2 are the band's inner and outer edges.
            wd = thicknessOfArc2 * 0.5;

            warc1 = arc2;
            warc1.Radius = warc1.Radius - wd;
            warc2 = arc2;
            warc2.Radius = warc2.Radius + wd;

            wCircle1 = new Circle();
            wCircle1.Center = warc1.Center;
            wCircle1.Vector = warc1.Vector;
            wCircle1.Normal = warc1.Normal;
            wCircle1.Radius = warc1.Radius;
            wCircle2 = wCircle1;
            wCircle2.Radius = warc2.Radius;

            // Every edge of points1 is walked as a closed polygon, with the last point joined back
            // to the first. Example: 4 points give edges 0–1, 1–2, 2–3 and 3–0.
            for (k3 = 0; k3 < points1.Count; k3++) {
                Point p11;
                if (k3 == points1.Count - 1) {
                    p11 = points1[0];
                }
                else {
                    p11 = points1[k3 + 1];
                }
                var p1 = points1[k3];
                var fscl = new Line(p1, p11);

                p = new Point();
                var cpts = new PointArray();
                // The split candidates are the edge's crossings with the outer and inner circles
                // and with the lines of the two caps. The cap crossings are kept only when they
                // lie on the cap itself.
                cpts.Add(wCircle2.GetCrossPointXY(fscl.S, fscl.E));
                cpts.Add(wCircle1.GetCrossPointXY(fscl.S, fscl.E));
                if (fscl.GetCrossPointXY(warc1.S, warc2.S, ref p)) {
                    if (Line.IsOnLineXY(warc1.S, warc2.S, p, epsilonEnvAuto)) {
                        cpts.Add(p);
                    }
                }
                if (fscl.GetCrossPointXY(warc1.E, warc2.E, ref p)) {
                    if (Line.IsOnLineXY(warc1.E, warc2.E, p, epsilonEnvAuto)) {
                        cpts.Add(p);
                    }
                }
                // Candidates are sorted along the edge and kept only when they lie on it. The
                // edge's own ends go first and last, so neighbouring points bound the pieces.
                cpts.Sort(fscl.Vector);

                var points = new PointArray();
                points.Add(fscl.S);
                foreach (Point cpt in cpts) {
                    if (fscl.IsOnLineXY(cpt, epsilonEnvAuto)) {
                        points.Add(cpt);
                    }
                }
                points.Add(fscl.E);

                for (i = 0; i < points.Count - 1; i++) {
                    var s = points[i];
                    var e = points[i + 1];
                    var mid = (s + e) * 0.5;
                    sr = SpatialXYOfArcs(arc2, thicknessOfArc2, mid, ref indexOfEdgeLine);
                    // A piece whose middle point is Inside is stored. One flagged Edge is stored
                    // only for codes 3 and 7, the end and start caps, and not for 1 and 5 on the
                    // outer and inner rims.
                    if ((sr & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                        if ((sr & SpatialResult.Edge) != 0) {
                            if (indexOfEdgeLine == 3 || indexOfEdgeLine == 7) {
                                if (checkLines == null) {
                                    return true;
                                }
                                var line11 = new Line(s, e);
                                checkLines.Add(line11);
                            }
                        }
                        else {
                            if (checkLines == null) {
                                return true;
                            }
                            var line12 = new Line(s, e);
                            checkLines.Add(line12);
                        }
                    }
                }
            }

            if (checkLines != null) {
                foreach (var checkLine in checkLines) {
                    envelopeData.AddLine(checkLine.S, checkLine.E);
                }
                return (checkLines.Count > 0);
            }
            return false;
        }
        /// <summary>
        /// Finds the pieces of arc1, taken as a band of width thicknessOfArc1, that lie inside or
        /// on the closed polygon points2: first its inner and outer edges, then its two caps.
        /// </summary>
        private static bool CheckEnvelopeLines(EnvelopeData envelopeData, Arc arc1, double thicknessOfArc1, PointArray points2)
        {
            List<Line> checkLines = null;
            if(envelopeData!=null) checkLines = new List<Line>();
            int i, k2;
            double wd;
            Circle wCircle1, wCircle2;
            List<double> phis1, phis2;
            bool found;

            Arc warc1, warc2;

            // warc1 is the inner edge and warc2 the outer edge of arc1's band.
            wd = thicknessOfArc1 * 0.5;

            warc1 = arc1;
            warc1.Radius = warc1.Radius - wd;

            warc2 = arc1;
            warc2.Radius = warc2.Radius + wd;

            wCircle1 = new Circle();
            wCircle1.Center = warc1.Center;
            wCircle1.Vector = warc1.Vector;
            wCircle1.Normal = warc1.Normal;
            wCircle1.Radius = warc1.Radius;
            wCircle2 = wCircle1;
            wCircle2.Radius = warc2.Radius;

            phis1 = new List<double>();
            phis2 = new List<double>();

            // For each polygon edge, including the closing edge, the angles where the inner and
            // outer circles cross it are collected. A point is kept when it lies on both the arc
            // and the edge, and its angle is shifted into the arc's range.
            for (k2 = 0; k2 < points2.Count; k2++) {
                int k1;

                if (k2 == points2.Count - 1) {
                    k1 = 0;
                }
                else {
                    k1 = k2 + 1;
                }
                var cpts1 = wCircle1.GetCrossPointXY(points2[k2], points2[k1]);
                if (cpts1.Count != 0) {
                    foreach (Point p1 in cpts1) {
                        if (warc1.IsOnLineXY(p1, epsilonEnvAuto)
                            && Line.IsOnLineXY(points2[k2], points2[k1], p1, epsilonEnvAuto)) {
                            phis1.Add(ReviseAngleToArc(warc1.GetAngle(p1), warc1.StartAngle, warc1.SweepAngle));
                        }
                    }
                }
                var cpts2 = wCircle2.GetCrossPointXY(points2[k2], points2[k1]);
                if (cpts2.Count != 0) {
                    foreach (Point p1 in cpts2) {
                        if (warc2.IsOnLineXY(p1, epsilonEnvAuto)
                            && Line.IsOnLineXY(points2[k2], points2[k1], p1, epsilonEnvAuto)) {
                            phis2.Add(ReviseAngleToArc(warc2.GetAngle(p1), warc2.StartAngle, warc2.SweepAngle));
                        }
                    }
                }
            }
            phis1.Sort();
            phis2.Sort();

            // Starting at i = -1 adds a first piece from arc1's start angle, and the last piece
            // ends at arc1's end angle, so n crossings give n + 1 pieces. Example: start 0, sweep
            // 120 and crossings [40, 80] give 0–40, 40–80 and 80–120. With no crossings the whole
            // edge is one piece.
            for (i = -1; i < phis1.Count; i++) {
                double ang1, ang2;

                if (i == -1) ang1 = arc1.StartAngle;
                else ang1 = phis1[i];
                if (i + 1 == phis1.Count) ang2 = arc1.SweepAngle + arc1.StartAngle;
                else ang2 = phis1[i + 1];
                var ang = (ang1 + ang2) * 0.5;
                var point = warc1.GetPointInCircumference(ang);
                // A piece is covered when its middle point is inside or on the polygon, and it is
                // then stored as two chords through that point.
                if ((points2.SpatialXY(point, epsilonEnvAuto) & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                    if (checkLines == null) {
                        return true;
                    }
                    var point1 = warc1.GetPointInCircumference(ang1);
                    var line11 = new Line(point1, point);
                    checkLines.Add(line11);
                    var point2 = warc1.GetPointInCircumference(ang2);
                    var line12 = new Line(point, point2);
                    checkLines.Add(line12);
                }
            }

            // The outer edge is walked the same way, using the outer-edge crossings.
            for (i = -1; i < phis2.Count; i++) {
                double ang1, ang2;

                if (i == -1) ang1 = arc1.StartAngle;
                else ang1 = phis2[i];
                if (i + 1 == phis2.Count) ang2 = arc1.SweepAngle + arc1.StartAngle;
                else ang2 = phis2[i + 1];
                var ang = (ang1 + ang2) * 0.5;
                var point = warc2.GetPointInCircumference(ang);
                if ((points2.SpatialXY(point, epsilonEnvAuto) & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                    if (checkLines == null) {
                        return true;
                    }
                    var point1 = warc2.GetPointInCircumference(ang1);
                    var line11 = new Line(point1, point);
                    checkLines.Add(line11);
                    var point2 = warc2.GetPointInCircumference(ang2);
                    var line12 = new Line(point, point2);
                    checkLines.Add(line12);
                }
            }

            // The two caps are checked as segments against the polygon. With a negative
            // arc1.Normal.Z, the start cap runs from outer to inner and the end cap from inner to
            // outer; otherwise the directions are reversed. Direction matters where the helper
            // compares a segment with polygon sides.
            if (arc1.Normal.Z < 0.0) {
                var startLine = new Line(warc2.S, warc1.S);
                found = AddEnvelopeObjects_LineToPointArray(checkLines, startLine, points2);
                // In find mode a covered start cap answers at once; otherwise the end cap's result
                // becomes the answer.
                if (checkLines == null && found) {
                    return true;
                }
                var endLine = new Line(warc1.E, warc2.E);
                found = AddEnvelopeObjects_LineToPointArray(checkLines, endLine, points2);
            }
            else {
                var startLine = new Line(warc1.S, warc2.S);
                found = AddEnvelopeObjects_LineToPointArray(checkLines, startLine, points2);
                if (checkLines == null && found) {
                    return true;
                }
                var endLine = new Line(warc2.E, warc1.E);
                found = AddEnvelopeObjects_LineToPointArray(checkLines, endLine, points2);
            }
            if (checkLines == null) {
                return found;
            }

            // In collect mode the helper has already appended the cap pieces to checkLines, so
            // they go to the target together with the arc pieces.
            foreach (var checkLine in checkLines) {
                envelopeData.AddLine(checkLine.S, checkLine.E);
            }
            return (checkLines.Count > 0);
        }
        /// <summary>
        /// Finds the pieces of the closed polygon points1 that lie inside or on circle2, one edge
        /// at a time.
        /// </summary>
        private static bool CheckEnvelopeLines(EnvelopeData envelopeData, PointArray points1, Circle circle2)
        {
            List<Line> checkLines = null;
            if(envelopeData!=null) checkLines = new List<Line>();
            int k2, i;

            // Edges are taken as a closed loop, with the last point joined back to the first.
            for (k2 = 0; k2 < points1.Count; k2++) {
                Point p11;

                if (k2 == points1.Count - 1) {
                    p11 = points1[0];
                }
                else {
                    p11 = points1[k2 + 1];
                }
                var p1 = points1[k2];
                var sl1 = new Line(p1, p11);

                // An endpoint counts as in when SpatialXY reports Inside or Edge for it.
                var sr1 = circle2.SpatialXY(sl1.S, epsilonEnvAuto);
                var sr2 = circle2.SpatialXY(sl1.E, epsilonEnvAuto);
                bool isInS = (sr1 & SpatialResult.Inside) != 0 || (sr1 & SpatialResult.Edge) != 0;
                bool isInE = (sr2 & SpatialResult.Inside) != 0 || (sr2 & SpatialResult.Edge) != 0;

                // When both ends are in, the whole edge is stored.
                if (isInS && isInE) {
                    if (checkLines == null) {
                        return true;
                    }
                    checkLines.Add(sl1);
                    continue;
                }
                // When both ends are out, the edge is stored between the first two crossing
                // points, or skipped when there are fewer than two.
                if (!isInS && !isInE) {
                    var cpts = circle2.GetCrossPointXY(sl1.S, sl1.E);
                    if (cpts.Count < 2) {
                        continue;
                    }
                    if (checkLines == null) {
                        return true;
                    }
                    var line11 = new Line(cpts[0], cpts[1]);
                    checkLines.Add(line11);
                    continue;
                }

                // With one end in and one out, find mode answers true as soon as there is any
                // crossing. Otherwise the crossings and both ends are sorted along the edge, and
                // each piece whose middle point is reported Inside is stored; a middle point
                // flagged only as Edge is not enough.
                var points = circle2.GetCrossPointXY(sl1.S, sl1.E);
                if (points.Count >= 1) {
                    if (checkLines == null) {
                        return true;
                    }
                    points.Add(sl1.S);
                    points.Add(sl1.E);
                    points.Sort(sl1.Vector);
                    for (i = 0; i < points.Count - 1; i++) {
                        var mid = (points[i] + points[i + 1]) * 0.5;
                        if ((circle2.SpatialXY(mid, epsilonEnvAuto) & SpatialResult.Inside) != 0) {
                            var line12 = new Line(points[i], points[i + 1]);
                            checkLines.Add(line12);
                        }
                    }
                }
            }
            if (checkLines != null) {
                foreach (var checkLine in checkLines) {
                    envelopeData.AddLine(checkLine.S, checkLine.E);
                }
                return (checkLines.Count > 0);
            }
            return false;
        }
        /// <summary>
        /// Finds the arcs of the full circle circle1 that lie inside or on the closed polygon
        /// points2, storing each as two chords.
        /// </summary>
        private static bool CheckEnvelopeLines(EnvelopeData envelopeData, Circle circle1, PointArray points2)
        {
            List<Line> checkLines = null;
            if(envelopeData!=null) checkLines = new List<Line>();
            int k2, i;
            List<double> phis;
            Point p1;

            phis = new List<double>();

            // Collects angles on circle1 where it meets each polygon edge, including the closing
            // edge.
            for (k2 = 0; k2 < points2.Count; k2++) {
                int k1=0;
                Point p11;

                if (k2 == points2.Count - 1) {
                    k1 = 0;
                }
                else {
                    k1 = k2 + 1;
                }
                p11 = points2[k1];
                var p2 = points2[k2];
                var cpts=circle1.GetCrossPointXY(p2, p11);
                // Only an edge whose line gives exactly two crossing points counts, so a tangent
                // edge adds no angle. Each point must also lie on circle1's rim and on the edge
                // segment.
                if (cpts.Count == 2) {
                    foreach (Point p3 in cpts) {
                        if ((circle1.SpatialXY(p3, epsilonEnvAuto) & SpatialResult.Edge) != 0) {
                            var p4 = points2[k1];
                            if (Line.IsOnLineXY(points2[k2], p4, p3)) {
                                phis.Add(Angle.Revise360(circle1.GetAngle(p3)));
                            }
                        }
                    }
                }
            }
            phis.Sort();

            // The sorted angles are walked as a closed loop, as in the circle-versus-band check,
            // with the last interval wrapping by 360. Each covered piece becomes two chords
            // through its middle point.
            for (i = 0; i < phis.Count; i++) {
                double ang1, ang2;
                int k1;

                if (i == phis.Count - 1) {
                    k1 = 0;
                }
                else {
                    k1 = i + 1;
                }
                ang1 = phis[i];
                ang2 = phis[k1];
                if (k1 == 0) ang2 = ang2 + 360.0;
                var ang = (ang1 + ang2) * 0.5;
                var point = circle1.GetPointInCircumference(ang);

                var spr = points2.SpatialXY(point, epsilonEnvAuto);
                if ((spr & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                    if (checkLines == null) {
                        return true;
                    }
                    var p2 = circle1.GetPointInCircumference(ang1);
                    var line11 = new Line(p2, point);
                    checkLines.Add(line11);
                    var p3 = circle1.GetPointInCircumference(ang2);
                    var line12 = new Line(point, p3);
                    checkLines.Add(line12);
                }
            }
            // Fallback when no crossing was found: if the center is inside the polygon and the
            // first vertex lies farther from the center than the radius, the whole circle is
            // stored as four chords over 0–90, 90–180, 180–270 and 270–360 degrees.
            if (phis.Count == 0 && points2.Count != 0
                && (points2.SpatialXY(circle1.Center, epsilonEnvAuto) & SpatialResult.Inside) != 0) {
                p1 = points2[0];
                if (circle1.Center.DistanceXY(p1) > circle1.Radius) {
                    if (checkLines == null) {
                        return true;
                    }
                    var c0 = circle1.GetPointInCircumference(90.0);
                    var p0 = circle1.GetPointInCircumference(0.0);
                    var line12 = new Line(p0, c0);
                    checkLines.Add(line12);
                    var c1 = circle1.GetPointInCircumference(180.0);
                    var c10 = circle1.GetPointInCircumference(90.0);
                    var line11 = new Line(c10, c1);
                    checkLines.Add(line11);
                    var c2 = circle1.GetPointInCircumference(270.0);
                    var c20 = circle1.GetPointInCircumference(180.0);
                    var line13 = new Line(c20, c2);
                    checkLines.Add(line13);
                    var c3 = circle1.GetPointInCircumference(360.0);
                    var c30 = circle1.GetPointInCircumference(270.0);
                    var line14 = new Line(c30, c3);
                    checkLines.Add(line14);
                }
            }
            if (checkLines != null) {
                foreach (var checkLine in checkLines) {
                    envelopeData.AddLine(checkLine.S, checkLine.E);
                }
                return (checkLines.Count > 0);
            }
            return false;
        }
        private static bool CheckEnvelopeLines(EnvelopeData envelopeData, PointArray points1, PointArray points2)
        {
            List<Line> checkLines = null;
            if(envelopeData!=null) checkLines = new List<Line>();
            
            int k2;
            // Each edge of points1, including the closing edge, is passed to
            // AddEnvelopeObjects_LineToPointArray against points2. In find mode the first covered
            // edge answers true.
            for (k2 = 0; k2 < points1.Count; k2++) {
                Point p11;

                if (k2 == points1.Count - 1) {
                    p11 = points1[0];
                }
                else {
                    p11 = points1[k2 + 1];
                }
                var p2 = points1[k2];
                var sl1 = new Line(p2, p11);
                var found = AddEnvelopeObjects_LineToPointArray(checkLines, sl1, points2);
                if ((checkLines == null) && found) {
                    return true;
                }
            }
            if (checkLines != null) {
                foreach (var checkLine in checkLines) {
                    envelopeData.AddLine(checkLine.S, checkLine.E);
                }
                return (checkLines.Count > 0);
            }
            return false;
        }
        /// <summary>
        /// Finds the parts of rect1's four edges that lie inside or on rect2, using rect2's sides
        /// and GetRectangleOnLineIndex to drop edges that run along a side in the same direction.
        /// </summary>
        private static bool CheckEnvelopeLines(EnvelopeData envelopeData, Rectangle rect1, Rectangle rect2)
        {
            List<Line> checkLines = null;
            if(envelopeData!=null) checkLines = new List<Line>();

            PointArray warray;
            int i, i1, k;
            SpatialResult sr1, sr2;
            Point p;
            bool onEdgeS, insideS;

            // Each of rect1's four edges is classified by where its ends fall relative to rect2.
            for (k = 0; k < 4; k++) {
                var current = rect1.get_EdgeLine(k);
                sr1 = rect2.SpatialXY(current.S, epsilonEnvAuto);
                sr2 = rect2.SpatialXY(current.E, epsilonEnvAuto);
                onEdgeS = (sr1 & SpatialResult.Edge) != 0;
                // When both ends are on rect2's boundary, the edge is stored whole unless
                // GetRectangleOnLineIndex finds it lying along a side of rect2 that runs the same
                // way.
                if (onEdgeS && (sr2 & SpatialResult.Edge) != 0) {
                    var sameVector = false;
                    if (GetRectangleOnLineIndex(rect2, current.S, current.E, ref sameVector) == -1 || !sameVector) {
                        if (checkLines == null) {
                            return true;
                        }
                        checkLines.Add(current);
                    }
                    continue;
                }
                insideS = (sr1 & SpatialResult.Inside) != 0;
                // When both ends are strictly inside, the edge is stored whole.
                if (insideS && (sr2 & SpatialResult.Inside) != 0) {
                    if (checkLines == null) {
                        return true;
                    }
                    checkLines.Add(current);
                    continue;
                }
                // When neither end is inside, the code collects the edge's crossings with rect2's
                // sides that lie on both segments.
                if (!insideS && (sr2 & SpatialResult.Inside) == 0) {
                    warray = new PointArray();
                    for (i = 0; i < 4; i++) {
                        var erect = rect2.get_EdgeLine(i);
                        p = new Point();
                        if (current.GetCrossPointXY(erect.S, erect.E, ref p)) {
                            if (current.IsOnLineXY(p, epsilonEnvAuto)
                                && erect.IsOnLineXY(p, epsilonEnvAuto)) {
                                warray.Add(p);
                            }
                        }
                    }
                    // The edge is skipped with no crossing, or with one crossing while neither end
                    // touches the boundary. One crossing plus an end on the boundary, or two or
                    // more crossings, go on.
                    if (warray.Count < 2 
                        && (warray.Count < 1 || (!onEdgeS 
                        && (sr2 & SpatialResult.Edge) == 0))) {
                        continue;
                    }
                    // When neither end is on the boundary, the code stores the segment from the
                    // first crossing to the crossing farthest from it.
                    if (!onEdgeS && (sr2 & SpatialResult.Edge) == 0) {
                        if (checkLines == null) {
                            return true;
                        }
                        p = warray[0];
                        var s = new Point();
                        var d = 0.0;
                        for (i1 = 1; i1 < warray.Count; i1++) {
                            var d2 = p.DistanceXY(warray[i1]);
                            if (d < d2) {
                                d = d2;
                                s = warray[i1];
                            }
                        }
                        var line1 = new Line(p, s);
                        checkLines.Add(line1);
                        continue;
                    }
                    // When one end is on the boundary, the edge is skipped if it runs along a
                    // rect2 side the same way. Otherwise a segment is stored from the boundary end
                    // (S when S is on it, else E) to each crossing.
                    var sameVector = false;
                    if (GetRectangleOnLineIndex(rect2, current.S, current.E, ref sameVector) != -1) {
                        if (sameVector) {
                            continue;
                        }
                    }
                    if (checkLines == null) {
                        return true;
                    }
                    if (onEdgeS) {
                        foreach (Point p2 in warray) {
                            var temp = new Line(current.S, p2);
                            checkLines.Add(temp);
                        }
                    }
                    else {
                        foreach (Point p2 in warray) {
                            var temp = new Line(p2, current.E);
                            checkLines.Add(temp);
                        }
                    }
                    continue;
                }
                // When one end is inside and the other is not, each side crossing gives a segment
                // from the inside end to the crossing.
                for (int j = 0; j < 4; j++) {
                    var temp = rect2.get_EdgeLine(j);
                    p = new Point();
                    if (current.GetCrossPointXY(temp.S, temp.E, ref p)) {
                        if (current.IsOnLineXY(p, epsilonEnvAuto)
                            && temp.IsOnLineXY(p, epsilonEnvAuto)) {
                            var line2 = new Line();
                            if (insideS) {
                                line2.S = current.S;
                                line2.E = p;
                            }
                            else {
                                line2.S = p;
                                line2.E = current.E;
                            }
                            var middle = line2.Middle;
                            // If the middle of that segment lies on rect2's boundary, the
                            // same-direction rule decides; a middle point not on the boundary
                            // means the segment is stored.
                            if ((rect2.SpatialXY(middle) & SpatialResult.Edge) != 0) {
                                var sameVector = false;
                                if (GetRectangleOnLineIndex(rect2, line2.S, line2.E, ref sameVector) == -1 
                                    || !sameVector) {
                                    if (checkLines == null) {
                                        return true;
                                    }
                                    checkLines.Add(line2);
                                }
                            }
                            else {
                                if (checkLines == null) {
                                    return true;
                                }
                                checkLines.Add(line2);
                            }
                        }
                    }
                }
            }
            if (checkLines != null) {
                foreach (var checkLine in checkLines) {
                    envelopeData.AddLine(checkLine.S, checkLine.E);
                }
                return (checkLines.Count > 0);
            }
            return false;
        }
        /// <summary>
        /// 長方形判定、外周線上から外周線上
        /// </summary>
        private static int GetRectangleOnLineIndex(Rectangle rectangle, Point s, Point e, ref bool sameVector)
        {
            int i1;
            Point unitLine;
            double valvavan5, valvavan6;
            var p = rectangle.Center;

            // The signs of Valvavan of s minus the center, taken with Vector and with YVector, put
            // s into one of four codes: 0 when both are non-negative, 3 when the Vector one is
            // non-negative and the YVector one negative, 1 for the reverse, and 2 when both are
            // negative.
            var valvavan = Point.Valvavan(s - p, rectangle.Vector);
            var valvavan2 = Point.Valvavan(s - p, rectangle.YVector);
            var valvavan3 = Point.Valvavan(e - p, rectangle.Vector);
            var valvavan4 = Point.Valvavan(e - p, rectangle.YVector);
            if (valvavan >= 0.0) {
                if (valvavan2 >= 0.0) {
                    i1 = 0;
                }
                else {
                    i1 = 3;
                }
            }
            else if (valvavan2 >= 0.0) {
                i1 = 1;
            }
            else {
                i1 = 2;
            }
            // The segment runs along a side when both ends give near-equal values for one axis
            // (tolerance 0.1) and the size of that value is near half the width or half the
            // height.
            var lineWidth = Calc.IsNearValue(valvavan, valvavan3, epsilonEnvAuto);
            var lineHeight = Calc.IsNearValue(valvavan2, valvavan4, epsilonEnvAuto);
            var sLine = e - s;
            unitLine = sLine.UnitVector();
            valvavan6 = rectangle.Width * 0.5;
            valvavan5 = rectangle.Height * 0.5;
            sameVector = false;
            // On the width axis, codes 0 and 3 map to side 3 and codes 1 and 2 to side 1.
            // sameVector is set when the segment's unit direction gives a positive Valvavan with
            // that side's Vector. The height axis maps 0 and 1 to side 0 and 2 and 3 to side 2 in
            // the same way. Otherwise the result is -1.
            if (lineWidth && Calc.IsNearValue(System.Math.Abs(valvavan), valvavan6, epsilonEnvAuto)) {
                switch (i1) {
                    case 0:
                    case 3: {
                            var line3 = rectangle.get_EdgeLine(3);
                            var p5 = line3.Vector;
                            if (Point.Valvavan(unitLine, p5) > 0d) {
                                sameVector = true;
                            }
                            return 3;
                        }
                    case 1:
                    case 2: {
                            var line2 = rectangle.get_EdgeLine(1);
                            var p4 = line2.Vector;
                            if (Point.Valvavan(unitLine, p4) > 0d) {
                                sameVector = true;
                            }
                            return 1;
                        }
                    default:
                        break;
                }
            }
            else if (lineHeight && Calc.IsNearValue(System.Math.Abs(valvavan2), valvavan5, epsilonEnvAuto)) {
                switch (i1) {
                    case 0:
                    case 1: {
                            var line4 = rectangle.get_EdgeLine(0);
                            var p3 = line4.Vector;
                            if (Point.Valvavan(unitLine, p3) > 0.0) {
                                sameVector = true;
                            }
                            return 0;
                        }
                    case 2:
                    case 3: {
                            var line = rectangle.get_EdgeLine(2);
                            var p2 = line.Vector;
                            
                            if (Point.Valvavan(unitLine, p2) > 0.0) {
                                sameVector = true;
                            }
                            return 2;
                        }
                    default:
                        break;
                }
            }
            return -1;
        }
        /// <summary>
        /// 線分が重なるか否かも
        /// </summary> 
        private static int GetPolylineOnLineIndex(PointArray points, Point s, Point e, ref bool sameVector)
        {
            sameVector = false;
            // For each side of points, treated as a closed polygon, the XY unit directions of s to
            // e and of the side are compared. Sides that are neither parallel nor anti-parallel
            // are skipped.
            for (int i = 0; i < points.Count; i++) {
                int j;
                if (i == points.Count - 1) {
                    j = 0;
                }
                else {
                    j = i + 1;
                }
                // v1->v2 ベクトル
                var v1v2 = e - s;
                var baseV1V2 = v1v2.UnitVectorXY();
                var v1 = points[i];
                var v2 = points[j] - v1; //折れ線
                var v2v = v2.UnitVectorXY();
                var valvavan = Point.Valvavan(baseV1V2, v2v);
                var r = v2v.Length() * baseV1V2.Length();//2次元上
                // A Valvavan near the product of the two lengths (tolerance 0.001) marks the same
                // direction, and one near its negative marks the opposite direction.
                if (Calc.IsNearValue(valvavan, r, 0.001)) {
                    sameVector = true;
                }
                else if (Calc.IsNearValue(valvavan, -r, 0.001)) {
                    sameVector = false;
                }
                else {
                    continue;
                }

                Point wp;
                wp = points[j];
                // A parallel side returns its index when s or e lies on it; the other end is not
                // checked.
                if (Line.IsOnLineXY(points[i], wp, s, epsilonEnvAuto)) return i;
                wp = points[j];
                if (Line.IsOnLineXY(points[i], wp, e, epsilonEnvAuto)) return i;
            }
            // -1 means no parallel side holds either end. sameVector then keeps whatever the last
            // parallel side set, so the callers read it only together with a non-negative index.
            return -1;
        }
        /// <summary>
        /// Classifies shape against arc taken as a band of width thicknessOfArc. It returns Inside
        /// or Outside plus boundary flags, and reports which part of the boundary the point is on
        /// through indexOfEdgeLine.
        /// </summary>
        private static SpatialResult SpatialXYOfArcs(Arc arc, double thicknessOfArc, Point shape, ref int indexOfEdgeLine)
        {
            double dist;
            bool isOutOnS, isOutOnE;
            double w2;
            int k;
            double wd;
            Point wp2, wp3;
            bool isInSL, isInEL;
            Arc warc1, warc2;

            // The band is rebuilt here, with warc1 as the inner edge and warc2 as the outer edge.
            wd = thicknessOfArc * 0.5;
            warc1 = arc;
            warc1.Radius = warc1.Radius - wd;
            warc2 = arc;
            warc2.Radius = warc2.Radius + wd;

            isInSL = warc1.IsOnLineXY(shape, epsilonEnvAuto);
            isInEL = warc2.IsOnLineXY(shape, epsilonEnvAuto);
            wp2 = warc2.S;
            isOutOnS = Line.IsOnLineXY(warc1.S, wp2, shape, epsilonEnvAuto);
            wp3 = warc2.E;
            isOutOnE = Line.IsOnLineXY(warc1.E, wp3, shape, epsilonEnvAuto);
            // indexOfEdgeLine codes: outer edge 1, outer edge with start cap 0, outer edge with
            // end cap 2; inner edge 5, inner edge with start cap 6, inner edge with end cap 4;
            // start cap alone 7; end cap alone 3; -1 when the point is on none of them. The outer
            // edge is checked before the inner edge, and the start cap before the end cap.
            indexOfEdgeLine = -1;
            if (isInEL) {

                if (isOutOnS) {
                    indexOfEdgeLine = 0;
                }
                else {
                    indexOfEdgeLine = isOutOnE ? 2 : 1;
                }
            }
            else if (isInSL) {
                if (isOutOnS) {
                    indexOfEdgeLine = 6;
                }
                else {
                    indexOfEdgeLine = isOutOnE ? 4 : 5;
                }
            }
            else if (isOutOnS) {
                indexOfEdgeLine = 7;
            }
            else if (isOutOnE) {
                indexOfEdgeLine = 3;
            }
            var result = SpatialResult.OutPosition;
            k = indexOfEdgeLine;
            // Odd codes, a single boundary part, add Edge; even codes, where two parts meet, add
            // OnPoint. Both are combined with OutPosition.
            if (k != -1) {
                result = ((k % 2 != 0) ? (SpatialResult.OutPosition | SpatialResult.Edge) : (SpatialResult.OutPosition | SpatialResult.OnPoint));
            }
            dist = arc.Center.DistanceXY(shape);
            w2 = arc.GetAngle(shape);
            wd = arc.StartAngle;
            // Angles below the start are raised by 360, so an arc that crosses 0 degrees is tested
            // as one range. Example: start 330 and sweep 60 turn a point at 10 degrees into 370,
            // which falls within 330–390.
            if (w2 < wd) {
                w2 += 360.0;
            }
            // Inside needs the distance to be strictly between the two radii and the angle to be
            // within the sweep at zero tolerance; otherwise Outside is added. A point on the
            // boundary within tolerance can therefore carry Edge together with either Inside or
            // Outside.
            if ((dist > warc1.Radius) && (dist < warc2.Radius) && (Angle.IsInRange(wd, arc.SweepAngle, w2, 0.0))) {
                result = result | SpatialResult.Inside;
            }
            else {
                result = result | SpatialResult.Outside;
            }
            return result;
        }
        /// <summary>
        /// Adds the pieces of line1 that lie inside or on the closed polygon points2 to
        /// envelopeLines, or with a null list answers true at the first such piece. Pieces along a
        /// polygon side running the same way are left out.
        /// </summary>
        private static bool AddEnvelopeObjects_LineToPointArray(List<Line> envelopeLines, Line line1, PointArray points2)
        {
            PointArray warray;
            int i;
            Point p1;
            Point p;
            PointArray line11;
            int k3;
            SpatialResult sr1, sr2, sr;
            bool onEdgeS, onEdgeE, insideS;

            // The branches below follow the rectangle check, using polygon sides and
            // GetPolylineOnLineIndex.
            sr1 = points2.SpatialXY(line1.S, epsilonEnvAuto);
            sr2 = points2.SpatialXY(line1.E, epsilonEnvAuto);
            onEdgeS = (sr1 & SpatialResult.Edge) != 0;
            onEdgeE = (sr2 & SpatialResult.Edge) != 0;
            // When both ends are on the boundary, line1 is stored whole unless it runs along a
            // polygon side the same way.
            if (onEdgeS && onEdgeE) {
                var sameVector = false;
                var icross = GetPolylineOnLineIndex(points2, line1.S, line1.E, ref sameVector);
                if (icross == -1 || !sameVector) {
                    if (envelopeLines == null) {
                        return true;
                    }
                    envelopeLines.Add(line1);
                }
            }
            else {
                insideS = (sr1 & SpatialResult.Inside) != 0;
                // When both ends are inside, line1 is stored whole.
                if (insideS && (sr2 & SpatialResult.Inside) != 0) {
                    if (envelopeLines == null) {
                        return true;
                    }
                    envelopeLines.Add(line1);
                }
                else if (!insideS && (sr2 & SpatialResult.Inside) == 0) {
                    // When neither end is inside, the code collects crossings with every side,
                    // including the closing side, that lie on both line1 and that side.
                    warray = new PointArray();
                    for (i = 0; i < points2.Count; i++) {
                        Point p2;

                        if (i == points2.Count - 1) {
                            p1 = points2[0];
                        }
                        else {
                            p1 = points2[i + 1];
                        }
                        p2 = points2[i];
                        var sp1 = new Line(p2, p1);
                        p = new Point();
                        if (line1.GetCrossPointXY(sp1.S, sp1.E, ref p)) {
                            if (line1.IsOnLineXY(p, epsilonEnvAuto)
                                && sp1.IsOnLineXY(p, epsilonEnvAuto)) {
                                warray.Add(p);
                            }
                        }
                    }
                    // Duplicates are removed because a crossing at a vertex is found from both
                    // sides that meet there.
                    warray.RemoveSamePoint();

                    // This step needs two crossings, or one crossing plus an end on the boundary.
                    // The points are sorted along line1, and the end on the boundary is put first
                    // when it is S or last when it is E.
                    if (warray.Count >= 2 || (warray.Count >= 1 && (onEdgeS || onEdgeE))) {
                        p = line1.Vector;
                        warray.Sort(p);
                        if (onEdgeS) {
                            warray.Insert(0, line1.S);
                        }
                        else if (onEdgeE) {
                            warray.Add(line1.E);
                        }
                        // When no end is on the boundary, each piece between neighbouring points
                        // is stored if its middle is inside, or if its middle is on the boundary
                        // and the piece does not run along a side in the same direction.
                        if (!onEdgeS && !onEdgeE) {
                            for (k3 = 0; k3 < warray.Count - 1; k3++) {
                                var wp2 = warray[k3 + 1];
                                var wpm = (warray[k3] + wp2) * 0.5;
                                sr = points2.SpatialXY(wpm, epsilonEnvAuto);
                                if ((sr & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                                    if ((sr & SpatialResult.Edge) != 0) {
                                        var sameVector = false;
                                        var wp1 = warray[k3];
                                        var dd = GetPolylineOnLineIndex(points2, wp1, wp2, ref sameVector);
                                        if (dd != -1 && sameVector)
                                            continue;
                                        if (envelopeLines == null) {
                                            return true;
                                        }
                                        var line1w = new Line(wp1, wp2);
                                        envelopeLines.Add(line1w);
                                    }
                                    else {
                                        if (envelopeLines == null) {
                                            return true;
                                        }
                                        var line12 = new Line(warray[k3], wp2);
                                        envelopeLines.Add(line12);
                                    }
                                }
                            }
                        }
                        else {
                            // When one end is on the boundary, the same-direction test is applied
                            // once to the whole of line1. If it passes, every piece whose middle
                            // is inside or on the boundary is stored.
                            var sameVector = false;
                            if (GetPolylineOnLineIndex(points2, line1.S, line1.E, ref sameVector) == -1 || !sameVector) {
                                for (k3 = 0; k3 < warray.Count - 1; k3++) {
                                    var wp2 = warray[k3 + 1];
                                    var wpm = (warray[k3] + wp2) * 0.5;
                                    sr = points2.SpatialXY(wpm, epsilonEnvAuto);
                                    if ((sr & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                                        if (envelopeLines == null) {
                                            return true;
                                        }
                                        var line13 = new Line(warray[k3], wp2);
                                        envelopeLines.Add(line13);
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    // When one end is inside and the other is not, the crossings are gathered and
                    // deduplicated as above, and sorted only when there are two or more.
                    line11 = new PointArray();
                    for (i = 0; i < points2.Count; i++) {
                        Point p2;
                        if (i == points2.Count - 1) {
                            p1 = points2[0];
                        }
                        else {
                            p1 = points2[i + 1];
                        }
                        p2 = points2[i];
                        var sp1 = new Line(p2, p1);
                        p = new Point();
                        if (line1.GetCrossPointXY(sp1.S, sp1.E, ref p)) {
                            if (line1.IsOnLineXY(p, epsilonEnvAuto)
                                && sp1.IsOnLineXY(p, epsilonEnvAuto)) {
                                line11.Add(p);
                            }
                        }
                    }

                    line11.RemoveSamePoint();
                    if (line11.Count >= 2) { 
                        p = line1.Vector;
                        line11.Sort(p);
                    }
                    // The inside end is put first when it is S and appended when it is E, so the
                    // first or last piece starts from it.
                    if (insideS) {
                        line11.Insert(0, line1.S);
                    }
                    else {
                        line11.Add(line1.E);
                    }

                    // Pieces are judged the same way as in the case with no end on the boundary.
                    for (k3 = 0; k3 < line11.Count - 1; k3++) {
                        Point wp;

                        var wp2 = line11[k3 + 1];
                        var wpm = (line11[k3] + wp2) * 0.5;
                        sr = points2.SpatialXY(wpm, epsilonEnvAuto);
                        if ((sr & (SpatialResult.Edge | SpatialResult.Inside)) != 0) {
                            if ((sr & SpatialResult.Edge) != 0) {
                                var sameVector = false;
                                var wp1 = line11[k3];
                                var ddi = GetPolylineOnLineIndex(points2, wp1, wp2, ref sameVector);
                                if (ddi != -1 && sameVector)
                                    continue;

                                if (envelopeLines == null) {
                                    return true;
                                }
                                wp = line11[k3 + 1];
                                var wp1b = line11[k3];
                                var line13 = new Line(wp1b, wp);
                                envelopeLines.Add(line13);
                            }
                            else {
                                if (envelopeLines == null) {
                                    return true;
                                }
                                wp = line11[k3 + 1];
                                var wp1b = line11[k3];
                                var line13 = new Line(wp1b, wp);
                                envelopeLines.Add(line13);
                            }
                        }
                    }
                }
            }
            // In collect mode the result says whether the shared list holds any segment at all,
            // including ones the caller added before this call. In find mode, reaching this point
            // means nothing was covered.
            if (envelopeLines != null) {
                return (envelopeLines.Count > 0);
            }
            return false;
        }
    }
}
