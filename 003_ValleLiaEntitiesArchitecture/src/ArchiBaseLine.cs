/*
 * Models an architectural grid line as a 2D base point and direction, and works out how it is
 * drawn, labelled with balloons and edited in each viewport. Per-viewport settings live in
 * shapeSettings, keyed by viewport ID, with key 0 holding the defaults. Most get_X(viewportID)
 * accessors read the viewport's own ShapeSetting only when its ManualedPoint or ManualedSize group
 * bit is set, and otherwise fall back to a default. Each set_X first creates that entry and
 * switches its group on. Drawing runs GetShapeVector, then GetDrawShapeOfViewportLine (fit the
 * line to the viewport or print frame and leave room for balloons), then GetDrawShape (apply
 * manual lengths); its result feeds GetPrimitive, the balloon point getters, search points and
 * trackers. External references take visibility from each viewport's
 * ExternalArchiBaseLineSettings, IDs in tentativeViewportIDs force a temporary display, and
 * GC.KeepAlive calls only keep this instance reachable up to that point.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;


namespace ValleLia.Entities.Architecture
{
  /// <summary>
  /// 建築基準線クラス
  /// </summary>
  [Serializable ()]
  public class ArchiBaseLine : Entity, IMove, IRotate, IScale, IReverse, IMeasureMoveable
  {
    /// <summary>
    /// 文字列 描画タイプ
    /// </summary>
    public enum TextTypes
    {
      /// <summary>
      /// 平面文字列
      /// </summary>
      Plane      = 0,
      /// <summary>
      /// 傾斜文字列
      /// </summary>
      Lean       = 1,
      /// <summary>
      /// 傾斜垂直文字列
      /// </summary>
      VerticalLean  = 2,
      /// <summary>
      /// get_TextType never returns Horizontal or Normal, and set_TextType changes no flag bits for
      /// them; only Plane, Lean and VerticalLean map onto the TextLean and TextVertical bits of a
      /// ShapeSetting.
      /// </summary>
      Horizontal = 3,
      Normal = 4,
    };

    #region フラグのビット位置
    /// <summary>
    /// Bit positions inside ShapeSetting.baseLineFlags. Each must match the mask of the same name
    /// in ShapeSetting (position 0 with 0x0001, 1 with 0x0002, up to 15 with 0x8000), because
    /// getters in both classes shift by these positions while ShapeSetting setters OR in the masks;
    /// changing one side alone would make reads and writes disagree.
    /// </summary>
    private const Int32 ShowShapeIndex      = 0;
    private const Int32 ShowFloatingIndex   = 1;
    private const Int32 ShowBalloonSIndex   = 2;
    private const Int32 ShowBalloonEIndex   = 3;
    private const Int32 TextLeanIndex       = 4;
    private const Int32 TextVerticalIndex   = 5;
    private const Int32 TextReverseIndex    = 6;
    /// <summary>
    /// Positions 13 to 15 sit apart from the display bits. Bit 14 gates the length and extension
    /// group and bit 15 gates the display, balloon and text group: for viewport IDs above 0, a
    /// getter uses the entry's own value only while the matching group bit is set.
    /// </summary>
    private const Int32 IsXlineIndex        = 13;
    private const Int32 ManualedPointIndex  = 14;
    private const Int32 ManualedSizeIndex   = 15;
    #endregion

    #region メンバ変数
    /// <summary>
    /// ペン色番号
    /// </summary>
    private Int16 penColor;

    /// <summary>
    /// ペン太さ番号
    /// </summary>
    private Int16 penWidth;

    /// <summary>
    /// ペンパターン番号
    /// </summary>
    private Int16 penPattern;

    /// <summary>
    /// カスタムカラーコード
    /// </summary>
    private UInt32 cgColor;

    /// <summary>
    /// 基準座標
    /// </summary>
    private Point2D basePoint;

    /// <summary>
    /// ベクトル
    /// </summary>
    private Point2D vector;

    /// <summary>
    /// 建築基準線名
    /// </summary>
    private String baseLineName;

    /// <summary>
    /// 文字欄 フォント
    /// </summary>
    private String textFamilyName;

    /// <summary>
    /// 文字欄 イタリック
    /// </summary>
    private Boolean textItalic;

    /// <summary>
    /// 文字欄 太字
    /// </summary>
    private Boolean textBold;

    /// <summary>
    /// 文字列の色
    /// </summary>
    private Int16 textColor;

    /// <summary>
    /// バルーン色
    /// </summary>
    private Int16 balloonColor;

    /// <summary>
    /// バルーン幅
    /// </summary>
    private Int16 balloonWidth;

    /// <summary>
    /// 延長線始点オフセットの初期値を使う
    /// </summary>
    private Boolean isDefaultLengthSection;

    /// <summary>
    /// ビューポートごとの設定
    /// </summary>
    private Dictionary<UInt32, ShapeSetting> shapeSettings;

    /// <summary>
    /// 仮の表示をしているビューポート
    /// </summary>
    [NonSerialized ()]
    private List<UInt32> tentativeViewportIDs;
    #endregion
    
    #region コンストラクタ
    /// <summary>
    /// クラスの初期化
    /// </summary>
    public ArchiBaseLine ()
    {
      // Key 0 starts with a default ShapeSetting (line, floating label and S balloon on, E balloon
      // off, every size 0). set_Manualed, DefaultHideAreaList and the get_Default*Balloon* methods
      // read this[0] and rely on it being present.
      shapeSettings       = new Dictionary<UInt32, ShapeSetting> ();
      shapeSettings [0]   = new ShapeSetting ();
      // tentativeViewportIDs is marked NonSerialized and is not part of Read or Write; it is
      // filled only by TentativeDisplay and Copy.
      tentativeViewportIDs  = new List<UInt32> ();
    }
    #endregion

    #region プロパティ
    /// <summary>
    /// ベクトル
    /// </summary>
    public Point Vector
    {
      get 
      {
        // The stored direction is 2D; reading it adds Z = 0 and does not normalize it.
        Point p = new Point (vector.X, vector.Y, 0);
        GC.KeepAlive (this);
        return p;
      }
      set
      {
        // Only X and Y are kept, e.g. setting (3, 4, 5) stores (3, 4) and reads back as (3, 4, 0).
        // The value is not normalized here, unlike in Rotate and Reverse, which call UnitVectorXY.
        Point2D p = new Point2D (value.X, value.Y);
        
        // The 2D values are compared first, so Backup and the list clearing run only on a real
        // change.
        if (vector == p) GC.KeepAlive (this);
        else
        {
          Backup ();
          vector = p;
          
          // Changes to the direction, name, base point and to line or floating-label visibility
          // clear the database's grid-line lists; the pen, text and balloon style setters do not.
          Database.ClearArchiBaseLineLists ();
          GC.KeepAlive (this);
        }
      }
    }

    /// <summary>
    /// 法線ベクトル
    /// ※読み出し専用
    /// </summary>
    public Point Normal
    {
      get 
      {
        // The normal is always the Z axis, whatever is stored; GetShapeNormal, GetBoundingBox and
        // the vertical measuring points build on this.
        Point p = Point.ZVector;
        GC.KeepAlive (this);
        return p;
      }
    }

    /// <summary>
    /// 表示Yベクトル
    /// </summary>
    public Point YVector
    {
      get
      {
        Point v = Vector;
        Point n = Normal;
        // Point.Cross of Normal and Vector gives the in-plane perpendicular of the direction,
        // which is then normalized to unit length.
        Point ynv = Point.Cross (n, v);
        Point yv = ynv.UnitVector ();
        GC.KeepAlive (this);
        return yv;
      }
    }

    /// <summary>
    /// 建築基準線名
    /// </summary>
    public String BaseLineName
    {
      get 
      {
        return baseLineName;
      }
      set
      {
        // Strings compare by value, so assigning the same name again skips Backup and the list
        // clearing.
        if (baseLineName == value) GC.KeepAlive (this);
        else
        {
          Backup ();
          baseLineName = value;
          
          Database.ClearArchiBaseLineLists ();
          GC.KeepAlive (this);
        }
      }
    }

    /// <summary>
    /// 文字欄 フォント
    /// </summary>
    public String TextFamilyName
    {
      get 
      {
        return textFamilyName;
      }
      set
      {
        if (textFamilyName == value) GC.KeepAlive (this);
        else
        {
          Backup ();
          textFamilyName = value;
        }
      }
    }

    /// <summary>
    /// 文字欄 イタリック
    /// </summary>
    public Boolean TextItalic
    {
      get 
      {
        return textItalic;
      }
      set
      {
        if (textItalic != value)
        {
          Backup ();
          textItalic = value;
        }
      }
    }

    /// <summary>
    /// 文字欄 太字
    /// </summary>
    public Boolean TextBold
    {
      get
      {
        return textBold;
      }
      set
      {
        if (textBold != value)
        {
          Backup ();
          textBold = value;
        }
      }
    }

    /// <summary>
    /// 文字列の色
    /// </summary>
    public Int16 TextColor
    {
      get
      {
        return textColor;
      }
      set
      {
        if (textColor != value)
        {
          Backup ();
          textColor = value;
        }
      }
    }

    /// <summary>
    /// バルーン色
    /// </summary>
    public Int16 BalloonColor
    {
      get
      {
        return balloonColor;
      }
      set
      {
        if (balloonColor != value)
        {
          Backup ();
          balloonColor   = value;
        }
      }
    }

    /// <summary>
    /// バルーン幅
    /// </summary>
    public Int16 BalloonWidth
    {
      get
      {
        return balloonWidth;
      }
      set
      {
        if (balloonWidth != value)
        {
          Backup ();
          balloonWidth   = value;
        }
      }
    }

    /// <summary>
    /// 起点をビューポートの枠線位置で自動調整しない
    /// </summary>
    public Boolean get_ManualedPoint (UInt32 viewportID)
    {
      // Reads bit 14 of the viewport's own entry. A viewport without an entry reports false; there
      // is no fallback to viewport 0 here.
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return false;

      Boolean result = (settingItem.baseLineFlags >> ManualedPointIndex & 0x0001U) != 0;
      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// 起点をビューポートの枠線位置で自動調整しない
    /// </summary>
    public void set_ManualedPoint (UInt32 viewportID, Boolean value)
    {
      // The flag can only be stored in a per-viewport entry, so one is created first; for a
      // viewport above 0 it is a copy of viewport 0 with both group bits cleared (see
      // set_Manualed).
      if (get_Manualed (viewportID) == false)
        set_Manualed (viewportID, true);
      
      ShapeSetting settingItem = this [viewportID];      
      // Nothing is backed up when the bit already has the requested value.
      if ((settingItem.baseLineFlags >> ManualedPointIndex & 0x0001U) == (value ? 1U : 0U))
      {
        GC.KeepAlive (this);
        return;
      }
      
      Backup ();      

      // Switching manual point mode on snapshots the line as currently drawn, so the displayed
      // line keeps its ends. GetDrawShape runs before the flag is written, so it still reflects
      // the automatic layout; writing the flag first would make it read the lengths that are about
      // to be replaced.
      if (value)
      {
        IDrawingSurface drawingSurface = FindViewport (viewportID);
        
        Line drawShape = GetDrawShape (drawingSurface);
        // LengthS is the Point.Valvavan value of (drawn start − BasePoint) with −drawShape.Vector,
        // and LengthE the value of (drawn end − BasePoint) with drawShape.Vector.
        if (IsDrawShape (drawingSurface)) 
        {
          Point shapeVector = -drawShape.Vector;
          Point vector = drawShape.S - BasePoint;
          // Example: base point (0,0), unit vector (1,0), drawn S at (-30,0). The valvavan product of
          // (-30,0) and (-1,0) is 30, so LengthS = 30.
          settingItem.LengthS = Point.Valvavan (vector, shapeVector);
          
          Point vectorE = drawShape.Vector;
          Point vectorE2 = drawShape.E - BasePoint;
          settingItem.LengthE = Point.Valvavan (vectorE2, vectorE);
        }
        else
        {
          // A line not drawn in this viewport has no shape to measure, so both lengths are set to
          // 1000.
          settingItem.LengthS = 1000;
          settingItem.LengthE = 1000;
        }
      }
      // Switching manual point mode off only clears the bit; LengthS and LengthE stay in the
      // entry, but for viewports above 0 get_LengthS and get_LengthE then return 0 and get_IsXline
      // the default.
      settingItem.ManualedPoint = value;

      GC.KeepAlive (this);
    }

    /// <summary>
    /// 線の起点から引出線の始点への距離
    /// </summary>
    public Double get_LengthS (UInt32 viewportID)
    {
      // No entry gives 0, and for IDs above 0 an entry without bit 14 also gives 0, not the
      // viewport-0 length; viewport 0 always returns its stored value.
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return 0;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedPointIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return 0;
      }

      return settingItem.LengthS;
    }

    /// <summary>
    /// 線の起点から引出線の始点への距離
    /// </summary>
    public void set_LengthS (UInt32 viewportID, Double value)
    {
      // Order matters: enabling manual mode snapshots the drawn lengths, switching the extension
      // line off snapshots them again, and only then is the requested value written, so LengthE
      // keeps its drawn value.
      if (get_ManualedPoint (viewportID) == false)
        set_ManualedPoint (viewportID, true);
      
      if (get_IsXline (viewportID))
        set_IsXline (viewportID, false);      
      
      ShapeSetting settingItem = this [viewportID];      
      // Unlike the balloon and text setters, lengths are neither rounded nor clamped, so negative
      // values are stored as given.
      if (settingItem.LengthS != value)
      {      
        Backup ();      
        settingItem.LengthS = value;
      }
    }

    /// <summary>
    /// 線の起点から引出線の終点への距離
    /// </summary>
    public Double get_LengthE (UInt32 viewportID)
    {
      // Same fallback as get_LengthS: 0 for a missing entry or an unflagged entry above viewport
      // 0.
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return 0;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedPointIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return 0;
      }

      return settingItem.LengthE;
    }

    /// <summary>
    /// 線の起点から引出線の終点への距離
    /// </summary>
    public void set_LengthE (UInt32 viewportID, Double value)
    {
      // Same order as set_LengthS; here LengthS keeps its snapshot while LengthE takes the value.
      if (get_ManualedPoint (viewportID) == false)
        set_ManualedPoint (viewportID, true);
      
      if (get_IsXline (viewportID))
        set_IsXline (viewportID, false);      
      
      ShapeSetting settingItem  = this [viewportID];      
      if (settingItem.LengthE != value)
      {      
        Backup ();      
        settingItem.LengthE = value;
      }
    }

    /// <summary>
    /// 延長線
    /// </summary>
    public Boolean get_IsXline (UInt32 viewportID)
    {
      // A missing entry, or an unflagged entry above viewport 0, returns DefaultIsXline, which is
      // also true whenever viewport 0 itself is not in manual point mode.
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultIsXline;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedPointIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultIsXline;
      }

      Boolean result  = (settingItem.baseLineFlags >> IsXlineIndex & 0x0001U) != 0;
      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// 延長線
    /// </summary>
    public void set_IsXline (UInt32 viewportID, Boolean value)
    {
      // The extension bit lives in the point group, so manual point mode is switched on first,
      // which also snapshots the drawn lengths.
      if (get_ManualedPoint (viewportID) == false)
        set_ManualedPoint (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if ((settingItem.baseLineFlags >> IsXlineIndex & 0x0001U) == (value ? 1U : 0U))
      {
        GC.KeepAlive (this);
        return;
      }
      
      Backup ();      

      #region 延長線を解除するときは現在の表示長さを設定する
      // The shape is read before IsXline is cleared, so GetDrawShape still sees the extension
      // setting; a line not drawn here gets 1000 for both lengths, as in set_ManualedPoint.
      if (value == false)
      {
        IDrawingSurface drawingSurface = FindViewport (viewportID);
        
        Line drawShape = GetDrawShape (drawingSurface);
        if (IsDrawShape (drawingSurface)) 
        {
          Point shapeVector = -drawShape.Vector;
          Point vector = drawShape.S - BasePoint;
          settingItem.LengthS = Point.Valvavan (vector, shapeVector);
          
          Point vectorE = drawShape.Vector;
          Point vectorE2 = drawShape.E - BasePoint;
          settingItem.LengthE = Point.Valvavan (vectorE2, vectorE);
        }
        else
        {
          settingItem.LengthS = 1000;
          settingItem.LengthE = 1000;
        }
      }
      #endregion
      
      // Switching the extension on stores only the bit; the lengths stay but GetDrawShape ignores
      // them while IsXline is set and uses the frame-fitted line instead.
      settingItem.IsXline  = value;

      GC.KeepAlive (this);
    }

    /// <summary>
    /// 非表示区間のリスト
    /// </summary>
    public List<HideArea> get_HideAreaList (UInt32 viewportID)
    {
      // Unlike the other getters there is no group-bit check: any existing entry returns its own
      // list, and only a missing entry falls back to viewport 0's.
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultHideAreaList;

      // The stored list itself is returned, so a caller that changes it changes the setting
      // without a Backup.
      List<HideArea> result = settingItem.GetHideAreaList ();
      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// 形状をビューポートの枠線位置で自動調整しない
    /// </summary>
    public Boolean get_ManualedSize (UInt32 viewportID)
    {
      // Bit 15 gates the display, balloon and text values; as with get_ManualedPoint, a missing
      // entry reports false rather than viewport 0's bit.
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return false;

      Boolean result = (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) != 0;
      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// 形状をビューポートの枠線位置で自動調整しない
    /// </summary>
    public void set_ManualedSize (UInt32 viewportID, Boolean value)
    {
      // The viewport entry is created first if needed. Unlike set_ManualedPoint, switching this
      // group on copies nothing from the drawing: the entry keeps the values it already holds,
      // copied from viewport 0 when it was created.
      if (get_Manualed (viewportID) == false)
        set_Manualed (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if ((settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == (value ? 1U : 0U))
      {
        GC.KeepAlive (this);
        return;
      }

      Backup ();      

      settingItem.ManualedSize  = value;
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 浮き表示
    /// </summary>
    public Boolean get_ShowFloating (UInt32 viewportID)
    {
      // Pattern of every size-group getter: no entry gives the viewport-0 value, an entry above 0
      // without bit 15 gives the viewport-0 value, and otherwise the entry's own bit or number is
      // returned.
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultShowFloating;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultShowFloating;
      }

      Boolean result  = (settingItem.baseLineFlags >> ShowFloatingIndex & 0x0001U) != 0;
      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// 浮き表示
    /// </summary>
    public void set_ShowFloating (UInt32 viewportID, Boolean value)
    {
      // Switching the size group on freezes every other size-group value of this viewport at its
      // current copy; from then on they no longer follow changes to viewport 0.
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if ((settingItem.baseLineFlags >> ShowFloatingIndex & 0x0001U) == (value ? 1U : 0U))
      {
        GC.KeepAlive (this);
        return;
      }
      
      Backup ();      

      settingItem.ShowFloating  = value;
      // Visibility changes clear the grid-line lists; the balloon and text setters below do not.
      Database.ClearArchiBaseLineLists ();
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 建築基準線
    /// </summary>
    public Boolean get_ShowShape (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultShowShape;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultShowShape;
      }

      Boolean result  = (settingItem.baseLineFlags >> ShowShapeIndex & 0x0001U) != 0;
      GC.KeepAlive (this);
      return result;
    }    

    /// <summary>
    /// 建築基準線
    /// </summary>
    public void set_ShowShape (UInt32 viewportID, Boolean value)
    {
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if ((settingItem.baseLineFlags >> ShowShapeIndex & 0x0001U) == (value ? 1U : 0U))
      {
        GC.KeepAlive (this);
        return;
      }
      
      Backup ();      

      settingItem.ShowShape     = value;
      Database.ClearArchiBaseLineLists ();
      GC.KeepAlive (this);
    }

    /// <summary>
    /// S側吹き出しを表示する
    /// </summary>
    public Boolean get_ShowBalloonS (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultShowBalloonS;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultShowBalloonS;
      }

      Boolean result  = (settingItem.baseLineFlags >> ShowBalloonSIndex & 0x0001U) != 0;      
      GC.KeepAlive (this);
      return result;
    }    

    /// <summary>
    /// S側吹き出しを表示する
    /// </summary>
    public void set_ShowBalloonS (UInt32 viewportID, Boolean value)
    {
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if ((settingItem.baseLineFlags >> ShowBalloonSIndex & 0x0001U) == (value ? 1U : 0U))
      {
        GC.KeepAlive (this);
        return;
      }

      Backup ();      
      
      // S balloon visibility changes only the bit; no list clearing follows.
      settingItem.ShowBalloonS  = value;      
      GC.KeepAlive (this);
    }    

    /// <summary>
    /// E側吹き出しを表示する
    /// </summary>
    public Boolean get_ShowBalloonE (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultShowBalloonE;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultShowBalloonE;
      }

      Boolean result  = (settingItem.baseLineFlags >> ShowBalloonEIndex & 0x0001U) != 0;      
      GC.KeepAlive (this);
      return result;
    }    

    /// <summary>
    /// E側吹き出しを表示する
    /// </summary>
    public void set_ShowBalloonE (UInt32 viewportID, Boolean value)
    {
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if ((settingItem.baseLineFlags >> ShowBalloonEIndex & 0x0001U) == (value ? 1U : 0U))
      {
        GC.KeepAlive (this);
        return;
      }

      Backup ();      
      
      settingItem.ShowBalloonE = value;      
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 吹き出し 半径
    /// </summary>
    public Double get_BalloonRadius (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultBalloonRadius;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultBalloonRadius;
      }

      return settingItem.BalloonRadius;
    }

    /// <summary>
    /// 吹き出し 半径
    /// </summary>
    public void set_BalloonRadius (UInt32 viewportID, Double value)
    {
      // Radius, offsets, text size, magnification and spacing are rounded with Calc.RoundEntity
      // and then clamped at 0, e.g. −3 stores 0. The comparison uses the rounded value, so a value
      // that rounds to the stored one causes no Backup.
      value = Calc.RoundEntity (value);
      if (value < 0) value = 0;
      
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if (settingItem.BalloonRadius != value)
      {
        Backup ();      
        settingItem.BalloonRadius = value;
      }
    }
    
    /// <summary>
    /// 吹き出し S側オフセット
    /// </summary>
    public Double get_BalloonOffsetS (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultBalloonOffsetS;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultBalloonOffsetS;
      }

      return settingItem.BalloonOffsetS;
    }
    
    /// <summary>
    /// 吹き出し S側オフセット
    /// </summary>
    public void set_BalloonOffsetS (UInt32 viewportID, Double value)
    {
      value = Calc.RoundEntity (value);
      if (value < 0) value = 0;
      
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if (settingItem.BalloonOffsetS != value)
      {
        Backup ();      
        settingItem.BalloonOffsetS = value;
      }
    }
    
    /// <summary>
    /// 吹き出し E側オフセット
    /// </summary>
    public Double get_BalloonOffsetE (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultBalloonOffsetE;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultBalloonOffsetE;
      }

      return settingItem.BalloonOffsetE;
    }
    
    /// <summary>
    /// 吹き出し E側オフセット
    /// </summary>
    public void set_BalloonOffsetE (UInt32 viewportID, Double value)
    {
      value = Calc.RoundEntity (value);
      if (value < 0) value = 0;
      
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if (settingItem.BalloonOffsetE != value)
      {
        Backup ();      
        settingItem.BalloonOffsetE = value;
      }
    }

    /// <summary>
    /// 文字欄 文字サイズ
    /// </summary>
    public Double get_TextSize (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultTextSize;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultTextSize;
      }

      return settingItem.TextSize;
    }    

    /// <summary>
    /// 文字欄 文字サイズ
    /// </summary>
    public void set_TextSize (UInt32 viewportID, Double value)
    {
      value = Calc.RoundEntity (value);
      if (value < 0) value = 0;
      
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if (settingItem.TextSize != value)
      {
        Backup ();      
        settingItem.TextSize      = value;
      }
    }

    /// <summary>
    /// 文字欄 文字倍率
    /// </summary>
    public Double get_TextMagnification (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultTextMagnification;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultTextMagnification;
      }

      return settingItem.TextMagnification;
    }

    /// <summary>
    /// 文字欄 文字倍率
    /// </summary>
    public void set_TextMagnification (UInt32 viewportID, Double value)
    {
      value = Calc.RoundEntity (value);
      if (value < 0) value = 0;
      
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if (settingItem.TextMagnification != value)
      {
        Backup ();      
        settingItem.TextMagnification = value;
      }
    }

    /// <summary>
    /// 文字欄 文字間隔
    /// </summary>
    public Double get_TextSpace (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultTextSpace;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultTextSpace;
      }

      return settingItem.TextSpace;
    }

    /// <summary>
    /// 文字欄 文字間隔
    /// </summary>
    public void set_TextSpace (UInt32 viewportID, Double value)
    {
      value = Calc.RoundEntity (value);
      if (value < 0) value = 0;
      
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if (settingItem.TextSpace != value)
      {
        Backup ();      
        settingItem.TextSpace     = value;
      }
    }

    /// <summary>
    /// 文字欄 傾斜描画の有効化
    /// </summary>
    public Boolean get_TextLean (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultTextLean;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultTextLean;
      }

      Boolean result  = (settingItem.baseLineFlags >> TextLeanIndex & 0x0001U) != 0;      
      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// 文字欄 傾斜描画の有効化
    /// </summary>
    public void set_TextLean (UInt32 viewportID, Boolean value)
    {
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if ((settingItem.baseLineFlags >> TextLeanIndex & 0x0001U) == (value ? 1U : 0U))
      {
        GC.KeepAlive (this);
        return;
      }
      
      Backup ();      
      
      settingItem.TextLean      = value;      
      GC.KeepAlive (this);
    }    

    /// <summary>
    /// 文字欄 垂直傾斜描画の有効化
    /// </summary>
    public Boolean get_TextVertical (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultTextVertical;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultTextVertical;
      }

      Boolean result  = (settingItem.baseLineFlags >> TextVerticalIndex & 0x0001U) != 0;      
      GC.KeepAlive (this);
      return result;
    }
    
    /// <summary>
    /// 文字欄 垂直傾斜描画の有効化
    /// </summary>
    public void set_TextVertical (UInt32 viewportID, Boolean value)
    {
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if ((settingItem.baseLineFlags >> TextVerticalIndex & 0x0001U) == (value ? 1U : 0U))
      {
        GC.KeepAlive (this);
        return;
      }
      
      Backup ();      
      
      settingItem.TextVertical  = value;      
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 文字列描画タイプ
    /// </summary>
    public TextTypes get_TextType (UInt32 viewportID)
    {
      // Same fallback as the other size-group getters, to viewport 0's derived type.
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultTextType;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultTextType;
      }

      // The type is derived from two bits: lean off gives Plane whatever the vertical bit says,
      // lean on with vertical off gives Lean, and both on give VerticalLean.
      UInt16 flags  = settingItem.baseLineFlags;
      if ((flags >> TextLeanIndex & 0x0001U) != 0)
      {
        if ((flags >> TextVerticalIndex & 0x0001U) != 0)
        {
          GC.KeepAlive (this);
          return TextTypes.VerticalLean;
        }
        return TextTypes.Lean;
      }
      return TextTypes.Plane;
    }

    /// <summary>
    /// 文字列描画タイプ
    /// </summary>    
    public void set_TextType (UInt32 viewportID, TextTypes value)
    {      
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      // The comparison is against the derived type, so setting Plane while only the vertical bit
      // is set counts as no change and leaves that bit in place.
      if (get_TextType (viewportID) != value)
      {
        Backup ();      
        ShapeSetting settingItem  = this [viewportID];        
        
        if (value == TextTypes.Plane)
        {
          settingItem.TextLean        = false;
          settingItem.TextVertical    = false;
        }
        else if (value == TextTypes.Lean)
        {
          settingItem.TextLean        = true;
          settingItem.TextVertical    = false;
        }
        else if (value == TextTypes.VerticalLean)
        {
          settingItem.TextLean        = true;
          settingItem.TextVertical    = true;
        }
        GC.KeepAlive (this);
      }
    }

    /// <summary>
    /// 文字欄 逆転表示の有効化
    /// </summary>
    public Boolean get_TextReverse (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return DefaultTextReverse;

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return DefaultTextReverse;
      }

      Boolean result  = (settingItem.baseLineFlags >> TextReverseIndex & 0x0001U) != 0;      
      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// 文字欄 逆転表示の有効化
    /// </summary>
    public void set_TextReverse (UInt32 viewportID, Boolean value)
    {
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      
      ShapeSetting settingItem  = this [viewportID];      
      if ((settingItem.baseLineFlags >> TextReverseIndex & 0x0001U) == (value ? 1U : 0U))
      {
        GC.KeepAlive (this);
        return;
      }

      Backup ();      
      
      settingItem.TextReverse   = value;      
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 延長線始点オフセットの初期値を使う
    /// </summary>
    public Boolean IsDefaultLengthSection
    {
      get 
      {
        return isDefaultLengthSection;
      }
      set
      {
        // Entity-wide, not per viewport. GetDrawShape compares it with whether the viewport normal
        // has a Z near zero to decide when the viewport-0 lengths apply.
        if (IsDefaultLengthSection != value)
        {
          Backup ();
          isDefaultLengthSection = value;
        }
      }
    }

    /// <summary>
    /// 起点をビューポートの枠線位置で自動調整しない
    /// </summary>
    public Boolean DefaultManualedPoint
    {
      get 
      {
        // The Default* properties act on viewport 0 through the per-viewport accessors, so they
        // share their rounding, clamping and group-bit side effects.
        return get_ManualedPoint (0);
      }
      set
      {
        set_ManualedPoint (0, value);
      }
    }

    /// <summary>
    /// 線の起点から引出線の始点への距離
    /// </summary>
    public Double DefaultLengthS
    {
      get 
      {
        return get_LengthS (0);
      }
      set
      {
        set_LengthS (0, value);
      }
    }

    /// <summary>
    /// 線の起点から引出線の終点への距離
    /// </summary>
    public Double DefaultLengthE
    {
      get 
      {
        return get_LengthE (0);
      }
      set
      {
        set_LengthE (0, value);
      }
    }

    /// <summary>
    /// 延長線
    /// </summary>
    public Boolean DefaultIsXline
    {
      get 
      {
        // Viewport 0 reports extension mode when its IsXline bit is set or when it is not in
        // manual point mode, so a fresh entity (flags 0x0007, bit 14 clear) counts as an extension
        // line.
        return get_IsXline (0) || DefaultManualedPoint == false;
      }
      set
      {
        set_IsXline (0, value);
      }
    }

    /// <summary>
    /// 非表示区間のリスト
    /// </summary>
    public List<HideArea> DefaultHideAreaList
    {
      get 
      {
        // Reads this[0] directly and returns its stored list, not a copy.
        List<HideArea> result = this [0].GetHideAreaList ();
        GC.KeepAlive (this);
        return result;
      }
    }

    /// <summary>
    /// 浮き表示
    /// </summary>
    public Boolean DefaultShowFloating
    {
      get 
      {
        return get_ShowFloating (0);
      }
      set
      {
        set_ShowFloating (0, value);
      }
    }

    /// <summary>
    /// 建築基準線
    /// </summary>
    public Boolean DefaultShowShape
    {
      get 
      {
        return get_ShowShape (0);
      }
      set
      {
        set_ShowShape (0, value);
      }
    }    

    /// <summary>
    /// S側吹き出しを表示する
    /// </summary>
    public Boolean DefaultShowBalloonS
    {
      get 
      {
        return get_ShowBalloonS (0);
      }
      set
      {
        set_ShowBalloonS (0, value);
      }
    }    

    /// <summary>
    /// E側吹き出しを表示する
    /// </summary>
    public Boolean DefaultShowBalloonE
    {
      get 
      {
        return get_ShowBalloonE (0);
      }
      set
      {
        set_ShowBalloonE (0, value);
      }
    }

    /// <summary>
    /// 吹き出し 半径
    /// </summary>
    public Double DefaultBalloonRadius
    {
      get 
      {
        return get_BalloonRadius (0);
      }
      set
      {
        set_BalloonRadius (0, value);
      }
    }

    /// <summary>
    /// 文字欄 文字サイズ
    /// </summary>
    public Double DefaultTextSize
    {
      get 
      {
        return get_TextSize (0);
      }
      set
      {
        set_TextSize (0, value);
      }
    }

    /// <summary>
    /// 吹き出し S側オフセット
    /// </summary>
    public Double DefaultBalloonOffsetS
    {
      get 
      {
        return get_BalloonOffsetS (0);
      }
      set
      {
        set_BalloonOffsetS (0, value);
      }
    }
    
    /// <summary>
    /// 吹き出し E側オフセット
    /// </summary>
    public Double DefaultBalloonOffsetE
    {
      get 
      {
        return get_BalloonOffsetE (0);
      }
      set
      {
        set_BalloonOffsetE (0, value);
      }
    }

    /// <summary>
    /// 文字欄 文字倍率
    /// </summary>
    public Double DefaultTextMagnification
    {
      get 
      {
        return get_TextMagnification (0);
      }
      set
      {
        set_TextMagnification (0, value);
      }
    }

    /// <summary>
    /// 文字欄 文字間隔
    /// </summary>
    public Double DefaultTextSpace
    {
      get 
      {
        return get_TextSpace (0);
      }
      set
      {
        set_TextSpace (0, value);
      }
    }

    /// <summary>
    /// 文字欄 傾斜描画の有効化
    /// </summary>
    public Boolean DefaultTextLean
    {
      get 
      {
        return get_TextLean (0);
      }
      set
      {
        set_TextLean (0, value);
      }
    }
    
    /// <summary>
    /// 文字欄 垂直傾斜描画の有効化
    /// </summary>
    public Boolean DefaultTextVertical
    {
      get 
      {
        return get_TextVertical (0);
      }
      set
      {
        set_TextVertical (0, value);
      }
    }

    /// <summary>
    /// 文字列描画タイプ
    /// </summary>    
    public TextTypes DefaultTextType
    {
      get 
      {
        return get_TextType (0);
      }
      set
      {
        set_TextType (0, value);
      }
    }

    /// <summary>
    /// 文字欄 逆転表示の有効化
    /// </summary>
    public Boolean DefaultTextReverse
    {
      get 
      {
        return get_TextReverse (0);
      }
      set
      {
        set_TextReverse (0, value);
      }
    }    

    #region ビューポート監視での対象値

    #region 長さ(ビューポート監視用)
    /// <summary>
    /// 長さ(ビューポート監視用)
    /// </summary>
    public Double get_Length1 (UInt32 viewportID)
    {
      // Sides 1 and 2 follow the screen rather than S and E: only the inversion output of
      // GetShapeVector is used, and side 1 is the E end when inverted, otherwise the S end. When
      // inverted, get_Length1 returns LengthE and get_Length2 returns LengthS.
      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        return get_LengthE (viewportID);
      else
        return get_LengthS (viewportID);
    }    

    /// <summary>
    /// 長さ(ビューポート監視用)
    /// </summary>
    public void set_Length1 (UInt32 viewportID, Double value)
    {
      // Writes go through set_LengthE or set_LengthS, so they switch manual point mode on and the
      // extension line off as those do.
      Boolean isInversion = false;
      IDrawingSurface drawingSurface  = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);
      
      if (isInversion)
        set_LengthE (viewportID, value);
      else
        set_LengthS (viewportID, value);
    }    

    /// <summary>
    /// 長さ(ビューポート監視用)
    /// </summary>
    public Double get_Length2 (UInt32 viewportID)
    {
      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        return get_LengthS (viewportID);
      else
        return get_LengthE (viewportID);
    }    

    /// <summary>
    /// 長さ(ビューポート監視用)
    /// </summary>
    public void set_Length2 (UInt32 viewportID, Double value)
    {
      Boolean isInversion = false;
      IDrawingSurface drawingSurface  = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);
      
      if (isInversion)
        set_LengthS (viewportID, value);
      else
        set_LengthE (viewportID, value);
    }    
    #endregion

    #region 表示する吹出し(ビューポート監視用)
    /// <summary>
    /// 表示する吹出し(ビューポート監視用)
    /// </summary>
    public Boolean get_ShowBalloon1 (UInt32 viewportID)
    {
      // Fallbacks go through get_DefaultShowBalloon1 with the same viewport ID, so this viewport's
      // inversion is applied to viewport 0's S and E bits as well.
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return get_DefaultShowBalloon1 (viewportID);

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return get_DefaultShowBalloon1 (viewportID);        
      }

      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
      {
        Boolean result  = (settingItem.baseLineFlags >> ShowBalloonEIndex & 0x0001U) != 0;      
        GC.KeepAlive (this);
        return result;
      }
      else
      {
        Boolean result  = (settingItem.baseLineFlags >> ShowBalloonSIndex & 0x0001U) != 0;      
        GC.KeepAlive (this);
        return result;
      }
    }    

    /// <summary>
    /// 表示する吹出し(ビューポート監視用)
    /// </summary>
    public void set_ShowBalloon1 (UInt32 viewportID, Boolean value)
    {
      // The size group is switched on first, although set_ShowBalloonE or set_ShowBalloonS would
      // do so too; inversion then picks which bit is written.
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);

      Boolean isInversion = false;
      IDrawingSurface drawingSurface  = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        set_ShowBalloonE (viewportID, value);
      else
        set_ShowBalloonS (viewportID, value);      
    }    

    /// <summary>
    /// 表示する吹出し(ビューポート監視用)
    /// </summary>
    public Boolean get_ShowBalloon2 (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return get_DefaultShowBalloon2 (viewportID);

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return get_DefaultShowBalloon2 (viewportID);
      }

      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
      {
        Boolean result  = (settingItem.baseLineFlags >> ShowBalloonSIndex & 0x0001U) != 0;      
        GC.KeepAlive (this);
        return result;
      }
      else
      {
        Boolean result  = (settingItem.baseLineFlags >> ShowBalloonEIndex & 0x0001U) != 0;      
        GC.KeepAlive (this);
        return result;
      }
    }    

    /// <summary>
    /// 表示する吹出し(ビューポート監視用)
    /// </summary>
    public void set_ShowBalloon2 (UInt32 viewportID, Boolean value)
    {
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);

      Boolean isInversion = false;
      IDrawingSurface drawingSurface  = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        set_ShowBalloonS (viewportID, value);
      else
        set_ShowBalloonE (viewportID, value);      
    }
    #endregion

    #region 吹出しオフセット(ビューポート監視用)
    /// <summary>
    /// 吹出しオフセット(ビューポート監視用)
    /// </summary>
    public Double get_BalloonOffset1 (UInt32 viewportID)
    {
      // Same fallback and side mapping as get_ShowBalloon1, applied to the offsets.
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return get_DefaultBalloonOffset1 (viewportID);

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return get_DefaultBalloonOffset1 (viewportID);
      }

      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        return settingItem.BalloonOffsetE;
      else
        return settingItem.BalloonOffsetS;
    }
    
    /// <summary>
    /// 吹出しオフセット(ビューポート監視用)
    /// </summary>
    public void set_BalloonOffset1 (UInt32 viewportID, Double value)
    {
      // Rounded here, then rounded again and clamped at 0 inside set_BalloonOffsetE or
      // set_BalloonOffsetS.
      value = Calc.RoundEntity (value);
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);

      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        set_BalloonOffsetE (viewportID, value);
      else
        set_BalloonOffsetS (viewportID, value);      
    }
    
    /// <summary>
    /// 吹出しオフセット(ビューポート監視用)
    /// </summary>
    public Double get_BalloonOffset2 (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [viewportID];
      if (settingItem == null) return get_DefaultBalloonOffset2 (viewportID);

      if (0 < viewportID && (settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
      {
        GC.KeepAlive (this);
        return get_DefaultBalloonOffset2 (viewportID);
      }

      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        return settingItem.BalloonOffsetS;
      else
        return settingItem.BalloonOffsetE;
    }
    
    /// <summary>
    /// 吹出しオフセット(ビューポート監視用)
    /// </summary>
    public void set_BalloonOffset2 (UInt32 viewportID, Double value)
    {
      value = Calc.RoundEntity (value);
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);

      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        set_BalloonOffsetS (viewportID, value);
      else
        set_BalloonOffsetE (viewportID, value);      
    }
    #endregion

    /// <summary>
    /// 表示する吹出し（初期値、ビューポート監視用）
    /// </summary>    
    public Boolean get_DefaultShowBalloon1 (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [0]; // 常に初期値を参照する。     

      // The viewport supplies only the inversion, so the same viewport-0 bits can read as side 1
      // in one viewport and as side 2 in another.
      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
      {
        Boolean result  = (settingItem.baseLineFlags >> ShowBalloonEIndex & 0x0001U) != 0;      
        GC.KeepAlive (this);
        return result;
      }
      else
      {
        Boolean result  = (settingItem.baseLineFlags >> ShowBalloonSIndex & 0x0001U) != 0;      
        GC.KeepAlive (this);
        return result;
      }
    }    

    /// <summary>
    /// 表示する吹出し（初期値、ビューポート監視用）
    /// </summary>    
    public void set_DefaultShowBalloon1 (UInt32 viewportID, Boolean value)
    {
      // Writes into viewport 0, choosing S or E by this viewport's inversion; every viewport that
      // has no active size group sees the change.
      Boolean isInversion = false;
      IDrawingSurface drawingSurface  = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        set_ShowBalloonE (0, value);
      else
        set_ShowBalloonS (0, value);      
    }
    
    /// <summary>
    /// 表示する吹出し（初期値、ビューポート監視用）
    /// </summary>    
    public Boolean get_DefaultShowBalloon2 (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [0]; // 常に初期値を参照する。     

      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
      {
        Boolean result  = (settingItem.baseLineFlags >> ShowBalloonSIndex & 0x0001U) != 0;      
        GC.KeepAlive (this);
        return result;
      }
      else
      {
        Boolean result  = (settingItem.baseLineFlags >> ShowBalloonEIndex & 0x0001U) != 0;      
        GC.KeepAlive (this);
        return result;
      }  
    }    

    /// <summary>
    /// 表示する吹出し（初期値、ビューポート監視用）
    /// </summary>    
    public void set_DefaultShowBalloon2 (UInt32 viewportID, Boolean value)
    {
      Boolean isInversion = false;
      IDrawingSurface drawingSurface  = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        set_ShowBalloonS (0, value);
      else
        set_ShowBalloonE (0, value);      
    }

    /// <summary>
    /// 吹出しオフセット（初期値、ビューポート監視用）
    /// </summary>    
    public Double get_DefaultBalloonOffset1 (UInt32 viewportID)
    {
      // Viewport-0 offsets mapped to side 1 with this viewport's inversion: BalloonOffsetE when
      // inverted, BalloonOffsetS otherwise.
      ShapeSetting settingItem = this [0]; // 常に初期値を参照する。     

      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        return settingItem.BalloonOffsetE;
      else
        return settingItem.BalloonOffsetS;
    }
    
    /// <summary>
    /// 吹出しオフセット（初期値、ビューポート監視用）
    /// </summary>    
    public void set_DefaultBalloonOffset1 (UInt32 viewportID, Double value)
    {
      // Rounds here and again in set_BalloonOffsetE or set_BalloonOffsetS, which also clamp at 0
      // and write to viewport 0.
      value = Calc.RoundEntity (value);
      Boolean isInversion = false;
      IDrawingSurface drawingSurface  = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        set_BalloonOffsetE (0, value);
      else
        set_BalloonOffsetS (0, value);      
    }
    
    /// <summary>
    /// 吹出しオフセット（初期値、ビューポート監視用）
    /// </summary>    
    public Double get_DefaultBalloonOffset2 (UInt32 viewportID)
    {
      ShapeSetting settingItem = this [0]; // 常に初期値を参照する。     

      Boolean isInversion = false;
      IDrawingSurface drawingSurface = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        return settingItem.BalloonOffsetS;
      else
        return settingItem.BalloonOffsetE;
    }
    
    /// <summary>
    /// 吹出しオフセット（初期値、ビューポート監視用）
    /// </summary>    
    public void set_DefaultBalloonOffset2 (UInt32 viewportID, Double value)
    {
      value = Calc.RoundEntity (value);
      Boolean isInversion = false;
      IDrawingSurface drawingSurface  = FindViewport (viewportID);
      GetShapeVector (drawingSurface, ref isInversion);

      if (isInversion)
        set_BalloonOffsetS (0, value);
      else
        set_BalloonOffsetE (0, value);      
    }
    #endregion

    #region ビューポート監視位置座標
    /// <summary>
    /// ビューポート監視位置座標
    /// </summary>
    public Point get_StartPoint (IDrawingSurface drawingSurface)
    {
      // Start and end are the ends of GetDrawShape, so they already include manual lengths and
      // frame clipping for this surface.
      Line drawShape = GetDrawShape (drawingSurface);
      return drawShape.S;
    }

    /// <summary>
    /// ビューポート監視位置座標
    /// </summary>
    public Point get_EndPoint (IDrawingSurface drawingSurface)
    {
      Line drawShape = GetDrawShape (drawingSurface);
      return drawShape.E;
    }

    /// <summary>
    /// ビューポート監視位置座標
    /// </summary>
    public Point get_StartBalloonCenterPoint (IDrawingSurface drawingSurface)
    {
      // The centre lies (BalloonOffsetS + BalloonRadius) / TransformScale shape vectors before the
      // start. With offset 2, radius 5 and TransformScale 2 it sits at start − shapeVector × 3.5.
      // A null surface gives offset 0, so the centre is the start point itself.
      Double offset = drawingSurface != null ? get_BalloonOffsetS (drawingSurface.ViewportID) + get_BalloonRadius (drawingSurface.ViewportID) : 0;
      if (drawingSurface != null)
      {
        offset  = offset / drawingSurface.TransformScale;
      }
                
      Point voffset = GetShapeVector (drawingSurface) * offset;
      Point result = get_StartPoint (drawingSurface) - voffset;
      
      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// ビューポート監視位置座標
    /// </summary>
    public Point get_EndBalloonCenterPoint (IDrawingSurface drawingSurface)
    {
      // Mirror of the start case: the centre lies beyond the end, at end + shapeVector ×
      // (BalloonOffsetE + BalloonRadius) / TransformScale.
      Double offset = drawingSurface != null ? get_BalloonOffsetE (drawingSurface.ViewportID) + get_BalloonRadius (drawingSurface.ViewportID) : 0;
      if (drawingSurface != null)
      {
        offset  = offset / drawingSurface.TransformScale;
      }
      
      Point voffset = GetShapeVector (drawingSurface) * offset;
      Point result = get_EndPoint (drawingSurface) + voffset;
      
      GC.KeepAlive (this);
      return result;      
    }

    /// <summary>
    /// ビューポート監視位置座標
    /// </summary>
    public Point get_StartBalloonInnerPoint (IDrawingSurface drawingSurface)
    {      
      // Inner, centre and outer points step by offset, offset + radius and offset + 2 × radius,
      // giving the near side, middle and far side of the balloon along the line.
      Double offset = drawingSurface != null ? get_BalloonOffsetS (drawingSurface.ViewportID) : 0;
      if (drawingSurface != null)
      {
        offset  = offset / drawingSurface.TransformScale;
      }
      
      Point voffset = GetShapeVector (drawingSurface) * offset;
      Point result = get_StartPoint (drawingSurface) - voffset;
      
      GC.KeepAlive (this);
      return result;      
    }

    /// <summary>
    /// ビューポート監視位置座標
    /// </summary>
    public Point get_EndBalloonInnerPoint (IDrawingSurface drawingSurface)
    {      
      Double offset = drawingSurface != null ? get_BalloonOffsetE (drawingSurface.ViewportID) : 0;
      if (drawingSurface != null)
      {
        offset  = offset / drawingSurface.TransformScale;
      }
      
      Point voffset = GetShapeVector (drawingSurface) * offset;
      Point result = get_EndPoint (drawingSurface) + voffset;
      
      GC.KeepAlive (this);
      return result;      
    }

    /// <summary>
    /// ビューポート監視位置座標
    /// </summary>
    public Point get_StartBalloonOuterPoint (IDrawingSurface drawingSurface)
    {
      // Outer point on the S side: offset plus the full diameter, scaled by TransformScale like
      // the others.
      Double offset = drawingSurface != null ? get_BalloonOffsetS (drawingSurface.ViewportID) + get_BalloonRadius (drawingSurface.ViewportID) * 2 : 0;
      if (drawingSurface != null)
      {
        offset  = offset / drawingSurface.TransformScale;
      }
      
      Point voffset = GetShapeVector (drawingSurface) * offset;
      Point result = get_StartPoint (drawingSurface) - voffset;
      
      GC.KeepAlive (this);
      return result;      
    }

    /// <summary>
    /// ビューポート監視位置座標
    /// </summary>
    public Point get_EndBalloonOuterPoint (IDrawingSurface drawingSurface)
    {
      Double offset = drawingSurface != null ? get_BalloonOffsetE (drawingSurface.ViewportID) + get_BalloonRadius (drawingSurface.ViewportID) * 2 : 0;
      if (drawingSurface != null)
      {
        offset  = offset / drawingSurface.TransformScale;
      }
      
      Point voffset = GetShapeVector (drawingSurface) * offset;
      Point result = get_EndPoint (drawingSurface) + voffset;
      
      GC.KeepAlive (this);
      return result;      
    }
    
    /// <summary>
    /// インターポレータを元に、描画スケール座標に基づいて始終点間の点を求める。
    /// </summary>
    public Point get_OnLinePoint (IDrawingSurface drawingSurface, Double interpolator)
    {
      // Interpolates between the drawn start and end for this surface: 0 gives the start, 1 the
      // end, 0.5 the midpoint.
      Point endPoint = get_EndPoint (drawingSurface);      
      Point result  = Line.Lerp (get_StartPoint (drawingSurface), endPoint, interpolator);
      
      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// インターポレータを元に、図形座標系に基づいて点を求める。
    /// </summary>
    public Point get_OnXlinePoint (Double interpolator)
    {
      // Works in model coordinates from BasePoint along the stored Vector, independent of any
      // surface. GetParameter passes it the number from an "OnXline[...]" name.
      Point voffset = Vector * interpolator;
      Point result = BasePoint + voffset;

      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// インターポレータを元に、垂直な図形座標系に基づいて点を求める。
    /// </summary>
    public Point get_OnXlineVerticalPoint (Double interpolator)
    {
      // Moves along Normal, the Z axis, so BasePoint (10, 0, 0) with 3 gives (10, 0, 3).
      Point voffset = Normal * interpolator;
      Point result = BasePoint + voffset;

      GC.KeepAlive (this);
      return result;
    }
    #endregion

    /// <summary>
    /// ビューポートに図形を書かないフラグの初期値
    /// </summary>
    public Boolean DefaultHide
    {
      get
      {
        // Hidden by default means viewport 0 shows neither the line nor the floating label;
        // balloon flags play no part.
        return DefaultShowShape == false && DefaultShowFloating == false;
      }
      set
      {
        if (DefaultHide != value)
        {
          // Setting this collapses every viewport entry into one. First the current viewport's
          // entry, or viewport 0's when it has none, is completed: each group whose bit is off
          // takes its values from viewport 0.
          Backup ();             
          
          ShapeSetting initSettingItem  = this [0];
          ShapeSetting settingItem      = this [CurrentViewportID]; 
          
          if (settingItem == null) settingItem = initSettingItem;
          else
          {
            // Only groups not yet in manual mode are filled in, so values set for this viewport
            // survive and become the new defaults.
            if ((settingItem.baseLineFlags >> ManualedPointIndex & 0x0001U) == 0)
            {
              settingItem.ManualedPoint     = (initSettingItem.baseLineFlags >> ManualedPointIndex & 0x0001U) != 0;
              settingItem.LengthS           = initSettingItem.LengthS;
              settingItem.LengthE           = initSettingItem.LengthE;
              settingItem.IsXline           = (initSettingItem.baseLineFlags >> IsXlineIndex & 0x0001U) != 0;
            }
            if ((settingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) == 0)
            {
              settingItem.ManualedSize      = (initSettingItem.baseLineFlags >> ManualedSizeIndex & 0x0001U) != 0;
              settingItem.ShowFloating      = (initSettingItem.baseLineFlags >> ShowFloatingIndex & 0x0001U) != 0;
              settingItem.ShowShape         = (initSettingItem.baseLineFlags >> ShowShapeIndex & 0x0001U) != 0;
              settingItem.ShowBalloonS      = (initSettingItem.baseLineFlags >> ShowBalloonSIndex & 0x0001U) != 0;
              settingItem.ShowBalloonE      = (initSettingItem.baseLineFlags >> ShowBalloonEIndex & 0x0001U) != 0;
              settingItem.BalloonRadius     = initSettingItem.BalloonRadius;
              settingItem.BalloonOffsetS    = initSettingItem.BalloonOffsetS;
              settingItem.BalloonOffsetE    = initSettingItem.BalloonOffsetE;
              settingItem.TextSize          = initSettingItem.TextSize;
              settingItem.TextMagnification = initSettingItem.TextMagnification;
              settingItem.TextSpace         = initSettingItem.TextSpace;
              settingItem.TextLean          = (initSettingItem.baseLineFlags >> TextLeanIndex & 0x0001U) != 0;
              settingItem.TextVertical      = (initSettingItem.baseLineFlags >> TextVerticalIndex & 0x0001U) != 0;
              settingItem.TextReverse       = (initSettingItem.baseLineFlags >> TextReverseIndex & 0x0001U) != 0;
            }
          }

          // Every other viewport entry is discarded, and the merged entry is stored under key 0 as
          // a copy through the indexer.
          shapeSettings.Clear ();
          this [0]  = settingItem;
          // When hiding, the current viewport gets its own copy of the merged entry, taken before
          // DefaultShowShape and DefaultShowFloating are switched off on key 0; other viewports
          // have no entry left and follow key 0.
          if (value)
          {
            ShapeSetting newItem  = new ShapeSetting ();
            newItem.Copy (settingItem);
            this [CurrentViewportID]  = newItem;
            
            DefaultShowShape    = false;
            DefaultShowFloating = false;
          }
          Database.ClearArchiBaseLineLists ();
          GC.KeepAlive (this);
        }
      }
    }

    #region ビューポート単位でのデータセット
    /// <summary>
    /// ビューポート独自の設定を持つか？
    /// </summary>
    private Boolean get_Manualed (UInt32 viewportID)
    {
      // A viewport has its own settings exactly when its ID is a key; key 0 is the default entry.
      Boolean result  = shapeSettings.ContainsKey (viewportID);
      GC.KeepAlive (this);
      return result;      
    }

    /// <summary>
    /// ビューポート独自の設定を作成、削除する。
    /// </summary>
    private void set_Manualed (UInt32 viewportID, Boolean value)
    {
      // Creating for viewport 0 installs fresh defaults; creating for another viewport copies
      // viewport 0, hide areas included, and clears bits 14 and 15, so the entry still reads
      // through to the defaults until a setter switches a group on. Removing the key makes the
      // viewport follow viewport 0 again.
      if (get_Manualed (viewportID) != value)
      {
        Backup ();
        if (value) // 作成
        {
          if (viewportID == 0)
            shapeSettings [0] = new ShapeSetting ();
          else
          {
            ShapeSetting originalItem   = this [0];
            ShapeSetting newItem        = new ShapeSetting ();
            newItem.Copy (originalItem);
            newItem.ManualedPoint       = false;
            newItem.ManualedSize        = false;
            shapeSettings [viewportID]  = newItem;
          }
        }
        else // 削除
          shapeSettings.Remove (viewportID);   
        
        GC.KeepAlive (this);
      }     
    }
    
    /// <summary>
    /// 設定への参照を返す。
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName ("Shape")]
    private ShapeSetting this [UInt32 viewportID] 
    {
      get
      {
        // Returns the stored object itself, or null for an unknown ID. Callers change settings
        // through this reference, so their edits land directly in shapeSettings.
        ShapeSetting setting  = null;
        if (shapeSettings.TryGetValue (viewportID, out setting))        
        {          
          GC.KeepAlive (this);
          return setting;
        }
        else return null;
      }
      set
      {
        // Stores a copy, never the caller's object, and calls Backup on every assignment, even
        // when nothing differs.
        Backup ();
        ShapeSetting setting  = new ShapeSetting ();
        setting.Copy (value);
        shapeSettings [viewportID]  = setting;
        GC.KeepAlive (this);
      }
    }
    #endregion

    #endregion

    #region Entity尋ね
    /// <summary>
    /// 種別
    /// </summary>
    public override String EntityType 
    {
      get 
      {
        return "Architecture.ArchiBaseLine.ArchiBaseLine";
      }
    }

    /// <summary>
    /// 正しい形状かどうかチェックする。
    /// </summary>
    public override Boolean NotFit 
    {
      get 
      {
        // Constant result; no shape check is done for this entity.
        return true;
      }
    }
    
    /// <summary>
    /// ビューポートをスクロールしたときのアップデートを有効にする。
    /// </summary>
    public override Boolean UpdateDrawEntityInViewportScroll 
    {
      get 
      {
        // The drawn line is fitted to the viewport frame in GetDrawShapeOfViewportLine, so it
        // depends on where the viewport shows; this is constant true.
        return true;
      }      
    }

    /// <summary>
    /// 基準座標
    /// </summary>
    public override Point BasePoint
    {
      get 
      {
        // Stored as 2D: Z is 0 on read and dropped on write, as in the Vector property.
        Point point = new Point (basePoint.X, basePoint.Y, 0);
        GC.KeepAlive (this);
        return point;
      }
      set
      {
        Point2D point = new Point2D (value.X, value.Y);
        
        if (basePoint == point) GC.KeepAlive (this);
        else
        {
          Backup ();
          basePoint = point;

          Database.ClearArchiBaseLineLists ();
          GC.KeepAlive (this);
        }
      }
    }

    /// <summary>
    /// ペン色番号
    /// </summary>
    public override Int16 PenColor 
    {
      get 
      {
        return penColor;
      }
      set
      {
        if (penColor != value)
        {
          Backup ();
          penColor  = value;
        }
      }
    }

    /// <summary>
    /// ペン太さ番号
    /// </summary>
    public override Int16 PenWidth 
    {
      get 
      {
        return penWidth;
      }
      set
      {
        if (penWidth != value)
        {
          Backup ();
          penWidth  = value;
        }
      }
    }

    /// <summary>
    /// ペンパターン番号
    /// </summary>
    public override Int16 PenPattern 
    {
      get 
      {
        return penPattern;
      }
      set
      {
        if (penPattern != value)
        {
          Backup ();
          penPattern  = value;
        }
      }
    }

    /// <summary>
    /// カスタムカラーコード
    /// </summary>
    public override UInt32 CGColor 
    {
      get 
      {
        return cgColor;
      }
      set
      {
        if (cgColor != value)
        {
          Backup ();
          cgColor  = value;
        }
      }
    }
    #endregion

    #region Entity独自
    /// <summary>
    /// 変形後のベクトルが上下方向か判断する。
    /// </summary>
    public Boolean IsTopBottom (IDrawingSurface drawingSurface)
    {
      // The shape vector for the surface is mapped through its TransformMatrix and normalized in
      // XY before the IsArchiBaseLineXType test; a null surface tests the unmapped vector.
      Point shapeVector = GetShapeVector (drawingSurface);

      if (drawingSurface != null)
      {
        Matrix tm = drawingSurface.TransformMatrix;
        shapeVector.op_MultiplicationAssignment (tm);
        shapeVector.UnitVectorXY ();
      }
      
      // GetParameter, SetParameter and GetPropertyIDs use this result to choose between top/bottom
      // and left/right balloon names.
      Boolean result = shapeVector.IsArchiBaseLineXType ();
      GC.KeepAlive (this);
      return result;
    }

    /// <summary>
    /// 初期値が非表示か？
    /// </summary>
    public Boolean IsDefaultHide ()
    {
      // Same test as the DefaultHide getter.
      return DefaultShowFloating == false && DefaultShowShape == false;
    }

    /// <summary>
    /// 図形中の方向ベクトルを求める「反転フラグも出力」
    /// </summary>
    public Point GetShapeVector (IDrawingSurface drawingSurface, ref Boolean isInversion)
    {
      // isInversion is reset first, so callers may pass any value in.
      isInversion = false;
      Point outValue;

      // With a surface, the direction is mapped through TransformMatrix; when that result
      // IsNearXY, the negated mapped vector is returned, otherwise the unmapped Vector. Without a
      // surface, Vector is returned as is.
      if (drawingSurface != null)
      {
        Matrix tm = drawingSurface.TransformMatrix;
        Point v = Vector * tm;
        if (v.IsNearXY ())
          outValue = -(Vector * drawingSurface.TransformMatrix);
        else
          outValue = Vector;
      }
      else
        outValue = Vector;
      
      // Inversion is decided on the paper-space vector for a Viewport and on the returned vector
      // otherwise: for an IsArchiBaseLineXType vector a positive Y inverts, for any other a
      // negative X inverts. A non-X-type paper vector (−1, 0, 0) sets isInversion.
      Viewport viewport = drawingSurface as Viewport;
      Point vv = outValue;
      if (viewport != null) vv = viewport.VectorToPaper (outValue);
      if (vv.IsArchiBaseLineXType ())
        { if (0 < vv.Y) isInversion = true; }
      else
        { if (vv.X < 0) isInversion = true; }
      GC.KeepAlive (this);
      return outValue;
    }

    /// <summary>
    /// 図形中の方向ベクトルを求める
    /// </summary>
    public Point GetShapeVector (IDrawingSurface drawingSurface)
    {
      Boolean isInversion = false;
      return GetShapeVector (drawingSurface, ref isInversion);
    }

    /// <summary>
    /// 図形中の法線ベクトルを求める「反転フラグも出力」
    /// </summary>
    public Point GetShapeNormal (IDrawingSurface drawingSurface, ref Boolean isInversion)
    {
      // isInversion is always left false here. When the mapped direction IsNearXY, the stored
      // Vector serves as the normal; otherwise the Z-axis Normal is returned.
      isInversion             = false;
      
      if (drawingSurface != null)
      {
        Matrix tm = drawingSurface.TransformMatrix;
        Point v = Vector * tm;
        if (v.IsNearXY ())
        {
          GC.KeepAlive (this);
          return Vector;
        }
      }
      return Normal;
    }

    /// <summary>
    /// 図形中の法線ベクトルを求める 
    /// </summary>
    public Point GetShapeNormal (IDrawingSurface drawingSurface)
    {
      Boolean isInversion = false;
      return GetShapeNormal (drawingSurface, ref isInversion);
    }
    
    /// <summary>
    /// 個別設定されているビューポートのリストを取り出す。
    /// </summary>
    public UInt32[] GetManualedViewportIDs ()
    {
      // Key 0 is included, so a fresh entity returns one ID, 0.
      UInt32[] ids        = new UInt32 [shapeSettings.Count];
      Int32 idIndex       = 0;

      foreach (UInt32 id in shapeSettings.Keys)
      {
        ids [idIndex]     = id;
        idIndex++;
      }      
      
      GC.KeepAlive (this);
      return ids;
    }

    /// <summary>
    /// 仮の表示
    /// 
    /// 図形を修正しても取り消し可能な表示処理
    /// </summary>
    public void TentativeDisplay (Viewport viewport)
    {
      // A listed ID makes IsDrawShape true and IsDrawFloating false for that viewport, and
      // GetPrimitive uses the fixed tentative pen style there; Database.AddDrawEntity is called
      // for the viewport as well.
      tentativeViewportIDs.Add (viewport.ID);
      Database.AddDrawEntity (viewport, this);
    }
    
    /// <summary>
    /// 仮の表示取消し
    /// </summary>
    public void CancelTentativeDisplay (Viewport viewport)
    {
      // List.Remove takes out one occurrence, so a viewport added twice stays listed after one
      // cancel.
      tentativeViewportIDs.Remove (viewport.ID);
      Database.RemoveDrawEntity (viewport, this);
    }

    /// <summary>
    /// 仮の表示をすべて取り消す。
    /// </summary>
    public void ClearTentativeDisplay ()
    {
      // Viewports that can no longer be found are skipped, but all IDs are cleared.
      foreach (UInt32 viewportID in tentativeViewportIDs)
      {
        Viewport viewport = FindViewport (viewportID);
        if (viewport != null)
          Database.RemoveDrawEntity (viewport, this);
      }
      tentativeViewportIDs.Clear ();
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 浮き図形が書かれているか？
    /// </summary>
    public Boolean IsDrawFloating (IDrawingSurface drawingSurface)
    {
      // The surface is dereferenced at once, so a non-null surface is required here, unlike
      // IsDrawShape.
      Matrix tm  = drawingSurface.TransformMatrix;
      Point normal  = Normal * tm;
      Matrix tm2  = drawingSurface.TransformMatrix;
      Point vector  = Vector * tm2;
      Boolean result = false;

      // The entity can show on this surface only when the mapped normal has a Z component, or when
      // the mapped direction IsNearXY and the mapped normal has a near-zero X or Y; otherwise the
      // result stays false.
      if (Calc.IsNearZero (normal.Z) == false ||
          (vector.IsNearXY () && (Calc.IsNearZero (normal.X) || Calc.IsNearZero (normal.Y))))
      {
        // Viewport precedence: a viewport bar uses the application setting and ignores
        // per-viewport flags, a tentatively displayed viewport never shows the floating label, an
        // external reference uses the viewport's external setting (true when none exists), and
        // anything else uses get_ShowFloating.
        if ( drawingSurface.Type == DrawingSurfaceType.Viewport)
        {          
          UInt32 viewportID = drawingSurface.ViewportID;
          
          if (Viewport.IsViewportBarID ((Int32) viewportID)) // ビューポートバーなら他のＶＰ表示制御を無効化する
          {
            result        = ValleLia.Application.StaticSettings.ShowViewportBarArchiBaseLine && IsDefaultHide () == false;
          }
          else if (tentativeViewportIDs.Contains (viewportID))
          {
            result        = false;
          }
          else if (IsExternal)
          {
            Viewport viewport = drawingSurface as Viewport;
            if (viewport != null)
            {
              EntityKey key  = EntityKey;
              ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings [key];
              if (setting != null)
                result      = setting.ShowFloating;
              else
                result      = true;      
            }
          }
          else
          {
            result        = get_ShowFloating (viewportID);
          }
        }
        else if (drawingSurface.Type == DrawingSurfaceType.PrintSurface)
        {
          result          = false; // この表示は存在しない。
        }
      }
      
      GC.KeepAlive (this);
      return result;
    }
    
    /// <summary>
    /// 図形が書かれているか？
    /// </summary>
    public Boolean IsDrawShape (IDrawingSurface drawingSurface)
    {
      if (drawingSurface == null) return false; // 向きとスケールが求まらない。

      Matrix tm = drawingSurface.TransformMatrix;
      Point normal  = Normal * tm;
      Matrix tm2 = drawingSurface.TransformMatrix;
      Point vector  = Vector * tm2;

      Boolean result = false;

      // Same orientation test as IsDrawFloating.
      if (Calc.IsNearZero (normal.Z) == false ||
          (vector.IsNearXY () && (Calc.IsNearZero (normal.X) || Calc.IsNearZero (normal.Y))))
      {
        // Viewport precedence: bars never show the line, tentative display always does, an
        // external reference shows it when its setting has ShowShape or TentativeDisplay (false
        // without a setting), and otherwise get_ShowShape decides.
        if ( drawingSurface.Type == DrawingSurfaceType.Viewport)
        {          
          UInt32 viewportID = drawingSurface.ViewportID;
          if (Viewport.IsViewportBarID ((Int32) viewportID))
          { // 何もしない
            result = false;
          }
          else if (tentativeViewportIDs.Contains (viewportID))
          { // 仮の表示
            result = true;
          }
          else if (IsExternal)
          {
            Viewport viewport = drawingSurface as Viewport;
            if (viewport != null)
            {
              EntityKey key  = EntityKey;
              ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings [key];
              if (setting != null)
                result      = setting.ShowShape || setting.TentativeDisplay;
              else
                result      = false;
            }
          }
          else
          {
            result        = get_ShowShape (viewportID);
          }
        }
        else if (drawingSurface.Type == DrawingSurfaceType.PrintSurface)
        {
          // Print surfaces make the same decision on their BaseViewport, without the bar and
          // tentative checks.
          if (IsExternal)
          {
            Viewport viewport = drawingSurface.BaseViewport;
            if (viewport != null)
            {
              EntityKey key  = EntityKey;
              ExternalArchiBaseLineSetting setting = viewport.ExternalArchiBaseLineSettings [key];
              if (setting != null)
                result      = setting.ShowShape || setting.TentativeDisplay;
              else
                result      = false;
            }
          }
          else
          {
            UInt32 viewportID  = drawingSurface.BaseViewport.ViewportID;
            result            = get_ShowShape (viewportID);
          }
        }
      }
      
      return result;
    }

    /// <summary>
    /// ビューポートの枠に収まる図形の線分を得る。
    /// </summary>
    public Line GetDrawShapeOfViewportLine (Viewport viewport)
    {
      Boolean showFloating;
      
      // --------------------------------
      // viewportから基準直線になる線分を得る。
      // --------------------------------
      Rectangle rectanglePaper  = new Rectangle ();
      // The clip rectangle is built in paper coordinates: axis-aligned, sized like the viewport
      // range and centred on the paper position of the viewport centre.
      rectanglePaper.Vector     = Point.XVector;
      rectanglePaper.Normal     = Point.ZVector;
      rectanglePaper.Width      = viewport.Range.Width;
      rectanglePaper.Height     = viewport.Range.Height;
      Point viewportCenter      = viewport.Center;
      Point viewportCenterPaper = viewport.PointToPaper (viewportCenter);
      rectanglePaper.Center     = viewportCenterPaper;
    
      // --------------------------------
      // 印刷浮き表示なら、Viewportの印刷範囲から取り出す。
      // --------------------------------
      Boolean isViewportBar  = Viewport.IsViewportBarID ((Int32) viewport.ViewportID);
      // Floating-label visibility comes from the external setting for external references (true
      // when missing), otherwise from this viewport's own flag.
      if (IsExternal)
      {
        EntityKey key  = EntityKey;
        ExternalArchiBaseLineSetting externalArchiBaseLineSetting = viewport.ExternalArchiBaseLineSettings [key];
        if (externalArchiBaseLineSetting != null)
        {
          showFloating  = externalArchiBaseLineSetting.ShowFloating;
        }
        else
        {
          showFloating  = true;
        }
      }
      else
        showFloating    = get_ShowFloating (viewport.ViewportID);

      // When the viewport fits grid lines, or prints floating labels that show here or is a
      // viewport bar, the rectangle is replaced by its XY range intersected with the print bounds
      // minus the print margin on each side; viewport bars skip the intersection.
      if (viewport.IsFitArchiBaseLine || ( viewport.IsPrintFloating && (showFloating || isViewportBar)))
      {
        System.Drawing.RectangleF r  = rectanglePaper.GetRangeOnXY ();
        System.Drawing.RectangleF printBounds = viewport.PrintBounds;
        if (viewport.PrintMargin != System.Drawing.SizeF.Empty)
        {
          // Bounds (0, 0, 100, 50) with margin (5, 5) become (5, 5, 90, 40).
          printBounds.X     = (Single)(printBounds.X + viewport.PrintMargin.Width);
          printBounds.Y     = (Single)(printBounds.Y + viewport.PrintMargin.Height);
          printBounds.Width = (Single)(printBounds.Width - viewport.PrintMargin.Width * 2);
          printBounds.Height= (Single)(printBounds.Height - viewport.PrintMargin.Height * 2);
        }
        
        if (isViewportBar == false)
        {
          // An empty print area leaves r unchanged rather than intersecting down to nothing.
          if (printBounds.IsEmpty == false)
            r.Intersect (printBounds);
        }
        
        rectanglePaper.Width  = r.Width - 0.2; // 端に詰めないよう少し縮める
        rectanglePaper.Height = r.Height - 0.2; // 端に詰めないよう少し縮める

        // The new centre is the middle of the intersected rectangle, keeping the Z of the viewport
        // centre.
        Point c     = viewport.Center;
        Double hh     = r.Height * 0.5;
        Double yy     = r.Y + hh;
        Double ww     = r.Width * 0.5;
        Point p  = new Point (r.X + ww, yy, c.Z);
        rectanglePaper.Center = p;
      }
      
      GC.KeepAlive (this);
      Boolean isOutSide = false;
      // Both margin options are on, so the result leaves room for offsets and balloons and is
      // pulled in slightly at both ends.
      return GetDrawShapeOfViewportLine (viewport, rectanglePaper, true, true, ref isOutSide);
    }

    /// <summary>
    /// ビューポート又は、印刷紙面領域の枠に収まる図形の線分を得る。
    /// </summary>
    /// <param name="viewport">スケール、角度を弾き出すビューポート</param>
    /// <param name="rectanglePaper">対象となる矩形</param>
    /// <param name="isMarginOffset">rectanglePaperの矩形に対してオフセットを取る場合はTRUE</param>
    /// <param name="isMarginBalloon">rectanglePaperの矩形が端点になる場合にＴＲＵＥ</param>
    /// <param name="isOutSide">交点の求め方が矩形に内部にない場合はＴＲＵＥ</param>
    public Line GetDrawShapeOfViewportLine (Viewport viewport, Rectangle rectanglePaper, Boolean isMarginOffset, Boolean isMarginBalloon, ref Boolean isOutSide)
    {
      // Works in two spaces: the line is built in model space and mapped to paper to meet
      // rectanglePaper, and the chosen paper points are mapped back onto the model line by
      // interpolation.
      Point shapeVector = GetShapeVector (viewport) ;
      isOutSide         = false;

      Line[] tempLines  = new Line[4]; //0:上 1:右 2:下 3:左
      tempLines [0].S   = rectanglePaper.get_Edge (0); // 上の辺
      tempLines [0].E   = rectanglePaper.get_Edge (1); // 上の辺      
      tempLines [1].S   = rectanglePaper.get_Edge (1); // 右の辺
      tempLines [1].E   = rectanglePaper.get_Edge (2); // 右の辺      
      tempLines [2].S   = rectanglePaper.get_Edge (2); // 下の辺
      tempLines [2].E   = rectanglePaper.get_Edge (3); // 下の辺      
      tempLines [3].S   = rectanglePaper.get_Edge (3); // 左の辺
      tempLines [3].E   = rectanglePaper.get_Edge (0); // 左の辺
            
      PointArray pointArray       = new PointArray ();
      List<Int32> pointArrayIndex = new List<Int32>();

      Point bPoint      = BasePoint;

      // External references are shifted by ExternalBasePoint before mapping to paper.
      if (IsExternal)
      {
        Point elesementOffset = ExternalBasePoint;
        bPoint.op_AdditionAssignment (elesementOffset);
      }

      // The second point lies shapeVector / TransformScale from the base point; paperLine joins
      // these two points after mapping to paper.
      Point shapeVector2  = shapeVector / viewport.TransformScale;

      // 紙面座標での基準直線
      Point bShapePoint   = bPoint + shapeVector2;

      Line paperLine      = new Line (bPoint, bShapePoint);
      paperLine.S         = viewport.PointToPaper (paperLine.S);
      paperLine.E         = viewport.PointToPaper (paperLine.E);

      Point outTempPoint;
      Double tempInterpolator;
      
      //線分と矩形の交点配列を得る 外周交点
      for (Int32 tempIndex = 0; tempIndex < 4; tempIndex ++)
      {
        // An intersection counts only when its interpolator along the edge is between 0 and 1
        // inclusive; a line through a corner can meet two edges at the same point.
        Line lineTempLine  = tempLines [tempIndex];
        outTempPoint      = new Point ();
        if (paperLine.GetCrossPointXY ( lineTempLine.S, lineTempLine.E, ref outTempPoint))
        {
          tempInterpolator  = lineTempLine.GetProjectInterpolaterXY (outTempPoint);
          if (0 <= tempInterpolator && tempInterpolator <= 1)
          {
            pointArray.Add (outTempPoint);
            pointArrayIndex.Add (tempIndex);
          }
        }
      }
      
      //外周交点が検出されなかった場合は、辺の延長で再評価を行う。      
      if (pointArray.Count < 2)
      {
        // Fewer than two hits means the line misses the rectangle: isOutSide is set and only the
        // pair of opposite edges chosen by IsArchiBaseLineXType (top and bottom, or right and
        // left) is intersected, without the range check.
        isOutSide = true;
        pointArray.Clear ();      
        for (Int32 tempIndex = shapeVector.IsArchiBaseLineXType () ? 0 : 1; tempIndex < 4; tempIndex = tempIndex + 2)
        {
          Line lineTempLine  = tempLines [tempIndex];
          outTempPoint      = new Point ();
          if (paperLine.GetCrossPointXY ( lineTempLine.S, lineTempLine.E, ref outTempPoint))
          {
            pointArray.Add (outTempPoint);
            pointArrayIndex.Add (tempIndex);
          }
        }
        
        if (pointArray.Count < 2)
        {
          // When even that fails, the line is returned as BasePoint ± shapeVector in model space,
          // with no paper mapping and no margins.
          Point bShapePoint2  = BasePoint + shapeVector;
          Point bShapePoint3  = BasePoint - shapeVector;
          Line line           = new Line (bShapePoint3, bShapePoint2);
          GC.KeepAlive (this);
          return line;
        }
      }
      
      //一番交点間の長い２つの交点を使う
      Point crossLineS  = pointArray [0];
      Point crossLineE  = pointArray [1];
      Int32 crossSIndex = pointArrayIndex [0];
      Int32 crossEIndex = pointArrayIndex [1];
      // With three or four hits, every ordered pair is compared and the farthest wins; a line
      // through a corner gives that corner twice plus another edge point, and the distinct pair is
      // chosen.
      Double maxNearDistance = crossLineS.DistanceXY (crossLineE);

      if (3 <= pointArray.Count)
      {
        for (Int32 index1 = 0; index1 < pointArray.Count; index1 ++)
        {          
          Point c1 = pointArray [index1];
          for (Int32 index2 = 0; index2 < pointArray.Count; index2 ++)
          {
            if (index1 == index2) continue;
            Point c2 = pointArray [index2];
            Double d  = c1.DistanceXY (c2);
            if (maxNearDistance < d)
            {              
              crossLineS     = c1;
              crossSIndex = pointArrayIndex [index1];
              crossLineE     = c2;
              crossEIndex = pointArrayIndex [index2];
              maxNearDistance = d;
            }
          }
        }        
      }
            
      // 描画に使う基準直線が確定
      Line drawShape  = new Line (crossLineS, crossLineE);

      // The paper segment is turned to point the same way as the shape vector on paper: a negative
      // Point.Valvavan value swaps its ends and the edge indices with them.
      Point viewportVector = viewport.VectorToPaper (shapeVector);
      {
        Double valvavanV  = Point.Valvavan (drawShape.Vector, viewportVector);
        if (valvavanV < 0)
        {
          drawShape.Swap ();
          Int32 tempIndex  = crossSIndex;
          crossSIndex   = crossEIndex;
          crossEIndex   = tempIndex;
        }
      }

      // 吹出の吹出中心までの方向ベクトルを求める。
      Point sBalloonVector = new Point ();

      // The balloon direction depends on the edge hit: even indices (top, bottom) start from
      // YVector, odd ones (right, left) from −XVector, and indices 2 and 3 reverse it.
      if (crossSIndex % 2 == 0)
        sBalloonVector        = Point.YVector;
      else
        sBalloonVector        = -Point.XVector;
      
      if (1 <= crossSIndex / 2)
        sBalloonVector.Reverse ();


      Point drawShapeVector = drawShape.Vector;
      UInt32 viewportID    = viewport.ViewportID;
      // Balloon radius and offsets are scaled by the absolute Point.Valvavan value of the paper
      // shape vector with the drawn direction.
      Double valvavanNvv        = System.Math.Abs (Point.Valvavan (viewport.VectorToPaper (shapeVector), drawShapeVector));

      Double radius, sOffset, eOffset;
      Boolean showFloating2, sShow, eShow;
      if (IsExternal)
      {
        // External references take sizes from the reference viewport and visibility from this
        // viewport's external setting, or from the reference viewport when no setting exists.
        UInt32 referenceViewportID = ExternalSettingItem.ReferenceViewportID;
        radius            = get_BalloonRadius (referenceViewportID) * valvavanNvv;
        sOffset           = get_BalloonOffsetS (referenceViewportID) * valvavanNvv;
        eOffset           = get_BalloonOffsetE (referenceViewportID) * valvavanNvv;

        EntityKey key  = EntityKey;
        ExternalArchiBaseLineSetting externalArchiBaseLineSetting = viewport.ExternalArchiBaseLineSettings [key];
        if (externalArchiBaseLineSetting != null)
        {
          showFloating2     = externalArchiBaseLineSetting.ShowFloating;
          sShow        = externalArchiBaseLineSetting.ShowBalloonS;
          eShow        = externalArchiBaseLineSetting.ShowBalloonE;
        }
        else
        {
          showFloating2     = true;
          sShow        = get_ShowBalloonS (referenceViewportID);
          eShow        = get_ShowBalloonE (referenceViewportID);
        }
      }
      else
      {
        // Other lines use this viewport's own sizes and visibility through the usual viewport-0
        // fallbacks.
        radius            = get_BalloonRadius (viewportID) * valvavanNvv;
        sOffset           = get_BalloonOffsetS (viewportID) * valvavanNvv;
        eOffset           = get_BalloonOffsetE (viewportID) * valvavanNvv;
        showFloating2     = get_ShowFloating (viewportID);
        sShow        = get_ShowBalloonS (viewportID);
        eShow        = get_ShowBalloonE (viewportID);
      }
      
      // 印刷浮き表示では、吹出しの表示を既定の上下左右の設定に従う。
      Boolean isViewportBar = Viewport.IsViewportBarID ((Int32) viewport.ViewportID);
      // When printing floating labels, the balloons at each end follow the application's top,
      // bottom, left and right switches, chosen from the drawn direction; an X-type direction with
      // positive Y puts S at the bottom and E at the top.
      if (viewport.IsPrintFloating && (showFloating2 || isViewportBar))
      {
        Boolean showTop     = ValleLia.Application.StaticSettings.ShowTopArchiBalloon;
        Boolean showBottom  = ValleLia.Application.StaticSettings.ShowBottomArchiBalloon;
        Boolean showLeft    = ValleLia.Application.StaticSettings.ShowLeftArchiBalloon;
        Boolean showRight   = ValleLia.Application.StaticSettings.ShowRightArchiBalloon;

        if (drawShapeVector.IsArchiBaseLineXType ())
        {
          if (0 < drawShapeVector.Y)
          {
            sShow   = showBottom;
            eShow   = showTop;
          }
          else
          {
            sShow   = showTop;
            eShow   = showBottom;
          }
        }
        else if (0 < drawShapeVector.X)
        {
          sShow   = showLeft;
          eShow   = showRight;
        }
        else
        {
          sShow   = showRight;
          eShow   = showLeft;
        }

        // ビューポートバーではコマンドパネルの吹出し径を使い、オフセットは取らない。
        if (viewport.IsPrintFloating && isViewportBar)
        {
          String formatKey  = "CmdPanel.Architecture.ArchiBaseLineCreate.";
          if (Settings.ContainsKey (formatKey + "BalloonDiameter"))
            radius          = Settings.GetDouble (formatKey + "BalloonDiameter", 10);
          sOffset           = 0;
          eOffset           = 0;
        }
      }

      // 吹出しを表示するならオフセットの量だけシフト
      if (sShow)
      {
        // The start moves inward along the drawn direction: by offset plus radius when
        // isMarginOffset, plus radius divided by the Point.Valvavan value of −drawShapeVector with
        // the balloon direction when isMarginBalloon. Offset 2, radius 5 and a Valvavan value of 1
        // give margin 12.
        Double margin = 0;
        if (isMarginOffset) margin = sOffset + radius + 0;
        if (isMarginBalloon) margin = radius / Point.Valvavan (-drawShapeVector, sBalloonVector) + margin;

        Point offset  = drawShapeVector * margin;
        drawShape.S.op_AdditionAssignment (offset);
      }
    
      // 吹出の吹出中心までの方向ベクトルを求める。
      Point eBalloonVector = new Point ();
      // Same edge-based balloon direction for the end.
      if (crossEIndex % 2 == 0)
        eBalloonVector        = Point.YVector;
      else
        eBalloonVector        = -Point.XVector;
      
      if (1 <= crossEIndex / 2)
        eBalloonVector.Reverse ();

      // 吹出しを表示するならオフセットの量だけシフト
      if (eShow)
      {
        // The end moves back by its own margin, using +drawShapeVector in the Valvavan term.
        Double margin = 0;
        if (isMarginOffset) margin = eOffset + radius + 0;
        if (isMarginBalloon) margin = radius / Point.Valvavan (drawShapeVector, eBalloonVector) + margin;

        Point offset  = drawShapeVector * margin;
        drawShape.E.op_SubtractionAssignment (offset);
      }

      Line resultLine    = new Line ();
        
      // Each paper end becomes a parameter along paperLine, and the same parameter is applied
      // between BasePoint and BasePoint + shapeVector / TransformScale, giving a point on the
      // model line.
      Double sTempInterpolator  = paperLine.GetProjectInterpolaterXY ( drawShape.S);
      Point shapePointOffset2 = shapeVector / viewport.TransformScale;
      Point shapeP2  = BasePoint + shapePointOffset2;
      Point sPvOnLine   = Line.Lerp (BasePoint, shapeP2, sTempInterpolator);
      resultLine.S   = sPvOnLine;
      
      Double eTempInterpolator  = paperLine.GetProjectInterpolaterXY ( drawShape.E);
      Point shapePointOffset  = shapeVector / viewport.TransformScale;
      Point shapeP  = BasePoint + shapePointOffset;
      Point ePvOnLine   = Line.Lerp (BasePoint, shapeP, eTempInterpolator);
      resultLine.E   = ePvOnLine;

      // With balloon margins, both ends are pulled in by a tenth of the result vector, divided by
      // TransformScale unless that is 0.
      if (isMarginBalloon)
      {
        Point extendOffsetVector2;
        if (viewport.TransformScale != 0)
          extendOffsetVector2  = ( resultLine.Vector * 0.1) / viewport.TransformScale;
        else
          extendOffsetVector2  = ( resultLine.Vector * 0.1);
        resultLine.S.op_AdditionAssignment (extendOffsetVector2);
        resultLine.E.op_SubtractionAssignment (extendOffsetVector2);
      }
      
      GC.KeepAlive (this);
      return resultLine;
    }

    /// <summary>
    /// 基準直線になる線分を得る。
    /// </summary>
    public Line GetDrawShape (IDrawingSurface drawingSurface)
    {
      Point shapeVector;
      UInt32 viewportID;
      if (drawingSurface != null)
        viewportID = drawingSurface.ViewportID;
      else
        viewportID = 0;

      shapeVector = GetShapeVector (drawingSurface);
      
      Viewport viewport = drawingSurface as Viewport;
      // Surfaces that are not a Viewport get the line from BasePoint − shapeVector to BasePoint +
      // shapeVector.
      if (viewport == null)
      {
        Point endPoint    = BasePoint + shapeVector;
        Point startPoint  = BasePoint - shapeVector;
        Line line1  = new Line (startPoint, endPoint);
        GC.KeepAlive (this);
        return line1;
      }
      // pvLine, the frame-fitted line, is both the fallback result and the limit applied to manual
      // or default lengths below.
      Line pvLine = GetDrawShapeOfViewportLine (viewport);

      Line drawShape = new Line ();

      Boolean showFloating, manualed, isXline;
      Double lengthS, lengthE;
      // External references with a viewport setting always count as manual with that setting's
      // lengths; without one they use viewport 0's lengths in automatic mode.
      if (IsExternal)
      {
        EntityKey key         = EntityKey;
        ExternalArchiBaseLineSetting externalArchiBaseLineSetting = viewport.ExternalArchiBaseLineSettings [key];
        if (externalArchiBaseLineSetting != null)
        {
          showFloating  = externalArchiBaseLineSetting.ShowFloating;
          isXline       = externalArchiBaseLineSetting.IsXline;
          manualed      = true;
          lengthS       = externalArchiBaseLineSetting.LengthS;
          lengthE       = externalArchiBaseLineSetting.LengthE;
        }
        else
        {
          showFloating  = true;
          isXline       = false;
          manualed      = false;
          lengthS       = get_LengthS (0);
          lengthE       = get_LengthE (0);
        }
      }
      else
      {
        showFloating    = get_ShowFloating (viewportID);
        isXline         = get_IsXline (viewportID);
        manualed        = get_ManualedPoint (viewportID);
        lengthS         = get_LengthS (viewportID);
        lengthE         = get_LengthE (viewportID);
      }

      Boolean isViewportBar = Viewport.IsViewportBarID ((Int32)viewport.ViewportID);
      // Printed floating labels, and viewport bars in floating print, always use the frame-fitted
      // line.
      if (viewport.IsPrintFloating && ( showFloating || isViewportBar) == true)
      {        
        GC.KeepAlive (this);
        return pvLine;
      }
      
      // 基準直線が手動設定かつ延長線を表示しない場合は手動設定を適用して作図
      if (manualed && isXline == false)
      {
        // Manual lengths give S = BasePoint − shapeVector × LengthS and E = BasePoint +
        // shapeVector × LengthE; lengths 300 and 200 with shapeVector (1, 0, 0) at the origin give
        // (−300, 0, 0) to (200, 0, 0).
        Point shapeVector2  = shapeVector * lengthS;
        Point v2            = BasePoint - shapeVector2;
        drawShape.S         = v2;

        Point shapeVector3  = shapeVector * lengthE;
        Point v3            = BasePoint + shapeVector3;
        drawShape.E         = v3;
      }
      else
      {
        // Otherwise viewport 0's lengths apply only when the line is not an extension line and
        // IsDefaultLengthSection equals whether the viewport normal has a Z near zero; every other
        // case returns the frame-fitted line unchanged.
        Point n          = viewport.Normal;
        Boolean zn       = Calc.IsNearZero (n.Z);
        
        if (isXline == false && IsDefaultLengthSection == zn)// 延長線を優先とする。
        {
          Point v2            = shapeVector * DefaultLengthS;
          Point v4            = BasePoint - v2;
          drawShape.S         = v4;

          Point v3            = shapeVector * DefaultLengthE;
          Point v5            = BasePoint + v3;
          drawShape.E         = v5;
        }
        else
        {
          drawShape           = pvLine;
          GC.KeepAlive (this);
          return drawShape;
        }
      }
      
      // The start becomes pvLine.S only when its Point.Valvavan value along −shapeVector exceeds
      // that of pvLine.S while the end's value along −shapeVector stays below it.
      Point p1          = -shapeVector;
      Point p2          = BasePoint;
      Point p3          = drawShape.S - p2;
      Point p4          = -shapeVector;
      Point p5          = BasePoint;
      Point p6          = pvLine.S - p5;
      
      // 始点をビューポートの枠内に補正する
      if (Point.Valvavan (p3, p1) > Point.Valvavan (p6, p4) )
      {
        Point p7           = -shapeVector;
        Point p8           = BasePoint;
        Point p9           = drawShape.E - p8;
        Point p10          = -shapeVector;
        Point p11          = BasePoint;
        Point p12          = pvLine.S - p11;
        if ( Point.Valvavan (p9, p7) < Point.Valvavan (p12, p10) )
        {
          drawShape.S = pvLine.S;
        }
      }
      
      // 終点をビューポートの枠内に補正する
      Point p13          = BasePoint;
      // The end is clamped the same way against pvLine.E along +shapeVector, using the start as it
      // stands after the first clamp.
      Point p14          = drawShape.E - p13;
      Point p15          = BasePoint;
      Point p16          = pvLine.E - p15;
      if (Point.Valvavan (p14, shapeVector) > Point.Valvavan (p16, shapeVector) )
      {
        Point p17          = BasePoint;
        Point p18          = drawShape.S - p17;
        Point p19          = BasePoint;
        Point p20          = pvLine.E - p19;
        if ( Point.Valvavan (p18, shapeVector) < Point.Valvavan (p20, shapeVector) )
        {
          drawShape.E = pvLine.E;
        }
      }      
      
      GC.KeepAlive (this);
      return drawShape;      
    }

    /// <summary>
    /// 非表示区間を設定する。
    /// </summary>
    public void SetHideArea (UInt32 viewportID, Double hidePointS, Double hidePointE)
    {
      // Creates the viewport entry if needed, which copies viewport 0's hide areas, and then
      // merges the new interval into that list.
      Backup ();      
      set_Manualed (viewportID, true);
      this [viewportID].SetHideArea (hidePointS, hidePointE);
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 非表示区間クリアー
    /// </summary>
    public void ClearHideArea (UInt32 viewportID)
    {
      // An entry is created even just to clear it, so the viewport stops following viewport 0's
      // hide areas.
      if (get_Manualed (viewportID) == false)
        set_Manualed (viewportID, true);

      if (this [viewportID].ExistHideArea () == false)
      {
        GC.KeepAlive (this);
        return; // バックアップしなくてもいい。
      }
      Backup ();

      this [viewportID].ClearHideArea ();
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 非表示区間を見直す。
    /// </summary>
    public void ReviseHideArea (UInt32 viewportID, Double reviseValue)
    {
      // Viewports without their own entry are left alone; reviseValue 2 turns an area (10, 20)
      // into (8, 22).
      if (this [viewportID] != null)
      {
        Backup ();
        this [viewportID].ReviseHideArea (reviseValue);
        GC.KeepAlive (this);
      }      
    }

    /// <summary>
    /// 倍率による非表示区間を見直す。
    /// </summary>
    public void ScaleHideArea (UInt32 viewportID, Double scale)
    {
      // Viewports without their own entry are left alone; both bounds of each area are multiplied
      // by scale.
      if (this [viewportID] != null)
      {
        Backup ();
        this [viewportID].ScaleHideArea (scale);
        GC.KeepAlive (this);
      }
    }

    /// <summary>
    /// 外部参照用初期設定を作成する。
    /// </summary>
    public ExternalArchiBaseLineSetting CreateDefautExternalArchiBaseLineSetting ()
    {
      ExternalArchiBaseLineSetting externalArchiBaseLineSetting;

      // Starts from the reference viewport's entry, or viewport 0's. The new setting hides the
      // line, shows the floating label, and copies the balloon bits, both lengths and the
      // extension bit.
      UInt32 referenceViewportID  = ExternalSettingItem.ReferenceViewportID;
      ShapeSetting settingItem    = this [referenceViewportID];
      if (settingItem == null )
        settingItem         = this [0];

      externalArchiBaseLineSetting  = new ExternalArchiBaseLineSetting ();
      externalArchiBaseLineSetting.ShowShape    = false;
      externalArchiBaseLineSetting.ShowFloating = true;
      if (settingItem != null)
      {
        externalArchiBaseLineSetting.ShowBalloonS = (settingItem.baseLineFlags >> ShowBalloonSIndex & 0x0001U) != 0;
        externalArchiBaseLineSetting.ShowBalloonE = (settingItem.baseLineFlags >> ShowBalloonEIndex & 0x0001U) != 0;
        externalArchiBaseLineSetting.LengthS      = settingItem.LengthS;
        externalArchiBaseLineSetting.LengthE      = settingItem.LengthE;
        externalArchiBaseLineSetting.IsXline      = (settingItem.baseLineFlags >> IsXlineIndex & 0x0001U) != 0;
      }
                  
      GC.KeepAlive (this);
      return externalArchiBaseLineSetting;
    }

    /// <summary>
    /// 印刷時にも通じる図形描画に必要な図形を作り出す
    /// </summary>
    private Primitive GetPrimitive (IDrawingSurface drawingSurface, UInt32 viewportID)
    {
      // Builds a primitive centred on the middle of the drawn line, with this surface's shape
      // vector and normal, the entity-wide pen and text style, and the viewport's size-group
      // values.
      Line shape = GetDrawShape (drawingSurface);

      ValleLia.Primitives.ArchiBaseLine archiBaseLine = new ValleLia.Primitives.ArchiBaseLine ();
      Point middle          = shape.Middle;
      archiBaseLine.BasePoint         = middle;
      Point vector          = GetShapeVector (drawingSurface);
      archiBaseLine.Vector            = vector;
      Point normal          = GetShapeNormal (drawingSurface);
      archiBaseLine.Normal            = normal;
      
      archiBaseLine.PenColor          = PenColor;
      archiBaseLine.PenWidth          = PenWidth;
      archiBaseLine.PenPattern        = PenPattern;
      archiBaseLine.CGColor           = CGColor;
      archiBaseLine.BaseLineName      = BaseLineName;
      archiBaseLine.TextBold          = TextBold;
      archiBaseLine.TextFamilyName    = TextFamilyName;
      archiBaseLine.TextItalic        = TextItalic;
      archiBaseLine.TextColor         = TextColor;
      archiBaseLine.BalloonColor      = BalloonColor;
      archiBaseLine.BalloonWidth      = BalloonWidth;

      // Length is the drawn length on this surface, after clipping and margins, not LengthS +
      // LengthE.
      archiBaseLine.Length            = shape.Length ();

      archiBaseLine.ShowFloating      = get_ShowFloating (viewportID);
      archiBaseLine.ShowShape         = get_ShowShape (viewportID);
      archiBaseLine.BalloonRadius     = get_BalloonRadius (viewportID);
      archiBaseLine.ShowBalloonS      = get_ShowBalloonS (viewportID);
      archiBaseLine.ShowBalloonE      = get_ShowBalloonE (viewportID);
      archiBaseLine.BalloonOffsetS    = get_BalloonOffsetS (viewportID);
      archiBaseLine.BalloonOffsetE    = get_BalloonOffsetE (viewportID);
      archiBaseLine.TextSize          = get_TextSize (viewportID);
      archiBaseLine.TextMagnification = get_TextMagnification (viewportID);
      archiBaseLine.TextSpace         = get_TextSpace (viewportID);
      archiBaseLine.TextLean          = get_TextLean (viewportID);
      archiBaseLine.TextVertical      = get_TextVertical (viewportID);
      archiBaseLine.TextReverse       = get_TextReverse (viewportID);

      // Hide areas are kept relative to BasePoint while the primitive is centred on the middle, so
      // each is shifted by the middle's component d along the primitive vector: PointS + d and
      // PointE − d, e.g. d = 30 turns (100, 200) into (130, 170).
      foreach (HideArea area in get_HideAreaList (viewportID))
      {
        Double projectOffset = (shape.Middle - BasePoint).ComponentsOfVector (archiBaseLine.Vector);
        archiBaseLine.SetHideArea (area.PointS + projectOffset, area.PointE - projectOffset);
      }

      // Visibility overrides: an external reference uses its viewport setting (line hidden, label
      // shown when there is none) and the fixed tentative style when TentativeDisplay is set; a
      // viewport bar shows only the label; a tentatively displayed viewport gets the same fixed
      // style with the line shown.
      if (IsExternal)
      {
        Viewport viewport = drawingSurface as Viewport;
        if (viewport != null)
        {
          EntityKey key  = EntityKey;
          ExternalArchiBaseLineSetting externalArchiBaseLineSetting = viewport.ExternalArchiBaseLineSettings [key];
          if (externalArchiBaseLineSetting != null)
          {
            archiBaseLine.ShowFloating  = externalArchiBaseLineSetting.ShowFloating;
            archiBaseLine.ShowShape     = externalArchiBaseLineSetting.ShowShape;
            archiBaseLine.ShowBalloonS  = externalArchiBaseLineSetting.ShowBalloonS;
            archiBaseLine.ShowBalloonE  = externalArchiBaseLineSetting.ShowBalloonE;
            if (externalArchiBaseLineSetting.TentativeDisplay)
            {
              archiBaseLine.PenColor      = 1000;
              archiBaseLine.TextColor     = 1000;
              archiBaseLine.BalloonColor  = 1000;
              archiBaseLine.BalloonWidth  = 1;
              archiBaseLine.PenWidth      = 1;
              archiBaseLine.PenPattern    = 24;
              archiBaseLine.ShowFloating  = false;
              archiBaseLine.ShowShape     = true;
            }
          }
          else
          {
            archiBaseLine.ShowFloating  = true;
            archiBaseLine.ShowShape     = false;
          }
        }
        else
        {
          archiBaseLine.ShowFloating  = true;
          archiBaseLine.ShowShape     = false;
        }
      }
      else if (Viewport.IsViewportBarID ((Int32) viewportID))
      {
        archiBaseLine.ShowFloating  = true;
        archiBaseLine.ShowShape     = false;
      }
      else if (tentativeViewportIDs.Contains (viewportID))
      {
        archiBaseLine.PenColor      = 1000;
        archiBaseLine.TextColor     = 1000;
        archiBaseLine.BalloonColor  = 1000;
        archiBaseLine.BalloonWidth  = 1;
        archiBaseLine.PenWidth      = 1;
        archiBaseLine.PenPattern    = 24;
        archiBaseLine.ShowFloating  = false;
        archiBaseLine.ShowShape     = true;
      }

      GC.KeepAlive (this);
      return archiBaseLine;
    }
    
    /// <summary>
    /// 長さ変更用のトラッカ作成
    /// </summary>
    private Tracker CreateArchiBaseLineModifyLengthTracker (IDrawingSurface drawingSurface, String name, Point point, Point basePoint, Point vector)
    {
      // No tracker is made when the direction, mapped by the surface's TransformMatrix, IsNearXY.
      Point  viewportVector = vector;
      viewportVector.op_MultiplicationAssignment (drawingSurface.TransformMatrix);
      if (viewportVector.IsNearXY ())
      {
        GC.KeepAlive (this);
        return null;
      }

      // The tracker info joins a "TrackerInfo" tag, name, base point, vector, layout ID and
      // viewport ID with '|' separators.
      String trackerInfo  = String.Format ("TrackerInfo|{0}|{1}|{2}|{3}|{4}", 
        name,
        basePoint, 
        vector, 
        drawingSurface.LayoutID, 
        drawingSurface.ViewportID);
      
      Tracker tracker = CreateBasicTracker (drawingSurface, point, "Cmd.Architecture.ArchiBaseLineModifyLength.Length", trackerInfo);
      if (tracker == null) return null;

      tracker.ClientColorNo   = SystemColorNo.White;
      tracker.CursorName      = "ModifyOnAxis";
      tracker.Mode            = TrackerMode.Static;
      
      String toolTipFormat  = tracker.ToolTipText;
      // The tooltip from CreateBasicTracker serves as a format string, with Application.get_Names
      // of the tracker name as {0}.
      tracker.ToolTipText     = String.Format (toolTipFormat, ValleLia.Application.get_Names (name));

      GC.KeepAlive (this);
      return tracker;
    }

    /// <summary>
    /// 吹出しオフセット変更用のトラッカ作成
    /// </summary>
    private Tracker CreateArchiBaseLineModifyOffsetTracker (IDrawingSurface drawingSurface, String name, Point point, Point basePoint, Point vector)
    {
      Point  viewportVector = vector;
      viewportVector.op_MultiplicationAssignment (drawingSurface.TransformMatrix);
      if (viewportVector.IsNearXY ())
      {
        GC.KeepAlive (this);
        return null;
      }

      String trackerInfo  = String.Format ("TrackerInfo|{0}|{1}|{2}|{3}|{4}", 
        name,
        basePoint, 
        vector, 
        drawingSurface.LayoutID, 
        drawingSurface.ViewportID);
      
      // Same as the length tracker except for the command key it is built with.
      Tracker tracker = CreateBasicTracker (drawingSurface, point, "Cmd.Architecture.ArchiBaseLineModifyLength.BalloonOffset", trackerInfo);
      if (tracker == null) return null;

      tracker.ClientColorNo   = SystemColorNo.White;
      tracker.CursorName      = "ModifyOnAxis";
      tracker.Mode            = TrackerMode.Static;
      
      String toolTipFormat  = tracker.ToolTipText;
      tracker.ToolTipText     = String.Format (toolTipFormat, ValleLia.Application.get_Names (name));

      GC.KeepAlive (this);
      return tracker;
    }

    /// <summary>
    /// コマンドパネルの設定値をプリミティブに反映する。
    /// </summary>
    private void SetCommandPreviousValue (Primitive primitive)
    {
      // Only grid-line primitives are changed: the balloon size comes from the command panel
      // diameter, halved into a radius (10 becomes 5), both offsets become 0, and the font comes
      // from the text panel format.
      ValleLia.Primitives.ArchiBaseLine primitiveArchiBaseLine = primitive as ValleLia.Primitives.ArchiBaseLine;
      if (primitiveArchiBaseLine != null)
      {
        String formatKey        = "CmdPanel.Architecture.ArchiBaseLineCreate.";

        if (Settings.ContainsKey (formatKey + "BalloonDiameter"))
        {
          primitiveArchiBaseLine.BalloonRadius = Settings.GetDouble (formatKey + "BalloonDiameter", 10) * 0.5;
        }
        primitiveArchiBaseLine.BalloonOffsetS = 0;
        primitiveArchiBaseLine.BalloonOffsetE = 0;

        String textFormatType     = "ArchiBaseLineBalloon";
        TextFormatSetting textFormatSetting = new TextFormatSetting ();
        String b;

        // When the panel format cannot be loaded, the default format named by the application
        // settings for this text type is loaded instead.
        if (textFormatSetting.Load ("Cmd.TextCreatePanelFormat." + textFormatType + ".", Settings) == false)
        {
          b     = ValleLia.Application.Settings.GetString ("Default.TextFormatSettings.StringKey." + textFormatType, "0");        
          textFormatSetting.Load ("Default.TextFormatSettings." + b + ".", ValleLia.Application.Settings);
        }
        primitiveArchiBaseLine.TextFamilyName = textFormatSetting.FamilyName;
        primitiveArchiBaseLine.TextBold       = textFormatSetting.Bold;
        primitiveArchiBaseLine.TextItalic     = textFormatSetting.Italic;
        primitiveArchiBaseLine.TextSize       = textFormatSetting.TextSize;
        primitiveArchiBaseLine.TextMagnification = textFormatSetting.Magnification;
        primitiveArchiBaseLine.TextSpace      = textFormatSetting.Space;
      }
      GC.KeepAlive (this);
    }
    #endregion

    #region ICloneable メンバ
    /// <summary>
    /// オブジェクトの複製を作成する
    /// </summary>
    public override DbEntity Clone ()
    {
      // A fresh instance plus Copy, so the shape settings are copied rather than shared.
      ArchiBaseLine archiBaseLine = new ArchiBaseLine ();
      archiBaseLine.Copy (this);
      return archiBaseLine;
    }

    /// <summary>
    /// 指定したオブジェクトの内容を、自分にコピーする
    /// </summary>
    public override void Copy (DbEntity sourceEntity)
    {
      // Base data is copied first; the rest only when the source is also an ArchiBaseLine.
      base.Copy (sourceEntity);

      ArchiBaseLine source  = sourceEntity as ArchiBaseLine;
      if (source != null)
      {
        penColor            = source.penColor;
        penWidth            = source.penWidth;
        penPattern          = source.penPattern;
        cgColor             = source.cgColor;
        basePoint           = source.basePoint;
        vector              = source.vector;
        baseLineName        = source.baseLineName;
        textFamilyName      = source.textFamilyName;
        textItalic          = source.textItalic;
        textBold            = source.textBold;
        textColor           = source.textColor;
        balloonColor        = source.balloonColor;        
        balloonWidth        = source.balloonWidth;
        
        // Each ShapeSetting is copied into a new object, so the two entities never share settings
        // or hide-area lists.
        shapeSettings.Clear ();
        foreach (UInt32 viewportID in source.shapeSettings.Keys)
        {
          ShapeSetting shapeSetting  = source.shapeSettings [viewportID];
          ShapeSetting setting  = new ShapeSetting ();
          setting.Copy (shapeSetting);
          shapeSettings [viewportID] = setting;
        }
        
        isDefaultLengthSection  = source.isDefaultLengthSection;
        // Tentative viewport IDs are copied too; the null check covers a source whose list is
        // absent.
        tentativeViewportIDs.Clear ();
        List<UInt32> ids      = source.tentativeViewportIDs;
        if (ids != null) tentativeViewportIDs.AddRange (ids);
      }
      GC.KeepAlive (this);
    }
    #endregion

    #region 入出力メソッド
    /// <summary>
    /// 値の読込
    /// </summary>
    public override void Read (DictionaryReader reader)
    {
      // Keys must match those used in Write, including BaloonColor and BaloonWidth.
      base.Read (reader);

      reader.ReadInt16  ("PenColor",                    ref penColor);
      reader.ReadInt16  ("PenWidth",                    ref penWidth);
      reader.ReadInt16  ("PenPattern",                  ref penPattern);
      reader.ReadUInt32 ("CGColor",                     ref cgColor);
      reader.ReadDouble ("BasePoint.X",                 ref basePoint.X);
      reader.ReadDouble ("BasePoint.Y",                 ref basePoint.Y);
      reader.ReadDouble ("Vector.X",                    ref vector.X);
      reader.ReadDouble ("Vector.Y",                    ref vector.Y);
      reader.ReadString ("BaseLineName",                ref baseLineName);
      reader.ReadString ("TextFamilyName",              ref textFamilyName);
      reader.ReadBoolean  ("TextItalic",                  ref textItalic);
      reader.ReadBoolean  ("TextBold",                    ref textBold);
      reader.ReadInt16  ("TextColor",                   ref textColor);
      reader.ReadInt16  ("BaloonColor",                 ref balloonColor);
      reader.ReadInt16  ("BaloonWidth",                 ref balloonWidth);
      
      // Settings are rebuilt from "Shape.N." groups, N from 0 to ShapeCount − 1; each group's
      // ViewportID becomes the key, so a later group with the same ID replaces an earlier one.
      shapeSettings.Clear ();
      Int32 shapeCount = 0;
      reader.ReadInt32 ("ShapeCount", ref shapeCount);
      UInt32 viewportID         = 0;
      for (Int32 shapeIndex = 0; shapeIndex < shapeCount; shapeIndex ++)
      {
        String key = "Shape." + shapeIndex + ".";
        ShapeSetting shapeSetting  = new ShapeSetting ();
        reader.ReadUInt32 (key + "ViewportID", ref viewportID);
        shapeSetting.Read (reader, key);
        shapeSettings [viewportID] = shapeSetting;
      }
      
      reader.ReadBoolean ("IsDefaultLengthSection", ref isDefaultLengthSection);
      
      GC.KeepAlive (this);
    }

    /// <summary>
    /// ダンプ出力
    /// </summary>
    public override void Write (DictionaryWriter writer)
    {
      base.Write (writer);

      writer.WriteInt16  ("PenColor",                   penColor);
      writer.WriteInt16  ("PenWidth",                   penWidth);
      writer.WriteInt16  ("PenPattern",                 penPattern);
      writer.WriteUInt32 ("CGColor",                    cgColor);
      writer.WriteDouble ("BasePoint.X",                basePoint.X);
      writer.WriteDouble ("BasePoint.Y",                basePoint.Y);
      writer.WriteDouble ("Vector.X",                   vector.X);
      writer.WriteDouble ("Vector.Y",                   vector.Y);
      writer.WriteString ("BaseLineName",               baseLineName);
      writer.WriteString ("TextFamilyName",             textFamilyName);
      writer.WriteBoolean ("TextItalic",                textItalic);
      writer.WriteBoolean ("TextBold",                  textBold);
      writer.WriteInt16  ("TextColor",                  textColor);
      writer.WriteInt16  ("BaloonColor",                balloonColor);
      writer.WriteInt16  ("BaloonWidth",                balloonWidth);

      // Only key 0 and viewports that FindViewport still finds are written, numbered without gaps,
      // and the count written equals the groups emitted, so Read finds every key.
      Int32 shapeCount = 0;      
      foreach (UInt32 viewportID in shapeSettings.Keys)
      {
        if (viewportID == 0 || FindViewport (viewportID) != null)
        {
          String key = "Shape." + shapeCount + ".";
          ShapeSetting shapeSetting  = shapeSettings [viewportID];
          writer.WriteUInt32 (key + "ViewportID", viewportID);
          shapeSetting.Write (writer, key);      
          shapeCount ++;
        }
      }
      writer.WriteInt32 ("ShapeCount", shapeCount);
      writer.WriteBoolean ("IsDefaultLengthSection", isDefaultLengthSection);
      GC.KeepAlive (this);
    }
    #endregion

    #region プロパティ関数メソッド
    /// <summary>
    /// プロパティの値を取り出す。
    /// </summary> 
    public override Boolean GetParameter (String name, ref String value)
    {
      // Base parameters are tried first; only names the base class does not handle reach the list
      // below.
      if (base.GetParameter (name, ref value))
      {
        return true;
      }
      
      String nameStr      = StringConvert.GetParameterName (name);

      if (nameStr == "Normal")
      {                
        Point normal  = Normal;
        value              = normal.ToString ();
      }
      else if (nameStr == "Vector")
      {        
        Point vector  = Vector;
        value              = vector.ToString ();
      }
      else if (nameStr == "PenColor")
      {        
        Int16 _penColor   = PenColor;
        value             = _penColor.ToString ();
      }
      else if (nameStr == "PenWidth")
      {        
        Int16 _penWidth   = PenWidth;
        value             = _penWidth.ToString ();
      }
      else if (nameStr == "PenPattern")
      {        
        Int16 _penPattern = PenPattern;
        value               = _penPattern.ToString ();
      }
      else if (nameStr == "Paint")
      {        
        value           = ((PaintFlags) Paint).ToString ();
      }
      else if (nameStr == "CGColor")
      {        
        UInt32 _cgColor  = CGColor;
        value              = _cgColor.ToString ();
      }
      else if (nameStr == "BaseLineName")
      {        
        value           = BaseLineName;
      }
      else if (nameStr == "ShowFloating")
      {
        // Per-viewport values are read for CurrentViewportID through the usual viewport-0
        // fallbacks.
        Boolean showFloating  = get_ShowFloating (CurrentViewportID);
        value                 = showFloating.ToString ();        
      }
      else if (nameStr == "ShowShape")
      {
        Boolean showShape     = get_ShowShape (CurrentViewportID);
        value                 = showShape.ToString ();      
      }
      else if (nameStr == "DefaultHide")
      {
        Boolean defaultHide   = DefaultHide;
        value                 = defaultHide.ToString ();
      }
      else if (nameStr == "ShowTopBalloon")
      {
        // Top and bottom names answer only when the line is top-bottom in the current viewport,
        // left and right names only when it is not; the other pair returns false. Top and left map
        // to side 1, bottom and right to side 2.
        if (IsTopBottom (CurrentViewport))
        {
          Boolean showBallon  = get_ShowBalloon1 (CurrentViewportID);
          value               = showBallon.ToString ();
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "TopBalloonOffset")
      {
        if (IsTopBottom (CurrentViewport))
        {
          Double balloonOffset  = get_BalloonOffset1 (CurrentViewportID);
          value                 = balloonOffset.ToString ();          
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "ShowLeftBalloon")
      {
        if (IsTopBottom (CurrentViewport) == false)
        {
          Boolean showBallon  = get_ShowBalloon1 (CurrentViewportID);
          value               = showBallon.ToString ();
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "LeftBalloonOffset")
      {
        if (IsTopBottom (CurrentViewport) == false)
        {
          Double balloonOffset                  = get_BalloonOffset1 (CurrentViewportID);
          value                                 = balloonOffset.ToString ();          
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "ShowBottomBalloon")
      {
        if (IsTopBottom (CurrentViewport))
        {
          Boolean showBallon  = get_ShowBalloon2 (CurrentViewportID);
          value               = showBallon.ToString ();
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "BottomBalloonOffset")
      {
        if (IsTopBottom (CurrentViewport))
        {
          Double balloonOffset                  = get_BalloonOffset2 (CurrentViewportID);
          value                                 = balloonOffset.ToString ();          
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "ShowRightBalloon")
      {
        if (IsTopBottom (CurrentViewport) == false)
        {
          Boolean showBallon  = get_ShowBalloon2 (CurrentViewportID);
          value               = showBallon.ToString ();
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "RightBalloonOffset")
      {
        if (IsTopBottom (CurrentViewport) == false)
        {
          Double balloonOffset                  = get_BalloonOffset2 (CurrentViewportID);
          value                                 = balloonOffset.ToString ();          
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "FontName")
      {
        value           = TextFamilyName;
      }
      else if (nameStr == "Bold")
      {
        Boolean textBold  = TextBold;
        value             = textBold.ToString ();
      }
      else if (nameStr == "Italic")
      {
        Boolean textItalic  = TextItalic;
        value               = textItalic.ToString ();
      }
      else if (nameStr == "TextColor")
      {
        Int16 _textColor  = TextColor;
        value             = _textColor.ToString ();
      }
      else if (nameStr == "BalloonColor")
      {
        Int16 _balloonColor  = BalloonColor;
        value                = _balloonColor.ToString ();
      }
      else if (nameStr == "BalloonWidth")
      {
        Int16 b           = BalloonWidth;
        value             = b.ToString ();
      }
      else if (nameStr == "BalloonDiameter")
      {
        // The property shows a diameter, twice the stored radius.
        Double balloonDiameter  = get_BalloonRadius (CurrentViewportID) * 2;
        value                   = balloonDiameter.ToString ();        
      }
      else if (nameStr == "FontSize")
      {
        Double textSize       = get_TextSize (CurrentViewportID);
        value                 = textSize.ToString ();        
      }
      else if (nameStr == "FontRatio")
      {
        // Magnification is shown as a percentage, e.g. 0.8 becomes "80".
        Double textMagnification  = get_TextMagnification (CurrentViewportID) * 100;
        value                     = textMagnification.ToString ();        
      }
      else if (nameStr == "CharVacancy")
      {
        Double textSpace  = get_TextSpace (CurrentViewportID);
        value             = textSpace.ToString ();
      }
      else if (nameStr == "TextType")
      {
        // The enum name is returned, one of Plane, Lean or VerticalLean.
        value       = get_TextType (CurrentViewportID).ToString ();
      }
      else if (nameStr == "TextReverse")
      {
        Boolean textReverse  = get_TextReverse (CurrentViewportID);
        value                = textReverse.ToString ();
      }
      else if (nameStr == "BasePoint")
      {
        Point p  = BasePoint;
        value     = p.ToString ();
      }
      else
      {
        // Remaining names may carry a bracketed number, 0 when absent; "OnXline[250]" gives
        // BasePoint + Vector × 250, the form CreateSearchPoints uses for its measure names.
        Double onXlineInterpolator  = StringConvert.GetParameterBracketToDouble (name, 0);
        if (nameStr == "OnXline")
        {
          Point p  = get_OnXlinePoint (onXlineInterpolator);
          value     = p.ToString ();
        }
        else if (nameStr == "OnXlineVertical")
        {
          Point p  = get_OnXlineVerticalPoint (onXlineInterpolator);
          value     = p.ToString ();
        }
        else
        {
          GC.KeepAlive (this);
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// プロパティに値を設定する。
    /// </summary>
    public override Boolean SetParameter (String name, String value)
    {
      // Base parameters are tried first, as in GetParameter.
      if (base.SetParameter (name, value))
      {
        return true;
      }
      
      String nameStr      = StringConvert.GetParameterName (name);

      if (nameStr == "Vector")
      {        
        Point vector  = Point.Parse (value);
        // Goes through the Vector setter, so only X and Y are kept and the value is not
        // normalized.
        Vector = vector;        
      }
      else if (nameStr == "PenColor")
      {        
        Int16 s       = StringConvert.ToInt16 (value);
        PenColor      = s;
      }
      else if (nameStr == "PenWidth")
      {        
        Int16 _penWidth   = StringConvert.ToInt16 (value);
        PenWidth          = _penWidth;
      }
      else if (nameStr == "PenPattern")
      {        
        Int16 _penPattern  = StringConvert.ToInt16 (value);
        PenPattern         = _penPattern;
      }
      else if (nameStr == "CGColor")
      {        
        UInt32 _cgColor   = StringConvert.ToUInt32 (value);
        CGColor           = _cgColor;
      }
      else if (nameStr == "BaseLineName")
      {        
        BaseLineName      = value;
      }
      else if (nameStr == "ShowFloating")
      {
        set_ShowFloating (CurrentViewportID, StringConvert.ToBoolean (value));        
      }
      else if (nameStr == "ShowShape")
      {
        set_ShowShape (CurrentViewportID, StringConvert.ToBoolean (value));      
      }
      else if (nameStr == "DefaultHide")
      {
        // Collapses every viewport entry into one; see the DefaultHide setter.
        DefaultHide  = StringConvert.ToBoolean (value);
      }
      else if (nameStr == "ShowTopBalloon")
      {
        // Same side mapping as GetParameter: the wrong pair for the current orientation returns
        // false and writes nothing.
        if (IsTopBottom (CurrentViewport))
        {
          set_ShowBalloon1 (CurrentViewportID, StringConvert.ToBoolean (value));
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "TopBalloonOffset")
      {
        if (IsTopBottom (CurrentViewport))
        {
          set_BalloonOffset1 (CurrentViewportID, StringConvert.ToDouble (value));
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "ShowLeftBalloon")
      {
        if (IsTopBottom (CurrentViewport) == false)
        {
          set_ShowBalloon1 (CurrentViewportID, StringConvert.ToBoolean (value));
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "LeftBalloonOffset")
      {
        if (IsTopBottom (CurrentViewport) == false)
        {
          set_BalloonOffset1 (CurrentViewportID, StringConvert.ToDouble (value));
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "ShowBottomBalloon")
      {
        if (IsTopBottom (CurrentViewport))
        {
          set_ShowBalloon2 (CurrentViewportID, StringConvert.ToBoolean (value));
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "BottomBalloonOffset")
      {
        if (IsTopBottom (CurrentViewport))
        {
          set_BalloonOffset2 (CurrentViewportID, StringConvert.ToDouble (value));
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "ShowRightBalloon")
      {
        if (IsTopBottom (CurrentViewport) == false)
        {
          set_ShowBalloon2 (CurrentViewportID, StringConvert.ToBoolean (value));
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "RightBalloonOffset")
      {
        if (IsTopBottom (CurrentViewport) == false)
        {
          set_BalloonOffset2 (CurrentViewportID, StringConvert.ToDouble (value));
        }
        else { GC.KeepAlive (this); return false; }
      }
      else if (nameStr == "FontName")
      {
        TextFamilyName      = value;
      }
      else if (nameStr == "Bold")
      {
        Boolean textBold  = StringConvert.ToBoolean (value);
        TextBold          = textBold;
      }
      else if (nameStr == "Italic")
      {
        Boolean textItalic  = StringConvert.ToBoolean (value);
        TextItalic          = textItalic;
      }
      else if (nameStr == "TextColor")
      {
        Int16 _textColor    = StringConvert.ToInt16 (value);
        TextColor           = _textColor;
      }
      else if (nameStr == "BalloonColor")
      {
        Int16 _balloonColor  = StringConvert.ToInt16 (value);
        BalloonColor         = _balloonColor;
      }
      else if (nameStr == "BalloonWidth")
      {
        Int16 _balloonWidth  = StringConvert.ToInt16 (value);
        BalloonWidth         = _balloonWidth;
      }
      else if (nameStr == "BalloonDiameter")
      {
        // Diameter in, radius stored: "12" stores 6 after rounding.
        Double balloonRadius  = StringConvert.ToDouble (value) * 0.5;
        set_BalloonRadius (CurrentViewportID, balloonRadius);        
      }
      else if (nameStr == "FontSize")
      {
        set_TextSize (CurrentViewportID, StringConvert.ToDouble (value));        
      }
      else if (nameStr == "FontRatio")
      {
        // Percentage in, ratio stored: "120" stores 1.2.
        Double textMagnification  = StringConvert.ToDouble (value) * 0.01;
        set_TextMagnification (CurrentViewportID, textMagnification);        
      }
      else if (nameStr == "CharVacancy")
      {
        set_TextSpace (CurrentViewportID, StringConvert.ToDouble (value));
      }
      else if (nameStr == "TextType")
      {
        set_TextType (CurrentViewportID, StringConvert.ToEnum<TextTypes> (value));
      }
      else if (nameStr == "TextReverse")
      {
        Boolean textReverse = StringConvert.ToBoolean (value);
        set_TextReverse (CurrentViewportID, textReverse);
      }
      else if (nameStr == "BasePoint")
      {
        Point p  = Point.Parse (value);
        // Goes through the BasePoint setter, which drops Z.
        BasePoint = p;
      }
      else { GC.KeepAlive (this); return false;}
      
      return true;
    }
    #endregion

    #region パラメタ関連
    /// <summary>
    /// データの整合性チェック
    /// </summary>
    public override Boolean CheckParameters (StringCollection errs)
    {
      return true;
    }
    #endregion

    #region IMeasurableサービスメソッド
    /// <summary>
    /// パラメータリンクの定義配列を求める
    /// </summary>
    public override StringCollection GetParameterNamesOfParameterLink ()
    {
      // Linked parameters cover pen, name, font family and style and the base point; no
      // per-viewport values are offered, unlike GetPropertyIDs.
      StringCollection resultList = base.GetParameterNamesOfParameterLink ();
      resultList.Add ("Design.PenColor");
      resultList.Add ("Design.PenWidth");
      resultList.Add ("Design.PenPattern");

      resultList.Add ("ArchiBaseLine.BaseLineName");
      resultList.Add ("ArchiBaseLineBalloon.FontName");
      resultList.Add ("ArchiBaseLineBalloon.Bold");
      resultList.Add ("ArchiBaseLineBalloon.Italic");
      
      resultList.Add ("Geometry.BasePoint");

      GC.KeepAlive (this);
      return resultList;
    }
    
    /// <summary>
    /// プロパティ定義一覧を取得する
    /// </summary>
    public override StringCollection GetPropertyIDs (GetPropertyIDsArg arg)
    {
      StringCollection resultList = base.GetPropertyIDs (arg);
      resultList.Add ("Design.PenColor");
      resultList.Add ("Design.PenWidth");
      resultList.Add ("Design.PenPattern");

      resultList.Add ("ArchiBaseLine.BaseLineName");
      resultList.Add ("ArchiBaseLine.ShowFloating");
      resultList.Add ("ArchiBaseLine.ShowShape");
      resultList.Add ("ArchiBaseLine.DefaultHide");
      
      // Balloon properties are listed under top/bottom or left/right names to match what
      // GetParameter and SetParameter accept in the current viewport.
      if (IsTopBottom (CurrentViewport))
      {
        resultList.Add ("ArchiBaseLine.ShowTopBalloon");
        resultList.Add ("ArchiBaseLine.TopBalloonOffset");
        resultList.Add ("ArchiBaseLine.ShowBottomBalloon");
        resultList.Add ("ArchiBaseLine.BottomBalloonOffset");
      }
      else
      {
        resultList.Add ("ArchiBaseLine.ShowLeftBalloon");
        resultList.Add ("ArchiBaseLine.LeftBalloonOffset");
        resultList.Add ("ArchiBaseLine.ShowRightBalloon");
        resultList.Add ("ArchiBaseLine.RightBalloonOffset");
      }
      
      resultList.Add ("ArchiBaseLineBalloon.FontName");
      resultList.Add ("ArchiBaseLineBalloon.Bold");
      resultList.Add ("ArchiBaseLineBalloon.Italic");
      resultList.Add ("ArchiBaseLineBalloon.TextColor");
      resultList.Add ("ArchiBaseLineBalloon.BalloonColor");
      resultList.Add ("ArchiBaseLineBalloon.BalloonWidth");

      resultList.Add ("ArchiBaseLineBalloon.BalloonDiameter");
      resultList.Add ("ArchiBaseLineBalloon.FontSize");
      resultList.Add ("ArchiBaseLineBalloon.FontRatio");
      resultList.Add ("ArchiBaseLineBalloon.CharVacancy");
      resultList.Add ("ArchiBaseLineBalloon.TextType");
      resultList.Add ("ArchiBaseLineBalloon.TextReverse");
      resultList.Add ("Geometry.BasePoint");

      GC.KeepAlive (this);
      return resultList;
    }

    /// <summary>
    /// 測定位置の定義一覧を取得する
    /// </summary>
    public override StringCollection GetMeasureIDs (GetMeasureIDsArg arg)
    {
      StringCollection resultList = new StringCollection ();

      // A shape vector that IsNearXY on this surface yields the vertical measure, matching the
      // OnXlineVertical name handled by GetParameter.
      Point shapeVector = GetShapeVector (arg.DrawingSurface);
      if (shapeVector.IsNearXY ())
      {
        String suffix      = "Vertical";
        resultList.Add ("Xline" + "." + "OnXline" + suffix);
      }
      else
      {
        resultList.Add ("Xline" + "." + "OnXline");
      }

      GC.KeepAlive (this);
      return resultList;
    }
    #endregion

    #region IDrawEntityサービスメソッド
    /// <summary>
    /// 描画エンティティを生成する
    /// </summary>
    public override DrawEntity CreateDrawEntity (IDrawingSurface drawingSurface)
    {
      // No primitive is drawn when CreateBasicDrawEntity returns null.
      DrawEntity drawEntity = CreateBasicDrawEntity (drawingSurface);
      if (drawEntity == null) return null;
      
      // Settings are read for the surface's BaseViewportID.
      Primitive primitive    = GetPrimitive (drawingSurface, drawingSurface.BaseViewportID);
      if (primitive != null) 
      {
        // Viewport-bar drawings made for a panel take balloon size, offsets and font from command
        // panel settings through SetCommandPreviousValue.
        if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.ForPanel
          && Viewport.IsViewportBarID ((Int32) drawingSurface.ViewportID))
        {
          SetCommandPreviousValue (primitive);
        }
        primitive.AddDrawItemsToDrawEntity (drawEntity, drawingSurface);
      }
      GC.KeepAlive (this);      
      return drawEntity;
    }
    #endregion

    #region IVisualizableサービスメソッド
    /// <summary>
    /// 隠線エンティティを生成する
    /// </summary>
    public override HiddenEntity CreateHiddenEntity (IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
    {
      return null;
    }
    #endregion

    #region IShadableサービスメソッド
    /// <summary>
    /// シェーディングエンティティを生成する
    /// </summary>
    public override ShadingEntity CreateShadingEntity (ShadingDocument shadingDocument)
    {
      return null;
    }
    #endregion

    #region IPrimitiveSupportableサービスメソッド
    /// <summary>
    /// 出力用プリミティブを生成する
    /// </summary>
    public override ExportPrimitives GetExportPrimitives (IDrawingSurface drawingSurface)
    {
      // Nothing is exported unless the entity is drawn on this surface.
      if (IsDraw (drawingSurface) == false) return null;

      UInt32 viewportID;
      IDrawingSurface realDrawingSurface;
      // Print surfaces use their BaseViewport for both the settings and the primitive, and export
      // nothing when that viewport's normal has a Z near zero.
      if (drawingSurface.Type == DrawingSurfaceType.PrintSurface)
      {
        Point normal      = drawingSurface.BaseViewport.Normal;
        if (Calc.IsNearZero (normal.Z))
        {
          GC.KeepAlive (this);
          return null;
        }
        viewportID          = drawingSurface.BaseViewport.BaseViewportID;
        realDrawingSurface    = drawingSurface.BaseViewport;
      }
      else
      {
        viewportID          = drawingSurface.ViewportID;
        realDrawingSurface  = drawingSurface;
      }

      // External references need a viewport setting with ShowShape, other lines need ShowShape for
      // the viewport; the floating label alone is not exported.
      if (IsExternal)
      {
        Viewport viewport = realDrawingSurface as Viewport;
        if (viewport != null)
        {
          EntityKey key  = EntityKey;
          ExternalArchiBaseLineSetting externalArchiBaseLineSetting = viewport.ExternalArchiBaseLineSettings [key];
          if (externalArchiBaseLineSetting == null || externalArchiBaseLineSetting.ShowShape == false)
          {
            GC.KeepAlive (this);
            return null;
          }
        }        
      }
      else if (get_ShowShape (viewportID) == false)
        return null;

      // 出力内容作成
      ExportPrimitives result             = new ExportPrimitives ();

      // Any ExportPrimitives returned here holds at most one primitive.
      Primitive primitive   = GetPrimitive (realDrawingSurface, viewportID);
      if (primitive != null)
        result.Add (primitive);
      
      GC.KeepAlive (this);
      return result;
    }
    #endregion

    #region ISearchPointSupportableサービスメソッド
    /// <summary>
    /// 探索点を作り出す。
    /// </summary>
    public override SearchPoints CreateSearchPoints (IDrawingSurface drawingSurface)
    {
      SearchPoints searchPoints = new SearchPoints ();

      // When the shape vector IsNearXY, distances are measured along Normal and names use
      // OnXlineVertical; otherwise along Vector with OnXline.
      Point normal = new Point ();      
      String measureName;
      Point shapeVector = GetShapeVector (drawingSurface);
      if (shapeVector.IsNearXY ())
      {
        normal          = Normal;
        measureName     = "OnXline" + "Vertical";
      }
      else
      {
        normal          = Vector;
        measureName     = "OnXline";
      }            
      
      UInt32 viewportID = drawingSurface.ViewportID;
      Double startToBasePointLength, startBalloonInnerPointLength, startBalloonCenterPointLength, startBalloonOuterPointLength, endToBasePointLength, endBalloonInnerPointLength, endBalloonCenterPointLength, endBalloonOuterPointLength;
      // Each point's name carries its Point.Valvavan distance from BasePoint in brackets, so
      // GetParameter can rebuild it through get_OnXlinePoint or get_OnXlineVerticalPoint.
      if (IsDrawShape (drawingSurface))
      {
        startToBasePointLength            = Point.Valvavan (get_StartPoint (drawingSurface) - BasePoint, normal);
        startBalloonInnerPointLength      = Point.Valvavan (get_StartBalloonInnerPoint (drawingSurface) - BasePoint, normal);
        startBalloonCenterPointLength     = Point.Valvavan (get_StartBalloonCenterPoint (drawingSurface) - BasePoint, normal);
        startBalloonOuterPointLength      = Point.Valvavan (get_StartBalloonOuterPoint (drawingSurface) - BasePoint, normal);
        endToBasePointLength              = Point.Valvavan (get_EndPoint (drawingSurface) - BasePoint, normal);
        endBalloonInnerPointLength        = Point.Valvavan (get_EndBalloonInnerPoint (drawingSurface) - BasePoint, normal);
        endBalloonCenterPointLength       = Point.Valvavan (get_EndBalloonCenterPoint (drawingSurface) - BasePoint, normal);
        endBalloonOuterPointLength        = Point.Valvavan (get_EndBalloonOuterPoint (drawingSurface) - BasePoint, normal);
        
        searchPoints.AddArchiBaseLine (
          measureName + "[" + startToBasePointLength + "]",
          BaseLineName + "の端点",
          get_StartPoint (drawingSurface),
          drawingSurface);
        // Balloon points are added for a side only when that balloon shows; the inner point only
        // when its offset is non-zero, since with offset 0 it coincides with the end point.
        if (get_ShowBalloonS (viewportID))
        {
          searchPoints.AddArchiBaseLine (
            measureName + "[" + startBalloonCenterPointLength + "]",
            BaseLineName + "の記号の中心",
            get_StartBalloonCenterPoint (drawingSurface),
            drawingSurface);
          if (get_BalloonOffsetS (viewportID) != 0)
          {
            searchPoints.AddArchiBaseLine (
              measureName + "[" + startBalloonInnerPointLength + "]",
              BaseLineName + "の記号の中点",
              get_StartBalloonInnerPoint (drawingSurface),
              drawingSurface);
          }
          searchPoints.AddArchiBaseLine (
            measureName + "[" + startBalloonOuterPointLength + "]",
            BaseLineName + "の記号の中点",
            get_StartBalloonOuterPoint (drawingSurface),
            drawingSurface);
        }
        
        searchPoints.AddArchiBaseLine (
          measureName + "[" + endToBasePointLength + "]",
          BaseLineName + "の端点",
          get_EndPoint (drawingSurface),
          drawingSurface);
        // Same set of points for the E side, gated by the E balloon.
        if (get_ShowBalloonE (viewportID))
        {
          searchPoints.AddArchiBaseLine (
            measureName + "[" + endBalloonCenterPointLength + "]",
            BaseLineName + "の記号の中心",
            get_EndBalloonCenterPoint (drawingSurface),
            drawingSurface);
          if (get_BalloonOffsetE (viewportID) != 0)
          {
            searchPoints.AddArchiBaseLine (
              measureName + "[" + endBalloonInnerPointLength + "]",
              BaseLineName + "の記号の中点",
              get_EndBalloonInnerPoint (drawingSurface),
              drawingSurface);
          }
          searchPoints.AddArchiBaseLine (
            measureName + "[" + endBalloonOuterPointLength + "]",
            BaseLineName + "の記号の中点",
            get_EndBalloonOuterPoint (drawingSurface),
            drawingSurface);
        }
      }
      
      Point baseLinePoint  = BasePoint;
      // The base point entry is always added, with the measuring direction, even when the line is
      // not drawn.
      searchPoints.AddArchiBaseLine (measureName, BaseLineName, baseLinePoint, normal, drawingSurface);

      GC.KeepAlive (this);
      return searchPoints;
    }
    #endregion

    #region ITrackableサービスメソッド
    /// <summary>
    /// トラッカーを作り出す。
    /// </summary>
    public override Trackers CreateTrackers (IDrawingSurface drawingSurface, Point point)
    {
      Trackers trackers = new Trackers ();
      UInt32 viewportID = drawingSurface.ViewportID;

      // Length and offset trackers are made only when the line is drawn on this surface.
      if (IsDrawShape (drawingSurface))
      {
        Boolean inversion = false;
        GetShapeVector (drawingSurface, ref inversion);

        Point shapeVector;
        Point endPoint, endBalloonCenterPoint, startPoint, startBalloonCenterPoint;
        // Inversion decides which drawn end is "1": inverted, Point1 sits at the drawn end E,
        // otherwise at the drawn start S, matching get_ShowBalloon1 and the name checks in
        // ModifyLength and ModifyOffset.
        if (inversion)
        {
          shapeVector   = -GetShapeVector (drawingSurface);
          endPoint      = get_EndPoint (drawingSurface);
          endBalloonCenterPoint  = get_EndBalloonCenterPoint (drawingSurface);
          startPoint     = get_StartPoint (drawingSurface);
          startBalloonCenterPoint = get_StartBalloonCenterPoint (drawingSurface);
        }
        else
        {
          shapeVector   = GetShapeVector (drawingSurface);
          endPoint      = get_StartPoint (drawingSurface);
          endBalloonCenterPoint  = get_StartBalloonCenterPoint (drawingSurface);
          startPoint     = get_EndPoint (drawingSurface);
          startBalloonCenterPoint = get_EndBalloonCenterPoint (drawingSurface);
        }
        
        Point negateDelta  = -shapeVector;
        // Length trackers are analog; offset trackers are digital and static with a grey client
        // colour.
        Tracker extensionLineLengthTrackerO = CreateArchiBaseLineModifyLengthTracker (drawingSurface, "Point1", endPoint, endPoint, negateDelta);
        if (extensionLineLengthTrackerO != null) extensionLineLengthTrackerO.Mode = TrackerMode.Analog;
        trackers.Add (extensionLineLengthTrackerO);

        // Side 1 balloon trackers: an offset tracker at the line end and, at the balloon centre,
        // both a length and an offset tracker named PointC1.
        if (get_ShowBalloon1 (viewportID))
        {
          Tracker balloonOffsetTrackerO = CreateArchiBaseLineModifyOffsetTracker (drawingSurface, "Point1", endPoint, endPoint, shapeVector);          
          if (balloonOffsetTrackerO != null) { balloonOffsetTrackerO.Mode = TrackerMode.Digital; balloonOffsetTrackerO.Type = TrackerType.Static; balloonOffsetTrackerO.ClientColorNo = SystemColorNo.Gray0 + 12; }
          trackers.Add (balloonOffsetTrackerO);

          Point deltaVectorN  = -shapeVector;
          Tracker extensionLineLengthTracker = CreateArchiBaseLineModifyLengthTracker (drawingSurface, "PointC1", endBalloonCenterPoint, endBalloonCenterPoint, deltaVectorN);
          if (extensionLineLengthTracker != null) extensionLineLengthTracker.Mode = TrackerMode.Analog;
          trackers.Add (extensionLineLengthTracker);

          Point deltaVector2 = -shapeVector;
          Tracker balloonOffsetTracker= CreateArchiBaseLineModifyOffsetTracker (drawingSurface, "PointC1", endBalloonCenterPoint, endBalloonCenterPoint, deltaVector2);          
          if (balloonOffsetTracker != null) { balloonOffsetTracker.Mode = TrackerMode.Digital; balloonOffsetTracker.Type = TrackerType.Static; balloonOffsetTracker.ClientColorNo = SystemColorNo.Gray0 + 12; }
          trackers.Add (balloonOffsetTracker);
        }
        
        // Side 2 trackers mirror side 1 at the other end, pointing along +shapeVector.
        Tracker extensionLineLengthTracker2 = CreateArchiBaseLineModifyLengthTracker (drawingSurface, "Point2", startPoint, startPoint, shapeVector);
        if (extensionLineLengthTracker2 != null) extensionLineLengthTracker2.Mode = TrackerMode.Analog;
        trackers.Add (extensionLineLengthTracker2);

        if (get_ShowBalloon2 (viewportID))
        {
          Point deltaVector  = -shapeVector;
          Tracker balloonOffsetTracker2  = CreateArchiBaseLineModifyOffsetTracker (drawingSurface, "Point2", startPoint, startPoint, deltaVector);          
          if (balloonOffsetTracker2 != null) { balloonOffsetTracker2.Mode = TrackerMode.Digital; balloonOffsetTracker2.Type = TrackerType.Static; balloonOffsetTracker2.ClientColorNo = SystemColorNo.Gray0 + 12; }
          trackers.Add (balloonOffsetTracker2);
                  
          Tracker extensionLineLengthTracker3 = CreateArchiBaseLineModifyLengthTracker (drawingSurface, "PointC2", startBalloonCenterPoint, startBalloonCenterPoint, shapeVector);
          if (extensionLineLengthTracker3 != null) extensionLineLengthTracker3.Mode = TrackerMode.Analog;
          trackers.Add (extensionLineLengthTracker3);

          Tracker balloonOffsetTracker3  = CreateArchiBaseLineModifyOffsetTracker (drawingSurface, "PointC2", startBalloonCenterPoint, startBalloonCenterPoint, shapeVector);          
          if (balloonOffsetTracker3 != null) { balloonOffsetTracker3.Mode = TrackerMode.Digital; balloonOffsetTracker3.Type = TrackerType.Static; balloonOffsetTracker3.ClientColorNo = SystemColorNo.Gray0 + 12; }
          trackers.Add (balloonOffsetTracker3);
        }
      }
      
      // Move and rotate trackers sit where the clicked point projects onto the line: both are
      // mapped to the surface, the projection parameter is taken in XY, and the line is mapped
      // back to evaluate it in model space.
      Point ttt  = point;
      ttt.op_MultiplicationAssignment (drawingSurface.TransformMatrix);
      Line vv   = new Line ();
      Point bp  = BasePoint;
      vv.S     = bp;
      Point vec = GetShapeVector (drawingSurface);
      Point p   = vv.S + vec;
      vv.E     = p;
      vv.op_MultiplicationAssignment (drawingSurface.TransformMatrix);
      Double nv = vv.GetProjectInterpolaterXY (ttt);
      vv.op_MultiplicationAssignment (drawingSurface.TransformReverseMatrix);
      Point qq  = vv.Lerp (nv);
      
      Viewport vp1  = drawingSurface as Viewport;
      if (vp1 != null)
      {
        // The rotate tracker appears only in viewports whose base plane normal IsNearXY, at the
        // angle of the direction's perpendicular.
        Point n = vp1.BasePlaneNormal;
        if (n.IsNearXY ())
        {
          Point shapeVector  = Vector;
          Point tyy = shapeVector.Vertical ();
          Tracker tracker2 = CreateRotateTracker (drawingSurface, qq, tyy.AngleXY ());
          if (tracker2 != null) tracker2.Mode = TrackerMode.Analog;
          trackers.Add (tracker2);
        }
      }

      // The move tracker is always added, drawn or not.
      Tracker tracker1 = CreateMoveTracker (drawingSurface, qq);
      if (tracker1 != null) tracker1.Mode = TrackerMode.Analog;
      trackers.Add (tracker1);

      GC.KeepAlive (this);
      return trackers;
    }
    #endregion

    #region 各要素の図形情報条件を確かめるメソッド
    /// <summary>
    /// ビューポートの枠線に重なるかどうか判断する。
    /// </summary>
    public override Boolean IntersectsViewportClipBox (Viewport viewport)
    {
      return true;
    }

    /// <summary>
    /// ビューポートのマージン領域を越えてクリップするか？
    /// </summary>
    public override Boolean IsMarginClip (Viewport viewport)
    {
      return false;
    }

    /// <summary>
    /// 図面モードが変わった際にそれがセレクト可能なモードかどうか判断する。
    /// </summary>
    public override Boolean IsSelectDrawingMode (DrawingMode drawingMode)
    {
      return drawingMode == DrawingMode.Select ? true : false;
    }

    /// <summary>
    /// 図面の状態が変わった際にそれが描画可能あるか判断する。
    /// </summary>
    public override Boolean IsDraw (IDrawingSurface drawingSurface)
    {      
      // Drawn when the base allows it and either the line or the floating label is visible on this
      // surface.
      if (base.IsDraw (drawingSurface) == false) return false;
      return (IsDrawShape (drawingSurface)   || IsDrawFloating (drawingSurface));
    }
    
    /// <summary>
    /// シェーディング表示するか？
    /// </summary>
    public override Boolean IsShading (Viewport viewport)
    {
      return false;
    }
    #endregion

    #region シェーディング作成メソッド
    /// <summary>
    /// 出力シェーディング図形を作成する
    /// </summary>
    public override ArchiBaseLineItem CreateShadingArchiBaseLineItem (ShadingDocument shadingDocument)
    {
      // Lines hidden by default give no shading item; otherwise one is made only when the shading
      // settings ask for grid line marks.
      if (DefaultHide) return null;
      
      ShadingSettings settings  = shadingDocument.Settings;
      // The item spans BasePoint to BasePoint + Vector with radius 0 and the grid-line name as
      // text.
      if (settings != null && ((ShadingCreateSettings) settings).CreateGridLineMark)
      {
        ArchiBaseLineItem obj    = new ArchiBaseLineItem ();
        PointF startPoint   = (PointF) BasePoint;
        obj.S         = startPoint;
        Point shapeVector   = Vector;
        PointF endPoint  = (PointF) (((PointF) BasePoint) + shapeVector);
        obj.E           = endPoint;
        obj.Text            = BaseLineName;
        obj.Radius          = 0;
        return obj;
      }
      return null;      
    }

    #endregion  

    #region Box求項
    /// <summary>
    /// バウンディングボックスを求める
    /// </summary>
    public override Box GetBoundingBox ()
    {
      // A fixed, very large box: width and depth 200000000, height 0, centred 100000000 from
      // BasePoint against Normal (half the depth), oriented by Normal and Vector.
      Box box = new Box ();
      box.Width  = 200000000;
      box.Height = 0;
      box.Depth  = 200000000;
      Point v3   = Normal * 100000000;
      Point p    = BasePoint - v3;
      box.Center = p;
      Point n    = Normal;
      box.Normal = n;
      Point v    = Vector;
      box.Vector = v;
      return box;
    }
    
    /// <summary>
    /// 測定用トラッカのバウンディングボックスを求める
    /// </summary>
    public override Box GetBoundingBoxForMeasureTracker (Viewport viewport, Point point)
    {
      // The centre is the clicked point projected, through the viewport's paper matrix, onto the
      // line from BasePoint along Normal.
      Box box = new Box ();
      Point v2 = Normal;
      Point e1 = BasePoint + v2;
      Point s1 = BasePoint;
      Point p1 = Line.Project (viewport.ToPaperMatrix, s1, e1, point);
      box.Center = p1;
      Point n  = Normal;
      box.Normal = n;
      Point v  = Vector;
      box.Vector = v;
      return box;
    }
    #endregion
    
    #region テキスト書き出し用
    /// <summary>
    /// 建築基準線の情報を取得する
    /// </summary>
    public override void GetArchiBaseLine (Viewport viewport, ArchiBaseLineList list)
    {
      // With a viewport the entity is listed when drawn there; without one, when viewport 0 shows
      // the line or the floating label. The listed values are the stored 2D base point and
      // direction.
      if (viewport != null)
      {
        if (IsDraw (viewport))
        {
          Point v          = new Point (vector.X, vector.Y, 0);
          Point bp         = new Point (basePoint.X, basePoint.Y, 0);
          String name      = baseLineName;
          list.Add (ID, name, bp, v);
        }
      }
      else
      {
        if (get_ShowFloating (0) || get_ShowShape (0))
        {
          Point v          = new Point (vector.X, vector.Y, 0);
          Point bp         = new Point (basePoint.X, basePoint.Y, 0);
          String name      = baseLineName;
          list.Add (ID, name, bp, v);
        }
      }
      GC.KeepAlive (this);
    }
    #endregion

    #region インスタンスコピー用
    /// <summary>
    /// 指定したビューポートの設定を、別のビューポートにコピーする。
    /// </summary>
    public override void CopyViewportInfo (UInt32 sourceViewportID, UInt32 copyViewportID) 
    {      
      base.CopyViewportInfo (sourceViewportID, copyViewportID);
      
      // Backs up in BackupHiddenLinesMode.Shared first; the setters below still call Backup
      // themselves.
      Backup (BackupHiddenLinesMode.Shared);
      
      // The point group is copied only if the source is in manual point mode and the size group
      // only if it is in manual size mode; each set_ call switches the matching group on for the
      // target. Lean and vertical bits travel through set_TextType.
      if (get_ManualedPoint (sourceViewportID))
      {
        set_LengthS (copyViewportID, get_LengthS (sourceViewportID));
        set_LengthE (copyViewportID, get_LengthE (sourceViewportID));
        set_IsXline (copyViewportID, get_IsXline (sourceViewportID));
      }
      if (get_ManualedSize (sourceViewportID))
      {
        set_ShowFloating (copyViewportID, get_ShowFloating (sourceViewportID));
        set_ShowShape (copyViewportID, get_ShowShape (sourceViewportID));

        set_ShowBalloonS (copyViewportID, get_ShowBalloonS (sourceViewportID));
        set_ShowBalloonE (copyViewportID, get_ShowBalloonE (sourceViewportID));
        set_BalloonRadius (copyViewportID, get_BalloonRadius (sourceViewportID));
        set_BalloonOffsetS (copyViewportID, get_BalloonOffsetS (sourceViewportID));
        set_BalloonOffsetE (copyViewportID, get_BalloonOffsetE (sourceViewportID));
        set_TextSize (copyViewportID, get_TextSize (sourceViewportID));
        set_TextMagnification (copyViewportID, get_TextMagnification (sourceViewportID));
        set_TextSpace (copyViewportID, get_TextSpace (sourceViewportID));
        set_TextType (copyViewportID, get_TextType (sourceViewportID));
        set_TextReverse (copyViewportID, get_TextReverse (sourceViewportID));
      }
      
      // Hide areas are always copied: the target's list is cleared and each source interval merged
      // in again through SetHideArea.
      List<HideArea> referenceHideAreaList = get_HideAreaList (sourceViewportID);
      ClearHideArea (copyViewportID);
      foreach (HideArea area in referenceHideAreaList)
      {
        SetHideArea (copyViewportID, area.PointS, area.PointE);
      }
    }

    /// <summary>
    /// IDが置き換えられた直後に設定を変換する。
    /// </summary>
    public override void ReplacedEntityID (ReplacedInformation info) 
    {
      base.ReplacedEntityID (info);
      
      // Builds a new table: a copy of viewport 0, which must exist, plus copies for every old ID
      // that info.Dictionary maps to a non-zero ID.
      Dictionary<UInt32, ShapeSetting> hashtable  = new Dictionary<UInt32, ShapeSetting> ();
      
      ShapeSetting settingItem0               = shapeSettings [0];
      ShapeSetting newItem0                   = new ShapeSetting ();
      newItem0.Copy (settingItem0);
      hashtable [0]                         = newItem0;

      ShapeSetting dropContentItem            = null;
      foreach (UInt32 tempViewportID in shapeSettings.Keys)
      {
        // The entry of info.CopyViewportID is remembered for the same-name handling below.
        if (tempViewportID == info.CopyViewportID)
        {
          dropContentItem                     = shapeSettings [tempViewportID];
        }

        UInt32 targetViewportID = 0;
        if (info.Dictionary.TryGetValue (tempViewportID, out targetViewportID))
        {
          if (targetViewportID != 0)
          {
            ShapeSetting settingItem        = shapeSettings [tempViewportID];
            ShapeSetting newItem            = new ShapeSetting ();
            newItem.Copy (settingItem);
            hashtable [targetViewportID]  = newItem;
          }
        }
      }
      
      // With a copy viewport named and an entry for it, same-name viewports are set from that
      // entry: if the line is hidden by default, the table shrinks to viewport 0 plus the first
      // same-name ID (the loop stops after its first element and adds nothing when it is 0);
      // otherwise each non-zero same-name ID gets a clone.
      if (info.CopyViewportID != 0 )
      {
        if (dropContentItem != null)
        {
          if (DefaultHide) // 全部折りたたまれている。
          {
            foreach (UInt32 tempViewportID in info.ViewportSameNameIDs)
            {
              if (tempViewportID != 0)
              {
                ShapeSetting settingItem6           = hashtable [0].Clone ();
                hashtable.Clear ();
                hashtable [0]                     = settingItem6;
                hashtable [tempViewportID]        = dropContentItem.Clone ();
              }
              break;
            }
          }
          else
          {
            foreach (UInt32 tempViewportID in info.ViewportSameNameIDs)
            {
              if (tempViewportID != 0)
              {
                ShapeSetting settingItem2         = dropContentItem.Clone ();
                hashtable [tempViewportID]      = settingItem2;
              }
            }
          }
        }
        else // シートの表示にしたがう。
        {
          // Without a source entry, same-name viewports lose their entries and follow viewport 0.
          foreach (UInt32 tempViewportID in info.ViewportSameNameIDs)
          {
            if (tempViewportID != 0)
              hashtable.Remove (tempViewportID);
          }
        }
      }

      // The old table is replaced whole, so IDs missing from info.Dictionary are dropped.
      shapeSettings = hashtable;
    }
    #endregion

    #region イベントメソッド
    /// <summary>
    /// データベースに登録した直後に発生するイベント
    /// </summary>
    public override void AddToDatabaseEvent (DbEntity.DatabaseEventArg arg)
    {      
      // Adding, removing and restoring the entity all clear the database's grid-line lists.
      Database.ClearArchiBaseLineLists ();
      GC.KeepAlive (this);
    }
    
    /// <summary>
    /// データベースから削除した直後に発生するイベント
    /// </summary>
    public override void RemoveToDatabaseEvent (DbEntity.DatabaseEventArg arg)
    {
      Database.ClearArchiBaseLineLists ();
      GC.KeepAlive (this);
    }

    /// <summary>
    /// バックアップからリストアした直後に発生するイベント
    /// </summary>
    public override void RestoreToDatabaseEvent (DbEntity.DatabaseEventArg arg)
    {
      Database.ClearArchiBaseLineLists ();
      GC.KeepAlive (this);
    }
    #endregion

    #region IArchitectureServiceメソッド
    /// <summary>
    /// ArchitecutureCEQのデータファイル形式を得る。
    /// </summary>
    public override String[] GetArchitectureCEQFormat (Double fileVersion, Viewport activeViewport, Boolean isIfcLoad)
    {
      // Files older than version 4 get no record. The record has 37 fields; fields 0 and 1 stay
      // null and most others are a fixed "0".
      if (fileVersion < 4)
      {
        return null;
      }

      String[] archiBaseLineData  = new String [37];
      archiBaseLineData [2]  = "9"; 
      archiBaseLineData [3]  = "1";
      
      archiBaseLineData [4]  = "AN=" + baseLineName;
      // Field 5 encodes balloon visibility in the current viewport: FG=3 for both, 1 for S only, 2
      // for E only, 0 for none.
      if (get_ShowBalloonS (CurrentViewportID) && get_ShowBalloonE (CurrentViewportID) )
        archiBaseLineData [5]  = "FG=3";
      else if (get_ShowBalloonS (CurrentViewportID))
        archiBaseLineData [5]  = "FG=1";
      else if (get_ShowBalloonE (CurrentViewportID))
        archiBaseLineData [5]  = "FG=2";
      else
        archiBaseLineData [5]  = "FG=0";
      archiBaseLineData [6]  = "0";
      archiBaseLineData [7]  = "0";
      archiBaseLineData [8]  = "0";
      archiBaseLineData [9]  = "0";
      archiBaseLineData [10] = "0";
      archiBaseLineData [11] = "0";
      archiBaseLineData [12] = "0";
      archiBaseLineData [13] = "0";
      archiBaseLineData [14] = "0";
      archiBaseLineData [15] = "0";
      archiBaseLineData [16] = "0";
      archiBaseLineData [17] = "0";
      archiBaseLineData [18] = "0";
      archiBaseLineData [19] = "0";
      archiBaseLineData [20] = "0";
      archiBaseLineData [21] = "0";
      archiBaseLineData [22] = "0";
      archiBaseLineData [23] = "0";
      
      Line affterShape  = new Line ();
      // When the line is hidden but its label shows, the frame-fitted line is obtained by
      // switching manual point mode off for the call. Switching it back on recaptures lengths from
      // the drawing, so the saved LengthS and LengthE are written back afterwards. The first
      // set_ManualedPoint call also creates a viewport entry when none exists.
      if (get_ShowShape (activeViewport.ID) == false && get_ShowFloating (activeViewport.ID))
      {
        Boolean backupManualedPoint = get_ManualedPoint (activeViewport.ID);
        Double backupLengthS        = get_LengthS (activeViewport.ID);
        Double backupLengthE        = get_LengthE (activeViewport.ID);

        set_ManualedPoint (activeViewport.ID, false);
        affterShape       = GetDrawShape (activeViewport);
        set_ManualedPoint (activeViewport.ID, backupManualedPoint);
        if (backupManualedPoint)
        {
          this [activeViewport.ID].LengthS = backupLengthS;
          this [activeViewport.ID].LengthE = backupLengthE;
        }
      }
      else
        affterShape        = GetDrawShape (activeViewport);      
      
      Point normal    = activeViewport.Normal;
      Point znn       = Point.ZVector;
      Point vector    = activeViewport.Vector;
      Point znv       = Point.XVector;
      // For a viewport that does not face Z with X as its direction, the line is rotated with
      // Matrix.ToPlane of the viewport normal and vector; Z is then zeroed.
      if (znn.IsNear (normal) == false || znv.IsNear (vector) == false)
      {
        Point avv   = activeViewport.Vector;
        Matrix as3  = Matrix.ToPlane (activeViewport.Normal, avv);
        affterShape.Rotate (as3);
      }
      
      affterShape.S.Z   = 0;
      affterShape.E.Z   = 0;

      // Fields 24 and 25 both hold the start point, 26 the end, 29 the line vector and 30 the
      // normalized cross product of that vector with Z.
      archiBaseLineData [24] = affterShape.S.ToCEQString ();
      archiBaseLineData [25] = affterShape.S.ToCEQString ();
      archiBaseLineData [26] = affterShape.E.ToCEQString ();
      archiBaseLineData [27] = "0";
      archiBaseLineData [28] = "0";

      Point shapeVector   = affterShape.Vector;
      archiBaseLineData [29] = shapeVector.ToCEQString ();
      Point zzz   = Point.ZVector;
      Point cross = Point.Cross (affterShape.Vector, zzz);
      cross.Normalize ();
      archiBaseLineData [30] = cross.ToCEQString ();
      archiBaseLineData [31] = "0";
      archiBaseLineData [32] = "0";
      archiBaseLineData [33] = "0";
      archiBaseLineData [34] = "0";

      // Versions below 7 write "0" in the last two fields, later versions empty strings.
      if (fileVersion < 7)
      {
        archiBaseLineData [35] = "0";
        archiBaseLineData [36] = "0";
      }
      else
      {
        archiBaseLineData [35] = "";
        archiBaseLineData [36] = "";
      }

      GC.KeepAlive (this);
      return archiBaseLineData;
    }    
    #endregion

    #region プロパティリンク用
    /// <summary>
    /// 重複線用基準点座標を求める。
    /// </summary>
    public override PointArray GetBasePointForOverlapEntity ()
    {
      // A single Point.Empty entry.
      PointArray pointArray             = new PointArray ();

      Point addPoint = Point.Empty;
      pointArray.Add (addPoint);

      GC.KeepAlive (this);
      return pointArray;
    }
    
    /// <summary>
    /// 重複線として同じ形状か？
    /// </summary>
    public override Boolean IsNearShapeForOverlapEntity (DbEntity dbEntity)
    {
      ArchiBaseLine source  = dbEntity as ArchiBaseLine;
      if (source == null)
      {
        return false;
      }

      // Two grid lines overlap when their directions are parallel, their base points (shifted by
      // external offsets in XY) coincide or lie along this direction from each other, and they
      // share name and DefaultHide state.
      if (vector.IsParallel (source.vector) == false)
      {
        GC.KeepAlive (this);
        return false;
      }
      
      Point selfBasePoint   = BasePoint;
      Point sourceBasePoint = source.BasePoint;
      if (IsExternal)
      {
        Point external        = ExternalBasePoint;
        Point externalPoint   = new Point (external.X, external.Y, 0);
        selfBasePoint.op_AdditionAssignment (externalPoint);
      }
      if (source.IsExternal)
      {
        Point external         = source.ExternalBasePoint;
        Point externalPoint    = new Point (external.X, external.Y, 0);
        sourceBasePoint.op_AdditionAssignment (externalPoint);
      }
      
      if (selfBasePoint.IsNear (sourceBasePoint) == false)
      {
        Point delta          = sourceBasePoint - selfBasePoint;
        Point deltaVector    = delta.UnitVector ();
        Point shapeVector    = Vector;        
        if (shapeVector.IsParallel (deltaVector) == false)
        {
          GC.KeepAlive (this);
          return false;
        }
      }

      if (baseLineName != source.baseLineName)
      {
        GC.KeepAlive (this);
        return false;
      }

      if (DefaultHide != source.DefaultHide)
      {
        GC.KeepAlive (this);
        return false;
      }

      return true;
    }
    #endregion

    #region IMove, IRotate, IScale,IReverse サービスメソッド
    /// <summary>
    /// 図形を移動する。
    /// </summary>
    public virtual void Move (MoveArg arg)
    {
      // Adds MoveVector to the base point; its Z is dropped and the direction stays.
      Backup ();
      Point2D point2D    = new Point2D ();
      Point basePoint = new Point (this.basePoint.X, this.basePoint.Y, 0);
      basePoint.op_AdditionAssignment (arg.MoveVector);
      point2D     = new Point2D (basePoint.X, basePoint.Y);
      this.basePoint = point2D;
      Database.ClearArchiBaseLineLists ();
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 図形を回転する。
    /// </summary>
    public virtual void Rotate (RotateArg arg)
    {
      // The base point turns about arg.BasePoint and the direction turns with the same matrix; the
      // direction is then normalized in XY before both are stored as 2D.
      Backup ();
      Point2D point2D1    = new Point2D ();      
      Point2D point2D2    = new Point2D ();
      Point basePoint = new Point (this.basePoint.X, this.basePoint.Y, 0);
      Point vect = new Point (this.vector.X, this.vector.Y, 0);
      basePoint.op_SubtractionAssignment (arg.BasePoint);
      basePoint.op_MultiplicationAssignment (arg.RotateMatrix);
      vect.op_MultiplicationAssignment (arg.RotateMatrix);
      basePoint.op_AdditionAssignment (arg.BasePoint);
      vect     = vect.UnitVectorXY ();
      point2D1     = new Point2D (basePoint.X, basePoint.Y);
      point2D2     = new Point2D (vect.X, vect.Y);
      this.basePoint = point2D1;
      this.vector    = point2D2;
      
      Database.ClearArchiBaseLineLists ();
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 図形を拡大する。
    /// </summary>
    public virtual void Scale (ScaleArg arg)
    {
      // The base point scales about arg.BasePoint and the direction stays. For the current
      // viewport only, lengths, balloon offsets and radius, text size and spacing and hide areas
      // are multiplied, with both groups switched to manual there; magnification is not scaled. A
      // factor of 2 turns LengthS 300 into 600.
      Backup ();      
      Point2D point2D2    = new Point2D (); Double scale;

      Point basePoint = new Point (this.basePoint.X, this.basePoint.Y, 0);
      basePoint.op_SubtractionAssignment (arg.BasePoint);
      basePoint.op_MultiplicationAssignment (arg.Scale);
      
      UInt32 viewportID = CurrentViewportID;
      
      if (get_ManualedPoint (viewportID) == false)
        set_ManualedPoint (viewportID, true) ;
      // set_LengthS also switches the extension line off for this viewport.
      set_LengthS (viewportID, get_LengthS (viewportID) * arg.Scale);
      set_LengthE (viewportID, get_LengthE (viewportID) * arg.Scale);
      
      if (get_ManualedSize (viewportID) == false)
        set_ManualedSize (viewportID, true);
      set_BalloonOffsetS (viewportID, get_BalloonOffsetS (viewportID) * arg.Scale);
      set_BalloonOffsetE (viewportID, get_BalloonOffsetE (viewportID) * arg.Scale);
      set_BalloonRadius (viewportID, get_BalloonRadius (viewportID) * arg.Scale);
      set_TextSize (viewportID, get_TextSize (viewportID) * arg.Scale);
      set_TextSpace (viewportID, get_TextSpace (viewportID) * arg.Scale);
      scale             = arg.Scale;
      // The entry exists by now, created when manual point mode was switched on.
      this [viewportID] .ScaleHideArea (scale);

      basePoint.op_AdditionAssignment (arg.BasePoint);
      point2D2    = new Point2D (basePoint.X, basePoint.Y);
      this.basePoint = point2D2;      

      Database.ClearArchiBaseLineLists ();
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 図形を反転する。
    /// </summary>
    public virtual void Reverse (ReverseArg arg)
    {
      // Mirrors the base point about arg.BasePoint and the direction on the chosen axes, then
      // normalizes the direction in XY.
      Backup ();      
      Point2D point2D1, point2D2;
      Point point;
      Point basePoint = new Point (this.basePoint.X, this.basePoint.Y, 0);
      point     = new Point (this.vector.X, this.vector.Y, 0);
      Boolean reverseX, reverseY, reverseZ;      
      reverseX      = arg.ReverseX;
      reverseY      = arg.ReverseY;
      reverseZ      = arg.ReverseZ;
      basePoint.op_SubtractionAssignment (arg.BasePoint);
      basePoint.Reverse (reverseX, reverseY, reverseZ);
      point.Reverse (reverseX, reverseY, reverseZ);
      basePoint.op_AdditionAssignment (arg.BasePoint);
      point     = point.UnitVectorXY ();
      point2D1     = new Point2D (basePoint.X, basePoint.Y);
      this.basePoint = point2D1;
      point2D2     = new Point2D (point.X, point.Y);
      this.vector    = point2D2;      
                  
      Database.ClearArchiBaseLineLists ();
      GC.KeepAlive (this);
    }

    /// <summary>
    /// 指定方向に図形を移動できるか調べる
    /// </summary>
    public virtual Boolean IsMoveable (IDrawingSurface drawingSurface, Point vector)
    {
      // A null surface allows any move; otherwise only moves not parallel to the shape vector are
      // allowed.
      if (drawingSurface == null) return true;
      
      Point v  = GetShapeVector (drawingSurface);
      Boolean result = (Point.IsParallel (vector, v) == false) ? true : false; 
      GC.KeepAlive (this);
      return result;
    }
    
    /// <summary>
    /// 軸方向の長さ変更
    /// </summary>
    public void ModifyLength (ModifyOnAxisArg arg, IDrawingSurface drawingSurface)
    {
      // Acts only when the line is drawn. It switches manual point mode on and the extension off,
      // both of which snapshot the drawn lengths, before moving one end by arg.Value.
      Backup ();     
      UInt32 viewportID  = drawingSurface != null ? drawingSurface.ViewportID : 0;      
      if (IsDrawShape (drawingSurface))
      {
        Boolean inversion = false;
        GetShapeVector (drawingSurface, ref inversion);
      
        if (get_ManualedPoint (viewportID) == false)
          set_ManualedPoint (viewportID, true) ;
      
        if (get_IsXline (viewportID))
          set_IsXline (viewportID, false) ;

        // 反転状態で逆方向の番号を操作する時は反対側を変更する
        if (inversion ^ arg.Name.EndsWith ("1"))
        {
          // LengthS + LengthE may not go below zero: LengthS 300, LengthE 200 and Value −600 would
          // give −100, so LengthS becomes −200 and both ends meet at BasePoint + shapeVector ×
          // 200.
          Double e    = get_LengthS (viewportID);
          Double s   = get_LengthE (viewportID) + e;
          if (arg.Value + s < 0)
          {
            set_LengthS (viewportID, -get_LengthE (viewportID));
          }
          else
          {
            Double temp = get_LengthS (viewportID);
            set_LengthS (viewportID, arg.Value + temp);
          }
        }
        else
        {
          // Mirror case on the E side, with the same zero-length floor.
          Double s    = get_LengthS (viewportID);
          Double e   = get_LengthE (viewportID) + s;
          if (arg.Value + e < 0)
          {
            set_LengthE (viewportID, -get_LengthS (viewportID));
          }
          else
          {
            Double temp = get_LengthE (viewportID);
            set_LengthE (viewportID, arg.Value + temp);
          }
        }
      }
    }

    /// <summary>
    /// 軸方向の吹出しオフセット変更
    /// </summary>
    public void ModifyOffset (ModifyOnAxisArg arg, IDrawingSurface drawingSurface)
    {
      Backup ();     
      UInt32 viewportID = drawingSurface != null ? drawingSurface.ViewportID : 0;
      // Offsets move by v2 = Value × TransformScale, lengths by pvv = Value; a null surface uses
      // factor 1.
      Double tratioOffset = drawingSurface != null ? drawingSurface.TransformScale : 1;
      
      if (IsDrawShape (drawingSurface))
      {
        Boolean inversion = false;
        GetShapeVector (drawingSurface, ref inversion);
      
        if (get_ManualedSize (viewportID) == false)
          set_ManualedSize (viewportID, true);
      
        if (get_IsXline (viewportID))
          set_IsXline (viewportID, false) ;

        Double v      = arg.Value;
        Double pvv    = v;
        Double v2     = v * tratioOffset;

        // Names ending in C1 or C2 change only the offset, moving the balloon. Other names also
        // shorten the line by pvv, so with TransformScale 2 and Value 10 the offset grows by 20
        // and LengthS shrinks by 10: the end moves inward while the balloon centre, offset / 2
        // from the end, stays put.
        Boolean xl = arg.Name.EndsWith ("C1") ? false : arg.Name.EndsWith ("C2") ? false : true;
      
        // 反転状態で逆方向の番号を操作する時は反対側を変更する
        if (inversion ^ arg.Name.EndsWith ("1"))
        {
          // The offset may not go negative: a larger negative step is cut to −offset and pvv is
          // recomputed from it.
          if (get_BalloonOffsetS (viewportID) + v2 < 0)
          {
            v2           = -get_BalloonOffsetS (viewportID);
            pvv           = v2 / tratioOffset;
          }
          if (xl)
          {
            if (get_ManualedPoint (viewportID) == false)
              set_ManualedPoint (viewportID, true);

            Double shapeLengthS  = get_LengthS (viewportID);
            // The line may not get a negative length either: when LengthS + LengthE − pvv < 0, pvv
            // is cut to LengthS + LengthE and v2 rescaled to match.
            Double af = get_LengthE (viewportID) + shapeLengthS - pvv;
            if (af < 0)
            {
              pvv    = af + pvv ;
              v2    = pvv * tratioOffset;
            }
          }
          set_BalloonOffsetS (viewportID, get_BalloonOffsetS (viewportID) + v2);
          if (xl)
            set_LengthS (viewportID, get_LengthS (viewportID) - pvv);
        }
        else
        {
          // Mirror of the S-side rules for the E offset and LengthE.
          if (get_BalloonOffsetE (viewportID) + v2 < 0)
          {
            v2         = -get_BalloonOffsetE (viewportID);
            pvv           = v2 / tratioOffset;
          }
          if (xl)
          {
            if (get_ManualedPoint (viewportID) == false)
              set_ManualedPoint (viewportID, true);

            Double shapeLengthS  = get_LengthS (viewportID);
            Double af             = get_LengthE (viewportID) + shapeLengthS - pvv;
            if (af < 0)
            {
              pvv    = af + pvv;
              v2    = pvv * tratioOffset;
            }
          }
          set_BalloonOffsetE (viewportID, get_BalloonOffsetE (viewportID) + v2);
          if (xl)
            set_LengthE (viewportID, get_LengthE (viewportID) - pvv);
        }
      }
    }    
    #endregion

    #region クラス定義
    /// <summary>
    /// 非表示区間
    /// </summary>
    [Serializable ()] public class HideArea
    {
      /// <summary>
      /// 引出線始点からの距離、機能対象区間開始場所
      /// </summary>
      public Double PointS;

      /// <summary>
      /// 引出線始点からの距離、機能対象区間終了場所
      /// </summary>
      public Double PointE;

      /// <summary>
      /// コンストラクタ
      /// </summary>
      public HideArea (Double s, Double e)
      {
        PointS    = s;
        PointE    = e;
      }

      /// <summary>
      /// コンストラクタ
      /// </summary>
      public HideArea ()
      {
      
      }

      /// <summary>
      /// 指定したオブジェクトの内容を、自分にコピーする。
      /// </summary>
      public void Copy (HideArea source)
      {
        PointS  = source.PointS;
        PointE  = source.PointE;
      }

      /// <summary>
      /// オブジェクトの複製を作成する。
      /// </summary>
      public HideArea Clone ()
      {
        HideArea area = new HideArea ();
        area.Copy (this);
        return area;
      }
      
      #region 入出力メソッド
      /// <summary>
      /// 値の読込。
      /// </summary>
      public void Read (DictionaryReader reader, String key)
      {
        // Keys are the caller's prefix plus PointS and PointE, as written by Write.
        reader.ReadDouble (key + "PointS",  ref PointS);
        reader.ReadDouble (key + "PointE",  ref PointE);
      }

      /// <summary>
      /// ダンプ出力。
      /// </summary>
      public void Write (DictionaryWriter writer, String key)
      {
        Double s    = PointS;
        writer.WriteDouble (key + "PointS", s);
        Double p    = PointE;
        writer.WriteDouble (key + "PointE", p);
      }
      #endregion

      #region サービスメソッド
      /// <summary>
      /// この区間が交差しているか？
      /// </summary>
      public Boolean IsCrossOver (Double s, Double e)
      {
        Boolean result;
        // Both intervals become segments on the X axis from (S, 0, 0) to (−E, 0, 0), and
        // Line.IsCrossOverLine decides whether they cross.
        Point v01  = new Point (-PointE, 0, 0);
        Point v11  = new Point (PointS, 0, 0);
        Line line2  = new Line (v11, v01);
        Line line   = line2;
        Point v03  = new Point (-e, 0, 0);
        Point v3   = new Point (s, 0, 0);
        Line line1  = new Line (v3, v03);
        result      = line.IsCrossOverLine (line1);
        GC.KeepAlive (this);
        return result;
      }

      /// <summary>
      /// この区間を結合する。
      /// </summary>
      public Boolean JoinHideArea (Double s, Double e)
      {
        // Only crossing intervals are joined; each bound then becomes the larger of the old and
        // new value, so (10, 20) with (15, 18) gives (15, 20). Otherwise it returns false and
        // changes nothing.
        if (IsCrossOver (s, e) == false) 
          return false;

        if (PointS <= s) PointS = s;
        if (PointE <= e) PointE = e;

        return true;
      }
      #endregion
    }
    
    /// <summary>
    /// ビューポートに依存した様々なデータ定義
    /// </summary>
    [Serializable ()] public class ShapeSetting
    {
      #region 定数
      /// <summary>
      /// 基準直線を表示するフラグ
      /// </summary>
      private const UInt16 showShape          = 0x0001;

      /// <summary>
      /// 基準直線文字列を浮き表示するフラグ
      /// </summary>
      private const UInt16 showFloating         = 0x0002;

      /// <summary>
      /// S側吹き出しを表示する
      /// </summary>
      private const UInt16 showBalloonS         = 0x0004;

      /// <summary>
      /// E側吹き出しを表示する
      /// </summary>
      private const UInt16 showBalloonE         = 0x0008;
      
      /// <summary>
      /// 文字欄 傾斜描画の有効化
      /// </summary>
      private const UInt16 textLean       = 0x0010;
      
      /// <summary>
      /// 文字欄 垂直傾斜描画の有効化
      /// </summary>
      private const UInt16 textVertical       = 0x0020;

      /// <summary>
      /// 文字欄 逆転表示の有効化
      /// </summary>
      private const UInt16 textReverse        = 0x0040;

      /// <summary>
      /// 延長線を設定する
      /// </summary>
      private const UInt16 isXline        = 0x2000;

      /// <summary>
      /// 起点をビューポートの枠線位置で自動調整しない
      /// </summary>
      private const UInt16 manualedPoint    = 0x4000;
      
      /// <summary>
      /// 形状をビューポートの枠線位置で自動調整しない
      /// </summary>
      private const UInt16 manualedSize     = 0x8000;
      #endregion

      #region メンバ変数
      /// <summary>
      /// 非表示区間のリスト
      /// </summary>
      private List<HideArea> hideAreaList;
      /// <summary>
      /// 非表示区間のリストを返す。
      /// </summary>
      public List<HideArea> GetHideAreaList ()
      {
        // The stored list itself is returned, not a copy.
        return hideAreaList;
      }

      /// <summary>
      /// 各種フラグ
      /// </summary>
      public UInt16 baseLineFlags;

      /// <summary>
      /// 吹き出し 半径
      /// </summary>
      public Double BalloonRadius;
      
      /// <summary>
      /// 線の起点から引出線の始点への距離
      /// </summary>
      public Double LengthS;
      
      /// <summary>
      /// 線の起点から引出線の終点への距離
      /// </summary>
      public Double LengthE;

      /// <summary>
      /// 吹き出し S側オフセット
      /// </summary>
      public Double BalloonOffsetS;
      
      /// <summary>
      /// 吹き出し E側オフセット
      /// </summary>
      public Double BalloonOffsetE;

      /// <summary>
      /// 文字欄 文字サイズ
      /// </summary>
      public Double TextSize;

      /// <summary>
      /// 文字欄 文字倍率
      /// </summary>
      public Double TextMagnification;

      /// <summary>
      /// 文字欄 文字間隔
      /// </summary>
      public Double TextSpace;
      #endregion

      #region コンストラクタ
      /// <summary>
      /// コンストラクタ
      /// </summary>
      public ShapeSetting ()
      {
        // New settings start with flags 0x0007 (line, floating label and S balloon on), every size
        // and length at 0, and neither group bit set.
        ShowFloating    = true;
        ShowShape       = true;
        ShowBalloonS    = true;
        ShowBalloonE    = false;
        
        hideAreaList    = new List<HideArea> ();
      }
      #endregion

      #region 複製メソッド
      /// <summary>
      /// 指定したオブジェクトの内容を、自分にコピーする。
      /// </summary>
      public void Copy (ShapeSetting source)
      {
        // Flags and numbers are copied by value; hide areas are copied one by one into this
        // object's own list, so no HideArea is shared between settings.
        baseLineFlags      = source.baseLineFlags;
        BalloonRadius         = source.BalloonRadius;
        LengthS          = source.LengthS;
        LengthE          = source.LengthE;
        BalloonOffsetS        = source.BalloonOffsetS;
        BalloonOffsetE        = source.BalloonOffsetE;
        TextSize              = source.TextSize;
        TextMagnification     = source.TextMagnification;
        TextSpace             = source.TextSpace;
        
        // A null own list skips the hide areas; the source list is expected to be non-null.
        if (hideAreaList != null)
        {
          hideAreaList.Clear ();
          foreach (HideArea sourceArea in source.hideAreaList)
          {
            HideArea area  = new HideArea ();
            area.Copy (sourceArea);
            hideAreaList.Add (area);
          }
        }
        GC.KeepAlive (this);
      }

      /// <summary>
      /// オブジェクトの複製を作成する。
      /// </summary>
      public ShapeSetting Clone ()
      {
        ShapeSetting setting  = new ShapeSetting ();
        setting.Copy (this);
        return setting;
      }
      #endregion

      #region 入出力メソッド

      /// <summary>
      /// データファイルの値を読み込む。
      /// </summary>
      public void Read (DictionaryReader reader, String key)
      {
        // Counterpart of Write: keys are the given prefix plus field names, with hide areas under
        // "HideArea.N." for N below HideAreaCount.
        reader.ReadUInt16 (key + "BaseLineFlags",   ref baseLineFlags);
        reader.ReadDouble (key + "BalloonRadius",        ref BalloonRadius);
        reader.ReadDouble (key + "LengthS",         ref LengthS);
        reader.ReadDouble (key + "LengthE", ref LengthE);
        reader.ReadDouble (key + "BalloonOffsetS",           ref BalloonOffsetS);
        reader.ReadDouble (key + "BalloonOffsetE",           ref BalloonOffsetE);
        reader.ReadDouble (key + "TextSize",                    ref TextSize);
        reader.ReadDouble (key + "TextMagnification",           ref TextMagnification);
        reader.ReadDouble (key + "TextSpace",                   ref TextSpace);

        if (hideAreaList != null)
        {
          hideAreaList.Clear ();
          Int32 hideAreaCount = 0;
          reader.ReadInt32 (key + "HideAreaCount",  ref hideAreaCount);      
          for (Int32 counter = 0; counter < hideAreaCount; counter ++)
          {
            HideArea area     = new HideArea ();
            String k  = key + "HideArea." + counter + ".";
            area.Read (reader, k);
            hideAreaList.Add (area);
          }
        }
        GC.KeepAlive (this);
      }

      /// <summary>
      /// データファイルに値を書き出す。
      /// </summary>
      public void Write (DictionaryWriter writer, String key)
      {
        // HideAreaCount is written after the areas and equals the number written.
        UInt16 tttBaseLineFlags  = baseLineFlags;
        writer.WriteUInt16 (key + "BaseLineFlags",   tttBaseLineFlags);
        Double tttBalloonRadius   = BalloonRadius;
        writer.WriteDouble (key + "BalloonRadius",        tttBalloonRadius);
        Double tttLengthS    = LengthS;
        writer.WriteDouble (key + "LengthS",         tttLengthS);
        Double tttLengthE    = LengthE;
        writer.WriteDouble (key + "LengthE", tttLengthE);
        Double tttBalloonOffsetS = BalloonOffsetS;
        writer.WriteDouble (key + "BalloonOffsetS",           tttBalloonOffsetS);
        Double tttBalloonOffsetE = BalloonOffsetE;
        writer.WriteDouble (key + "BalloonOffsetE",           tttBalloonOffsetE);
        Double tttTextSize         = TextSize;
        writer.WriteDouble (key + "TextSize",                   tttTextSize);        
        Double tttTextMagnification = TextMagnification;
        writer.WriteDouble (key + "TextMagnification",          tttTextMagnification);
        Double tttTextSpace           = TextSpace;
        writer.WriteDouble (key + "TextSpace",                  tttTextSpace);
        
        if (hideAreaList != null)
        {
          Int32 hideAreaCount = 0;
          foreach (HideArea area in hideAreaList)
          {
            String k  = key + "HideArea." + hideAreaCount + ".";
            area.Write (writer, k);
            hideAreaCount ++;
          }
          writer.WriteInt32 (key + "HideAreaCount", hideAreaCount);
        }
        GC.KeepAlive (this);
      }
      #endregion

      #region サービスメソッド
      /// <summary>
      /// 区間を持つか？
      /// </summary>
      public Boolean ExistHideArea ()
      {
        if (hideAreaList == null) return false;
        if (hideAreaList.Count == 0) { GC.KeepAlive (this); return false; }

        return true; 
      }

      /// <summary>
      /// 非表示区間を設定する。
      /// </summary>
      public void SetHideArea (HideArea area) 
      {
        SetHideArea (area.PointS, area.PointE);
      }
      
      /// <summary>
      /// 非表示区間を設定する。
      /// </summary>
      public void SetHideArea (Double pointS, Double pointE)
      {
        // The new interval is joined into every existing area it crosses, which can widen several
        // areas without merging them; only when none crosses is it added as a new area.
        if (hideAreaList == null)
           hideAreaList = new List<HideArea> ();

        Boolean exist = false;
        foreach (HideArea area in hideAreaList)
        {
          if (area.IsCrossOver (pointS, pointE))
          {
            area.JoinHideArea (pointS, pointE);
            exist = true;
          }
        }
        if (exist == false)
        {
          hideAreaList.Add (new HideArea (pointS, pointE));
        }
        GC.KeepAlive (this);
      }

      /// <summary>
      /// 非表示区間クリアー
      /// </summary>
      public void ClearHideArea () 
      {
        if (hideAreaList != null)
        {
          hideAreaList.Clear ();
          GC.KeepAlive (this);
        }
      }

      /// <summary>
      /// 非表示区間を見直す。
      /// </summary>
      public void ReviseHideArea (Double reviseValue)      
      {
        // Widens every area by reviseValue on both sides: PointS decreases and PointE increases.
        foreach (HideArea area in hideAreaList)
        {
          area.PointS   = area.PointS - reviseValue;
          area.PointE   = area.PointE + reviseValue;
        }
        GC.KeepAlive (this);
      }

      /// <summary>
      /// 倍率による非表示区間を見直す。
      /// </summary>
      public void ScaleHideArea (Double scale)
      {
        // Both bounds are multiplied, so (10, 20) with scale 2 gives (20, 40).
        foreach (HideArea area in hideAreaList)
        {
          area.PointS   = area.PointS * scale;
          area.PointE   = area.PointE * scale;
        }
        GC.KeepAlive (this);
      }
      #endregion
      
      #region プロパティ
      /// <summary>
      /// 起点をビューポートの枠線位置で自動調整しない
      /// </summary>
      public Boolean ManualedPoint
      {
        get 
        {
          return (baseLineFlags >> ManualedPointIndex & 0x0001U) != 0;
        }
        set
        {
          // Setting ORs the mask in; clearing ANDs with its complement, cast back to 16 bits
          // inside unchecked because ~ on the mask yields a negative int.
          if (value)
            baseLineFlags   |= manualedPoint;
          else
            baseLineFlags   &= unchecked ((UInt16) (~manualedPoint));
        }
      }
      
      /// <summary>
      /// 形状をビューポートの枠線位置で自動調整しない
      /// </summary>
      public Boolean ManualedSize
      {
        get 
        {
          return (baseLineFlags >> ManualedSizeIndex & 0x0001U) != 0;
        }
        set
        {
          if (value)
            baseLineFlags   |= manualedSize;
          else
            baseLineFlags   &= unchecked ((UInt16) (~manualedSize));
        }
      }
      
      /// <summary>
      /// 延長線を設定する
      /// </summary>
      public Boolean IsXline
      {
        get 
        {
          return (baseLineFlags >> IsXlineIndex & 0x0001U) != 0;
        }
        set
        {
          if (value)
            baseLineFlags   |= isXline;
          else
            baseLineFlags   &= unchecked ((UInt16) (~isXline));
        }
      }
      
      /// <summary>
      /// 基準直線を表示するフラグ
      /// </summary>
      public Boolean ShowShape
      {
        get 
        {
          return (baseLineFlags >> ShowShapeIndex & 0x0001U) != 0;
        }
        set
        {
          if (value)
            baseLineFlags   |= showShape;
          else
            baseLineFlags   &= unchecked ((UInt16) (~showShape));
        }
      }

      /// <summary>
      /// 基準直線文字列を浮き表示するフラグ
      /// </summary>
      public Boolean ShowFloating
      {
        get 
        {
          return (baseLineFlags >> ShowFloatingIndex & 0x0001U) != 0;
        }
        set
        {
          if (value)
            baseLineFlags   |= showFloating;
          else
            baseLineFlags   &= unchecked ((UInt16) (~showFloating));
        }
      }

      /// <summary>
      /// S側吹き出しを表示する
      /// </summary>
      public Boolean ShowBalloonS
      {
        get 
        {
          return (baseLineFlags >> ShowBalloonSIndex & 0x0001U) != 0;
        }
        set
        {
          if (value)
            baseLineFlags   |= showBalloonS;
          else
            baseLineFlags   &= unchecked ((UInt16) (~showBalloonS));
        }
      }
      
      /// <summary>
      /// E側吹き出しを表示する
      /// </summary>
      public Boolean ShowBalloonE
      {
        get 
        {
          return (baseLineFlags >> ShowBalloonEIndex & 0x0001U) != 0;
        }
        set
        {
          if (value)
            baseLineFlags   |= showBalloonE;
          else
            baseLineFlags   &= unchecked ((UInt16) (~showBalloonE));
        }
      }
      
      /// <summary>
      /// 文字欄 傾斜描画の有効化
      /// </summary>
      public Boolean TextLean
      {
        get 
        {
          return (baseLineFlags >> TextLeanIndex & 0x0001U) != 0;
        }
        set
        {
          if (value)
            baseLineFlags   |= textLean;
          else
            baseLineFlags   &= unchecked ((UInt16) (~textLean));
        }
      }
      
      /// <summary>
      /// 文字欄 垂直傾斜描画の有効化
      /// </summary>
      public Boolean TextVertical 
      {
        get 
        {
          return (baseLineFlags >> TextVerticalIndex & 0x0001U) != 0;
        }
        set
        {
          if (value)
            baseLineFlags   |= textVertical;
          else
            baseLineFlags   &= unchecked ((UInt16) (~textVertical));
        }
      }

      /// <summary>
      /// 文字欄 逆転表示の有効化
      /// </summary>
      public Boolean TextReverse
      {
        get 
        {
          return (baseLineFlags >> TextReverseIndex & 0x0001U) != 0;
        }
        set
        {
          if (value)
            baseLineFlags   |= textReverse;
          else
            baseLineFlags   &= unchecked ((UInt16) (~textReverse));
        }
      }
      #endregion
    }
    #endregion
  }
}
