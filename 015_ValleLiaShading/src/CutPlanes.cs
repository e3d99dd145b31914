/*
 * Keeps an ordered list of cut planes, each a point and a normal, with the operations that edit,
 * save, load and apply them. A plane's position in the list is its bit in the integer flags built
 * by GetCutPlaneFlag and read by IsClipPoint, so adding, removing or reordering planes changes
 * what stored flags mean. BCFSynthesize merges another set using GetNearPlane as its match test.
 */
using System;
using static System.Math;
using System.Linq;
using System.Collections.Generic;
namespace ValleLia.Shading
{
  using Drawing;
  using ValleLia.Tools;
  using ValleLia.Math;
  public class CutPlanes
  {
    private List<CutPlane> items;

    public CutPlanes() { items = new List<CutPlane>(); }

    public int Count { get { return items.Count; } }
    public CutPlane this[int index] { get { return items[index]; } }

    public CutPlanes Clone()
    {
      CutPlanes clone = new CutPlanes();
      clone.Copy(this);
      return clone;
    }

    /// <summary>
    /// Clears first, so a null source leaves this set empty; each plane goes through CutPlane.Copy
    /// into a new CutPlane rather than sharing the source's object.
    /// </summary>
    public void Copy(CutPlanes cutPlanes)
    {
      items.Clear();
      if (cutPlanes == null) return;
      foreach (CutPlane cutPlane in cutPlanes.items)
      {
        CutPlane item = new CutPlane();
        item.Copy(cutPlane);
        items.Add(item);
      }
    }
    /// <summary>
    /// True only for the same count and pairwise equal planes in the same order.
    /// </summary>
    public bool Equals(CutPlanes cutPlanes)
    {
      if (Count != cutPlanes.Count) return false;
      for (int i = 0; i < items.Count; i++)
      {
        List<CutPlane> items = cutPlanes.items;
        if (!this.items[i].Equals(items[i]))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Writes the count under "CutPlaneCount" and each plane under the prefix "CutPlane0.",
    /// "CutPlane1." and so on, the layout SetCutPlaneSettings reads back.
    /// </summary>
    public ValleLia.Tools.SettingsProvider GetCutPlaneSettings()
    {
      ValleLia.Tools.SettingsProvider settings = new ValleLia.Tools.SettingsProvider();
      settings.set_Int32("CutPlaneCount", items.Count);
      int index = 0;
      foreach (CutPlane cutPlane in items)
      {
        cutPlane.Save(nameof(CutPlane) + index + ".", settings);
        index++;
      }
      return settings;
    }

    /// <summary>
    /// Replaces the current planes, and null settings leave the set empty; planes load in index
    /// order, so their flag bits keep their saved positions.
    /// </summary>
    public void SetCutPlaneSettings(ValleLia.Tools.SettingsProvider settings)
    {
      items.Clear();
      if (settings == null) return;
      int cutPlaneCount = settings.get_Int32("CutPlaneCount");
      for (int index = 0; index < cutPlaneCount; index++)
      {
        CutPlane cutPlane = new CutPlane();
        cutPlane.Load(nameof(CutPlane) + index + ".", settings);
        items.Add(cutPlane);
      }
    }

    public void Add(PointF point, PointF normal)
    {
      CutPlane cutPlane = new CutPlane();
      cutPlane.Point = point;
      cutPlane.Normal = normal;
      items.Add(cutPlane);
    }

    /// <summary>
    /// Removes only the first plane whose normal IsNear the given one; points are not compared.
    /// </summary>
    public void Remove(PointF normal)
    {
      for (int i = 0; i < items.Count; i++)
      {
        ref PointF item = ref items[i].Normal;
        if (normal.IsNear(item))
        {
          items.RemoveAt(i);
          break;
        }
      }
    }

    public void Remove(int index)
    {
      items.RemoveAt(index);
    }

    public void Clear()
    {
      items.Clear();
    }

    /// <summary>
    /// Existing planes matched by an added plane are kept unchanged, unmatched ones are removed,
    /// and unmatched added planes are appended once each. Example: existing [A, B] and added [A',
    /// C, C'], with A' near A and C' near C, give [A, C]. Returns true when anything was removed or
    /// appended.
    /// </summary>
    public bool BCFSynthesize(CutPlanes addCutPlanes)
    {
      Int32Collection targetClipIndices = new Int32Collection();
      CutPlanes noNearCutPlanes = new CutPlanes();
      for (int i = 0; i < addCutPlanes.Count; i++)
      {
        PointF point = addCutPlanes.items[i].Point;
        PointF normal = addCutPlanes.items[i].Normal;
        int index = GetNearPlane(point, normal);
        if (index >= 0)
        {
          if (!targetClipIndices.Contains(index))
            targetClipIndices.Add(index);
        }
        else
        {
          int near = noNearCutPlanes.GetNearPlane(point, normal);
          if (near < 0)
            noNearCutPlanes.Add(point, normal);
        }
      }
      bool changed = false;
      // Runs backwards so that removals do not shift the indices still to be checked, which were
      // recorded before any removal.
      for (int i = Count - 1; i >= 0; i--)
      { // targetClipIndicesに含まれない場合、削除
        if (!targetClipIndices.Contains(i))
        {
          items.RemoveAt(i);
          changed = true;
        }
      }
      for (int i = 0; i < noNearCutPlanes.Count; i++)
      {
        changed = true;
        CutPlane cutPlane = noNearCutPlanes.items[i];
        Add(cutPlane.Point, cutPlane.Normal);
      }
      return changed;
    }

    /// <summary>
    /// A plane matches when its normal IsNear the given normal and Plane.ContainsF accepts the
    /// point for it; returns the first match's index or -1.
    /// </summary>
    public int GetNearPlane(PointF point, PointF normal)
    {
      for (int i = 0; i < items.Count; i++)
      {
        CutPlane item = items[i];
        if (item.Normal.IsNear(normal) &&
          Plane.ContainsF(item.Point, item.Normal, point))
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Bit i is set when plane i answers true for this external and layer ID; three planes
    /// answering true, false, true give 5.
    /// </summary>
    public int GetCutPlaneFlag(uint externalID, uint layerID)
    {
      int flag = 0;
      int mask = 1;
      foreach (CutPlane cutPlane in items)
      {
        if (cutPlane[externalID, layerID])
          flag |= mask;
        // After 32 shifts the mask is 0, so planes from the 33rd on never set or test a bit.
        mask <<= 1;
      }
      return flag;
    }

    /// <summary>
    /// Only planes whose bit is set are tested; the first with positive Valvavan of its normal and
    /// the point's offset clips, and zero does not.
    /// </summary>
    public bool IsClipPoint(int cutPlaneFlag, PointF point)
    {
      int mask = 1;
      foreach (CutPlane cutPlane in items)
      {
        if ((mask & cutPlaneFlag) != 0)
        {
          PointF vector = point - cutPlane.Point;
          if (PointF.Valvavan(cutPlane.Normal, vector) > 0)
            return true;
        }
        mask <<= 1;
      }
      return false;
    }

    /// <summary>
    /// Planes apply in list order to the already moved point. With product p &gt; 0 the point moves
    /// back by normal * p: p = 5 and normal (0, 0, 1) take (1, 2, 5) to (1, 2, 0).
    /// </summary>
    public PointF ProjectPoint(PointF point)
    {
      float product;
      PointF vector, normal;
      foreach (CutPlane cutPlane in items)
      {
        vector = point - cutPlane.Point;
        product = PointF.Valvavan(cutPlane.Normal, vector);
        if (product > 0)
        {
          normal = cutPlane.Normal * product;
          point -= normal;
        }
      }
      return point;
    }

    public void Move(PointF point)
    {
      foreach (CutPlane cutPlane in items)
        cutPlane.Point += point;
    }

    /// <summary>
    /// Moves the plane along its normal line through basePoint to where the view ray crosses it;
    /// returns false, plane unchanged, when there is no crossing or it lies behind the viewer.
    /// </summary>
    public bool VerticalMove(int index, PointF basePoint,
      Point point, Point ray)
    {
      CutPlane cutPlane = items[index];
      Line line = default(Line);
      Point point2 = point + ray;
      PointF point4 = basePoint + cutPlane.Normal;
      Point point3 = point4;
      // 点ptと方向ベクトルvを元に線分Lを求める
      if (!Line.GetCrossPoint(basePoint, point3, point, point2, ref line))
        return false;
      // 交点と点ptとを結ぶベクトルaを求める
      Point vector = line.S - point;
      // vが指すのが視線の前方か視線の後方かをベクトルaと視線方向ベクトルvとの内積によって求める
      if (Point.Valvavan(ray, vector) < 0)
        return false;
      PointF vector2 = (PointF)line.S - basePoint;
      float product = PointF.Valvavan(cutPlane.Normal, vector2);
      PointF normal = cutPlane.Normal * product;
      PointF point1 = basePoint + normal;
      cutPlane.Point = point1;
      return true;
    }

    /// <summary>
    /// Returns false, plane unchanged, when the ray is near-parallel by Valvavan or the
    /// Plane.Project result lies behind the viewer.
    /// </summary>
    public bool ParallelMove(int index,
      Point point, Point ray)
    {
      CutPlane cutPlane = items[index];
      if (Calc.IsNearZero(Point.Valvavan(cutPlane.Normal, ray)))
        return false;
      Point normal = cutPlane.Normal;
      Point cross = Plane.Project(cutPlane.Point, normal, point, ray);
      // vが指すのが視線の前方か視線の後方かをベクトルaと視線方向ベクトルvとの内積によって求める
      if (Point.Valvavan(ray, cross - point) < 0)
        return false;
      PointF pointf = (PointF)cross;
      cutPlane.Point = pointf;
      return true;
    }

    public PointFArray GetInfiPointsCutPlanes()
    {
      PointFArray points = new PointFArray();
      foreach (CutPlane cutPlane in items)
      {
        if (!cutPlane.NotCutInfiPoints)
          points.Add(new PointF[] { cutPlane.Point, cutPlane.Normal });
      }
      return points;
    }
  }
}
