/*
 * Represents a straight or arc segment from S to E with type, colour, code and ID, optionally
 * carrying arc points and hatching lines along it. Combin merges a following segment into this one
 * when they touch and are collinear, and calls CombineHatchingLines so the hatching follows.
 * Trimming, clipping and reversal all change the instance in place.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using System.Drawing;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility {
  public class LineArea {
    public Point S;
    public Point E;
    public String Code;
    public LineType Type;
    public int ClipFlag;
    public UInt32 ID;
    public PointArray ArcPoints;
    public List<Line> HatchingLines;
    public Color Color;
    public enum LineType {
      None,
      CenterLine,
      SingleLine,
      Mark,
      Delete,
      Hide,
      Arc,
      HideArc,
    }
    public bool IsHide() {
      return Type == LineType.Hide ||
        Type == LineType.HideArc;
    }
    /// <summary>
    /// Arc types count as having length only with at least two arc points; other types are
    /// lengthless when S and E are near each other.
    /// </summary>
    public bool IsNoLength() {
      if (Type == LineType.Arc ||
        Type == LineType.HideArc) {
        if (ArcPoints != null && ArcPoints.Count > 1) {
          return false;
        }
        return true;
      }
      return S.IsNear(E);
    }
    /// <summary>
    /// Unit direction from S to E, or Point.Empty when the endpoints are near, so a zero difference
    /// is never normalised.
    /// </summary>
    public Point Vector {
      get {
        if (S.IsNear(E)) {
          return Point.Empty;
        }
        Point v = E - S;
        return v.UnitVector();
      }
    }
    /// <summary>
    /// ArcPoints are cloned; HatchingLines gets a new list with the same entries, so list edits on
    /// the copy leave the original alone.
    /// </summary>
    public LineArea Clone() {
      LineArea other = new LineArea();
      other.S = S;
      other.E = E;
      other.Code = Code;
      other.Type = Type;
      other.ClipFlag = ClipFlag;
      other.ID = ID;
      other.Color = Color;
      other.ArcPoints = null;
      if (ArcPoints != null) {
        other.ArcPoints = ArcPoints.Clone();
      }
      if (HatchingLines != null) {
        List<Line> lineList = new List<Line>();
        other.HatchingLines = lineList;
        lineList.AddRange(HatchingLines);
      }
      return other;
    }
    /// <summary>
    /// Tries to absorb nextArea, which must share Type and Color, and returns whether it did. Cases
    /// run in order: this end meets its start, both ends meet, both starts meet, or nextArea lies
    /// wholly on this segment.
    /// </summary>
    public bool Combin(LineArea nextArea) {
      if (Type != nextArea.Type || Color != nextArea.Color) {
        return false;
      }
      // Chained case: (0,0)-(2,0) then (2,0)-(5,0) gives S-E=(-2,0) and S-next.E=(-5,0), which are
      // parallel, so E becomes (5,0). A zero-length piece on either side skips the parallel test.
      if (Calc.IsNearZero(E.Distance(nextArea.S))) {
        if (Calc.IsNearZero(nextArea.E.Distance(nextArea.S)) ||
          Calc.IsNearZero(E.Distance(S))) {
          E = nextArea.E;
          CombineHatchingLines(nextArea, true);
          return true;
        }
        Point b = S - nextArea.E;
        if (!Point.IsParallel(S - E, b)) {
          return false;
        }
        E = nextArea.E;
        CombineHatchingLines(nextArea, true);
        return true;
      } else if (Calc.IsNearZero(E.Distance(nextArea.E))) {
        Double dNextLength = nextArea.E.Distance(nextArea.S);
        Double dThisLength = E.Distance(S);
        Point vector = E - nextArea.S;
        if (!Calc.IsNearZero(dNextLength) && !Point.IsParallel(E - S, vector)) {
          return false;
        }
        if (dNextLength > dThisLength) {
          S = nextArea.S;
          CombineHatchingLines(nextArea, false);
        }
        return true;
      } else if (Calc.IsNearZero(S.Distance(nextArea.S))) {
        var distance = nextArea.E.Distance(nextArea.S);
        Point b = S - nextArea.E;
        if (!Calc.IsNearZero(distance) && !Point.IsParallel(S - E, b)) {
          return false;
        }
        if (distance > E.Distance(S)) {
          E = nextArea.E;
          CombineHatchingLines(nextArea, true);
        }
        return true;
      } else if (IsOnLine(nextArea.S)) {
        if (IsOnLine(nextArea.E)) {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Only the first hatching line of nextArea is considered. When either side has no lines, that
    /// line is copied only if this side is empty.
    /// </summary>
    public void CombineHatchingLines(LineArea nextArea, Boolean combineEnd) {
      if (HatchingLines == null || HatchingLines.Count < 1 ||
        nextArea.HatchingLines == null || nextArea.HatchingLines.Count < 1) {
        if (HatchingLines == null || HatchingLines.Count == 0) {
          if (nextArea.HatchingLines != null &&
            nextArea.HatchingLines.Count >= 1) {
            if (HatchingLines == null) {
              HatchingLines = new List<Line>();
            }
            Line line = nextArea.HatchingLines[0];
            HatchingLines.Add(line);
          }
        }
        return;
      }

      int last = HatchingLines.Count - 1;
      // Joined ends merge into one line from the last start to the next end; shared starts extend
      // only to a longer parallel line; otherwise the next line is appended.
      if (combineEnd) {
        Line nextArea2 = nextArea.HatchingLines[0];
        Line endHatchingLine = HatchingLines[last];
        if (Calc.IsNearZero(endHatchingLine.E.Distance(nextArea2.S))) {
          Line newLine = new Line(HatchingLines[last].S,
            nextArea.HatchingLines[0].E);
          HatchingLines[last] = newLine;
        } else {
          Line endHatchingLine2 = HatchingLines[last];
          if (Calc.IsNearZero(endHatchingLine2.S.Distance(nextArea2.S))) {
            Double joinLength1 = nextArea.HatchingLines[0].E.Distance(nextArea2.S);
            Double joinLength2 = HatchingLines[last].E.Distance(endHatchingLine2.S);
            Point vector = endHatchingLine2.S - nextArea.HatchingLines[0].E;
            if (joinLength1 > joinLength2 &&
              Point.IsParallel(endHatchingLine2.S -
              HatchingLines[last].E, vector)) {
              Line newLine = new Line(HatchingLines[last].S,
                nextArea.HatchingLines[0].E);
              HatchingLines[last] = newLine;
            }
          } else {
            HatchingLines.Add(nextArea.HatchingLines[0]);
          }
        }
      } else {
        // Start side: when the ends coincide and the next line is longer and parallel, the last
        // line is widened back to the next line's start; nothing is appended.
        Line endHatchingLine = HatchingLines[last];
        if (Calc.IsNearZero(endHatchingLine.E.Distance(
          nextArea.HatchingLines[0].E))) {
          Double dNextLength = nextArea.HatchingLines[0].E.Distance(
            nextArea.HatchingLines[0].S);
          Double dThisLength = HatchingLines[last].E.Distance(HatchingLines[last].S);
          Point vector = HatchingLines[last].E - nextArea.HatchingLines[0].S;
          if (dNextLength > dThisLength &&
            Point.IsParallel(
            HatchingLines[last].E -
            HatchingLines[last].S, vector)) {
            Line newLine = new Line(nextArea.HatchingLines[0].S,
              HatchingLines[last].E);
            HatchingLines[last] = newLine;
          }
        }
      }
      return;

    }
    /// <summary>
    /// Replaces HatchingLines with the parts of source's lines that overlap line; if source has no
    /// lines or line is empty, the current list is kept.
    /// </summary>
    public void CopyHatchingLinesInsideOfLine(LineArea source, Line line) {
      if (source != null && source.HatchingLines != null &&
        source.HatchingLines.Count != 0) {
        if (line.IsEmpty) {
          return;
        }
        HatchingLines = new List<Line>();
        foreach (Line sourceLine in source.HatchingLines) {
          Line copiedLine = new Line();
          if (sourceLine.GetOverlapLine(line, ref copiedLine)) {
            HatchingLines.Add(copiedLine);
          }
        }
      }
    }
    public void DeleteHatchingLinesOutsideOfLine(Line line) {
      if (this.HatchingLines == null || this.HatchingLines.Count == 0) {
        return;
      }
      // Walks backwards so RemoveAt does not shift entries still to be visited.
      for (int i = this.HatchingLines.Count - 1; i >= 0; i--) {
        Line newLine = new Line();
        Line originalLine = this.HatchingLines[i];
        if (originalLine.GetOverlapLine(line, ref newLine)) {
          this.HatchingLines[i] = newLine;
        } else {
          this.HatchingLines.RemoveAt(i);
        }
      }
    }
    /// <summary>
    /// Moves S or E to point; with trimHatchingLine the first (or last) hatching line is moved too,
    /// but only if it started (or ended) at the old endpoint.
    /// </summary>
    public void TrimPointAndHatchingLine(Boolean start,
      Point point, Boolean trimHatchingLine) {
      Point pointToCompare = new Point();
      if (start) {
        pointToCompare = S;
        S = point;
      } else {
        pointToCompare = E;
        E = point;
      }
      if (trimHatchingLine) {
        if (HatchingLines != null && HatchingLines.Count != 0) {
          if (start) {
            if (pointToCompare.IsNear(HatchingLines[0].S)) {
              var origLine = HatchingLines[0];
              Line newLine = new Line(point, origLine.E);
              HatchingLines[0] = newLine;
            }
          } else {
            if (pointToCompare.IsNear(HatchingLines[
              HatchingLines.Count - 1].E)) {
              var origLine = HatchingLines[
                HatchingLines.Count - 1];
              Line newLine = new Line(origLine.S, point);
              HatchingLines[HatchingLines.Count - 1] = newLine;
            }
          }
        }

      }
     
    }
    public override string ToString() {
      return "Type=" +
        Type.ToString() + " (" +
        S +
        ")-(" +
        E +
        ")";
    }
    public Boolean IsForwardOrder(Point vector) {
      Point d = E - S;
      if (d.ComponentsOfVector(vector) >= 0.0) {
        return true;
      }
      return false;
    }
    public void Reverse() {
      Point pt = S;
      S = E;
      E = pt;
    }
    /// <summary>
    /// A degenerate segment matches only a point near S. Otherwise the projection parameter must
    /// lie in [-0.001, 1.001] and S-point be parallel to S-E; S(0,0), E(10,0), point (10.005,0) is
    /// accepted.
    /// </summary>
    public Boolean IsOnLine(Point point) {
      Point d1 = S - E;
      if (Calc.IsNearZero(d1.Length())) {
        Point d2 = S - point;
        if (Calc.IsNearZero(d2.Length())) {
          return true;
        }
        return false;
      }
      Double t = Line.GetProjectInterpolater(S, E, point);
      if (t < -0.001 || t > 1.001) {
        return false;
      }
      if (!S.IsNear(point) && !Point.IsParallel(d1, S - point)) {
        return false;
      }
      return true;
    }

  }
}
