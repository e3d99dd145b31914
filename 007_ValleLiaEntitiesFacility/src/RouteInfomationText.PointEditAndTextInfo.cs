/*
 * Handles geometry edits and external-link upkeep for a route-information text entity that can be
 * tied to a linked element and carry a lead line. Scale, Reverse, ModifyOnAxis, ModifyPoint,
 * ModifyAngle and the point add/delete methods change the text primitive, the polyline's
 * LinePoints and Offset. Scale and Reverse then re-anchor BasePoint to the linked entity, or to
 * its earlier value, and adjust Offset by the same amount so BasePoint + Offset stays where the
 * edit left it. The nested helper classes hold per-character and per-line text measurements, and
 * order rectangles by a z-vector while tracking their union. The link methods reconcile either the
 * single LinkID/ExternalLinkID pair or the parallel LeadLineEntIDs/ExternalLeadLineEntIDs lists
 * against external IDs. They may hide, delete or prune the entity. Export builds cutout polygons
 * in drawing-surface coordinates.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility {
  /// <summary>
  /// 配管に対する結線・結管情報です。
  /// </summary>
  public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint {

    #region C-/D- TやWなど配管の結合と結線を示す要素として実装
    /// <summary>
    /// 図面要素を指定点で拡大縮小します。
    /// </summary>
    /// <param name="arg">拡大縮小の変形情報</param>
    public virtual void Scale(ScaleArg arg) {
      Backup();
      Point _leadLinePoint = Point.Empty;
      // The lead-line point on the linked entity is read before anything moves. Further down it is
      // scaled by hand about arg.BasePoint instead of being read again.
      if (HaveLine) {
        //基準要素の引出線位置を取得
        IDrawingSurface _viewport = OwnerDrawingSurface;
        // With no owning drawing surface, a substitute viewport is created so the lead-line point
        // can still be computed.
        if (_viewport == null) {
          _viewport = CreateAlternativeViewport();
        }
        _leadLinePoint = GetBaseLinkEntityLeadLinePoint(_viewport);
      }

      Point _oldPoint = BasePoint;
      // Scaling is done about arg.BasePoint: translate it to the origin, scale, then translate
      // back. For example, with base (10,0) and scale 2, a point at (12,0) becomes (2,0), then
      // (4,0), then (14,0).
      primitive.Move(-arg.BasePoint);
      primitive.Scale(arg.Scale);
      primitive.Move(arg.BasePoint);

      // The intermediate points are copied into a local and given the same about-base-point
      // scaling. They are then written back through the LinePoints setter.
      if (Polyline) {
        //ポリライン　移動：前
        PointArray _linePoints = LinePoints;
        _linePoints.Move(-arg.BasePoint);
        _linePoints.Scale(arg.Scale);
        _linePoints.Move(arg.BasePoint);
        LinePoints = _linePoints;
      }

      // BasePoint is re-anchored to the linked entity's base point if there is a link, otherwise
      // back to its pre-scale value. Offset absorbs the shift. Example: BasePoint scaled to (5,0)
      // with Offset (3,0), then restored to (0,0), gives a shift of (-5,0) and a new Offset of
      // (8,0). The sum stays (8,0).
      DbEntity _linkEntity = GetBaseLinkEntity();
      if (_linkEntity != null) {
        Point _basePoint = GetLinkedBasePoint(GetExternalIDOnDrawing(_linkEntity), _linkEntity.ID);
        Point _offsetVector = _basePoint - BasePoint;
        BasePoint = _basePoint;
        Offset = Offset - _offsetVector;
      } else {
        Point _offsetVector = _oldPoint - BasePoint;
        BasePoint = _oldPoint;
        Offset = Offset - _offsetVector;
      }
      UpdateLinkPoint(BasePoint);

      if (HaveLine) {
        // A near-zero LeadLineOffset is left alone. Otherwise the captured anchor is scaled about
        // arg.BasePoint and stored relative to the settled BasePoint.
        if (!LeadLineOffset.IsNear()) {
          _leadLinePoint -= arg.BasePoint;
          _leadLinePoint *= arg.Scale;
          _leadLinePoint += arg.BasePoint;
          LeadLineOffset = _leadLinePoint - BasePoint;
          // The type check is an exact match to ElectricWire, so subclasses do not trigger the
          // second UpdateLinkPoint call made after the lead-line offset changes.
          if (_linkEntity != null && _linkEntity.GetType() == typeof(ElectricWire)) {
            UpdateLinkPoint(BasePoint);
          }
        }
      }
    }
    /// <summary>
    /// 図面要素を指定面を基準に反転します。
    /// </summary>
    /// <param name="arg">X/Y/Zを反転するフラグの情報</param>
    public virtual void Reverse(ReverseArg arg) {
      Backup();
      Point _oldBasePoint = BasePoint;
      Point _leadLinePoint = Point.Empty;
      // Holds IsMovedLeadLinePosition's result. When it is true, the captured lead-line point is
      // mirrored. When it is false, a fresh point is computed after the mirror with DuctLead
      // forced to Center.
      bool _sameSadLinePoint = false;

      // The viewport is resolved outside the HaveLine check because the recomputation after
      // mirroring needs it too.
      IDrawingSurface _viewport = OwnerDrawingSurface;
      if (_viewport == null) {
        _viewport = CreateAlternativeViewport();
      }
      if (HaveLine) {
        _leadLinePoint = GetBaseLinkEntityLeadLinePoint(_viewport);
        _sameSadLinePoint = IsMovedLeadLinePosition();
      }

      primitive.Move(-arg.BasePoint);
      // The primitive's Point and Offset are mirrored separately, both after translating to the
      // origin, so the offset direction flips along with the position.
      primitive.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
      primitive.Offset.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
      primitive.Move(arg.BasePoint);

      if (Polyline) {
        //ポリライン　移動：前
        PointArray _linePoints = LinePoints;
        _linePoints.Move(-arg.BasePoint);
        _linePoints.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
        _linePoints.Move(arg.BasePoint);
        LinePoints = _linePoints;
      }

      DbEntity _linkEntity = GetBaseLinkEntity();
      if (_linkEntity != null) {
        Point _basePoint = GetLinkedBasePoint(GetExternalIDOnDrawing(_linkEntity), _linkEntity.ID);
        // BasePoint and Offset are adjusted only when the re-anchored point differs beyond the
        // IsNear tolerance. The adjustment keeps their sum unchanged.
        if (!_basePoint.IsNear(BasePoint)) {
          Point _mover = _basePoint - BasePoint;
          BasePoint = _basePoint;
          Offset = Offset - _mover;
        }
      } else {
        // With no link, BasePoint + (_oldBasePoint - BasePoint) equals _oldBasePoint, so the base
        // returns to its pre-mirror value while Offset takes the difference.
        if (!_oldBasePoint.IsNear(BasePoint)) {
          Point _basePoint = _oldBasePoint - BasePoint;
          BasePoint = BasePoint + _basePoint;
          Offset = Offset - _basePoint;
        }
      }
      UpdateLinkPoint(BasePoint);

      if (HaveLine) {
        if (_sameSadLinePoint) {
          _leadLinePoint -= arg.BasePoint;
          _leadLinePoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
          _leadLinePoint += arg.BasePoint;
        } else {
          // DuctLead is set to Center only for this one lead-line computation, then restored, so
          // the stored setting ends unchanged.
          DuctLeadType _movedRL = DuctLead;
          DuctLead = DuctLeadType.Center;
          _leadLinePoint = GetBaseLinkEntityLeadLinePoint(_viewport);
          DuctLead = _movedRL;
        }
        LeadLineOffset = _leadLinePoint - BasePoint;
        if (_linkEntity != null && _linkEntity.GetType() == typeof(ElectricWire)) {
          UpdateLinkPoint(BasePoint);
        }
      }
      // After mirroring, alignment, the auto-adjust flag and lead-line ordering are refreshed.
      // This is the same closing sequence ModifyPoint uses.
      UpdateAlignment();
      AutoAdjustment = true;
      SortLeadLineEntity();
    }

    /// <summary>
    /// 特定の方向に対して、軸に対して移動を行います。
    /// </summary>
    /// <param name="arg">軸と上下左右の文字列</param>
    public virtual void ModifyOnAxis(ModifyOnAxisArg arg) {
      Backup();
      // The edge corners come from GetEdge with no viewport. Below, edges 0-1 give the width and
      // edges 1-2 give the height. If no edge is returned, nothing changes after Backup.
      ValleLia.Math.Point[] _edge = GetEdge(null);
      if (_edge != null) {
        double _length;
        double _aboveSizeValue;
        // For a top or bottom handle, the height is replaced by GetAboveMinimumValue applied to
        // the current height and the requested value. The primitive is then scaled in Y by the
        // ratio of new to old height.
        if (arg.Name == "TopPoint" || arg.Name == "BottomPoint") {
          _length = (_edge[1] - _edge[2]).Length();
          _aboveSizeValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, _length, arg.Value);
          primitive.ScaleY(_aboveSizeValue / _length);
          // Middle-row alignments shift by half the height change. For example, a height going
          // from 10 to 14 moves the primitive by YVector × 2 when TopPoint is dragged, or YVector
          // × -2 when BottomPoint is dragged.
          if (BaseAlignment == Alignment.Left || BaseAlignment == Alignment.Center || BaseAlignment == Alignment.Right) {
            if (arg.Name == "TopPoint") {
              Point _vector = YVector * (_aboveSizeValue - _length) * 0.5;
              primitive.Move(_vector);
            } else {
              Point _vector = YVector * (_length - _aboveSizeValue) * 0.5;
              primitive.Move(_vector);
            }
          } else if (BaseAlignment == Alignment.RightTop || BaseAlignment == Alignment.Top || BaseAlignment == Alignment.LeftTop) {
            if (arg.Name == "BottomPoint") {
              Point _vector = YVector * (_length - _aboveSizeValue);
              primitive.Move(_vector);
            }
          } else if (BaseAlignment == Alignment.RightBottom || BaseAlignment == Alignment.Bottom || BaseAlignment == Alignment.LeftBottom) {
            if (arg.Name == "TopPoint") {
              Point _vector = YVector * (_aboveSizeValue - _length);
              primitive.Move(_vector);
            }
          }
        } else if (arg.Name == "LeftPoint" || arg.Name == "RightPoint") {
          _length = (_edge[0] - _edge[1]).Length();
          _aboveSizeValue = ValleLia.Math.Calc.GetAboveMinimumValue(false, _length, arg.Value);
          primitive.ScaleX(_aboveSizeValue / _length);
          if (BaseAlignment == Alignment.Left || BaseAlignment == Alignment.LeftTop || BaseAlignment == Alignment.LeftBottom) {
            if (arg.Name == "LeftPoint") {
              Point _vector = Vector * (_aboveSizeValue - _length) * -1;
              primitive.Move(_vector);
            }
          } else if (BaseAlignment == Alignment.RightTop || BaseAlignment == Alignment.Right || BaseAlignment == Alignment.RightBottom) {
            if (arg.Name == "RightPoint") {
              Point _vector = Vector * (_aboveSizeValue - _length);
              primitive.Move(_vector);
            }
          } else if (arg.Name == "LeftPoint") {
            Point _vector = Vector * (_aboveSizeValue - _length) * -0.5;
            primitive.Move(_vector);
          } else {
            Point _vector = Vector * (_aboveSizeValue - _length) * 0.5;
            primitive.Move(_vector);
          }
        }
      }
      System.GC.KeepAlive(this);
    }
    /// <summary>
    /// 要素の固有の点に対してポイントします
    /// </summary>
    /// <param name="arg">ポイント・ベクトル・ビューポート</param>
    public virtual void ModifyPoint(ModifyPointArg arg) {
      Backup();
      IsModified = true;
      // Pass-point handles go to ModifyPolyline only when the entity is a polyline. For
      // non-polylines they leave just Backup and IsModified. Any other handle name moves the text.
      switch (ValleLia.Math.StringConvert.GetParameterName(arg.Name)) {
        case "PassCenterPoint": // 引出線の途中点
        case "PassPoint":       // 引出線の途中点
          if (Polyline) {
            ModifyPolyline(arg);
          }
          return;
        default:
          UpdateLinkPoint(BasePoint);
          IDrawingSurface _viewport = OwnerDrawingSurface;
          Point _vec = arg.Vector;
          // ChangeBaseEntityFarSide is called with false before the offset update and with true
          // after it, so the two calls bracket the move.
          ChangeBaseEntityFarSide(_viewport, _vec, false);

          // With AutoResizeOfOffset set, the drag vector is scaled by the viewport's
          // TransformScale. Front-type text is also multiplied by the viewport's TransformMatrix.
          // Both steps are skipped when there is no owning surface, because no substitute is made
          // here.
          if (AutoResizeOfOffset && _viewport != null) {
            _vec *= _viewport.TransformScale;
          }
          if (TextType == Primitives.Text.DrawingType.Front && _viewport != null) {
            Matrix _tm = _viewport.TransformMatrix;
            _vec *= _tm;
          }
          //配置点座標を元に配置を試みる
          if (Offset.IsEmpty()) {
            ValleLia.Math.Point[] _ver = GetEdge(_viewport);
            if (_ver != null && _ver.Length >= 4) {
              ValleLia.Math.Point _vp;
              switch (BaseAlignment) {
                default:
                  _vp = new ValleLia.Math.Point(0, 0, 0);
                  break;
                case Alignment.LeftTop:
                  _vp = _ver[0];
                  break;
                case Alignment.Top:
                  _vp = (_ver[0] + _ver[1]) * 0.5;
                  break;
                case Alignment.RightTop:
                  _vp = _ver[1];
                  break;
                case Alignment.Left:
                  _vp = (_ver[3] + _ver[0]) * 0.5;
                  break;
                case Alignment.Center:
                  _vp = (_ver[0] + _ver[2]) * 0.5;
                  break;
                case Alignment.Right:
                  _vp = (_ver[1] + _ver[2]) * 0.5;
                  break;
                case Alignment.LeftBottom:
                  _vp = _ver[3];
                  break;
                case Alignment.Bottom:
                  _vp = (_ver[2] + _ver[3]) * 0.5;
                  break;
                case Alignment.RightBottom:
                  _vp = _ver[2];
                  break;
              }
              Offset = _vp + _vec - BasePoint;
            }
          } else {
            // A non-empty offset simply accumulates the converted drag vector.
            Offset = Offset + _vec;
          }

          // Vector is recomputed only when there is a linked entity, a "RouteInfomationLink"
          // linkage and a frame route arc. The ratio passed on is 0.5 unless Parameter1 holds a
          // value, in which case its first bracketed number is used.
          DbEntity _linkEntity = GetBaseLinkEntity();
          uint _externalID = 0x0;
          LinkageItem _liD = GetLinkageItemWithExternal("RouteInfomationLink", 
                                                        ref _externalID);
          if (_linkEntity != null && _liD != null) {
            ValleLia.Math.Arc _lArc = new ValleLia.Math.Arc();
            if (GetFrameRouteArc(_linkEntity, ref _lArc)) {
              double _cr = 0.5;
              if (!string.IsNullOrEmpty(_liD.Parameter1)) {
                _cr = ValleLia.Math.StringConvert.GetParameterBracketToDouble(_liD.Parameter1, 0);
              }
              Point _bpLink = new Point();
              Point _pos = new Point();
              GetFrameRouteBasePoint(_linkEntity, _cr, ref _bpLink, ref _pos);
              Vector = _pos;
            }
          }
          ChangeBaseEntityFarSide(_viewport, _vec, true);

          BaseAlignment = alignment;
          UpdateAlignment();
          AutoAdjustment = true;
          SortLeadLineEntity();

          return;
      }
    }
    /// <summary>
    /// 配置角度を変更します。
    /// </summary>
    /// <param name="arg">角度情報</param>
    public virtual void ModifyAngle(ModifyAngleArg arg) {
      Backup();
      // The angle is added to OffsetAngle, not assigned, so calls accumulate. For example, 30
      // followed by 15 gives a total change of 45.
      double _angle = arg.Angle;
      OffsetAngle += _angle;
    }
    /// <summary>
    /// 引出線の途中点を追加します。
    /// </summary>
    /// <param name="arg">ポイント情報</param>
    public virtual void AddPoint(AddPointArg arg) {
      switch (ValleLia.Math.StringConvert.GetParameterName(arg.Name)) {
        case "PassCenterPoint":       // 引出線の途中点
          // The index is the first parenthesized value in the handle name. It is 1-based and
          // converted to 0-based below. A non-numeric value returns before Backup.
          string _numberStr = ValleLia.Math.StringConvert.GetParameterParenthesis(arg.Name, 0);
          int _number = -1;
          if (!int.TryParse(_numberStr, out _number)) {
            System.GC.KeepAlive(this);
            return;
          }
          _number--;
          // The candidate segments are the polyline's lines. When there is a lead line and a
          // non-empty Offset, a segment from the lead-line anchor to the first polyline point (or
          // to the lead-line start if there is none) is put at index 0.
          List<ValleLia.Math.Line> _lines = GetLinesInPolyline(arg.Viewport);
          if (HaveLine && !Offset.IsEmpty()) {
            ValleLia.Math.Line _line = new ValleLia.Math.Line();
            Point _leadLinePoint = GetBaseLinkEntityLeadLinePoint(arg.Viewport);
            _line.S = _leadLinePoint;
            if (_lines.Count > 0) {
              ValleLia.Math.Line _invalidLine = _lines[0];
              _line.E = _invalidLine.S;
            } else {
              Point _leadLine = GetLeadLineStartPoint(arg.Viewport);
              _line.E = _leadLine;
            }
            _lines.Insert(0, _line);
          }

          // An out-of-range index returns before Backup, so a rejected add leaves no backup and
          // IsModified untouched.
          if (_number < 0 || _number >= _lines.Count) {
            return;
          }

          Backup();
          IsModified = true;
          // With the anchor segment at the front, inserting at index k splits segment k. For
          // example, with points p0 and p1 and k = 1, the new point lands between p0 and p1.
          PointArray _leadLinePoints = LinePoints;
          _leadLinePoints.Insert(_number, arg.Point);
          LinePoints = _leadLinePoints;
          return;
        default:
          System.GC.KeepAlive(this);
          return;
      }
    }

    /// <summary>
    /// 引出線の途中点を削除します。
    /// </summary>
    /// <param name="arg">ポイント情報</param>
    public virtual void DeletePoint(DeletePointArg arg) {
      switch (ValleLia.Math.StringConvert.GetParameterName(arg.Name)) {
        case "PassPoint":       // 引出線の途中点
          // Same 1-based parse as AddPoint. The range check uses leadLinePoints.Count, while the
          // removal works on a copy from LinePoints that is then assigned back.
          string _numberStr = ValleLia.Math.StringConvert.GetParameterParenthesis(arg.Name, 0);
          int _number = -1;
          if (!int.TryParse(_numberStr, out _number)) {
            System.GC.KeepAlive(this);
            return;
          }
          _number--;
          if (Polyline && _number >= 0 && _number < leadLinePoints.Count) {
            Backup();
            IsModified = true;
            PointArray _lps = LinePoints;
            _lps.RemoveAt(_number);
            LinePoints = _lps;
            UpdateAlignment();
          }
          return;
        default:
          System.GC.KeepAlive(this);
          return;
      }
    }

    #region サブテキスト管理クラス

    /// <summary>
    /// テキスト1文字の情報
    /// </summary>
    public class TextPieceInfo {
      /// <summary>
      /// 冷媒口径名が含まれていたらTrue
      /// </summary>
      public bool RefrigerantSizeName = false;

      /// <summary>
      /// 勾配記号を削除しているか
      /// </summary>
      public bool HideSlopeSymbol = false;

      /// <summary>
      /// テキスト本体
      /// </summary>
      public Primitives.Text Text;

      /// <summary>
      /// 幅
      /// </summary>
      public double Width = 0.0;

      /// <summary>
      /// 高さ
      /// </summary>
      public double Height = 0.0;
    }

    /// <summary>
    /// テキストの1行情報
    /// </summary>
    public class TextLineInfo {
      /// <summary>
      /// テキスト1文字の一覧
      /// </summary>
      public List<TextPieceInfo> TextInfos;

      /// <summary>
      /// 矩形
      /// </summary>
      public ValleLia.Math.Rectangle Bounds;

      /// <summary>
      /// 勾配記号が連結して配置されていないかどうかを判定する
      /// </summary>
      public bool IsTailHideSlopeSymbols() {
        // Finds the last piece without HideSlopeSymbol and returns true only if a hidden piece
        // follows it. It also returns true when every piece is hidden or the list is empty.
        // Example: flags [F,T,T] give true, and [T,F] give false.
        for (int _cIndex = TextInfos.Count - 1; _cIndex >= 0; _cIndex--) {
          if (!TextInfos[_cIndex].HideSlopeSymbol) {
            bool _r = _cIndex < TextInfos.Count - 1;
            System.GC.KeepAlive(this);
            return _r;
          }
        }
        System.GC.KeepAlive(this);
        return true;
      }

      /// <summary>
      /// テキストの末尾から勾配記号ばかり連結している部分を消去する
      /// </summary>
      public void RemoveTailHideSlopeSymbols(double charSpace) {
        // Removes pieces from the end while they are hidden or whitespace-only, stopping at the
        // first other piece. Each removal shrinks Bounds.Width by the piece width plus charSpace
        // and moves Center back by half that amount along Vector. Example: width 100, piece 8,
        // space 2 gives width 90 and a center shift of -5.
        for (int _cIndex = TextInfos.Count - 1; _cIndex >= 0; _cIndex--) {
          //勾配記号の空白も消去する
          if (TextInfos[_cIndex].HideSlopeSymbol || TextInfos[_cIndex].Text.Setting.String.Trim().Length == 0) {
            double _charWidth = TextInfos[_cIndex].Width + charSpace;
            Bounds.Width -= _charWidth;
            Point _displacement = Bounds.Vector * _charWidth * 0.5;
            Bounds.Center = Bounds.Center - _displacement;
            TextInfos.RemoveAt(_cIndex);
            continue;
          }
          break;
        }
      }
    }

    /// <summary>
    /// X方向に重ならないように配置していく
    /// </summary>
    public class HighSorter {

      /// <summary>
      /// 結合したZ軸直交の仮想拡大矩形
      /// </summary>
      private Rectangle unionRect;

      /// <summary>
      /// 高さを示す変数に対してソートしていくリスト
      /// </summary>
      private SortedList<Point, Int32Collection> list;
      /// <summary>
      /// Keys are rectangle centers ordered by a PointComparer built from zVector. The union
      /// rectangle starts zero-sized, so the first Add takes the rectangle as it is.
      /// </summary>
      public HighSorter(Point zVector) {
        list = new SortedList<Point, Int32Collection>(new PointComparer(zVector));
        unionRect.Center = ValleLia.Math.Point.Empty;
        unionRect.Normal = ValleLia.Math.Point.Empty;
        unionRect.Vector = ValleLia.Math.Point.Empty;
        unionRect.Width = 0.0;
        unionRect.Height = 0.0;
      }

      /// <summary>
      /// リスト格納数
      /// </summary>
      public int Count {
        get {
          int _r = list.Count;
          System.GC.KeepAlive(this);
          return _r;
        }
      }

      /// <summary>
      /// 全ての格納情報をクリアする
      /// </summary>
      public void Clear() {
        list.Clear();
        System.GC.KeepAlive(this);
      }
      /// <summary>
      /// 矩形とキーを登録する
      /// </summary>
      public void Add(Rectangle rect, int index) {
        // Rectangles with equal centers share one key, and their indexes are appended in insertion
        // order. The same index can be added more than once.
        if (!list.ContainsKey(rect.Center)) {
          list.Add(rect.Center, new Int32Collection());
        }
        list[rect.Center].Add(index);

        // Each later rectangle is projected onto the union's plane, through its center along its
        // normal, before UnionXY, so the union grows only within that plane.
        if (unionRect.IsZeroSize()) {
          unionRect = rect;
        } else {
          Rectangle _rect = rect;
          _rect.Center = Plane.Project(unionRect.Center, unionRect.Normal, _rect.Center);
          unionRect.UnionXY(_rect);
        }
        System.GC.KeepAlive(this);
      }
      /// <summary>
      /// 矩形が重なっているかどうかを取得
      /// </summary>
      public bool IntersectsWithXY(Rectangle rect) {
        // An empty union never reports an intersection. Otherwise the same projection is applied
        // before IntersectsWith.
        if (!unionRect.IsZeroSize()) {
          Rectangle _rect = rect;
          _rect.Center = Plane.Project(unionRect.Center, unionRect.Normal, _rect.Center);
          bool _r = unionRect.IntersectsWith(_rect);
          System.GC.KeepAlive(this);
          return _r;
        }
        System.GC.KeepAlive(this);
        return false;
      }
      /// <summary>
      /// 並び替えたインデックスを取得する
      /// </summary>
      public int[] GetSortedIndexes() {
        // Indexes come out in the comparer's key order, and within one key in the order they were
        // added.
        List<int> _indexes = new List<int>();
        foreach (Int32Collection _indexList in list.Values) {
          foreach (int _index in _indexList) {
            _indexes.Add(_index);
          }
        }
        int[] _r = _indexes.ToArray();
        System.GC.KeepAlive(this);
        return _r;
      }
    }

    /// <summary>
    /// HighSorterの一覧
    /// </summary>
    public partial class HighSorterList : System.Collections.Generic.List<HighSorter> {
      /// <summary>
      /// Vector
      /// </summary>
      private Point zVector;

      public HighSorterList(Point zVector) {
        this.zVector = zVector;
      }
    }

    #endregion サブテキスト管理クラス

    #endregion サブプロパティ

    /// <summary>
    /// 切欠きのあるPrimitiveリストを作成する
    /// </summary>
    /// <param name="drawingSurface">描写先</param>
    /// <param name="export2DSettings">2D/3D出力時の情報</param>
    /// <returns></returns>
    public override CuttingSpacesForExport2D CreateCuttingSpacesForExport2D(IDrawingSurface drawingSurface, Export2DSettings export2DSettings) {
      // A non-background entity returns null rather than an empty collection.
      if (!Background) {
        return null;
      }

      CuttingSpacesForExport2D _r = new CuttingSpacesForExport2D();
      PrimitiveList _pList = this.GetPrimitiveList(drawingSurface, null);
      if (_pList != null) {
        foreach (Primitive _primitive in _pList) {
          // ContainsRefrigerantSizeNameInCircle picks the cutout source. When it is true, only
          // PaintArea fills give polygons. When it is false, each Text primitive's edge corners
          // do. Other primitive types are skipped.
          if (ContainsRefrigerantSizeNameInCircle()) {
            PaintArea _filling = _primitive as PaintArea;
            if (_filling == null) {
              continue;
            }
            // Points are shifted by ExternalBasePoint. With a surface, they are then multiplied by
            // TransformMatrix, scaled by TransformScale and offset by TransformOffset, in that
            // order.
            Math.PointArray _data = _filling.Points.Clone();
            _data += export2DSettings.ExternalBasePoint;
            if (drawingSurface != null) {
              ValleLia.Math.Matrix _tm = drawingSurface.TransformMatrix;
              _data *= _tm;
              _data *= drawingSurface.TransformScale;
              ValleLia.Math.Point _os = drawingSurface.TransformOffset;
              _data += _os;
            }
            _r.Add(_data);
          } else {
            Primitives.Text _txtPrimitive = _primitive as Primitives.Text;
            if (_txtPrimitive == null) {
              continue;
            }
            Math.Point[] _edge = _txtPrimitive.GetEdge(drawingSurface);
            if (_edge == null) {
              continue;
            }

            // Text corners get the same per-vertex sequence, with the ExternalBasePoint shift
            // first and the surface transforms after it.
            ValleLia.Math.PointArray _data = new ValleLia.Math.PointArray();
            for (int _vIndex = 0; _vIndex < _edge.Length; _vIndex++) {
              Math.Point _vertex = _edge[_vIndex] + export2DSettings.ExternalBasePoint;
              if (drawingSurface != null) {
                ValleLia.Math.Matrix _tm = drawingSurface.TransformMatrix;
                _vertex *= _tm;
                _vertex *= drawingSurface.TransformScale;
                ValleLia.Math.Point _os = drawingSurface.TransformOffset;
                _vertex += _os;
              }
              _data.Add(_vertex);
            }
            _r.Add(_data);
          }
        }
      }
      System.GC.KeepAlive(this);
      return _r;
    }

    #region ICommonLinkEntity メンバー

    /// <summary>
    /// 指定した IDListのいずれかの要素とリンクしているかどうかを返します
    /// </summary>
    /// <param name="externalID">対象とする IDListの情報</param>
    /// <returns>指定した IDListのいずれかの要素とリンクしているかどうか</returns>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool IsLinkingExternalEntity(uint externalID) {
      // The single link is checked when both LinkID and ExternalLinkID are set. Otherwise
      // externalID is looked up in the lead-line external ID list.
      if (!IsLinkingExternalEntity()) {
        return false;
      }
      if (LinkID != 0 && ExternalLinkID != 0) {
        if (ExternalLinkID == externalID) {
          return true;
        }
      } else if (LeadLineEntIDs != null && ExternalLeadLineEntIDs != null && ExternalLeadLineEntIDs.Contains(externalID)) {
        System.GC.KeepAlive(this);
        return true;
      }
      return false;
    }

    /// <summary>
    /// 他要素とのデータリンクを保持しているかどうかを返します
    /// </summary>
    /// <returns></returns>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool IsLinkingExternalEntity() {
      // A nonzero LinkID settles the answer on ExternalLinkID alone. Otherwise the answer is true
      // when any lead-line external ID is nonzero, and false when either list is null.
      if (!CanLinkExternalEntity()) {
        return false;
      }
      if (LinkID != 0) {
        return ExternalLinkID != 0;
      }
      if (LeadLineEntIDs == null || ExternalLeadLineEntIDs == null) {
        return false;
      }
      foreach (uint _externalID in ExternalLeadLineEntIDs) {
        if (_externalID != 0) {
          System.GC.KeepAlive(this);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// 自身で保持するIDListと対応する要素の接続状態を更新します
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool UpdateMeInLinkExternal() {
      if (!CanLinkExternalEntity()) {
        return false;
      }

      bool _editState = false;

      // Builds (external, entity) key pairs from the single link or the parallel lists, skipping
      // zero external IDs. The loop reads ExternalLeadLineEntIDs at each index of LeadLineEntIDs,
      // so the two lists are kept in step; every removal below touches both.
      EntityKeys _eKeys = new EntityKeys();
      if (LinkID != 0 && ExternalLinkID != 0) {
        _eKeys.Add(ExternalLinkID, LinkID);
      } else if (LeadLineEntIDs != null && LeadLineEntIDs.Count > 0 && ExternalLeadLineEntIDs != null) {
        int _count = LeadLineEntIDs.Count;
        for (int _cnt = 0; _cnt < _count; _cnt++) {
          uint _externalID = ExternalLeadLineEntIDs[_cnt];
          uint _entID = LeadLineEntIDs[_cnt];
          if (_externalID != 0) {
            _eKeys.Add(_externalID, _entID);
          }
        }
      }
      // With no keys, the method returns false and changes nothing.
      if (_eKeys.Count == 0) {
        System.GC.KeepAlive(this);
        return false;
      }
      UInt32Collection _notLinkKeys = new UInt32Collection();
      UInt32Collection _hideLinks = new UInt32Collection();
      UInt32Collection _deleteLinks = new UInt32Collection();

      ClassifyLinkngExternalIDs(_notLinkKeys, _hideLinks, _deleteLinks);

      uint _baseExternalID = 0;
      LinkageItem _liD = GetLinkageItemWithExternal("RouteInfomationLink",
                                                    ref _baseExternalID);
      // If the base linkage's external ID is hidden, the entity is marked hidden and the method
      // returns at once, skipping all other reconciliation. It returns true only when the state
      // newly changed.
      if (_hideLinks.Contains(_baseExternalID)) {
        if (!isHide) {
          Backup();
          isHide = true;
          _editState = true;
        }
        return _editState;
      }
      // Otherwise a previously hidden entity becomes visible again, and that counts as an edit.
      if (isHide) {
        Backup();
        isHide = false;
        _editState = true;
      }
      // Deletion of the base linkage's external element deletes this entity itself.
      if (_deleteLinks.Contains(_baseExternalID)) {
        Delete();
        return true;
      }
      // Pairs whose external ID was deleted are removed from both lists, walking backward so
      // removals do not shift indexes not yet visited.
      if (_deleteLinks.Count > 0) {
        List<uint> _lIds = leadLineEntIDs;
        if (_lIds != null) {
          for (int _leCnt = _lIds.Count - 1; _leCnt >= 0; _leCnt--) {
            if (_deleteLinks.Contains(externalLeadLineEntIDs[_leCnt])) {
              Backup();
              externalLeadLineEntIDs.RemoveAt(_leCnt);
              leadLineEntIDs.RemoveAt(_leCnt);
              _editState = true;
            }
          }
        }
      }
      // For each key that is not hidden and whose entity can no longer be found: if it is the base
      // linkage pair, the entity deletes itself. Otherwise the first matching list pair is
      // removed, and the break avoids using the now stale _count.
      foreach (EntityKey _k in _eKeys) {
        if (_hideLinks.Contains(_k.ExternalID)) {
          continue;
        }
        if (FindEntity(_k.ExternalID, _k.EntityID) != null) {
          continue;
        }
        if (_k.ExternalID == _baseExternalID && _k.EntityID == _liD.ID) {
          Delete();
          System.GC.KeepAlive(this);
          return true;
        }
        List<uint> _lIds = leadLineEntIDs;
        if (_lIds == null) {
          continue;
        }
        int _count = _lIds.Count;
        for (int _cnt = 0; _cnt < _count; _cnt++) {
          if (_k.ExternalID == externalLeadLineEntIDs[_cnt] && _k.EntityID == leadLineEntIDs[_cnt]) {
            Backup();
            externalLeadLineEntIDs.RemoveAt(_cnt);
            leadLineEntIDs.RemoveAt(_cnt);
            _editState = true;
            break;
          }
        }
      }
      // If UpdateLinkPoint reports a change, that counts as an edit. Otherwise, when BasePoint
      // moved, Offset is reduced by the move unless TextPositionLocked is set, so BasePoint +
      // Offset keeps its value.
      Point _befBP = BasePoint;
      bool _result = false;
      UpdateLinkPoint(BasePoint, ref _result);
      if (_result) {
        _editState = true;
      } else if (!BasePoint.IsNear(_befBP)) {
        if (!TextPositionLocked) {
          Point _mover = BasePoint - _befBP;
          Point _ofPos = Offset - _mover;
          Offset = _ofPos;
        }
        UpdateAlignmentNoTextMove(true);
        _editState = true;
      }

      // The text is regenerated when it differs from GetDisplayText, with stopLinkUpdate set
      // around CreateStringFormat.
      if (String != GetDisplayText()) {
        stopLinkUpdate = true;
        CreateStringFormat();
        stopLinkUpdate = false;
        _editState = true;
      }

      // A difference in any of the three sub strings triggers one UpdateSubString call.
      if (SubStringText != GetDisplaySubText(1) || SubString2Text != GetDisplaySubText(2)
        || SubString3Text != GetDisplaySubText(3)) {
        UpdateSubString(null);
        _editState = true;
      }
      return _editState;
    }
    /// <summary>
    /// 接続情報を置き換えます
    /// </summary>
    /// <param name="externalID">基準ID</param>
    /// <param name="replaceIDs">新旧IDマップ</param>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool ReplaceExternalEntityIDs(uint externalID, ValleLia.Tools.UInt32Dictionary replaceIDs) {
      // An external entity, an entity that cannot link, or one not linked to externalID returns
      // false before Backup.
      if (IsExternal) {
        return false;
      }
      if (!CanLinkExternalEntity()) {
        return false;
      }
      if (!IsLinkingExternalEntity(externalID)) {
        return false;
      }
      Backup();
      // In single-link mode, linkID is remapped through replaceIDs, or cleared to 0 when it has no
      // mapping.
      if (externalLinkID != 0 && linkID != 0) {
        if (externalLinkID == externalID) {
          if (replaceIDs.ContainsKey(linkID)) {
            linkID = replaceIDs[linkID];
          } else {
            linkID = 0;
          }
        }
      } else if (externalLeadLineEntIDs != null) {
        // Lead-line entries for externalID are remapped. Unmapped entries are removed from both
        // lists, and _e steps back so the next entry is not skipped. Example: unmapped entries at
        // 2 and 3 both get removed.
        List<uint> _ln = leadLineEntIDs;
        if (_ln != null) {
          for (int _e = 0; _e < _ln.Count; _e++) {
            if (externalLeadLineEntIDs[_e] != externalID) {
              continue;
            }
            uint _r = leadLineEntIDs[_e];
            if (replaceIDs.ContainsKey(_r)) {
              leadLineEntIDs[_e] = replaceIDs[_r];
              continue;
            }
            externalLeadLineEntIDs.RemoveAt(_e);
            leadLineEntIDs.RemoveAt(_e);
            _e--;
          }
        }
      }
      System.GC.KeepAlive(this);
      // Once past the guards, the method returns true even if no ID actually changed.
      return true;
    }
    #endregion ICommonLinkEntity メンバー

    #region ICommonEntity メンバー

    /// <summary>
    /// 描写している面を表示をコピーします。
    /// </summary>
    /// <param name="sourceViewportID">元としたコピー要素の描写ID</param>
    /// <param name="copyViewportID">複製先の描写ID</param>
    public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID) {
      // After the base copy, the source viewport's sub-string offset is stored under
      // copyViewportID, overwriting any existing value. Nothing is copied when the dictionary is
      // null or has no entry for the source.
      base.CopyViewportInfo(sourceViewportID, copyViewportID);
      Point _sOffset = new Point();
      if (subStringOffsets != null && subStringOffsets.TryGetValue(sourceViewportID, out _sOffset)) {
        subStringOffsets[copyViewportID] = _sOffset;
      }
      System.GC.KeepAlive(this);
    }

    #endregion ICommonEntity メンバー
  }
}
