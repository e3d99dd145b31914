/*
 * Wraps one polyline primitive, an ordered list of 3D points plus pen, hatch and paint settings,
 * as a drawing-database entity, and routes every property, edit and output through it. Setters and
 * editing methods call Backup before they change the primitive, and most skip both steps when the
 * value would not change. Geometric edits (move, rotate, scale, reverse, stretch, point
 * modification) act on the primitive's point array. A string parameter interface maps names such
 * as StartPoint, EndPoint, PassPoint with an index and OnLine with an index and a ratio onto these
 * values. The measure-link, range-delete and merge helpers use that interface to re-point linked
 * items when indices shift. Drawing, hidden-line, shading, search-point and tracker output are all
 * built from the same primitive.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
  /// <summary>
  /// ポリラインを扱えるようにするための派生クラス
  /// </summary>
  [Serializable]
  public class Polyline
  : CommonEntity
  , IMove
  , IRotate
  , IScale
  , IReverse
  , ICreatePrimitiveList
  , IMeasure
  , IModifyPoint
  , IDeleteRange
  , IPrimitiveHL_Flags
  , IShadingAlphaType
  , IStretch
  {
    /// <summary>
    /// Holds the geometry and drawing attributes. It is created in the constructor and then filled
    /// in place by Add, Copy and Read.
    /// </summary>
    private ValleLia.Primitives.Polyline primitive;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Polyline()
    : base()
    {
      // Starts as an empty primitive. Points arrive later through Add, InsertPoint, Copy or Read.
      primitive = new ValleLia.Primitives.Polyline();
    }

    /// <summary>
    /// 用紙モデルで描画する
    /// </summary>
    public bool PaperModel
    {
      // Paper mode is simply the inverse of the base class's IsModel flag. The setter below
      // converts the coordinates whenever the flag flips.
      get { return ! this.IsModel; }
      set
      {
        // When the mode does not change, nothing is backed up and no point is converted.
        if(PaperModel != value)
        {
          // The backup is taken before any point is rewritten, so it holds the coordinates of the
          // old space.
          this.Backup();
          if(value == true)
          {
            // Model to paper: each point goes through the drawing surface's matrix, then its
            // scale, then its offset. The offset is added last, in scaled space. With an identity
            // matrix, scale 2 and offset (5,5), the point (10,0) becomes (25,5).
            IDrawingSurface ds =
            this.OwnerDrawingSurface;
            if(ds != null)
            {
              int i;
              int count = this.primitive.Points.Count;
              for(i = 0; i < count; i++)
              {
                this.primitive.Points[i] *=
                ds.TransformMatrix;

                this.primitive.Points[i] *=
                ds.TransformScale;

                this.primitive.Points[i] +=
                ds.TransformOffset;
              }
            }
            // LayoutID moves to the current layout even when there is no drawing surface. In that
            // case the points keep their model coordinates.
            this.LayoutID = this.CurrentLayoutID;
          }
          else
          {
            // Paper to model reverses the steps in the opposite order, using the current viewport:
            // subtract its offset, apply its reverse matrix, then divide by its scale. With offset
            // (5,5), identity and scale 2, the point (25,5) returns to (10,0). Without a current
            // viewport, the points, LayoutID and ViewportName are all left unchanged.
            Viewport currentViewport =
            this.CurrentViewport;
            if(currentViewport != null)
            {
              int i;
              int count = this.primitive.Points.Count;
              for(i = 0; i < count; i++)
              {
                this.primitive.Points[i] +=
                - currentViewport.TransformOffset;

                this.primitive.Points[i] *=
                currentViewport.TransformReverseMatrix;

                this.primitive.Points[i] *=
                1.0 / currentViewport.Scale;
              }
              // LayoutID 0 together with the viewport name records which viewport's model space
              // the points now belong to.
              this.LayoutID = 0;
              this.ViewportName = currentViewport.Name;
            }
          }
        }
      }
    }
    /// <summary>
    /// ペン色（プリミティブプロパティへのインターフェース）
    /// </summary>
    public override short PenColor
    {
      get { return this.primitive.PenColor; }
      set
      {
        // The simple setters below follow the same pattern: compare with the primitive, call
        // Backup only on a real change, then write.
        if(this.primitive.PenColor != value)
        {
          this.Backup();
          this.primitive.PenColor = value;
        }
      }
    }
    /// <summary>
    /// ペン幅（プリミティブプロパティへのインターフェース）
    /// </summary>
    public override short PenWidth
    {
      get { return this.primitive.PenWidth; }
      set
      {
        if(this.primitive.PenWidth != value)
        {
          this.Backup();
          this.primitive.PenWidth = value;
        }
      }
    }
    /// <summary>
    /// ペンパターン（プリミティブプロパティへのインターフェース）
    /// </summary>
    public override short PenPattern
    {
      get { return this.primitive.PenPattern; }
      set
      {
        if(this.primitive.PenPattern != value)
        {
          this.Backup();
          this.primitive.PenPattern = value;
        }
      }
    }
    /// <summary>
    /// ハッチングスタイルID（プリミティブプロパティへのインターフェース）
    /// </summary>
    public override short HatchStyle
    {
      get { return this.primitive.HatchStyle; }
      set
      {
        if(this.primitive.HatchStyle != value)
        {
          this.Backup();
          // Choosing a style also resets the pitch to that style's default from
          // Application.HatchStyles, so any custom pitch is dropped.
          this.primitive.HatchStyle = value;
          this.primitive.HatchPitch = 
          Application.HatchStyles.GetHatchPitch(value);
          // Keeps this entity reachable until after the primitive calls above. The same call
          // closes most members in this class.
          GC.KeepAlive(this);
        }
      }
    }
    /// <summary>
    /// ハッチングスタイル種別（プリミティブプロパティへのインターフェース）
    /// </summary>
    public override short HatchStyleType
    {
      get
      {
        // The type is not stored. It is derived from the current style ID each time it is read.
        short result = 
        Application.HatchStyles.GetHatchStyleType(
        this.primitive.HatchStyle);
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        // Setting a type picks the nearest style ID for that type at the current effective pitch.
        // That pitch comes from the HatchPitch getter, so it already falls back to the default
        // when unset.
        short newStyle =
        Application.HatchStyles.GetNearID(
        value, this.HatchPitch);
        if(this.primitive.HatchStyle != newStyle)
        {
          this.Backup();
          this.primitive.HatchStyle = newStyle;
          var prim = this.primitive;
          var style = prim.HatchStyle;
          // If the new style is a real one (ID above 0) and the stored pitch is still unset (below
          // 0.1), the default pitch is stored so the stored and reported pitch agree. Style 0
          // leaves the pitch alone.
          if(style > 0 && prim.HatchPitch < 0.1f)
          {
            this.primitive.HatchPitch =
            Application.HatchStyles.GetHatchPitch(style);
          }
          GC.KeepAlive(this);
        }
      }
    }
    /// <summary>
    /// ハッチングピッチ（プリミティブプロパティへのインターフェース）
    /// </summary>
    public override float HatchPitch
    {
      get
      {
        float result = 
        this.primitive.HatchPitch;
        // A stored pitch below 0.1 counts as unset, and the current style's default pitch is
        // reported instead. For example, a stored 0 is reported as GetHatchPitch of the style ID.
        if(result < 0.1f)
        {
          var item = this.primitive;
          var style = item.HatchStyle;
          result =
          Application.HatchStyles.GetHatchPitch(style);
        }
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        // Values below 0.1 are ignored, because the getter would treat them as unset anyway.
        if(this.primitive.HatchPitch != value &&
        value >= 0.1f)
        {
          this.Backup();
          this.primitive.HatchPitch = value;
          // After a new pitch is stored, the style is re-chosen as the nearest ID for the current
          // type (read from the old style) and the new pitch.
          this.primitive.HatchStyle =
          Application.HatchStyles.GetNearID(
          this.HatchStyleType, this.HatchPitch);
          GC.KeepAlive(this);
        }
      }
    }
    /// <summary>
    /// ハッチングペン幅（プリミティブプロパティへのインターフェース）
    /// </summary>
    public override short HatchWidth
    {
      get
      {
        short code = 
        this.primitive.HatchWidth;
        // A stored 0 is reported as 1, and the setter refuses 0, so this property never reads as
        // 0.
        return code != 0 ? code : (short)1;
      }
      set
      {
        // Zero is ignored without a backup.
        if(this.primitive.HatchWidth != value &&
        value != 0)
        {
          this.Backup();
          this.primitive.HatchWidth = value;
        }
      }
    }
    /// <summary>
    /// 描画種別（プリミティブプロパティへのインターフェース）
    /// </summary>
    public override ValleLia.Drawing.PaintFlags Paint
    {
      get
      {
        ValleLia.Drawing.PaintFlags baseResult =
        this.primitive.Paint;
        GC.KeepAlive(this);
        return baseResult;
      }
      set
      {
        // An unchanged value returns early, without a backup.
        if(this.primitive.Paint == value)
        {
          GC.KeepAlive(this);
          return;
        }
        this.Backup();
        this.primitive.Paint = value;
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// 常に塗りつぶす（プリミティブプロパティへのインターフェース）
    /// </summary>
    public override bool AlwaysPaint
    {
      get
      {
        bool result =
        this.primitive.AlwaysPaint;
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        if(this.primitive.AlwaysPaint == value)
        {
          GC.KeepAlive(this);
          return;
        }
        this.Backup();
        this.primitive.AlwaysPaint = value;
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// 計算色（プリミティブプロパティへのインターフェース）
    /// </summary>
    public override uint CGColor
    {
      get { return this.primitive.CGColor; }
      set
      {
        if(this.primitive.CGColor != value)
        {
          this.Backup();
          this.primitive.CGColor = value;
        }
      }
    }
    /// <summary>
    /// 基準平面座標使用状態プロパティ
    /// </summary>
    public override bool UsedBaseFloor
    {
      // Only model-space polylines report use of the base floor plane.
      get { return this.IsModel; }
    }
    /// <summary>
    /// 閉じた線分パス図形の設定プロパティ
    /// </summary>
    public bool Closed
    {
      get { return this.primitive.Closed; }
      set
      {
        if(this.primitive.Closed != value)
        {
          this.Backup();
          this.primitive.Closed = value;
        }
      }
    }
    /// <summary>
    /// ポリラインの通過点数プロパティ
    /// </summary>
    public int Count
    {
      // Counts pass points, not segments. An open polyline has Count-1 edges and a closed one has
      // Count.
      get
      {
        int result =
        this.primitive.Points.Count;
        GC.KeepAlive(this);
        return result;
      }
    }
    /// <summary>
    /// 平面であることを示すプロパティ
    /// </summary>
    public bool Flat
    {
      get
      {
        // True when IsCoplanar reports all points on one plane.
        bool flat =
        this.primitive.Points.IsCoplanar();
        GC.KeepAlive(this);
        return flat;
      }
    }
    /// <summary>
    /// ポリラインの長さプロパティ
    /// </summary>
    public double Length
    {
      get
      {
        double result =
        this.primitive.Length;
        GC.KeepAlive(this);
        return result;
      }
    }
    /// <summary>
    /// 通過点配列プロパティ
    /// </summary>
    public PointArray Points
    {
      get
      {
        // Returns the primitive's point array as it is. The editing methods below are the ones
        // that call Backup; this getter does not.
        PointArray result =
        this.primitive.Points;
        GC.KeepAlive(this);
        return result;
      }
    }
    /// <summary>
    /// 図形の面積のプロパティ
    /// </summary>
    public double Area
    {
      get
      {
        // Area exists only for a closed outline of at least three points. Every other case reports
        // 0.
        if(this.Closed &&
        this.primitive.Points.Count >= 3)
        {
          // IsCoplanar fills plane with the vector that, together with a perpendicular from
          // Vertical, builds a matrix taking the points into an XY frame. Non-coplanar outlines
          // fall through to 0.
          Math.Point plane = Math.Point.Empty;
          bool is_plane = false;
          if(this.primitive.Points.IsCoplanar(
          ref is_plane, ref plane))
          {
            // A copy with near-coincident XY points removed (as a loop) is used only for the
            // self-crossing test. An outline that crosses itself reports 0, and the area itself is
            // taken from the original points.
            PointArray pointArray =
            this.primitive.Points.Clone();
            pointArray.RemoveNearPointXY(true);
            if(pointArray.IsCrossAreaXY())
            {
              GC.KeepAlive(this);
              return 0.0;
            }
            // The outline is mapped into its own plane so that an XY area computation works for
            // tilted outlines too.
            Math.Point v = plane.Vertical();
            Matrix matrix =
            Matrix.ToPlane(plane, v);
            PointArray points = new PointArray();
            for(int i = 0;
            i < this.primitive.Points.Count;
            i++)
            {
              Math.Point point =
              this.primitive.Points[i];
              point *= matrix;
              points.Add(point);
            }
            // The XY area is divided by 1000 squared. A 2000 by 3000 rectangle therefore reports
            // 6.0.
            double result =
            points.AreaXY() / 
            (1000.0 * 1000.0);
            GC.KeepAlive(this);
            return result;
          }
        }
        GC.KeepAlive(this);
        return 0.0;
      }
    }
    #region Interface Parameters
    /// <summary>
    /// ポリラインの始点位置のプロパティ
    /// </summary>
    public Math.Point StartPoint
    {
      get
      {
        // An empty polyline reports Point.Empty as its start, and EndPoint does the same.
        if(this.primitive.Points.Count > 0)
        {
          Math.Point result =
          this.primitive.Points[0];
          GC.KeepAlive(this);
          return result;
        }
        Math.Point baseResult = Math.Point.Empty;
        GC.KeepAlive(this);
        return baseResult;
      }
      set
      {
        // On an empty polyline the setter does nothing. It never adds a point, and EndPoint's
        // setter behaves the same.
        if(this.primitive.Points.Count <= 0)
        {
          GC.KeepAlive(this);
          return;
        }
        if(this.primitive.Points[0] != value)
        {
          this.Backup();
          this.primitive.Points[0] = value;
        }
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// ポリラインの終点位置のプロパティ
    /// </summary>
    public Math.Point EndPoint
    {
      get
      {
        if(this.primitive.Points.Count > 0)
        {
          int end_index =
          this.primitive.Points.Count - 1;
          Math.Point result = 
          this.primitive.Points[end_index];
          GC.KeepAlive(this);
          return result;
        }
        Math.Point baseResult = Math.Point.Empty;
        GC.KeepAlive(this);
        return baseResult;
      }
      set
      {
        if(this.primitive.Points.Count < 1)
        {
          GC.KeepAlive(this);
          return;
        }
        int endIndex =
        this.primitive.Points.Count - 1;
        if(this.primitive.Points[endIndex] != value)
        {
          this.Backup();
          endIndex =
          this.primitive.Points.Count - 1;
          this.primitive.Points[endIndex] = value;
        }
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// 基準位置のプロパティ
    /// </summary>
    public override Math.Point BasePoint
    {
      get
      {
        // The base point is the primitive's center point. Setting it moves every point by the
        // difference: a center at (5,5) set to (15,5) shifts all points by (10,0).
        Math.Point result = this.primitive.CenterPoint;
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        if(this.BasePoint == value)
        {
          GC.KeepAlive(this);
          return;
        }
        this.Backup();
        Math.Point difference =
        value - this.BasePoint;
        this.primitive.Move(difference);
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// PassPoint点（始終点についての指定では、
    /// 次始終点）を取得・設定するプロパティ
    /// PassPoint点についての編集がインデクサに
    /// より行われても（PassPoint(0)のプロパティ
    /// エディタでの編集以外は）リンク図形の状態
    /// は変わらない
    /// </summary>
    public Math.Point get_PassPoint(int index)
    {
      Math.Point result;
      // Out-of-range rules: no points gives Point.Empty. An index at or past Count on an open
      // polyline gives the last point. A negative index, or one past the end on a closed polyline,
      // gives the first point. With four points, index 4 returns point 0 when closed and point 3
      // when open, and index -1 returns point 0 in both cases.
      if(index >= 0 &&
      index < this.primitive.Points.Count)
      {
        result = this.primitive.Points[index];
      }
      else if(this.primitive.Points.Count <= 0)
      {
        result = Math.Point.Empty;
      }
      else if(index >= 0 &&
      !this.primitive.Closed)
      {
        int end_index =
        this.primitive.Points.Count - 1;
        result =
        this.primitive.Points[end_index];
      }
      else
      {
        result = this.primitive.Points[0];
      }
      GC.KeepAlive(this);
      return result;
    }
    public void set_PassPoint(
    int index, Math.Point value)
    {
      // Out-of-range indices are ignored silently, with no backup and no point added.
      if(this.primitive.Points.Count > index &&
      index >= 0)
      {
        if(this.primitive.Points[index] != value)
        {
          this.Backup();
          this.primitive.Points[index] = value;
        }
      }
      GC.KeepAlive(this);
    }
    #endregion
    #region Interface PrmName
    /// <summary>
    /// OnLine（線分）上位置を取得・設定するプロパティ
    /// </summary>
    public Math.Point get_OnLinePoint(
    int index,
    double interpolater)
    {
      // Takes the edge through the indexer, including its zero-length fallback, and interpolates
      // linearly from S to E. On the edge (0,0)-(10,0), a ratio of 0.25 gives (2.5,0).
      Math.Line line = this[index];
      Math.Point result =
      line.Lerp(interpolater);
      GC.KeepAlive(this);
      return result;
    }
    #endregion
    /// <summary>
    /// EdgeLine（線分）を取得するプロパティ
    /// </summary>
    [IndexerName("EdgeLine")]
    public Math.Line this[int index]
    {
      get
      {
        Math.Line edgeLine = new Math.Line();
        // When GetLine finds no such edge, a zero-length line is returned at the point
        // get_PassPoint's rules would pick: Point.Empty when there are no points, the last point
        // for a non-negative index on an open polyline, and the first point otherwise.
        if(this.primitive.GetLine(
        index, ref edgeLine) == false)
        {
          if(this.primitive.Points.Count < 1)
          {
            edgeLine.S = Math.Point.Empty;
          }
          else if(index >= 0 &&
          !this.primitive.Closed)
          {
            int end_index =
            this.primitive.Points.Count - 1;
            Math.Point endPoint =
            this.primitive.Points[end_index];
            edgeLine.S = endPoint;
          }
          else
          {
            Math.Point startPoint =
            this.primitive.Points[0];
            edgeLine.S = startPoint;
          }
          edgeLine.E = edgeLine.S;
        }
        GC.KeepAlive(this);
        return edgeLine;
      }
    }
    #region Trackerのオーバーライド
    /// <summary>
    /// 選択された線上移動のトラッカーを作成
    /// </summary>
    private Tracker CreateMoveLineOfPolylineTracker(
    IDrawingSurface drawingSurface,
    int lineIndex)
    {
      // The tracker sits at the midpoint of the chosen edge.
      Math.Line edgeLine =
      this[lineIndex];
      Math.Point center =
      (edgeLine.S + edgeLine.E) / 2.0;
      // The edge direction is taken into surface space, normalised in XY and turned perpendicular,
      // then the perpendicular is taken back with the reverse matrix. The arrow therefore looks
      // perpendicular to the edge on screen.
      Math.Point xdir = edgeLine.Vector;
      if(drawingSurface != null)
      {
        Matrix transformMatrix =
        drawingSurface.TransformMatrix;
        xdir *= transformMatrix;
      }
      xdir = xdir.UnitVectorXY();
      Math.Point ydir = xdir.Vertical();
      if(drawingSurface != null)
      {
        Matrix transformReverseMatrix =
        drawingSurface.TransformReverseMatrix;
        ydir *= transformReverseMatrix;
      }
      // The command receives the edge index, the midpoint and the perpendicular as one
      // pipe-separated string, in that order.
      string trackerInfo =
      string.Format(
      "TrackerInfo|{0}|{1}|{2}", lineIndex,
      center, ydir);
      Tracker tracker =
      this.CreateBasicTracker(drawingSurface,
      center, "Cmd.General.MoveLine",
      trackerInfo);
      if(tracker == null)
      {
        return null;
      }
      tracker.ClientColorNo =
      SystemColorNo.Tracker;
      tracker.Type =
      TrackerType.Arrow;
      tracker.CursorName = "ModifyOnAxis";
      tracker.Mode = TrackerMode.Normal;
      return tracker;
    }
    /// <summary>
    /// 3D変換のトラッカーを作成
    /// </summary>
    private Tracker CreateConvertTo3DTracker(
    IDrawingSurface drawingSurface,
    Math.Point basePoint)
    {
      // A tracker is offered only for a closed, coplanar polyline in model space, and not when
      // IsCoplanar reports is_plane as true. Every other case returns null.
      Math.Point plane = Math.Point.Empty;
      if(!this.IsModel)
      {
        return null;
      }
      if(!this.Closed)
      {
        return null;
      }
      // IsCoplanar fills plane. Its surface-space copy c decides visibility and the arrow offset
      // below.
      bool is_plane = false;
      if(!this.Points.IsCoplanar(
      ref is_plane, ref plane))
      {
        GC.KeepAlive(this);
        return null;
      }
      if(is_plane)
      {
        return null;
      }
      // If the vector is near zero in XY after the surface transform, no tracker is created.
      Math.Point c = plane;
      if(drawingSurface != null)
      {
        Matrix transformMatrix =
        drawingSurface.TransformMatrix;
        c *= transformMatrix;
      }
      if(c.IsNearXY())
      {
        GC.KeepAlive(this);
        return null;
      }
      // When the Y of the transformed vector is clearly negative, both plane and c are reversed,
      // so the tracker info and the offset use the flipped direction.
      double z = c.Y;
      if(z < 0.0 &&
      !Calc.IsNearZero(z))
      {
        plane.Reverse();
        c.Reverse();
      }
      string trackerInfo =
      string.Format(
      "TrackerInfo|{0}|{1}", basePoint, plane);
      Tracker tracker =
      this.CreateBasicTracker(drawingSurface,
      basePoint, "Cmd.General.ConvertTo3D.Polyline",
      trackerInfo);
      if(tracker == null)
      {
        return null;
      }
      tracker.ClientColorNo =
      SystemColorNo.Tracker;
      tracker.Type =
      TrackerType.Arrow;
      tracker.CursorName = "Modify";
      tracker.Mode = TrackerMode.Param;
      // When c has no Z, the arrow is offset 24 units along c, rounded, with Y negated for Height.
      // For c = (0.5,0.5,0), the offset is Width 12 and Height -12.
      if(Calc.IsNearZero(c.Z))
      {
        Math.Point v = c * 24.0;
        v.Round(0);
        tracker.Offset.Width = (int)v.X;
        tracker.Offset.Height = (int)(- v.Y);
      }
      GC.KeepAlive(this);
      return tracker;
    }
    #endregion
    #region IMeasure メンバ
    /// <summary>
    /// MeasureLinkItemの差異を反映する
    /// 他図形からの寸法線でリンク関係のある図形に対して呼ばれる
    /// </summary>
    public virtual bool MeasureMove(
    MeasureArg arg)
    {
      // Applies a measure-link change by moving a run of pass points relative to a fixed base
      // point. Equal base and move names change nothing and return false.
      if(arg.BasePointName == arg.MovePointName)
      {
        GC.KeepAlive(this);
        return false;
      }
      this.Backup();
      // BasePointName is parsed as an index. EndPoint is forced to the last index. A non-negative
      // result selects the indexed branch, and otherwise the named cases further down are tried.
      int index0 =
      StringConvert.GetParameterParenthesisToInt(
      arg.BasePointName, 0);
      const string c0 = "EndPoint";
      if(arg.BasePointName == c0)
      {
        index0 = this.Count - 1;
      }
      if(index0 >= 0)
      {
        Math.Point basePoint =
        this.get_PassPoint(index0);
        int index;
        const string c1 = "EndPoint";
        index = StringConvert.GetParameterParenthesisToInt(
        arg.MovePointName, 0);
        if(arg.MovePointName == c1)
        {
          index = this.Count - 1;
        }
        if(index >= 0)
        {
          // The points strictly between the base and the moved index, plus the moved point itself,
          // are adjusted. With base 1 and move 4 that is points 2 to 4, and with base 4 and move 1
          // it is points 1 to 3. Equal indices return false.
          if(index0 < index)
          {
            this.DoMeasureMove(
            arg, basePoint,
            index0 + 1, index);
            return true;
          }
          if(index0 > index)
          {
            this.DoMeasureMove(
            arg, basePoint,
            index, index0 - 1);
            return true;
          }
          return false;
        }
        // Named move targets apply to all points before the base, all points after it, or every
        // point.
        const string c2 = "StartPoint";
        if(arg.MovePointName == c2)
        {
          this.DoMeasureMove(
          arg, basePoint, 0, index0 - 1);
          return true;
        }
        const string c3 = "EndPoint";
        if(arg.MovePointName == c3)
        {
          this.DoMeasureMove(
          arg, basePoint,
          index0 + 1, this.Count - 1);
          return true;
        }
        const string c4 = "BasePoint";
        if(arg.MovePointName == c4)
        {
          this.DoMeasureMove(
          arg, basePoint,
          0, this.Count - 1);
          return true;
        }
        return false;
      }
      // A StartPoint base keeps point 0 fixed and adjusts points 1 up to the move index. When the
      // move name has no usable index, that means up to the last point.
      const string c5 = "StartPoint";
      if(arg.BasePointName == c5)
      {
        index0 = StringConvert.GetParameterParenthesisToInt(
        arg.MovePointName, 0);
        if(index0 < 0)
        {
          index0 = this.Count - 1;
        }
        Math.Point startPoint =
        this.StartPoint;
        this.DoMeasureMove(arg,
        startPoint, 1, index0);
        return true;
      }
      // An EndPoint base keeps the last point fixed and adjusts from the parsed index (at least 0)
      // up to Count-2.
      const string c6 = "EndPoint";
      if(arg.BasePointName == c6)
      {
        index0 = StringConvert.GetParameterParenthesisToInt(
        arg.MovePointName, 0);
        int startCount =
        index0 >= 0 ? index0 : 0;
        index0 = startCount;
        Math.Point endPoint = this.EndPoint;
        this.DoMeasureMove(arg,
        endPoint, startCount, this.Count - 2);
        return true;
      }
      const string c7 = "BasePoint";
      // A BasePoint base scales the whole polyline about its center point.
      if(arg.BasePointName == c7)
      {
        Math.Point basePoint =
        this.BasePoint;
        this.DoMeasureMove(arg, basePoint,
        0, this.Count - 1);
        return true;
      }
      return false;
    }

    private void DoMeasureMove(
    MeasureArg arg,
    Math.Point basePoint,
    int startCount,
    int maxCount)
    {
      // Adjusts points startCount through maxCount inclusive. An empty range does nothing.
      double length;
      Math.Point point;
      int i = startCount;
      int maxIndex = maxCount + 1;
      if(startCount < maxIndex)
      {
        do
        {
          // Point i is first scaled about basePoint by AfterRate: P minus the unit vector times (1
          // - AfterRate) times |P - B| equals B + AfterRate·(P - B). With B = (0,0), P = (10,0)
          // and AfterRate 1.5, that point is (15,0).
          Math.Point p =
          this.get_PassPoint(i) - basePoint;
          length = p.Length();
          // A point that lies on the base point has no direction and is left unchanged.
          if(!Calc.IsNearZero(length))
          {
            length =
            (1.0 - arg.AfterRate) * length;
            p = this.get_PassPoint(i) - basePoint;
            point = p.UnitVector();
            point *= length;
            point = this.get_PassPoint(i) - point;
            // The scaled point is passed to Math.Line.Project together with the line from P toward
            // P + Vector, and the result becomes the new point i.
            p =
            this.get_PassPoint(i) + arg.Vector;
            Math.Point target =
            Math.Line.Project(
            this.get_PassPoint(i), p, point);
            this.set_PassPoint(i, target);
          }
        }
        while(++i < maxIndex);
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 重なった通過点がある場合は地点数を減らして、
    /// リンク情報を組み替える
    /// </summary>
    private void EntityReCreate()
    {
      // Removes consecutive near-coincident points one at a time and renames the linked parameters
      // so that every link keeps referring to the same physical point after the indices shift.
      int i;
      string lastPointParameter;
      string lastOnLinesParameter;
      int j;
      // i is not incremented here. Each pass removes one point and rescans, and the loop ends once
      // a scan finds no near pair.
      for(i = 0; i < this.Count - 1; )
      {
        bool found = false;
        int k = i;
        do
        {
          // Scans for the first pair k, k+1 whose points are near each other. Once found, i marks
          // the point that will be removed.
          if(!found)
          {
            j = k + 1;
            Math.Point point =
            this.get_PassPoint(j);
            Math.Point point0 =
            this.get_PassPoint(k);
            if(!point0.IsNear(point))
            {
              k = j;
              continue;
            }
            i = k;
            found = true;
          }
          // From the pair onward, each later point's name is passed to ChangeLinkedItem with the
          // name of the index before it. The first index is mapped to StartPoint and the last to
          // EndPoint. For A,B,B',C this maps PassPoint(2) to PassPoint(1), and EndPoint to
          // PassPoint(2).
          j = k + 1;
          lastPointParameter =
          PrmName.get_PassPoints(j);
          lastOnLinesParameter =
          PrmName.get_PassPoints(k);
          string lastParameter0 =
          PrmName.get_PassPoints(this.Count - 1);
          if(lastPointParameter == lastParameter0)
          {
            lastPointParameter = "EndPoint";
          }
          if(lastOnLinesParameter == PrmName.get_PassPoints(0))
          {
            lastOnLinesParameter = "StartPoint";
          }
          if(lastOnLinesParameter == PrmName.get_PassPoints(this.Count - 1))
          {
            lastOnLinesParameter = "EndPoint";
          }
          if(lastPointParameter != lastOnLinesParameter)
          {
            this.ChangeLinkedItem(
            lastPointParameter, lastOnLinesParameter);
          }
          k = j;
        }
        while(k < this.Count - 1);
        if(!found)
        {
          break;
        }
        // The second-to-last name is then mapped to EndPoint, because it becomes the last point
        // once point i is removed.
        lastPointParameter = "EndPoint";
        this.ChangeLinkedItem(
        PrmName.get_PassPoints(this.Count - 2),
        lastPointParameter);
        // For A,B,B',C, index 1 is removed and A,B',C remain.
        this.primitive.Points.RemoveAt(i);
      }
      GC.KeepAlive(this);
    }
    #endregion
    #region IDeleteRange メンバ
    /// <summary>
    /// 範囲削除後のリンク図形の整合性を保つ
    /// </summary>
    private void DeleteRangeChangeLinkedItem(
    List<Polyline> entities)
    {
      // After a range delete, re-targets every linked parameter of this entity onto whichever new
      // piece has a parameter at the same position. The first candidate within 0.0001 wins.
      List<uint> linkedItemIDList =
      new List<uint>();
      StringCollection parameters =
      new StringCollection();
      this.GetLinkedItemParameters(
      linkedItemIDList, parameters);
      int limit = linkedItemIDList.Count;
      for(int i = 0; i < limit; i++)
      {
        string prm = parameters[i];
        if(!string.IsNullOrEmpty(prm))
        {
          string prmValue = null;
          if(this.GetParameter(
          prm, ref prmValue))
          {
            Math.Point refPoint =
            Math.Point.Parse(prmValue);
            int entitiesCount =
            entities.Count;
            for(int k = 0;
            k < entitiesCount;
            k++)
            {
              Polyline pline =
              entities[k];
              StringCollection pprms =
              new StringCollection();
              // Candidate names are StartPoint, the interior pass points and EndPoint. Their
              // number follows this polyline's Count, not the piece's.
              pprms.Add("StartPoint");
              for(int l = 1; l < this.Count - 1; l++)
              {
                pprms.Add(
                PrmName.get_PassPoints(l));
              }
              pprms.Add("EndPoint");
              // For OnLine links, each edge of this polyline is compared with each parallel piece
              // edge that shares an endpoint within 0.0001, and two OnLine candidates are added
              // for that piece edge.
              if(StringConvert.GetParameterName(
              prm) == "OnLine")
              {
                int lineCount =
                this.Closed ? this.Count : this.Count - 1;
                for(int lineNo = 0; lineNo < lineCount; lineNo++)
                {
                  Math.Line line1 = this[lineNo];
                  int plineCount =
                  pline.Closed ? pline.Count : pline.Count - 1;
                  for(int l0 = 0; l0 < plineCount; l0++)
                  {
                    Math.Line item0 = pline[l0];
                    Math.Point vector1 = item0.Vector;
                    Math.Point v = line1.Vector;
                    if(v.IsParallel(vector1))
                    {
                      if(
                      line1.S.IsNear(item0.S, 0.0001) ||
                      line1.S.IsNear(item0.E, 0.0001) ||
                      line1.E.IsNear(item0.S, 0.0001) ||
                      line1.E.IsNear(item0.E, 0.0001))
                      {
                        // The candidates are the original ratio and its complement. Equal edge
                        // lengths keep them as they are.
                        double on1 =
                        StringConvert.GetParameterBracketToDouble(
                        prm, 0);
                        double on =
                        1.0 - on1;
                        if(!Calc.IsNearValue(
                        line1.Length(), item0.Length(),
                        0.0001))
                        {
                          // Lengths that differ are rescaled: an edge of 10 at ratio 0.3 is 3
                          // units along. On a piece edge of 8, on1 = 3/8 = 0.375 and on = (3 - (10
                          // - 8)) / 8 = 0.125.
                          double k2 =
                          line1.Length() * on1;
                          on1 =
                          k2 / item0.Length();
                          double n =
                          k2 -
                          (line1.Length() -
                          item0.Length());
                          on = n / item0.Length();
                        }
                        string onLinesP =
                        PrmName.get_OnLines(l0) +
                        "[" + on1 + "]";
                        pprms.Add(onLinesP);
                        string onLinesP0 =
                        PrmName.get_OnLines(l0) +
                        "[" + on + "]";
                        pprms.Add(onLinesP0);
                      }
                    }
                  }
                }
              }
              // The first candidate whose point lies within 0.0001 of the original link point
              // becomes the new link target, and the search stops there.
              foreach(string prmName1 in pprms)
              {
                if(!pline.GetParameter(
                prmName1, ref prmValue))
                {
                  continue;
                }
                Math.Point point =
                Math.Point.Parse(prmValue);
                if(refPoint.IsNear(point, 0.0001))
                {
                  this.ChangeLinkedItem(
                  prm, pline.ID, prmName1);
                  break;
                }
              }
            }
          }
        }
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 指定範囲でポリラインを分割する
    /// </summary>
    private bool DeleteRangeCutEntity(
    Math.Rectangle range,
    bool inside)
    {
      // Splits the polyline where it crosses the range and builds new open polylines from the
      // pieces on the kept side. Returns false unless both the bounding box and the path straddle
      // the range.
      Box boundingBox =
      this.GetBoundingBox();
      Math.Rectangle.ContainsRes contains0 =
      range.Contains3D(boundingBox);
      PointArray pts =
      this.Points.Clone();
      // A closed path repeats its first point at the end so that the closing edge is split as
      // well.
      if(this.Closed)
      {
        Math.Point firstPoint = pts[0];
        pts.Add(firstPoint);
      }
      // Intersect3D fills crosses with the path, including its intersections with the range.
      // Consecutive pairs of crosses are then treated as sub-segments.
      if(contains0 ==
      Math.Rectangle.ContainsRes.Straddle)
      {
        PointArray crosses =
        new PointArray();
        Math.Rectangle.ContainsRes contains =
        range.Intersect3D(pts, crosses);
        if(contains ==
        Math.Rectangle.ContainsRes.Straddle)
        {
          List<Polyline> newLines =
          new List<Polyline>();
          Polyline newLine = null;
          // Each sub-segment is classified by its midpoint, projected onto the range plane in the
          // range's own XY frame.
          for(int point_Index = 1;
          point_Index < crosses.Count;
          point_Index++)
          {
            Math.Point csPoint0 =
            crosses[point_Index - 1];
            Math.Point csPoint =
            crosses[point_Index];
            Matrix matrix =
            Matrix.ToPlane(
            range.Normal, range.Vector);
            // The midpoint is inside when it lies strictly between the transformed edge 2 and edge
            // 0 corners in both X and Y.
            Math.Point middle =
            (csPoint0 + csPoint) * 0.5;
            Math.Point planePt =
            Plane.Project(range.Center,
            range.Normal, middle) * matrix;
            Math.Point m1 =
            range.get_Edge(0) * matrix;
            Math.Point m2 =
            range.get_Edge(2) * matrix;
            // A sub-segment is kept when that inside test equals !inside. With inside set to true,
            // only the pieces outside the range survive.
            bool cutInside = ! inside;
            if((m1.X > planePt.X &&
            m1.Y > planePt.Y &&
            m2.X < planePt.X &&
            m2.Y < planePt.Y) ==
            cutInside)
            {
              // A new piece starts whenever the sub-segment does not continue the current piece.
              // Each piece copies this entity's attributes but is open and starts with no points.
              if(newLine == null ||
              newLine.Count == 0 ||
              newLine.Points[newLine.Count - 1] !=
              csPoint0)
              {
                newLine =
                this.CreateEntity(
                typeof(Polyline))
                as Polyline;
                newLine.Copy(this);
                newLine.Points.Clear();
                newLine.Closed = false;
                newLine.Add(csPoint0);
                newLines.Add(newLine);
              }
              int j = newLine.Count - 1;
              if(newLine.Points[j] != csPoint)
              {
                newLine.Points.Add(csPoint);
              }
            }
          }
          // Links are moved onto the new pieces before returning.
          this.DeleteRangeChangeLinkedItem(
          newLines);
          return true;
        }
      }
      return false;
    }
    #endregion
    #region IModify メンバ
    /// <summary>
    /// 全通過点をクリアにするメソッド
    /// </summary>
    public void ClearPoints()
    {
      // Clears every point after a backup. Later reads fall back to Point.Empty.
      this.Backup();
      this.primitive.Points.Clear();
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 通過点を追加するメソッド
    /// (点配列バージョン)
    /// </summary>
    public void Add(PointArray points)
    {
      this.Backup();
      this.primitive.Points.Add(points);
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 通過点を追加するメソッド（単一点バージョン）
    /// </summary>
    public void Add(Math.Point point)
    {
      this.Backup();
      this.primitive.Points.Add(point);
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 通過点を挿入するメソッド（単一点バージョン）
    /// </summary>
    public void InsertPoint(
    int index, Math.Point point)
    {
      this.Backup();
      this.primitive.Points.Insert(
      index, point);
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 通過点を削除するメソッド
    /// </summary>
    public void RemoveAtPoint(int index)
    {
      // Out-of-range indices are ignored without a backup.
      if(index >= 0 &&
      this.Count > index)
      {
        this.Backup();
        this.primitive.Points.RemoveAt(index);
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// 近い通過点（位置がほとんど重なり合っている
    /// 通過点）を削除する
    /// </summary>
    public void RemoveNearPoint(bool loop)
    {
      // loop is passed straight to the point array. Stretch passes Closed here so that the first
      // and last points are compared too.
      this.Backup();
      this.primitive.Points.RemoveNearPoint(loop);
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 曲線を構成する余剰の通過点を削除する
    /// 通過点を削除しリンク情報を適正化する
    /// </summary>
    public bool SimplifyData()
    {
      // Simplifies a copy first, so the entity changes only when points were actually removed.
      PointArray newPointArray =
      this.primitive.Points.Clone();
      // Model space uses a tolerance of 0.1 and paper space 0.01.
      if(this.IsModel)
      {
        newPointArray.RemoveCurvePoint(0.1);
      }
      else
      {
        newPointArray.RemoveCurvePoint(0.01);
      }
      // The simplified points replace the old ones in one step, behind a single backup.
      if(newPointArray.Count <
      this.primitive.Points.Count)
      {
        this.Backup();
        this.primitive.Points.Clear();
        this.primitive.Points.Capacity =
        newPointArray.Count;
        this.primitive.Points.Add(newPointArray);
        // Removing points shifts pass-point and edge indices. Every other entity's linkage items
        // that refer to this entity through OnLine or PassPoint are therefore deleted, while
        // StartPoint and EndPoint links are kept.
        List<uint> idList =
        this.GetLinkedList();
        if(idList != null)
        {
          foreach(uint id in idList)
          {
            DbEntity entity =
            this.FindEntity(id);
            if(entity != null)
            {
              foreach(LinkageItem item in
              entity.GetLinkageItems())
              {
                if(item.ID != ID)
                {
                  continue;
                }
                // Only items whose first parameter, stripped of its index, is one of these two
                // names are deleted.
                const string strComp1 = "OnLine";
                const string strComp2 = "PassPoint";
                string parameterName =
                StringConvert.GetParameterName(
                item.Parameter1);
                if(parameterName == strComp1 ||
                parameterName == strComp2)
                {
                  entity.DeleteLinkageItem(
                  item.Name);
                }
              }
            }
          }
        }
        GC.KeepAlive(this);
        return true;
      }
      GC.KeepAlive(this);
      return false;
    }
    /// <summary>
    /// ポリラインが誤差内のゼロ長かどうか判定する
    /// </summary>
    public bool IsZeroLength(double epsilon)
    {
      // Compares the total length with zero within the given epsilon.
      bool result =
      Calc.IsNearZero(this.Length, epsilon);
      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// ポリラインが誤差内のゼロ長かどうか判定する
    /// </summary>
    public bool IsZeroLength()
    {
      // The default tolerance is 0.001. Stretch uses 0.01 instead.
      return this.IsZeroLength(0.001);
    }
    #endregion
    /// <summary>
    /// エンティティタイプのプロパティのオーバーライド
    /// </summary>
    public override string EntityType
    {
      get
      {
        // The type key identifies this entity class.
        return "General.Polyline.Polyline";
      }
    }
    /// <summary>
    /// 複製（シャドー）作成メソッドのオーバーライド
    /// </summary>
    public override DbEntity Clone()
    {
      // Builds a new entity and fills it through Copy, so Clone and Copy stay consistent.
      Polyline e = new Polyline();
      e.Copy(this);
      return e;
    }
    /// <summary>
    /// 他インスタンスからのコピーメソッドのオーバーライド
    /// </summary>
    public override void Copy(DbEntity sourceEntity)
    {
      // Base state is copied first. The primitive is copied only when the source is also a
      // Polyline.
      base.Copy(sourceEntity);
      Polyline source =
      sourceEntity as Polyline;
      // A source of another type leaves this primitive unchanged.
      if(source != null)
      {
        this.primitive.Copy(source.primitive);
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 読み込みメソッドのオーバーライド
    /// </summary>
    public override void Read(
    DictionaryReader reader)
    {
      // Base data is read before the primitive, under an empty key prefix. Write uses the same
      // order, and the two must stay matched.
      base.Read(reader);
      this.primitive.Read(reader, "");
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 書き込みメソッドのオーバーライド
    /// </summary>
    public override void Write(
    DictionaryWriter writer)
    {
      // Written in the same order Read expects: base data first, then the primitive.
      base.Write(writer);
      this.primitive.Write(writer, "");
      GC.KeepAlive(this);
    }
    /// <summary>
    /// パラメータ取得メソッドのオーバーライド
    /// </summary>
    public override bool GetParameter(
    string name, ref string value)
    {
      // Base-class parameters are tried first, so a name handled there never reaches this code.
      if(base.GetParameter(name, ref value))
      {
        return true;
      }
      if(name == "PenColor")
      {
        var result = this.PenColor;
        value = result.ToString();
      }
      else if(name == "PenWidth")
      {
        var result = this.PenWidth;
        value = result.ToString();
      }
      else if(name == "PenPattern")
      {
        var result = this.PenPattern;
        value = result.ToString();
      }
      else if(name == "HatchStyleType")
      {
        var result = this.HatchStyleType;
        value = result.ToString();
      }
      else if(name == "HatchPitch")
      {
        var result = this.HatchPitch;
        value = result.ToString();
      }
      else if(name == "HatchWidth")
      {
        var result = this.HatchWidth;
        value = result.ToString();
      }
      else if(name == "Paint")
      {
        PaintFlags result = this.Paint;
        value = result.ToString();
      }
      else if(name == "CGColor")
      {
        uint result = this.CGColor;
        value = result.ToString();
      }
      else if(name == "PaperModel")
      {
        bool result = this.PaperModel;
        value = result.ToString();
      }
      else if(name == "Closed")
      {
        bool result = this.Closed;
        value = result.ToString();
      }
      else if(name == "Count")
      {
        int result = this.Count;
        value = result.ToString();
      }
      else if(name == "Length")
      {
        var result = this.Length;
        value = result.ToString();
      }
      else if(name == "Flat")
      {
        var result = this.Flat;
        value = result.ToString();
      }
      else if(name == "Area")
      {
        double result = this.Area;
        value = result.ToString();
      }
      else if(name == "BasePoint")
      {
        Math.Point result = this.BasePoint;
        value = result.ToString();
      }
      else if(name == "CenterPoint")
      {
        // CenterPoint is an alias of BasePoint.
        Math.Point result = this.BasePoint;
        value = result.ToString();
      }
      else if(name == "StartPoint")
      {
        Math.Point result = this.StartPoint;
        value = result.ToString();
      }
      else if(name == "EndPoint")
      {
        Math.Point result = this.EndPoint;
        value = result.ToString();
      }
      else
      {
        // An indexed PassPoint uses get_PassPoint's fallbacks. An OnLine name supplies both an
        // edge index and a ratio for get_OnLinePoint.
        string str =
        StringConvert.GetParameterName(name);
        if(str == "PassPoint")
        {
          var result =
          StringConvert.GetParameterParenthesisToInt(
          name, 0);
          Math.Point point =
          this.get_PassPoint(result);
          value = point.ToString();
        }
        else if(str == "OnLine")
        {
          int parenthesis =
          StringConvert.GetParameterParenthesisToInt(
          name, 0);
          double bracket =
          StringConvert.GetParameterBracketToDouble(
          name, 0);
          var result =
          this.get_OnLinePoint(parenthesis, bracket);
          value = result.ToString();
        }
        else
        {
          // Unknown names return false and leave value untouched.
          GC.KeepAlive(this);
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// パラメータ設定メソッドのオーバーライド
    /// </summary>
    public override bool SetParameter(
    string name, string value)
    {
      // The base class gets the first chance, as in GetParameter.
      if(base.SetParameter(name, value))
      {
        return true;
      }
      // Count, Length, Flat, Area and the indexed PassPoint and OnLine names can be read but not
      // set here, so they return false. A value a setter refuses, such as a pitch below 0.1, still
      // returns true.
      if(name == "PaperModel")
      {
        this.PaperModel =
        StringConvert.ToBoolean(value);
      }
      else if(name == "PenColor")
      {
        this.PenColor = StringConvert.ToInt16(
        value);
      }
      else if(name == "PenWidth")
      {
        this.PenWidth =
        StringConvert.ToInt16(value);
      }
      else if(name == "PenPattern")
      {
        this.PenPattern =
        StringConvert.ToInt16(value);
      }
      else if(name == "HatchStyleType")
      {
        this.HatchStyleType =
        StringConvert.ToInt16(value);
      }
      else if(name == "HatchPitch")
      {
        this.HatchPitch =
        StringConvert.ToSingle(value);
      }
      else if(name == "HatchWidth")
      {
        this.HatchWidth =
        StringConvert.ToInt16(value);
      }
      else if(name == "Paint")
      {
        this.Paint =
        StringConvert.ToEnum<PaintFlags>(value);
      }
      else if(name == "CGColor")
      {
        this.CGColor =
        StringConvert.ToUInt32(value);
      }
      else if(name == "Closed")
      {
        this.Closed =
        StringConvert.ToBoolean(value);
      }
      else if(name == "BasePoint")
      {
        Math.Point point = Math.Point.Parse(value);
        this.BasePoint = point;
      }
      else if(name == "CenterPoint")
      {
        Math.Point point = Math.Point.Parse(value);
        this.BasePoint = point;
      }
      else if(name == "StartPoint")
      {
        Math.Point point = Math.Point.Parse(value);
        this.StartPoint = point;
      }
      else if(name == "EndPoint")
      {
        Math.Point point = Math.Point.Parse(value);
        this.EndPoint = point;
      }
      else
      {
        // Names not handled here report false.
        GC.KeepAlive(this);
        return false;
      }
      return true;
    }
    /// <summary>
    /// 入力値ののチェックメソッドのオーバーライド
    /// </summary>
    public override bool CheckParameters(
    StringCollection errs)
    {
      // Both checks run, so a single-point polyline of zero length reports two messages. errs may
      // be null, in which case only the result is returned.
      bool isValid = true;
      if(this.Count <= 1)
      {
        isValid = false;
        if(errs != null)
        {
          errs.Add("通過する位置が2点以上指定されていません");
        }
      }
      // A length of 0 or less also fails, for example an outline whose points all coincide.
      if(this.Length <= 0.0)
      {
        isValid = false;
        if(errs != null)
        {
          errs.Add("長さに0以下の数値は指定できません");
        }
      }
      GC.KeepAlive(this);
      return isValid;
    }
    /// <summary>
    /// リンクパラメータ取得メソッドのオーバーライド
    /// </summary>
    public override StringCollection
    GetParameterNamesOfParameterLink()
    {
      // The names listed here are the ones offered for parameter links.
      StringCollection result =
      base.GetParameterNamesOfParameterLink();
      result.Add("Common.PaperModel");
      result.Add("Design.PenColor");
      result.Add("Design.PenWidth");
      result.Add("Design.PenPattern");
      result.Add("Design.HatchStyleType");
      result.Add("Design.HatchPitch");
      result.Add("Design.HatchWidth");
      result.Add("Design.Paint");
      result.Add("Design.CGColor");
      result.Add("Shape.Length");
      result.Add("Shape.Count");
      result.Add("Shape.Closed");
      result.Add("Shape.Flat");
      result.Add("Shape.Area");
      // Geometry is offered only as CenterPoint. The property list below uses BasePoint,
      // StartPoint and EndPoint instead.
      result.Add("Geometry.CenterPoint");
      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// プロパティ一覧取得メソッドのオーバーライド
    /// </summary>
    public override StringCollection GetPropertyIDs(
    GetPropertyIDsArg arg
    )
    {
      StringCollection result =
      base.GetPropertyIDs(arg);
      // The properties listed here are the ones shown for editing, on top of the base class's.
      result.Add("Common.PaperModel");
      result.Add("Design.PenColor");
      result.Add("Design.PenWidth");
      result.Add("Design.PenPattern");
      result.Add("Design.HatchStyleType");
      result.Add("Design.HatchPitch");
      result.Add("Design.HatchWidth");
      result.Add("Design.Paint");
      result.Add("Design.CGColor");
      result.Add("Shape.Length");
      result.Add("Shape.Count");
      result.Add("Shape.Closed");
      result.Add("Shape.Flat");
      result.Add("Shape.Area");
      // The geometry entries are BasePoint, StartPoint and EndPoint.
      result.Add("Geometry.BasePoint");
      result.Add("Geometry.StartPoint");
      result.Add("Geometry.EndPoint");
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// 描画エンティティ作成メソッドのオーバーライド
    /// </summary>
    public override DrawEntity CreateDrawEntity(
    IDrawingSurface drawingSurface
    )
    {
      // A null basic draw entity means nothing is drawn, so null is returned at once.
      DrawEntity drawEntity =
      this.CreateBasicDrawEntity(drawingSurface);
      if(drawEntity == null)
      {
        return null;
      }
      // In check mode the check color is applied to a clone, so this primitive's own pen color is
      // left as it was.
      if(this.CheckMode)
      {
        ValleLia.Primitives.Primitive prim =
        this.primitive.Clone();
        System.Drawing.Color color =
        this.GetDisplayCheckColor();
        prim.SetPenColor(color);
        prim.AddDrawItemsToDrawEntity(
        drawEntity, drawingSurface);
      }
      else
      {
        this.primitive.AddDrawItemsToDrawEntity(
        drawEntity, drawingSurface);
      }
      GC.KeepAlive(this);
      return drawEntity;
    }
    /// <summary>
    /// 検索点作成メソッドのオーバーライド
    /// </summary>
    public override SearchPoints CreateSearchPoints(
    IDrawingSurface drawingSurface
    )
    {
      // Adds StartPoint, EndPoint, each interior PassPoint, then OnLine for every edge GetLine
      // returns. A single-point polyline gets start and end at the same spot and no edges.
      SearchPoints points = new SearchPoints();
      if(this.Count > 0)
      {
        Math.Point startPoint = this.StartPoint;
        points.AddPoint("StartPoint",
        startPoint, drawingSurface);
        Math.Point endPoint = this.EndPoint;
        points.AddPoint("EndPoint",
        endPoint, drawingSurface);
        for(int i = 1;
        i < this.Count - 1; i++)
        {
          Math.Point passPoint =
          this.get_PassPoint(i);
          points.AddPoint(
          PrmName.get_PassPoints(i),
          passPoint, drawingSurface);
        }
        // Edge collection stops at the first index GetLine rejects.
        int edgeIndex = 0;
        Math.Line edgeLine = new Math.Line();
        if(this.primitive.GetLine(0, ref edgeLine))
        {
          do
          {
            points.AddOnLine(PrmName.get_OnLines(edgeIndex),
            edgeLine, drawingSurface);
            ++edgeIndex;
          }
          while(this.primitive.GetLine(
          edgeIndex, ref edgeLine));
        }
      }
      GC.KeepAlive(this);
      return points;
    }
    /// <summary>
    /// トラッカー作成メソッドのオーバーライド
    /// </summary>
    public override Trackers CreateTrackers(
    IDrawingSurface drawingSurface
    )
    {
      // The 3D conversion tracker may be null and is added as returned.
      Trackers trackers = new Trackers();
      Math.Point basePoint = this.BasePoint;
      Tracker tracker =
      this.CreateConvertTo3DTracker(
      drawingSurface, basePoint);
      trackers.Add(tracker);
      int lineEnd;
      // One move-line tracker is added per edge: Count-1 when open, Count when closed, and none
      // below two points.
      if(this.Count >= 2)
      {
        var exp = this.Closed ?
        this.Count :
        this.Count - 1;
        lineEnd = exp;
      }
      else
      {
        lineEnd = 0;
      }
      for(int i = 0; i < lineEnd; i++)
      {
        Tracker moveLine =
        this.CreateMoveLineOfPolylineTracker(
        drawingSurface, i);
        trackers.Add(moveLine);
      }
      // Point trackers follow for the start point, each interior point and the end point, in that
      // order.
      Math.Point startPoint0 = this.StartPoint;
      Math.Point startPoint = this.StartPoint;
      Tracker passTracker =
      this.CreateModifyPointTracker(
      drawingSurface, "StartPoint",
      startPoint, startPoint0);
      trackers.Add(passTracker);
      for(int i = 1; i < this.Count - 1; i++)
      {
        Math.Point passPoint = this.get_PassPoint(i);
        Math.Point passPoint0 =
        this.get_PassPoint(i);
        Tracker passPointTracker =
        this.CreateModifyPointTracker(
        drawingSurface,
        PrmName.get_PassPoints(i),
        passPoint0,
        passPoint);
        trackers.Add(passPointTracker);
      }
      Math.Point endPoint0 = this.EndPoint;
      Math.Point endPoint = this.EndPoint;
      Tracker ptTracker =
      this.CreateModifyPointTracker(
      drawingSurface, "EndPoint",
      endPoint, endPoint0);
      trackers.Add(ptTracker);
      // Rotate and move trackers are placed at the center base point, and the rotate tracker is
      // given 90.0.
      Math.Point point0 = this.BasePoint;
      Tracker rotateTracker =
      this.CreateRotateTracker(
      drawingSurface, point0, 90.0);
      trackers.Add(rotateTracker);
      Math.Point point = this.BasePoint;
      Tracker moveTracker =
      this.CreateMoveTracker(
      drawingSurface, point);
      trackers.Add(moveTracker);
      GC.KeepAlive(this);
      return trackers;
    }
    /// <summary>
    /// 非表示エンティティ作成メソッドのオーバーライド
    /// </summary>
    public override
    HiddenEntity CreateHiddenEntity(
    IDrawingSurface drawingSurface,
    HiddenLineSettings hiddenLineSettings)
    {
      // 0f is passed to the basic hidden entity. A null result means no hidden-line output.
      HiddenEntity hiddenEntity =
      this.CreateBasicHiddenEntity(
      drawingSurface, 0f);
      if(hiddenEntity == null)
      {
        return null;
      }
      this.primitive.AddHiddenItemsToHiddenEntity(
      hiddenEntity, drawingSurface);
      GC.KeepAlive(this);
      return hiddenEntity;
    }
    /// <summary>
    /// シェーディングエンティティ作成メソッドのオーバーライド
    /// </summary>
    public override ShadingEntity CreateShadingEntity(
    ShadingDocument shadingDocument)
    {
      // Returns null at once unless the shading settings ask for lines.
      ShadingCreateSettings settings =
      (ShadingCreateSettings)shadingDocument.Settings;
      if(settings.CreateLine == false)
      {
        return null;
      }
      ShadingEntity shadingEntity =
      this.CreateBasicShadingEntity(
      shadingDocument);
      if(shadingEntity == null)
      {
        return null;
      }
      // As in drawing, check mode colors a clone, here through the CG color.
      if(this.CheckMode)
      {
        ValleLia.Primitives.Primitive prim =
        this.primitive.Clone();
        System.Drawing.Color color =
        this.GetDisplayCheckColor();
        prim.SetCGColor(color);
        prim.AddShadingItemsToShadingEntity(
        shadingEntity, settings);
      }
      else
      {
        this.primitive.AddShadingItemsToShadingEntity(
        shadingEntity,
        settings);
      }
      GC.KeepAlive(this);
      return shadingEntity;
    }
    /// <summary>
    /// バウンディングボックス取得メソッドのオーバーライド
    /// </summary>
    public override Box GetBoundingBox()
    {
      // The bounding box comes straight from the primitive's points.
      Box result = this.primitive.GetBoundingBox();
      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// ビューポート内部の交差判定メソッドのオーバーライド
    /// </summary>
    public override bool IntersectsViewportClipBox(
    ViewportClipBox clipBox)
    {
      // Closed is passed along so the clip test includes the closing edge.
      var item = this.primitive;
      bool closed = item.Closed;
      bool result =
      clipBox.Intersects(item.Points, closed);
      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// リンクパラメータ取得メソッドのオーバーライド
    /// </summary>
    public override string GetNewParameterOfMeasureLink(
    MeasureLinkItem item)
    {
      // Finds the parameter name on this polyline whose current point matches the link's point
      // within 0.0001. Returns null when none matches.
      string name = null;
      if(StringConvert.GetParameterName(
      item.Parameter1) == "OnLine")
      {
        double bracket = 
        StringConvert.GetParameterBracketToDouble(
        item.Parameter1, 0);
        int i;
        double ratio;
        // An OnLine link is tried with its ratio, then with the complement, so a match survives a
        // reversed edge direction.
        for(i = 0; i < 2; i++)
        {
          if(i == 0)
          {
            ratio = bracket;
          }
          else
          {
            ratio = 1.0 - bracket;
          }
          bracket = ratio;
          int index;
          // Edge indices run up to Count-1. On an open polyline the last index falls back to a
          // zero-length edge at the end point.
          for(index = 0; index < this.Count; ++index)
          {
            string onLine =
            PrmName.get_OnLines(index) +
            "[" + ratio + "]";
            name = null;
            if(this.GetParameter(
            onLine, ref name))
            {
              Math.Point point =
              Math.Point.Parse(name);
              if(item.Point.IsNear(point, 0.0001))
              {
                GC.KeepAlive(this);
                return onLine;
              }
            }
          }
        }
        GC.KeepAlive(this);
        return null;
      }
      // Other links are matched against PassPoint names for every point index.
      int j;
      for(j = 0; j < this.Count; j++)
      {
        name =
        PrmName.get_PassPoints(j);
        string text = null;
        if(this.GetParameter(
        name, ref text))
        {
          Math.Point point =
          Math.Point.Parse(text);
          if(item.Point.IsNear(point, 0.0001) == true)
          {
            return name;
          }
        }
      }
      GC.KeepAlive(this);
      return null;
    }
    /// <summary>
    /// 重ねて配置できないタイプかどうかを取得する
    /// </summary>
    public override bool IsNearShapeForOverlapEntity(
    DbEntity dbEntity)
    {
      // Only polylines in the same viewport can count as overlapping.
      Polyline src = dbEntity as Polyline;
      if(src == null)
      {
        return false;
      }
      // Differing viewport names mean no overlap.
      if(this.ViewportName !=
      src.ViewportName)
      {
        GC.KeepAlive(this);
        return false;
      }
      ValleLia.Primitives.Polyline p0 =
      this.primitive;
      ValleLia.Primitives.Polyline pl = src.primitive;
      // External entities are compared on clones moved by their external base point, so this
      // primitive itself is not moved.
      if(this.IsExternal)
      {
        p0 = p0.Clone()
        as ValleLia.Primitives.Polyline;
        Math.Point ebp = this.ExternalBasePoint;
        p0.Move(ebp);
      }
      if(src.IsExternal)
      {
        pl = pl.Clone()
        as ValleLia.Primitives.Polyline;
        Math.Point ebp = src.ExternalBasePoint;
        pl.Move(ebp);
      }
      // The two shapes must match within 0.001 to count as the same.
      bool result =
      p0.IsNear(pl, 0.001);
      GC.KeepAlive(this);
      return result;
    }

    #region IMove メンバ
    /// <summary>
    /// 移動メソッド
    /// </summary>
    public virtual void Move(MoveArg arg)
    {
      // Moves every point by the vector after a backup.
      this.Backup();
      this.primitive.Move(arg.MoveVector);
      GC.KeepAlive(this);
    }
    #endregion
    #region IRotate メンバ
    /// <summary>
    /// 回転メソッド
    /// </summary>
    public virtual void Rotate(RotateArg arg)
    {
      this.Backup();
      // Rotation is about the base point: shift it to the origin, rotate, then shift back.
      Math.Point negativeValue =
      - arg.BasePoint;
      this.primitive.Move(negativeValue);
      this.primitive.Rotate(
      arg.RotateMatrix);
      this.primitive.Move(arg.BasePoint);
      GC.KeepAlive(this);
    }
    #endregion
    #region IScale メンバ
    /// <summary>
    /// 拡大縮小メソッド
    /// </summary>
    public virtual void Scale(ScaleArg arg)
    {
      this.Backup();
      Math.Point negativeBase =
      - arg.BasePoint;
      // Scaling is about the base point. With scale 2 about (10,0), the point (15,0) becomes
      // (5,0), then (10,0), then (20,0).
      this.primitive.Move(negativeBase);
      this.primitive.Scale(arg.Scale);
      this.primitive.Move(arg.BasePoint);
      GC.KeepAlive(this);
    }
    #endregion
    #region IReverse メンバ
    /// <summary>
    /// 反転メソッド
    /// </summary>
    public virtual void Reverse(
    ReverseArg arg)
    {
      this.Backup();
      // Mirroring is about the base point, on whichever axes are flagged.
      Math.Point negativeBase =
      - arg.BasePoint;
      this.primitive.Move(negativeBase);
      this.primitive.Reverse(
      arg.ReverseX,
      arg.ReverseY,
      arg.ReverseZ);
      this.primitive.Move(arg.BasePoint);
      GC.KeepAlive(this);
    }
    #endregion
    #region ICreatePrimitiveList メンバ
    /// <summary>
    /// プリミティブリスト作成メソッド
    /// </summary>
    public virtual
    ValleLia.Primitives.PrimitiveList CreatePrimitiveList()
    {
      // The list holds a clone, so callers do not share this primitive.
      ValleLia.Primitives.PrimitiveList primList =
      new ValleLia.Primitives.PrimitiveList();
      primList.Add(this.primitive.Clone());
      GC.KeepAlive(this);
      return primList;
    }
    #endregion
    #region IModify メンバ
    /// <summary>
    /// PassPointの修正メソッド
    /// </summary>
    public virtual void ModifyPoint(
    ModifyPointArg arg)
    {
      // Moves the named point by the vector, then merges any points that now coincide. The setters
      // may back up again before writing.
      this.Backup();
      string name =
      StringConvert.GetParameterName(arg.Name);
      // Only the parameter name is compared, so PassPoint carries its index in the full name. An
      // unrecognised name changes no point, but EntityReCreate still runs.
      if(name == "StartPoint")
      {
        Math.Point point =
        this.StartPoint + arg.Vector;
        this.StartPoint = point;
      }
      else if(name == "PassPoint")
      {
        var index = 
        StringConvert.GetParameterParenthesisToInt(
        arg.Name, 0);
        Math.Point point =
        this.get_PassPoint(index) + arg.Vector;
        this.set_PassPoint(index, point);
      }
      else if(name == "EndPoint")
      {
        Math.Point point =
        this.EndPoint + arg.Vector;
        this.EndPoint = point;
      }
      // Collapses coincident neighbours and re-maps links, for example after a point has been
      // dragged onto the next one.
      this.EntityReCreate();
    }
    #endregion
    #region IStretch メンバ
    /// <summary>
    /// ストレッチ（引き延ばし）メソッド
    /// </summary>
    public virtual void Stretch(StretchArg arg)
    {
      // The stretch is tried on a copy. The entity is touched only if StretchShape reports a
      // change.
      PointArray newPointArray =
      this.primitive.Points.Clone();
      if(arg.SelectRange.StretchShape(
      newPointArray, arg.MoveVector))
      {
        this.Backup();
        // The stretched points are copied in, near-duplicate points are removed (as a loop when
        // closed), and the result is checked.
        this.primitive.Points.Copy(newPointArray);
        this.RemoveNearPoint(this.Closed);
        // A polyline shrunk to within 0.01 of zero length is deleted.
        if(this.IsZeroLength(0.01))
        {
          this.Delete();
        }
      }
    }
    #endregion
    #region IPrimitiveHL_Flags メンバ
    /// <summary>
    /// プリミティブの変更フラグを
    /// 設定･取得するメソッド
    /// </summary>
    public virtual ushort PrimitiveHL_Flags
    {
      get
      {
        ushort result = this.primitive.HL_Flags;
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        // Compared through the getter, so an unchanged value skips the backup.
        if(this.PrimitiveHL_Flags != value)
        {
          this.Backup();
          this.primitive.HL_Flags = value;
        }
        GC.KeepAlive(this);
      }
    }
    #endregion

    #region IShadingAlphaType メンバ
    /// <summary>
    /// プリミティブの透過のレベルを
    /// 設定･取得するメソッド
    /// </summary>
    public virtual ShadingSettings.AlphaTypes
    ShadingAlphaType
    {
      get
      {
        var result = this.primitive.ShadingAlphaType;
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        // Same pattern: back up and write only on a real change.
        if(this.primitive.ShadingAlphaType != value)
        {
          this.Backup();
          this.primitive.ShadingAlphaType = value;
        }
        GC.KeepAlive(this);
      }
    }
    #endregion
  }
}
