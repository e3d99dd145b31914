/*
 * Helper routines for the frame-drawing command: wall-corner trim geometry, point projection at a
 * wall end, rubber-band preview items, and finishing or discarding the beam, pillar, wall, floor,
 * ceiling, roof or footing being drawn. Each CheckParametersOf method validates its held entity,
 * then either flushes or cancels the pending updates, redraws the rubber, nulls the entity and
 * text fields, and clears selectPoint. Only the beam and wall versions can carry the last picked
 * point forward as the next base point, recording the old base point and entity ID in
 * keepBasePoints and keepIDs. The spuit handler toggles picking a reference element on and off.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Collections.Specialized;


namespace ValleLia.Commands.Architecture
{
 // フレーム作図クラス
 public partial class FrameCreate : Command
 {
  // 壁作図のトリム計算
  private bool GetWallTrimPoint(Point p0S, Point p0E, double thickness0, Point p1S, Point p1E, double thickness1, ref Point trimPoint)
  {
   // 壁0の中心線の方向ベクトル
   Point v0 = p0E - p0S;
   Point unit0 = v0.UnitVectorXY();

   // 壁1の中心線の方向ベクトル
   Point v1 = p1E - p1S;
   Point unit1 = v1.UnitVectorXY();

   // 平行なら処理しない
   if (unit0.IsParallelXY(unit1))
   {
    // Parallel walls have no single corner, so no trim point exists and trimPoint is left
    // unchanged.
    return false;
   }

   // 壁0の幅方向ベクトルを取得
   Point z = Point.ZVector;
   Point c = Point.Cross(unit0, z);
   // Crossing the in-plane direction with Z gives the horizontal perpendicular, so uc0 is the
   // wall's width direction.
   Point uc0 = c.UnitVectorXY();

   // 壁1の幅方向ベクトルを取得
   Point z2 = Point.ZVector;
   Point c2 = Point.Cross(unit1, z2);
   Point uc1 = c2.UnitVectorXY();

   // 壁0の幅方向が壁1の方向と平行でない場合
   if (!uc0.IsParallelXY(unit1))
   {
    // 壁の厚さが異なる場合は処理を終了
    if (!Calc.IsNearValue(thickness0, thickness1))
    {
     return false;
    }

    // 比較用の基準距離
    Point vy = Point.YVector;
    Point vx = Point.XVector;

    // 方向ベクトルの距離が基準より小さい場合は処理しない
    if (unit0.DistanceXY(unit1) < vx.DistanceXY(vy))
    {
     return false;
    }
   }

   // 幅方向が相手の壁の方向を向いていれば反転する
   if (Point.ComponentsOfVector(unit1, uc0) > 0.0)
   {
    uc0 = -uc0;
   }

   if (Point.ComponentsOfVector(unit0, uc1) > 0.0)
   {
    uc1 = -uc1;
   }

   // 壁0の幅の半分のベクトルを求める
   Point h = uc0 * thickness0 * 0.5;

   // 壁0のオフセットライン
   Point pE = p0E + h;
   Point pS = p0S + h;
   Line line0 = new Line(pS, pE);

   // 壁1の幅の半分のベクトルを求める
   h = uc1 * thickness1 * 0.5;

   // 壁1のオフセットライン
   Point pE2 = p1E + h;
   Point pS2 = p1S + h;
   Line line1 = new Line(pS2, pE2);

   // 交点を求める
   Point crossPoint = new Point();
   // The two offset lines are intersected in XY, and the intersection may lie on the extension of
   // either line.
   if (!line0.GetCrossPointXY(line1.S, line1.E, ref crossPoint))
   {
    return false;
   }

   // line0 と line1 の両方での始点側と終点側の延長線上にあるか
   // 判定して延長線上にあるときは処理しない
   if (IsTrimCrossPoint(line0, crossPoint) && IsTrimCrossPoint(line1, crossPoint))
   {
    trimPoint = crossPoint;
    return true;
   }

   return false;
  }

  // ラインの始点側と終点側の延長線上にないか調べる
  // 線上または線上から始点側から次の点の反対側にあれば true
  private bool IsTrimCrossPoint(Line line, Point crossPoint)
  {
   // 線上なら true
   if (line.IsOnLineXY(crossPoint))
   {
    // A point on the segment itself is accepted before the direction test.
    return true;
   }

   // ラインのベクトル
   Point v = line.Vector;

   // 交点の始点から見た方向
   Point u = (crossPoint - line.S).UnitVectorXY();

   // ラインの方向と逆向きなら true
   if (u.ComponentsOfVector(v) < 0.0)
   {
    return true;
   }

   return false;
  }

  // 壁端部での図形の射影を取得
  private Point GetProjectPoint(SelectedPoint movePoint, Point point)
  {
   // 一つ前の壁方向
   Point prevV = selectPoint[0].Point - selectPoint[1].Point;
   Point u = prevV.UnitVector();

   Point nMV = movePoint.Normal;
   Point c = Point.Cross(u, nMV);

   // 壁初め側
   Line l = new Line();
   // The helper line starts at the middle of the previous wall and runs one unit along the cross
   // product of the wall direction and movePoint's normal.
   Point mid = (selectPoint[0].Point + selectPoint[1].Point) / 2;
   l.S = mid;
   Point mul = c * 1;
   Point e = l.S + mul;
   l.E = e;

   // point is projected onto that line, so the result keeps only its offset along that direction
   // measured from the wall midpoint.
   Point p = l.Project(point);

   return p;
  }

  // 作図ラバーに作図点を追加する
  private void AddRubberPoint(SelectedPoint sp, Point p)
  {
   // 点
   Primitives.Point point = new Primitives.Point();
   point.PenColor = 7;
   point.PenPattern = 1;
   point.PenWidth = 1;
   point.Type = PointMark.Type.おおきい破線バツ;

   // In a viewport the preview must be in paper coordinates; without one p is used as it is.
   if (sp.Viewport != null)
   {
    point.Location = sp.Viewport.PointToPaper(p);
   }
   else
   {
    point.Location = p;
   }

   // Items in rubberItem are preview graphics only; they are cleared and redrawn through
   // SetRedrawRubber.
   this.rubberItem.Add(point);
  }

  // 作図ラバーに線を追加する
  private void AddRubberLine(SelectedPoint sp, Point p1, Point p2)
  {
   Primitives.Line line = new Primitives.Line();

   line.PenColor = 7;
   // Pattern 2 draws the preview line with a different pattern from the marker points, which use
   // pattern 1.
   line.PenPattern = 2;
   line.PenWidth = 1;

   if (sp.Viewport != null)
   {
    line.Shape.S = sp.Viewport.PointToPaper(p1);
    line.Shape.E = sp.Viewport.PointToPaper(p2);
   }
   else
   {
    line.Shape.S = p1;
    line.Shape.E = p2;
   }

   this.rubberItem.Add(line);
  }

  // 梁の作図確定処理
  private void CheckParametersOfBeam()
  {
   bool parametersValid = false;

   StringCollection strings = new StringCollection();
   // CheckParameters fills strings with the messages shown to the user when the beam cannot be
   // drawn.
   parametersValid = this.entityBeam.CheckParameters(strings);

   if (parametersValid)
   {
    // 更新を確定する
    this.FlushUpdateEntities();
   }
   else
   {
    // 作図不可の表示
    Message.Error(strings);

    // 未確定の編集中要素を削除して編集を終了する
    this.CancelUpdateEntities();
   }

   // 連続入力
   if (!this.IsContinuouslyEdgeMode() && !this.IsContinuouslyEdgeSizeMode())
   {
    // 基準点をクリア
    this.selectPoint.SetBasePoint();
   }
   else
   {
    // After a failed check in continuous mode the base point is left as it was, so the user can
    // retry from the same point.
    if (parametersValid)
    {
     // 基準点
     Point basePoint = this.selectPoint.GetBasePoint();
     this.keepBasePoints.Add(basePoint);

     // 要素ID
     this.keepIDs.Add(this.entityBeam.ID);

     // 終点
     int index = this.selectPoint.Count - 1;
     Point p = this.selectPoint[index].Point;
     this.selectPoint.SetBasePoint(p);
    }
   }

   // 編集中要素を削除する
   this.SetRedrawRubber();

   // 保持ポインタをクリア
   this.entityBeam = null;
   // Nulling these fields after the flush or cancel means the next click starts a new entity.
   this.entityText = null;

   // 作図点列をクリア
   this.selectPoint.Clear();
  }

  // 柱の作図確定処理
  private void CheckParametersOfPillar()
  {
   StringCollection strings = new StringCollection();
   bool parametersValid = this.entityPillar.CheckParameters(strings);

   if (parametersValid)
   {
    // 更新を確定する
    this.FlushUpdateEntities();
   }
   else
   {
    // 作図不可の表示
    Message.Error(strings);

    // 未確定の編集中要素を削除して編集を終了する
    this.CancelUpdateEntities();
   }

   // 編集中要素を削除する
   this.SetRedrawRubber();

   // 保持ポインタをクリア
   this.entityPillar = null;
   this.entityText = null;

   // 作図点列をクリア
   this.selectPoint.Clear();

   // 基準点をクリア
   this.selectPoint.SetBasePoint();
  }

  // 壁の作図確定処理
  private void CheckParametersOfWall()
  {
   bool parametersValid = false;

   StringCollection strings = new StringCollection();
   parametersValid = this.entityWall.CheckParameters(strings);

   if (parametersValid)
   {
    // 更新を確定する
    this.FlushUpdateEntities();
   }
   else
   {
    // 作図不可の表示
    Message.Error(strings);

    // 未確定の編集中要素を削除して編集を終了する
    this.CancelUpdateEntities();
   }

   // 連続入力
   if (this.IsContinuouslyEdgeMode())
   {
    if (parametersValid)
    {
     // 基準点
     Point basePoint = this.selectPoint.GetBasePoint();
     this.keepBasePoints.Add(basePoint);

     // 要素ID
     this.keepIDs.Add(this.entityWall.ID);

     // 終点
     int index = this.selectPoint.Count - 1;
     Point p = this.selectPoint[index].Point;
     this.selectPoint.SetBasePoint(p);
    }
   }
   else
   {
    this.selectPoint.SetBasePoint();
   }

   // 編集中要素を削除する
   this.SetRedrawRubber();

   // 保持ポインタをクリア
   this.entityWall = null;
   this.entityText = null;

   // 作図点列をクリア
   this.selectPoint.Clear();
  }

  // 床の作図確定処理
  private void CheckParametersOfFloor()
  {
   StringCollection strings = new StringCollection();
   bool parametersValid = this.entityFloor.CheckParameters(strings);

   if (parametersValid)
   {
    // 更新を確定する
    this.FlushUpdateEntities();
   }
   else
   {
    // 作図不可の表示
    Message.Error(strings);

    // 未確定の編集中要素を削除して編集を終了する
    this.CancelUpdateEntities();
   }

   // 編集中要素を削除する
   this.SetRedrawRubber();

   // 保持ポインタをクリア
   this.entityFloor = null;
   this.entityText = null;

   // 作図点列をクリア
   this.selectPoint.Clear();

   // 基準点をクリア
   this.selectPoint.SetBasePoint();
  }

  // 天井の作図確定処理
  private void CheckParametersOfCeiling()
  {
   StringCollection strings = new StringCollection();
   bool parametersValid = this.entityCeiling.CheckParameters(strings);

   if (parametersValid)
   {
    // 更新を確定する
    this.FlushUpdateEntities();
   }
   else
   {
    // 作図不可の表示
    Message.Error(strings);

    // 未確定の編集中要素を削除して編集を終了する
    this.CancelUpdateEntities();
   }

   // 編集中要素を削除する
   this.SetRedrawRubber();

   // 保持ポインタをクリア
   this.entityCeiling = null;
   this.entityText = null;

   // 作図点列をクリア
   this.selectPoint.Clear();

   // 基準点をクリア
   this.selectPoint.SetBasePoint();
  }

  // 屋根の作図確定処理
  private void CheckParametersOfRoof()
  {
   StringCollection strings = new StringCollection();
   bool parametersValid = this.entityRoof.CheckParameters(strings);

   if (parametersValid)
   {
    // 更新を確定する
    this.FlushUpdateEntities();
   }
   else
   {
    // 作図不可の表示
    Message.Error(strings);

    // 未確定の編集中要素を削除して編集を終了する
    this.CancelUpdateEntities();
   }

   // 編集中要素を削除する
   this.SetRedrawRubber();

   // 保持ポインタをクリア
   this.entityRoof = null;
   this.entityText = null;

   // 作図点列をクリア
   this.selectPoint.Clear();

   // 基準点をクリア
   this.selectPoint.SetBasePoint();
  }

  // 基礎の作図確定処理
  private void CheckParametersOfFooting()
  {
   StringCollection strings = new StringCollection();
   bool parametersValid = this.entityFooting.CheckParameters(strings);

   if (parametersValid)
   {
    // 更新を確定する
    this.FlushUpdateEntities();
   }
   else
   {
    // 作図不可の表示
    Message.Error(strings);

    // 未確定の編集中要素を削除して編集を終了する
    this.CancelUpdateEntities();
   }

   // 編集中要素を削除する
   this.SetRedrawRubber();

   // 保持ポインタをクリア
   this.entityFooting = null;
   this.entityText = null;

   // 作図点列をクリア
   this.selectPoint.Clear();

   // 基準点をクリア
   this.selectPoint.SetBasePoint();
  }

  // 作図中の要素を削除する
  private void SetEntityNullptr()
  {
   // Only the entity matching the current frameStyle is cancelled; fields for other styles are not
   // touched, and a style not listed here cancels nothing.
   switch (this.frameStyle)
   {
    case FrameCreateStyles.BeamNormal:
    case FrameCreateStyles.BeamArcType:
    case FrameCreateStyles.BeamHType:
     if (this.entityBeam != null)
     {
      // Cancelling removes the unconfirmed entity before the field is nulled, and the redraw then
      // drops its preview.
      this.CancelUpdateEntities();
      this.entityBeam = null;
      this.SetRedrawRubber();
     }
     break;

    case FrameCreateStyles.PillarCube:
    case FrameCreateStyles.PillarCylinder:
    case FrameCreateStyles.PillarHType:
    case FrameCreateStyles.PillarOType:
     if (this.entityPillar != null)
     {
      this.CancelUpdateEntities();
      this.entityPillar = null;
      this.SetRedrawRubber();
     }
     break;

    case FrameCreateStyles.WallNormal:
    case FrameCreateStyles.WallArcType:
     if (this.entityWall != null)
     {
      this.CancelUpdateEntities();
      this.entityWall = null;
      this.SetRedrawRubber();
     }
     break;

    case FrameCreateStyles.Floor:
     if (this.entityFloor != null)
     {
      this.CancelUpdateEntities();
      this.entityFloor = null;
      this.SetRedrawRubber();
     }
     break;

    case FrameCreateStyles.Ceiling:
     if (this.entityCeiling != null)
     {
      this.CancelUpdateEntities();
      this.entityCeiling = null;
      this.SetRedrawRubber();
     }
     break;

    case FrameCreateStyles.Roof:
     if (this.entityRoof != null)
     {
      this.CancelUpdateEntities();
      this.entityRoof = null;
      this.SetRedrawRubber();
     }
     break;

    case FrameCreateStyles.FootingCube:
    case FrameCreateStyles.FootingCubeLean:
    case FrameCreateStyles.FootingHType:
     if (this.entityFooting != null)
     {
      this.CancelUpdateEntities();
      this.entityFooting = null;
      this.SetRedrawRubber();
     }
     break;
   }

   // The text entity is cleared for every style, even when nothing was cancelled.
   this.entityText = null;
  }

  // スポイトボタンのクリック処理を行なう
  private void OnDesignSpuitClicked(object sender, EventArgs e)
  {
   // The key tells this spuit apart from others, so a click cancels only a spuit that this button
   // started.
   string spuitKey = "FrameCreate.Design";

   if ((this.IsSpuiting()) && (spuitKey == this.GetSpuitKey()))
   {
    // A second click on the same button ends picking, unchecks the button and resets the saved
    // ribbon index to -1.
    this.CancelSpuit();
    this.panelDisplay.SpuitButtonChecked = false;
    this.startedRibbonSelectedIndex = -1;
   }
   else
   {
    // If another spuit is running, or none is, a new one starts under this key.
    this.StartSpuit(spuitKey, "Choose an element to refer to", "Dropper");
    this.panelDisplay.SpuitButtonChecked = true;
    // The ribbon tab active when picking began is recorded here.
    this.startedRibbonSelectedIndex = MainForm.RibbonSelectedIndex;
   }
  }
 }
}
