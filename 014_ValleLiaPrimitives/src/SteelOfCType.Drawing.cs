/*
 * Appends line segments for a 16-point outline to two drawing targets, one for shown lines and one
 * for hidden lines, picking the segments from a direction code. Points 0–7 and 8–15 are each drawn
 * as a closed ring, and point k of the first ring is joined to point k+8 of the second by
 * connector lines. The only shared state read is the class's HaveBrokenLine flag, which removes
 * hidden connectors in three of the direction cases. The method only calls AddLine on the targets,
 * so whatever they held before is left to the caller.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;

namespace ValleLia.Primitives
{
  public partial class SteelOfCType : Primitive
  {
    /// <summary>
    /// Adds lines to showItem and hideItem according to direction; either target may be null, and
    /// then its lines are skipped while the other still gets its own. points must hold at least 16
    /// entries, since indices up to 15 are read. The case labels are sums: 1 or 2 picks a full ring
    /// outline (0–7 or 8–15), and 4, 8, 16, 20, 24, 32, 36 or 40 picks a set of ring edges and
    /// connectors, so 5 = 4 + 1 and 42 = 40 + 2. Any value without a case label, 3 or 0 included,
    /// adds nothing and raises no error.
    /// </summary>
    private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, PointArray points, byte direction)
    {
      // Declared once and reused by every loop in the switch; each loop sets them fresh before
      // use, so no value carries over between cases.
      int i;
      Math.Point p0, p1;

      // Cases fall into groups of a base value and base + 1, base + 2; within a group the +1 and
      // +2 cases share the same connector lines and mirror each other, with ring indices swapped k
      // ↔ k+8.
      switch (direction)
      {
        // Only the first ring's closed outline; nothing goes to hideItem.
        case 1:
        if (showItem != null)
        {
          // Eight segments close the ring: for i = 7 the index wraps to 0, so the last line is
          // 7–0. Without the wrap, points[8] would be used and the ring would join the other ring
          // instead of closing.
          for (i = 0; i < 8; i ++)
          {
            p0 = points[i];
            p1 = points[((i == 7) ? 0 : i + 1)];

            showItem.AddLine(p0, p1);
          }
        }
        break;

        // Same as case 1 for the second ring; no hidden lines.
        case 2:
        if (showItem != null)
        {
          for (i = 8; i < 16; i ++)
          {
            p0 = points[i];
            // For i = 15 the index wraps back to 8, giving the closing segment 15–8, not 15–16,
            // which would be out of range.
            p1 = points[(i == 15 ? 8 : i + 1)];

            showItem.AddLine(p0, p1);
          }
        }
        break;

        // Shows the quadrilateral spanned by edge 2–3 on one ring and 10–11 on the other, joined
        // by connectors 2–10 and 3–11.
        case 4:
        if (showItem != null)
        {
          showItem.AddLine(points[2], points[3]);
          showItem.AddLine(points[10], points[11]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[3], points[11]);
        }

        // HaveBrokenLine is consulted only in cases 4, 8 and 16; when it is true, these cases add
        // nothing to hideItem. Every other case adds its hidden lines without checking it.
        if (hideItem != null && !HaveBrokenLine)
        {
          hideItem.AddLine(points[5], points[13]);
        }
        break;

        // Full first ring plus selected second-ring edges and three connectors; case 6 is its
        // mirror.
        case 5:
        if (showItem != null)
        {
          for (i = 0; i < 8; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 7 ? 0 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          // Ring edge 2–3 is already part of the loop above, so only the second ring's counterpart
          // 10–11 needs adding here.
          showItem.AddLine(points[10], points[11]);
          showItem.AddLine(points[14], points[15]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[7], points[15]);
        }

        // The second-ring edges not shown, plus connector 5–13, go to the hidden target whatever
        // HaveBrokenLine is.
        if (hideItem != null)
        {
          hideItem.AddLine(points[8], points[9]);
          hideItem.AddLine(points[12], points[13]);
          hideItem.AddLine(points[5], points[13]);
        }
        break;

        // Mirror of case 5: the second ring is drawn whole, and ring edges 2–3 and 6–7 of the
        // first ring replace 10–11 and 14–15. The connectors are identical.
        case 6:
        if (showItem != null)
        {
          for (i = 8; i < 16; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 15 ? 8 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[2], points[3]);
          showItem.AddLine(points[6], points[7]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[0], points[1]);
          hideItem.AddLine(points[4], points[5]);
          hideItem.AddLine(points[5], points[13]);
        }
        break;

        // Shows the quadrilateral between edges 0–1 and 8–9 with connectors 0–8 and 1–9; the
        // single hidden connector 6–14 depends on HaveBrokenLine.
        case 8:
        if (showItem != null)
        {
          showItem.AddLine(points[0], points[1]);
          showItem.AddLine(points[8], points[9]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[1], points[9]);
        }

        if (hideItem != null && !HaveBrokenLine)
        {
          hideItem.AddLine(points[6], points[14]);
        }
        break;

        // Cases 9 and 10 form a mirrored pair over connectors 0–8, 1–9 and 4–12. The hidden set is
        // the unshown edges of the other ring plus connector 6–14.
        case 9:
        if (showItem != null)
        {
          for (i = 0; i < 8; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 7 ? 0 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[8], points[9]);
          showItem.AddLine(points[12], points[13]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[4], points[12]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[10], points[11]);
          hideItem.AddLine(points[14], points[15]);
          hideItem.AddLine(points[6], points[14]);
        }
        break;

        // Mirror of case 9, with the full second ring and first-ring edges 0–1 and 4–5.
        case 10:
        if (showItem != null)
        {
          for (i = 8; i < 16; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 15 ? 8 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[0], points[1]);
          showItem.AddLine(points[4], points[5]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[4], points[12]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[2], points[3]);
          hideItem.AddLine(points[6], points[7]);
          hideItem.AddLine(points[6], points[14]);
        }
        break;

        // Shows the quadrilateral between edges 1–2 and 9–10; unlike cases 4 and 8, two hidden
        // connectors (5–13 and 6–14) are withheld when HaveBrokenLine is true.
        case 16:
        if (showItem != null)
        {
          showItem.AddLine(points[1], points[2]);
          showItem.AddLine(points[9], points[10]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[2], points[10]);
        }

        if (hideItem != null && !HaveBrokenLine)
        {
          hideItem.AddLine(points[5], points[13]);
          hideItem.AddLine(points[6], points[14]);
        }
        break;

        // Full first ring, second-ring edge 9–10 and connectors 1–9, 2–10. Hidden: the three
        // second-ring edges 11–12, 13–14, 15–8 and connectors 5–13, 6–14.
        case 17:
        if (showItem != null)
        {
          for (i = 0; i < 8; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 7 ? 0 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[9], points[10]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[2], points[10]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[11], points[12]);
          hideItem.AddLine(points[13], points[14]);
          hideItem.AddLine(points[15], points[8]);
          hideItem.AddLine(points[5], points[13]);
          hideItem.AddLine(points[6], points[14]);
        }
        break;

        // Mirror of case 17: the hidden ring edges become 3–4, 5–6 and 7–0 on the first ring.
        case 18:
        if (showItem != null)
        {
          for (i = 8; i < 16; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 15 ? 8 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[1], points[2]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[2], points[10]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[3], points[4]);
          hideItem.AddLine(points[5], points[6]);
          hideItem.AddLine(points[7], points[0]);
          hideItem.AddLine(points[5], points[13]);
          hideItem.AddLine(points[6], points[14]);
        }
        break;

        // The shown lines equal the union of those in cases 4 and 16; edge 2–10 appears in both
        // and is added once. The hidden set instead lists five connectors (0–8 and 4–8 through
        // 7–15) and ignores HaveBrokenLine.
        case 20:
        if (showItem != null)
        {
          showItem.AddLine(points[1], points[2]);
          showItem.AddLine(points[2], points[3]);
          showItem.AddLine(points[9], points[10]);
          showItem.AddLine(points[10], points[11]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[3], points[11]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[0], points[8]);
          hideItem.AddLine(points[4], points[12]);
          hideItem.AddLine(points[5], points[13]);
          hideItem.AddLine(points[6], points[14]);
          hideItem.AddLine(points[7], points[15]);
        }
        break;

        // Full first ring, with every second-ring edge split between the two targets; all eight
        // connectors appear once across both targets.
        case 21:
        if (showItem != null)
        {
          for (i = 0; i < 8; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 7 ? 0 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[9], points[10]);
          showItem.AddLine(points[10], points[11]);
          showItem.AddLine(points[14], points[15]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[8], points[9]);
          hideItem.AddLine(points[11], points[12]);
          hideItem.AddLine(points[12], points[13]);
          hideItem.AddLine(points[13], points[14]);
          hideItem.AddLine(points[15], points[8]);
          hideItem.AddLine(points[0], points[8]);
          hideItem.AddLine(points[4], points[12]);
          hideItem.AddLine(points[5], points[13]);
          hideItem.AddLine(points[6], points[14]);
        }
        break;

        // Mirror of case 21, sharing its connectors 1–9, 2–10, 3–11 and 7–15 on the shown side.
        case 22:
        if (showItem != null)
        {
          for (i = 8; i < 16; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 15 ? 8 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[1], points[2]);
          showItem.AddLine(points[2], points[3]);
          showItem.AddLine(points[6], points[7]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[0], points[1]);
          hideItem.AddLine(points[3], points[4]);
          hideItem.AddLine(points[4], points[5]);
          hideItem.AddLine(points[5], points[6]);
          hideItem.AddLine(points[7], points[0]);
          hideItem.AddLine(points[0], points[8]);
          hideItem.AddLine(points[4], points[12]);
          hideItem.AddLine(points[5], points[13]);
          hideItem.AddLine(points[6], points[14]);
        }
        break;

        // The shown lines equal the union of those in cases 8 and 16 (connector 1–9 is shared).
        // Hidden are the five connectors 3–11 through 7–15, again without a HaveBrokenLine check.
        case 24:
        if (showItem != null)
        {
          showItem.AddLine(points[0], points[1]);
          showItem.AddLine(points[1], points[2]);
          showItem.AddLine(points[8], points[9]);
          showItem.AddLine(points[9], points[10]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[2], points[10]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[3], points[11]);
          hideItem.AddLine(points[4], points[12]);
          hideItem.AddLine(points[5], points[13]);
          hideItem.AddLine(points[6], points[14]);
          hideItem.AddLine(points[7], points[15]);
        }
        break;

        // Cases 25 and 26 mirror each other over connectors 0–8, 1–9, 2–10 and 4–12. Each of the
        // other ring's eight edges goes to exactly one target.
        case 25:
        if (showItem != null)
        {
          for (i = 0; i < 8; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 7 ? 0 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[8], points[9]);
          showItem.AddLine(points[9], points[10]);
          showItem.AddLine(points[12], points[13]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[4], points[12]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[10], points[11]);
          hideItem.AddLine(points[11], points[12]);
          hideItem.AddLine(points[13], points[14]);
          hideItem.AddLine(points[14], points[15]);
          hideItem.AddLine(points[15], points[8]);
          hideItem.AddLine(points[3], points[11]);
          hideItem.AddLine(points[5], points[13]);
          hideItem.AddLine(points[6], points[14]);
          hideItem.AddLine(points[7], points[15]);
        }
        break;

        // Mirror of case 25: the second ring is whole and first-ring edges 0–1, 1–2 and 4–5 are
        // shown.
        case 26:
        if (showItem != null)
        {
          for (i = 8; i < 16; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 15 ? 8 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[0], points[1]);
          showItem.AddLine(points[1], points[2]);
          showItem.AddLine(points[4], points[5]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[4], points[12]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[2], points[3]);
          hideItem.AddLine(points[3], points[4]);
          hideItem.AddLine(points[5], points[6]);
          hideItem.AddLine(points[6], points[7]);
          hideItem.AddLine(points[7], points[0]);
          hideItem.AddLine(points[3], points[11]);
          hideItem.AddLine(points[5], points[13]);
          hideItem.AddLine(points[6], points[14]);
          hideItem.AddLine(points[7], points[15]);
        }
        break;

        // Ring edges 3–4, 5–6 and 7–0 with their second-ring counterparts, plus four connectors.
        // This base case never touches hideItem, so a non-null hidden target receives nothing.
        case 32:
        if (showItem != null)
        {
          showItem.AddLine(points[3], points[4]);
          showItem.AddLine(points[5], points[6]);
          showItem.AddLine(points[7], points[0]);
          showItem.AddLine(points[11], points[12]);
          showItem.AddLine(points[13], points[14]);
          showItem.AddLine(points[15], points[8]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[4], points[12]);
          showItem.AddLine(points[7], points[15]);
          showItem.AddLine(points[0], points[8]);
        }
        break;

        // Unlike case 32, a full ring is added, and the one remaining second-ring edge, 9–10, is
        // drawn as hidden.
        case 33:
        if (showItem != null)
        {
          for (i = 0; i < 8; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 7 ? 0 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[11], points[12]);
          showItem.AddLine(points[13], points[14]);
          showItem.AddLine(points[15], points[8]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[4], points[12]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[9], points[10]);
        }
        break;

        // Mirror of case 33: the single hidden line is first-ring edge 1–2.
        case 34:
        if (showItem != null)
        {
          for (i = 8; i < 16; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 15 ? 8 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[3], points[4]);
          showItem.AddLine(points[5], points[6]);
          showItem.AddLine(points[7], points[0]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[4], points[12]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[1], points[2]);
        }
        break;

        // Both rings show the same six edges, with edges 0–1 and 8–9 missing, plus six connectors.
        // Connectors 1–9 and 5–13 are hidden.
        case 36:
        if (showItem != null)
        {
          showItem.AddLine(points[2], points[3]);
          showItem.AddLine(points[3], points[4]);
          showItem.AddLine(points[5], points[6]);
          showItem.AddLine(points[6], points[7]);
          showItem.AddLine(points[7], points[0]);
          showItem.AddLine(points[10], points[11]);
          showItem.AddLine(points[11], points[12]);
          showItem.AddLine(points[13], points[14]);
          showItem.AddLine(points[14], points[15]);
          showItem.AddLine(points[15], points[8]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[4], points[12]);
          showItem.AddLine(points[6], points[14]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[1], points[9]);
          hideItem.AddLine(points[5], points[13]);
        }
        break;

        // Cases 37 and 38 mirror each other; each hides the other ring's three missing edges plus
        // connectors 1–9 and 5–13.
        case 37:
        if (showItem != null)
        {
          for (i = 0; i < 8; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 7 ? 0 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[10], points[11]);
          showItem.AddLine(points[11], points[12]);
          showItem.AddLine(points[13], points[14]);
          showItem.AddLine(points[14], points[15]);
          showItem.AddLine(points[15], points[8]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[4], points[12]);
          showItem.AddLine(points[6], points[14]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[8], points[9]);
          hideItem.AddLine(points[9], points[10]);
          hideItem.AddLine(points[12], points[13]);
          hideItem.AddLine(points[1], points[9]);
          hideItem.AddLine(points[5], points[13]);
        }
        break;

        // Mirror of case 37, hiding first-ring edges 0–1, 1–2 and 4–5.
        case 38:
        if (showItem != null)
        {
          for (i = 8; i < 16; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 15 ? 8 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[2], points[3]);
          showItem.AddLine(points[3], points[4]);
          showItem.AddLine(points[5], points[6]);
          showItem.AddLine(points[6], points[7]);
          showItem.AddLine(points[7], points[0]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[2], points[10]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[4], points[12]);
          showItem.AddLine(points[6], points[14]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[0], points[1]);
          hideItem.AddLine(points[1], points[2]);
          hideItem.AddLine(points[4], points[5]);
          hideItem.AddLine(points[1], points[9]);
          hideItem.AddLine(points[5], points[13]);
        }
        break;

        // Both rings show the same five edges, with edges 1–2, 2–3 and 6–7 missing, plus six
        // connectors. Connectors 2–10 and 6–14 are hidden.
        case 40:
        if (showItem != null)
        {
          showItem.AddLine(points[0], points[1]);
          showItem.AddLine(points[3], points[4]);
          showItem.AddLine(points[4], points[5]);
          showItem.AddLine(points[5], points[6]);
          showItem.AddLine(points[7], points[0]);
          showItem.AddLine(points[8], points[9]);
          showItem.AddLine(points[11], points[12]);
          showItem.AddLine(points[12], points[13]);
          showItem.AddLine(points[13], points[14]);
          showItem.AddLine(points[15], points[8]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[4], points[12]);
          showItem.AddLine(points[5], points[13]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[2], points[10]);
          hideItem.AddLine(points[6], points[14]);
        }
        break;

        // Cases 41 and 42 mirror each other; each hides the other ring's edges at 1–2, 2–3 and 6–7
        // positions plus connectors 2–10 and 6–14.
        case 41:
        if (showItem != null)
        {
          for (i = 0; i < 8; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 7 ? 0 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[8], points[9]);
          showItem.AddLine(points[11], points[12]);
          showItem.AddLine(points[12], points[13]);
          showItem.AddLine(points[13], points[14]);
          showItem.AddLine(points[15], points[8]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[4], points[12]);
          showItem.AddLine(points[5], points[13]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[9], points[10]);
          hideItem.AddLine(points[10], points[11]);
          hideItem.AddLine(points[14], points[15]);
          hideItem.AddLine(points[2], points[10]);
          hideItem.AddLine(points[6], points[14]);
        }
        break;

        // Mirror of case 41. It is the last case label, so any larger direction value falls
        // through the switch with no lines added.
        case 42:
        if (showItem != null)
        {
          for (i = 8; i < 16; i ++)
          {
            p0 = points[i];
            p1 = points[(i == 15 ? 8 : i + 1)];

            showItem.AddLine(p0, p1);
          }

          showItem.AddLine(points[0], points[1]);
          showItem.AddLine(points[3], points[4]);
          showItem.AddLine(points[4], points[5]);
          showItem.AddLine(points[5], points[6]);
          showItem.AddLine(points[7], points[0]);
          showItem.AddLine(points[0], points[8]);
          showItem.AddLine(points[1], points[9]);
          showItem.AddLine(points[3], points[11]);
          showItem.AddLine(points[4], points[12]);
          showItem.AddLine(points[5], points[13]);
          showItem.AddLine(points[7], points[15]);
        }

        if (hideItem != null)
        {
          hideItem.AddLine(points[1], points[2]);
          hideItem.AddLine(points[2], points[3]);
          hideItem.AddLine(points[6], points[7]);
          hideItem.AddLine(points[2], points[10]);
          hideItem.AddLine(points[6], points[14]);
        }
        break;
      }
    }
  }
}
