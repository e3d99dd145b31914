/*
 * Models a dimension-line entity. Geometry and text settings live in a Primitives.Measure, and
 * most properties forward to it, calling Backup before a real change so undo can restore the prior
 * state. Drag points can link to other entities' named parameters. Parallel measures on one line
 * are chained through NeighborMeasure0/NeighborMeasure1 links, which UpdateMeasureLinkageItems
 * walks, sorts along Vector and rewrites. UpdateWHInformation takes W×H values from an entity
 * linked at both drag points. GetParameter/SetParameter expose properties by name, and drawing,
 * tracker, shading and export code use the W×H or 3D text variant from CreateWHNotationPrimitive
 * when one applies.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Color = System.Drawing.Color;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
  /// <summary>
  /// 寸法線エンティティのクラスです。
  /// </summary>
  [Serializable]
  public class Measure
    : CommonEntity
    , IMove
    , IRotate
    , IScale
    , IReverse
    , ILink
    , ICreatePrimitiveList
    , IModifyOnAxis
    , IModifyPointOfMeasure
    , IModifyOnPlane
    , IDeleteRange
    , ICopyToClipboard
  {
    /// <summary>
    /// プリミティブ
    /// </summary>
    private Primitives.Measure primitive;
    /// <summary>
    /// W×Hをとれるか否かを表します
    /// </summary>
    private bool isValidWHLength;
    /// <summary>
    /// W値を表します
    /// </summary>
    private double wLength;
    /// <summary>
    /// H値を表します
    /// </summary>
    private double hLength;
    /// <summary>
    /// W×H表示モードかを表します
    /// </summary>
    private bool isWHMode;
    /// <summary>
    /// W×Hの折り返しの有無を表します
    /// </summary>
    private bool isWordwrapWH;
    /// <summary>
    /// W×Hの行間隔を表します
    /// </summary>
    private double linespaceWH;
    /// <summary>
    /// W×Hの折り返し時の文字の基準位置を表す値を指定します
    /// </summary>
    private MeasureStyleSetting.Alignment basePositionWHWordwrap;
    /// <summary>
    /// W×H手動入力文字列を取得または設定
    /// </summary>
    private string textStringWH;
    /// <summary>
    /// 3D型寸法の場合true
    /// </summary>
    private bool is3DType;
    /// <summary>
    /// Boxed bool holding the two-point state that ModifyPointOfMeasure records at the start of a
    /// measure-point drag, or null when none is recorded. Neighbours read it through
    /// CheckTwoPointMeasure, so their IsTwoPointMeasure(true) uses this recorded state instead of
    /// recomputing from drag lengths the drag has already changed. It is excluded from
    /// serialization, but Copy still carries it across.
    /// </summary>
    [NonSerialized]
    private object wasTwoPointMeasure;

    /// <summary>
    /// Measureクラスの新しいインスタンスを初期化
    /// </summary>
    public Measure()
    {
      // Every property and method reads or writes this primitive, so it exists from construction;
      // Copy and Read later overwrite its contents instead of replacing the object.
      this.primitive = new Primitives.Measure();
    }

    /// <summary>
    /// 法線ベクトルを取得または設定
    /// </summary>
    public Math.Point Normal
    {
      get
      {
        // Getters return the primitive's values directly. Setters compare first and call Backup
        // only when the value differs, so assigning an equal value records no undo step.
        return this.primitive.Normal;
      }

      set
      {
        if (this.primitive.Normal == value)
        {
          // GC.KeepAlive(this) only keeps this object reachable up to that call and changes no
          // state; the same call recurs throughout the class.
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.Normal = value;
        }
      }
    }

    /// <summary>
    /// ベクトルを取得または設定
    /// </summary>
    public Math.Point Vector
    {
      get
      {
        return this.primitive.Vector;
      }

      set
      {
        if (this.primitive.Vector == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.Vector = value;
        }
      }
    }

    /// <summary>
    /// Y軸ベクトルを取得
    /// </summary>
    public Math.Point YVector
    {
      get
      {
        // YVector has no setter and is derived inside the primitive. The class uses it as the
        // direction across the dimension line, for example to shift the line in
        // ModifyPointOfMeasure or to test in IsNeighbor that two measures lie on the same line.
        Math.Point result = this.primitive.YVector;
        GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// パースモデルならtrue、パースレイアウトならfalseを取得または設定
    /// </summary>
    public bool PaperModel
    {
      get
      {
        // PaperModel is simply the inverse of the base class's IsModel, so no separate flag is
        // stored; the setter converts geometry and sizes between the two spaces.
        return !this.IsModel;
      }

      set
      {
        // Only a real change converts anything. Without a drawing surface, the true branch still
        // clears StandardScale and sets LayoutID. Without a current viewport, the false branch
        // changes nothing apart from the W×H refresh at the end.
        if (this.PaperModel != value)
        {
          this.Backup();

          if (value == true)
          {
            // パースレイアウトからパースモデルに変更

            var drawingSurface = this.OwnerDrawingSurface;
            if (drawingSurface != null)
            {
              if (this.StandardScale != 0)
              {
                // With a non-zero standard scale, text, spacing, gap, offset and arrow sizes are
                // multiplied by TransformScale × StandardScale. For example, TransformScale 2 and
                // StandardScale 50 give kind 100, so a TextSize of 2.5 becomes 250. A
                // StandardScale of 0 skips this step and leaves the sizes unchanged.
                double kind = drawingSurface.TransformScale * this.StandardScale;

                this.primitive.TextSize *= kind;
                this.primitive.TextSpace *= kind;
                this.primitive.TextLineSpace *= kind;
                this.primitive.TextLeftRightMargin *= kind;
                this.primitive.TextTopBottomMargin *= kind;
                this.primitive.DragGap *= kind;
                this.primitive.DragOffset *= kind;

                // The MarkSize members are float, so the factor is narrowed to float once and
                // applied to width, length and diameter.
                var scale = (float)kind;
                this.primitive.MarkSize.Width *= scale;
                this.primitive.MarkSize.Length *= scale;
                this.primitive.MarkSize.Diameter *= scale;
              }

              // Geometry then follows the surface transform in the order scale, rotate, move. The
              // false branch undoes these steps in the reverse order, so the two conversions
              // mirror each other.
              this.primitive.Scale(drawingSurface.TransformScale);

              var matrix = drawingSurface.TransformMatrix;
              this.primitive.Rotate(matrix);

              var offset = drawingSurface.TransformOffset;
              this.primitive.Move(offset);
            }

            // StandardScale 0 is what ScaleModePaper reports as paper-based scale, so after this
            // branch the measure reads as paper scale.
            this.primitive.StandardScale = 0;

            // LayoutID is taken from CurrentLayoutID, so after the switch the measure belongs to
            // the current layout.
            this.LayoutID = this.CurrentLayoutID;
          }
          else
          {
            // パースモデルからパースレイアウトに変更

            var viewport = this.CurrentViewport;
            if (viewport != null)
            {
              // This is the inverse of the viewport transform: subtract the offset, apply the
              // reverse matrix, then scale by the reciprocal. For example, TransformScale 0.01
              // gives a geometry scale of 100.
              var offset = -viewport.TransformOffset;
              this.primitive.Move(offset);

              var matrix = viewport.TransformReverseMatrix;
              this.primitive.Rotate(matrix);

              double scale = 1 / viewport.TransformScale;
              this.primitive.Scale(scale);

              if (this.StandardScale != 0)
              {
                // Sizes are divided by the viewport scale only and are not multiplied by
                // StandardScale. For example, TransformScale 0.01 makes kind 100, so TextSize 2.5
                // becomes 250.
                double kind = 1 / viewport.TransformScale;

                this.primitive.TextSize *= kind;
                this.primitive.TextSpace *= kind;
                this.primitive.TextLineSpace *= kind;
                this.primitive.TextLeftRightMargin *= kind;
                this.primitive.TextTopBottomMargin *= kind;
                this.primitive.DragOffset *= kind;
                this.primitive.DragGap *= kind;
                this.primitive.MarkSize.Scale((float)kind);
              }

              // LayoutID 0 together with the viewport's name records that the measure now lives in
              // that viewport.
              this.LayoutID = 0;
              this.ViewportName = viewport.Name;
            }
          }

          // UpdateWHInformation treats a paper-model measure as having no W×H values, so validity
          // is recomputed after either conversion.
          this.UpdateWHInformation();
        }
      }
    }

    /// <summary>
    /// 色を取得または設定
    /// </summary>
    public override short PenColor
    {
      get
      {
        // Pen properties map one to one onto the primitive, and each setter calls Backup only when
        // the value changes.
        return this.primitive.PenColor;
      }

      set
      {
        if (this.primitive.PenColor != value)
        {
          this.Backup();
          this.primitive.PenColor = value;
        }
      }
    }

    /// <summary>
    /// 太さを取得または設定
    /// </summary>
    public override short PenWidth
    {
      get
      {
        return this.primitive.PenWidth;
      }

      set
      {
        if (this.primitive.PenWidth != value)
        {
          this.Backup();
          this.primitive.PenWidth = value;
        }
      }
    }

    /// <summary>
    /// パターンを取得または設定
    /// </summary>
    public override short PenPattern
    {
      get
      {
        return this.primitive.PenPattern;
      }

      set
      {
        if (this.primitive.PenPattern != value)
        {
          this.Backup();
          this.primitive.PenPattern = value;
        }
      }
    }

    /// <summary>
    /// CG色を取得または設定
    /// </summary>
    public override uint CGColor
    {
      get
      {
        return this.primitive.CGColor;
      }

      set
      {
        if (this.primitive.CGColor != value)
        {
          this.Backup();
          this.primitive.CGColor = value;
        }
      }
    }

    /// <summary>
    /// 基準階を使用するならtrueを取得します
    /// </summary>
    public override bool UsedBaseFloor
    {
      get
      {
        // Only model-space measures (IsModel) use the base floor, which is the same test that
        // PaperModel negates.
        return this.IsModel;
      }
    }

    /// <summary>
    /// 引出線を始点に出さないならtrue、出すならfalseを取得または設定
    /// </summary>
    public bool HideDrag0
    {
      get
      {
        // HideDrag0 and HideDrag1 map to the primitive's HideDragS and HideDragE. The setter
        // compares through its own getter before calling Backup.
        return this.primitive.HideDragS;
      }

      set
      {
        if (this.HideDrag0 != value)
        {
          this.Backup();
          this.primitive.HideDragS = value;
        }
      }
    }

    /// <summary>
    /// 引出線を終点に出さないならtrue、出すならfalseを取得または設定
    /// </summary>
    public bool HideDrag1
    {
      get
      {
        return this.primitive.HideDragE;
      }

      set
      {
        if (this.HideDrag1 != value)
        {
          this.Backup();
          this.primitive.HideDragE = value;
        }
      }
    }

    /// <summary>
    /// 中央点を取得または設定
    /// </summary>
    public Math.Point Center
    {
      get
      {
        // Center is written back to the primitive as given. ModifyPointOfMeasure shifts the
        // dimension line by assigning Center plus an offset along YVector.
        return this.primitive.Center;
      }

      set
      {
        if (this.primitive.Center == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.Center = value;
        }
      }
    }

    /// <summary>
    /// 長さを取得または設定
    /// </summary>
    public double Length
    {
      get
      {
        double result = this.primitive.Length;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        // An equal length skips Backup. This setter hands the length to the primitive without
        // moving linked entities, unlike Value's setter, which goes through UpdateLinkedEntity.
        if (this.primitive.Length == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.Length = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 始点側矢種を取得または設定
    /// </summary>
    public EdgeMark.Type ArrowTypeS
    {
      get
      {
        // Arrow type and size properties map to the primitive's MarkTypeS/MarkTypeE and MarkSize
        // members. They are among the sizes rescaled when PaperModel or StandardScale changes.
        return this.primitive.MarkTypeS;
      }

      set
      {
        if (this.primitive.MarkTypeS != value)
        {
          this.Backup();
          this.primitive.MarkTypeS = value;
        }
      }
    }

    /// <summary>
    /// 終点側矢種を取得または設定
    /// </summary>
    public EdgeMark.Type ArrowTypeE
    {
      get
      {
        return this.primitive.MarkTypeE;
      }

      set
      {
        if (this.primitive.MarkTypeE != value)
        {
          this.Backup();
          this.primitive.MarkTypeE = value;
        }
      }
    }

    /// <summary>
    /// 矢長さを取得または設定
    /// </summary>
    public float ArrowL
    {
      get
      {
        return this.primitive.MarkSize.Length;
      }

      set
      {
        if (this.primitive.MarkSize.Length != value)
        {
          this.Backup();
          this.primitive.MarkSize.Length = value;
        }
      }
    }

    /// <summary>
    /// 矢幅を取得または設定
    /// </summary>
    public float ArrowW
    {
      get
      {
        return this.primitive.MarkSize.Width;
      }

      set
      {
        if (this.primitive.MarkSize.Width != value)
        {
          this.Backup();
          this.primitive.MarkSize.Width = value;
        }
      }
    }

    /// <summary>
    /// 矢径を取得または設定
    /// </summary>
    public float ArrowD
    {
      get
      {
        return this.primitive.MarkSize.Diameter;
      }

      set
      {
        if (this.primitive.MarkSize.Diameter != value)
        {
          this.Backup();
          this.primitive.MarkSize.Diameter = value;
        }
      }
    }

    /// <summary>
    /// 寸法線を出さないならtrue、出すならfalseを取得または設定
    /// </summary>
    public bool HideMeasure
    {
      get
      {
        return this.primitive.HideMeasure;
      }

      set
      {
        if (this.primitive.HideMeasure != value)
        {
          this.Backup();
          this.primitive.HideMeasure = value;
        }
      }
    }

    /// <summary>
    /// 始点側の引出線の引出長を取得または設定
    /// </summary>
    public double DragLengthS
    {
      get
      {
        // Drag lengths are assigned directly here. ModifyOnAxis adds to them and locks them, and
        // ReviseNeighborDragLength copies them to the neighbour measure.
        return this.primitive.DragLengthS;
      }

      set
      {
        if (this.primitive.DragLengthS != value)
        {
          this.Backup();
          this.primitive.DragLengthS = value;
        }
      }
    }

    /// <summary>
    /// 終点側の引出線の引出長
    /// </summary>
    public double DragLengthE
    {
      get
      {
        return this.primitive.DragLengthE;
      }

      set
      {
        if (this.primitive.DragLengthE != value)
        {
          this.Backup();
          this.primitive.DragLengthE = value;
        }
      }
    }

    /// <summary>
    /// オフセットを取得または設定
    /// </summary>
    public double Offset
    {
      get
      {
        // Offset and Gap are the primitive's DragOffset and DragGap. Both are rescaled together
        // with the text sizes when the standard scale or the paper model changes.
        return this.primitive.DragOffset;
      }

      set
      {
        if (this.primitive.DragOffset != value)
        {
          this.Backup();
          this.primitive.DragOffset = value;
        }
      }
    }

    /// <summary>
    /// ギャップを取得または設定
    /// </summary>
    public double Gap
    {
      get
      {
        return this.primitive.DragGap;
      }

      set
      {
        if (this.primitive.DragGap != value)
        {
          this.Backup();
          this.primitive.DragGap = value;
        }
      }
    }

    /// <summary>
    /// 文字の標準位置からのX方向配置設定を取得または設定
    /// </summary>
    public double TextDistanceX
    {
      get
      {
        // These values offset the text from its standard position; MeasureMarginConvert03010002
        // adds to TextDistanceY.
        double result = this.primitive.TextDistanceX;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextDistanceX == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextDistanceX = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 文字の標準位置からのY方向配置設定を取得または設定
    /// </summary>
    public double TextDistanceY
    {
      get
      {
        double result = this.primitive.TextDistanceY;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextDistanceY == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextDistanceY = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 寸法文字を寸法線の下に配置するならtrue、上に配置するならfalse
    /// </summary>
    public bool TextLowerSide
    {
      get
      {
        bool result = this.primitive.TextLowerSide;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextLowerSide == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextLowerSide = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 表示桁数を取得または設定
    /// </summary>
    public int DigitNumber
    {
      get
      {
        // DigitNumber maps to the primitive's TextDigitNumber. WLength and HLength also format
        // their values through the primitive's GetFormattedText.
        int result = this.primitive.TextDigitNumber;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextDigitNumber == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextDigitNumber = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// ゼロの表示を取得または設定
    /// </summary>
    public bool TextShowZero
    {
      get
      {
        bool result = this.primitive.TextShowZero;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextShowZero == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextShowZero = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// コンマ表示の有無を取得または設定
    /// </summary>
    public bool TextCommaOff
    {
      get
      {
        // TextCommaOff is stored only in the primitive. GetMeasureValueWithoutComma does not read
        // this flag; it reparses the value instead.
        bool result = this.primitive.TextCommaOff;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextCommaOff == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextCommaOff = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// フォント名を取得または設定
    /// </summary>
    public string FontName
    {
      get
      {
        string result = this.primitive.TextFamilyName;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        // The comparison goes through the FontName getter, which reads the primitive's
        // TextFamilyName.
        if (this.FontName == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextFamilyName = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 太字を取得または設定
    /// </summary>
    public bool Bold
    {
      get
      {
        bool result = this.primitive.TextBold;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextBold == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextBold = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 斜体を取得または設定
    /// </summary>
    public bool Italic
    {
      get
      {
        bool result = this.primitive.TextItalic;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextItalic == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextItalic = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 文字色を取得または設定
    /// </summary>
    public short TextColor
    {
      get
      {
        var result = this.primitive.TextColor;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextColor == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextColor = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// サイズを取得または設定
    /// </summary>
    public double FontSize
    {
      get
      {
        double result = this.primitive.TextSize;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextSize == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextSize = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 縦横比を取得または設定
    /// </summary>
    public double FontRatio
    {
      get
      {
        // FontRatio is the primitive's TextMagnification as a fraction. GetParameter and
        // SetParameter present it as a percentage, so 0.8 here appears as 80 there.
        double result = this.primitive.TextMagnification;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextMagnification == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextMagnification = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 文字間隔を取得または設定
    /// </summary>
    public double CharVacancy
    {
      get
      {
        // CharVacancy and VerticalMargin are the primitive's TextSpace and TextTopBottomMargin;
        // both are rescaled by standard-scale changes.
        double result = this.primitive.TextSpace;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextSpace == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextSpace = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 縦間隔を取得または設定
    /// </summary>
    public double VerticalMargin
    {
      get
      {
        double result = this.primitive.TextTopBottomMargin;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextTopBottomMargin == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextTopBottomMargin = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 文字の背景を塗りつぶすならtrue、しないならfalseを取得または設定
    /// </summary>
    public bool Background
    {
      get
      {
        // Background also decides whether CreateCuttingSpacesForExport2D returns a cut-out for the
        // text area or null.
        return this.primitive.Background;
      }

      set
      {
        if (this.Background != value)
        {
          this.Backup();
          this.primitive.Background = value;
        }
      }
    }

    /// <summary>
    /// Billboard表示する場合true、表示しない場合falseを取得または設定
    /// </summary>
    public bool Billboard
    {
      get
      {
        return this.primitive.Billboard;
      }

      set
      {
        if (this.Billboard != value)
        {
          this.Backup();
          this.primitive.Billboard = value;
        }
      }
    }

    /// <summary>
    /// 文字を左右反対にするならtrue、しないならfalseを取得または設定
    /// </summary>
    public bool TextReverse
    {
      get
      {
        return this.primitive.TextReverse;
      }

      set
      {
        if (this.TextReverse != value)
        {
          this.Backup();
          this.primitive.TextReverse = value;
        }
      }
    }

    /// <summary>
    /// 文字列を取得または設定
    /// </summary>
    public string TextString
    {
      get
      {
        // TextString is the primitive's text. Value's setter writes it for manual measures, while
        // CreateWHNotationPrimitive sets text only on a clone.
        string result = this.primitive.TextString;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextString == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextString = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 文字を出さないならtrue、出すならfalseを取得または設定
    /// </summary>
    public bool HideText
    {
      get
      {
        // HideText also suppresses the two text-position trackers in CreateTrackers.
        return this.primitive.HideText;
      }

      set
      {
        if (this.primitive.HideText != value)
        {
          this.Backup();
          this.primitive.HideText = value;
        }
      }
    }

    /// <summary>
    /// 始点側引出長を固定するならtrue、値計算で変更するならfalse
    /// </summary>
    public bool FixDragLengthS
    {
      get
      {
        // The FixDragLength flags lock the drag lengths. ModifyOnAxis sets them after editing a
        // length, and UpdateMeasureLinkageItems releases and restores them while it reassigns drag
        // points.
        return this.primitive.FixDragLengthS;
      }

      set
      {
        if (this.primitive.FixDragLengthS != value)
        {
          this.Backup();
          this.primitive.FixDragLengthS = value;
          // Releasing the lock re-snaps the start drag point to the entity linked as DragPoint0
          // through ExpandDragLine, so the length follows the link again at once. Locking does
          // nothing further.
          if (!this.primitive.FixDragLengthS)
          {
            LinkageItem link = base.GetLinkageItem("DragPoint0");
            if (link != null)
            {
              this.ExpandDragLine(link);
            }
          }
        }
      }
    }

    /// <summary>
    /// 終点側引出長を固定するならtrue、値計算で変更するならfalse
    /// </summary>
    public bool FixDragLengthE
    {
      get
      {
        return this.primitive.FixDragLengthE;
      }

      set
      {
        if (this.primitive.FixDragLengthE != value)
        {
          this.Backup();
          this.primitive.FixDragLengthE = value;
          // This works the same way as the start side, using the DragPoint1 link.
          if (!this.primitive.FixDragLengthE)
          {
            LinkageItem link = base.GetLinkageItem("DragPoint1");
            if (link != null)
            {
              this.ExpandDragLine(link);
            }
          }
        }
      }
    }

    /// <summary>
    /// 寸法文字基準位置を取得または設定
    /// </summary>
    public Alignment TextAlignment
    {
      get
      {
        // When W×H notation is on, valid, wrapped and has H text, the reported alignment comes
        // from BasePositionInWHWordwrap and is top-anchored: Left gives LeftTop, Right gives
        // RightTop, and any other value gives Top. The primitive's TextPosition is ignored in that
        // state.
        if (this.isWHMode
            && this.isValidWHLength
            && this.WordwrapInWH
            && !string.IsNullOrEmpty(this.ValueWH))
        {
          if (this.BasePositionInWHWordwrap == MeasureStyleSetting.Alignment.Left)
          {
            return Alignment.LeftTop;
          }
          else
          {
            return this.BasePositionInWHWordwrap == MeasureStyleSetting.Alignment.Right
                ? Alignment.RightTop
                : Alignment.Top;
          }
        }

        Alignment result = this.primitive.TextPosition;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.TextAlignment != value)
        {
          // In the same state a new alignment is stored as the W×H base position instead: LeftTop
          // maps to Left, RightTop to Right, and every other value to Center. That property does
          // its own Backup, and the primitive's TextPosition stays unchanged.
          if (this.isWHMode
            && this.isValidWHLength
            && this.WordwrapInWH
            && !string.IsNullOrEmpty(this.ValueWH))
          {
            if (value == Alignment.LeftTop)
            {
              this.BasePositionInWHWordwrap = MeasureStyleSetting.Alignment.Left;
            }
            else if (value == Alignment.RightTop)
            {
              this.BasePositionInWHWordwrap = MeasureStyleSetting.Alignment.Right;
            }
            else
            {
              this.BasePositionInWHWordwrap = MeasureStyleSetting.Alignment.Center;
            }
          }
          else
          {
            this.Backup();
            this.primitive.TextPosition = value;
          }

          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 寸法測定の始点座標を取得または設定
    /// </summary>
    public override Math.Point BasePoint
    {
      get
      {
        // BasePoint is the start measure point of the primitive.
        Math.Point result = this.primitive.StartPoint;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.BasePoint == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          // The whole primitive is translated by the difference, so every point keeps its offset
          // from the start. For example, moving the start from (0,0,0) to (10,5,0) shifts all
          // points by (10,5,0).
          Math.Point move = value - this.BasePoint;

          // プリミティブ
          this.primitive.Move(move);

          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 文字配置座標を取得または設定
    /// </summary>
    public Math.Point TextPoint
    {
      get
      {
        Math.Point result = this.primitive.TextPoint;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.TextPoint == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.TextPoint = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 始点側引出端点を取得または設定
    /// </summary>
    public Math.Point DragPoint0
    {
      get
      {
        Math.Point result = this.primitive.DragPoint0;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (!this.Is3DType)
        {
          // For a 2D measure the value is first projected onto the plane through StartPoint with
          // normal Normal, so the IsNear comparison below already sees the projected point.
          value = Plane.Project(this.primitive.StartPoint, this.primitive.Normal, value);
        }

        if (this.primitive.DragPoint0.IsNear(value))
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();

          if (!this.Is3DType)
          {
            // In 2D the start measure point and the start drag point are set to the same projected
            // point. A 3D measure hands the point to Set3DDragPoint, where true selects the start
            // side.
            this.primitive.StartPoint = value;
            this.primitive.DragPoint0 = value;
          }
          else
          {
            this.primitive.Set3DDragPoint(value, true);
          }

          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 終点側引出端点を取得または設定
    /// </summary>
    public Math.Point DragPoint1
    {
      get
      {
        Math.Point result = this.primitive.DragPoint1;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (!this.Is3DType)
        {
          // This works like DragPoint0, but projects onto the plane through EndPoint.
          value = Plane.Project(this.primitive.EndPoint, this.primitive.Normal, value);
        }

        if (this.primitive.DragPoint1.IsNear(value))
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();

          if (!this.Is3DType)
          {
            // In 2D the end measure point and the end drag point move together; false tells
            // Set3DDragPoint to use the end side.
            this.primitive.EndPoint = value;
            this.primitive.DragPoint1 = value;
          }
          else
          {
            this.primitive.Set3DDragPoint(value, false);
          }

          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 始点側測定点を取得または設定
    /// </summary>
    public Math.Point MeasurePoint0
    {
      get
      {
        // MeasurePoint0 reads the same primitive value as BasePoint, but assigning it moves only
        // the start point, not the whole measure.
        Math.Point result = this.primitive.StartPoint;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.StartPoint == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.StartPoint = value;
          GC.KeepAlive(this);
        }
      }
    }
    /// <summary>
    /// 終点側測定点を取得または設定
    /// </summary>
    public Math.Point MeasurePoint1
    {
      get
      {
        // MeasurePoint1 writes only the primitive's EndPoint; UpdateLinkedEntity writes EndPoint
        // the same way when the start side stays fixed.
        Math.Point result = this.primitive.EndPoint;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.EndPoint == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.EndPoint = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 始点側引出線上の座標を取得します
    /// </summary>
    /// <param name="interpolater">補間値</param>
    public Math.Point get_OnLineLeft(double interpolater)
    {
      Math.Point lineRight = this.DragPoint0;
      // Interpolates from MeasurePoint0 toward DragPoint0. GetParameter answers names of the form
      // OnLineLeft[t] with it, and GetLinkageParameterName produces such names for points on this
      // drag line.
      Math.Point result = Math.Line.Lerp(this.MeasurePoint0, lineRight, interpolater);
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// 終点側引出線上の座標を取得します
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("OnLineRight")]
    public Math.Point this[double interpolater]
    {
      get
      {
        // IndexerName gives this indexer the name OnLineRight. It interpolates from MeasurePoint1
        // toward DragPoint1, and GetParameter uses it for OnLineRight[t].
        Math.Point lineRight = this.DragPoint1;
        Math.Point result = Math.Line.Lerp(this.MeasurePoint1, lineRight, interpolater);
        GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// 測定値を取得または設定
    /// </summary>
    public string Value
    {
      get
      {
        // In automatic W×H mode the value shown is the formatted W length, with ValueWH supplying
        // the H side; in every other case it is the primitive's value.
        if (!this.Manualed && this.isWHMode && this.isValidWHLength)
        {
          return this.WLength;
        }
        else
        {
          var result = this.primitive.Value;
          GC.KeepAlive(this);
          return result;
        }
      }

      set
      {
        // The comparison is against the primitive's value, not against the W×H string the getter
        // may return.
        if (this.primitive.Value == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();

          // A manual measure simply takes the text. An automatic measure reads the string as a new
          // length and calls UpdateLinkedEntity with BasePoint, which maps to side 0, so the start
          // stays put while the end point and its linked entity move.
          if (this.Manualed)
          {
            this.TextString = value;
          }
          else
          {
            // 測定値に合わせてリンク図形を移動
            string basePointName = "BasePoint";
            this.UpdateLinkedEntity(basePointName, StringConvert.ToDouble(value));
          }

          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 手動入力ならtrue、自動ならfalseを取得または設定
    /// </summary>
    public bool Manualed
    {
      get
      {
        // Manualed switches between typed text and the computed value. Value, ValueWH,
        // IsAffixEnabled, GetMeasureValueWithoutComma and GetPropertyIDs all branch on it.
        bool result = this.primitive.Manualed;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.Manualed == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.Manualed = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 尺度がペーパー基準ならtrue、そうでないならfalseを取得または設定
    /// </summary>
    public bool ScaleModePaper
    {
      get
      {
        // Paper-based scale is encoded as StandardScale 0; no separate flag exists.
        return this.StandardScale == 0;
      }

      set
      {
        if (this.ScaleModePaper != value)
        {
          this.Backup();

          var viewport = this.CurrentViewport;

          // true stores 0. false stores 1/TransformScale of the current viewport, or 1 without a
          // viewport; for example, a viewport scale of 0.01 gives 100. Either assignment goes
          // through the StandardScale setter, which rescales sizes.
          if (value == true)
          {
            this.StandardScale = 0;
          }
          else
          {
            if (viewport != null)
            {
              this.StandardScale = 1 / viewport.TransformScale;
            }
            else
            {
              this.StandardScale = 1;
            }
          }
        }
      }
    }

    /// <summary>
    /// 標準尺度を取得または設定
    /// </summary>
    public double StandardScale
    {
      get
      {
        double result = this.primitive.StandardScale;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.StandardScale == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();

          double incrementalScale;

          var viewport = this.CurrentViewport;

          // Sizes are rescaled only when the old scale is non-zero and a viewport exists, so
          // switching away from 0 leaves them as they are. The factor is old/new, or
          // TransformScale × old when going to 0. For example, 100 to 50 gives 2 and doubles the
          // text size; 100 to 0 with TransformScale 0.01 gives 1.
          if (this.StandardScale != 0 && viewport != null)
          {
            if (value == 0)
            {
              incrementalScale = viewport.TransformScale * this.StandardScale;
            }
            else
            {
              incrementalScale = this.StandardScale / value;
            }

            // MarkSize is scaled as a whole through its Scale method and assigned back to the
            // primitive.
            var markSize = this.primitive.MarkSize;
            markSize.Scale((float)incrementalScale);
            this.primitive.MarkSize = markSize;

            var textSize = this.primitive.TextSize * incrementalScale;
            this.primitive.TextSize = textSize;

            var textSpace = this.primitive.TextSpace * incrementalScale;
            this.primitive.TextSpace = textSpace;

            var textLineSpace = this.primitive.TextLineSpace * incrementalScale;
            this.primitive.TextLineSpace = textLineSpace;

            var textTopBottomMargin = this.primitive.TextTopBottomMargin * incrementalScale;
            this.primitive.TextTopBottomMargin = textTopBottomMargin;

            double textLeftRightMargin = this.primitive.TextLeftRightMargin * incrementalScale;
            this.primitive.TextLeftRightMargin = textLeftRightMargin;

            this.primitive.DragGap *= incrementalScale;
            this.primitive.DragOffset *= incrementalScale;

            // The W×H line spacing follows the same factor as the other text sizes, set through
            // its own property so it records Backup too.
            this.LineVacancyInWH *= incrementalScale;
          }

          // The new scale is stored only after resizing, because the factor above reads the old
          // value through StandardScale.
          this.primitive.StandardScale = value;

          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// NeighborMeasure0 の linkageItem が持つ entity の ID を返します
    /// </summary>
    public uint NeighborId0
    {
      get
      {
        // 0 stands for no neighbour on this side, and the chain walks stop when they reach 0.
        LinkageItem link = base.GetLinkageItem("NeighborMeasure0");

        if (link != null)
        {
          return link.ID;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// NeighborMeasure1 の linkageItem が持つ entity の ID を返します
    /// </summary>
    public uint NeighborId1
    {
      get
      {
        LinkageItem link = base.GetLinkageItem("NeighborMeasure1");

        if (link != null)
        {
          return link.ID;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// W×Hをとれるならtrue、とれないならfalseを取得します
    /// </summary>
    public bool AvailableWHMode
    {
      get
      {
        // AvailableWHMode only reports what the last UpdateWHInformation found; it does not
        // recompute anything.
        return this.isValidWHLength;
      }
    }

    /// <summary>
    /// W×H表示モードならtrue、W×H表示モードでないならfalseを取得または設定
    /// </summary>
    public bool WHMode
    {
      get
      {
        return this.isWHMode;
      }

      set
      {
        if (this.WHMode != value)
        {
          this.Backup();
          this.isWHMode = value;
          // Switching the mode recomputes the W×H values from the linked entity right away.
          this.UpdateWHInformation();
        }
      }
    }

    /// <summary>
    /// W×Hの折り返しをするならtrue、しないならfalseを取得または設定
    /// </summary>
    public bool WordwrapInWH
    {
      get
      {
        return this.isWordwrapWH;
      }

      set
      {
        if (this.WordwrapInWH != value)
        {
          this.Backup();
          // Wrapping changes the text format and alignment that CreateWHNotationPrimitive and
          // TextAlignment use.
          this.isWordwrapWH = value;
        }
      }
    }

    /// <summary>
    /// W×Hの行間隔を取得または設定
    /// </summary>
    public double LineVacancyInWH
    {
      get
      {
        return this.linespaceWH;
      }

      set
      {
        if (this.LineVacancyInWH != value)
        {
          this.Backup();
          // The line spacing is copied into the W×H clone's TextLineSpace, and StandardScale
          // changes rescale it.
          this.linespaceWH = value;
        }
      }
    }

    /// <summary>
    /// W×Hの折り返し時の文字の基準位置を取得または設定
    /// </summary>
    public MeasureStyleSetting.Alignment BasePositionInWHWordwrap
    {
      get
      {
        return this.basePositionWHWordwrap;
      }

      set
      {
        if (this.BasePositionInWHWordwrap != value)
        {
          // Only Left, Center and Right are accepted; any other value is dropped without Backup.
          if (value == MeasureStyleSetting.Alignment.Left
            || value == MeasureStyleSetting.Alignment.Center
            || value == MeasureStyleSetting.Alignment.Right)
          {
            this.Backup();
            this.basePositionWHWordwrap = value;
          }
        }
      }
    }

    /// <summary>
    /// W×H手動入力文字列を取得または設定
    /// </summary>
    public string TextStringWH
    {
      get
      {
        // A null field reads as empty, so callers never see null.
        string result = this.textStringWH == null ? string.Empty : this.textStringWH;

        return result;
      }

      set
      {
        // Null and empty count as equal, so switching between them records no undo step.
        if (string.IsNullOrEmpty(this.TextStringWH) && string.IsNullOrEmpty(value))
        {
          GC.KeepAlive(this);
        }
        else if (this.TextStringWH == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.textStringWH = value;
        }
      }
    }

    /// <summary>
    /// W値を取得
    /// </summary>
    public string WLength
    {
      get
      {
        // The value is formatted by the primitive's GetFormattedText, and is empty whenever the
        // last UpdateWHInformation found no valid W×H values.
        if (this.isValidWHLength)
        {
          var result = this.primitive.GetFormattedText(this.wLength);
          GC.KeepAlive(this);
          return result;
        }

        GC.KeepAlive(this);
        return string.Empty;
      }
    }

    /// <summary>
    /// H値を取得
    /// </summary>
    public string HLength
    {
      get
      {
        if (this.isValidWHLength)
        {
          var result = this.primitive.GetFormattedText(this.hLength);
          GC.KeepAlive(this);
          return result;
        }

        GC.KeepAlive(this);
        return string.Empty;
      }
    }

    /// <summary>
    /// W×H表示のH側の値を取得または設定
    /// </summary>
    public string ValueWH
    {
      get
      {
        // Manual measures show the typed W×H text, and automatic ones show H only in valid W×H
        // mode. The setter is ignored unless the measure is manual.
        if (this.Manualed)
        {
          return this.TextStringWH;
        }
        else
        {
          if (this.isWHMode && this.isValidWHLength)
          {
            return this.HLength;
          }
          else
          {
            return string.Empty;
          }
        }
      }

      set
      {
        if (this.Manualed)
        {
          this.TextStringWH = value;
        }
      }
    }

    /// <summary>
    /// W×H自動表示ならtrue
    /// </summary>
    public bool IsInWHNotationOnAuto
    {
      get
      {
        // True when the W and H values are computed rather than typed; in that state Value returns
        // WLength.
        return !this.Manualed && this.isWHMode && this.isValidWHLength;
      }
    }

    /// <summary>
    /// 3D型寸法ならtrue
    /// </summary>
    public bool Is3DType
    {
      get
      {
        return this.is3DType;
      }

      set
      {
        // 3D measures take separate paths in the drag point setters, UpdateLinkedEntity, the
        // neighbour code, the AddLink methods and CreateWHNotationPrimitive.
        if (this.is3DType != value)
        {
          this.Backup();
          this.is3DType = value;
        }
      }
    }

    /// <summary>
    /// 接頭語・接尾語が有効な場合はtrue、無効な場合はfalseを取得
    /// </summary>
    public bool IsAffixEnabled
    {
      get
      {
        // Affixes count only for automatic measures, because a manual text is shown as typed.
        bool result = (!this.Manualed)
          && (!string.IsNullOrEmpty(this.PrefixString) || !string.IsNullOrEmpty(this.SuffixString));
        GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// 接頭語を取得または設定
    /// </summary>
    public string PrefixString
    {
      get
      {
        string result = this.primitive.PrefixString;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.PrefixString == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.PrefixString = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 接尾語を取得または設定
    /// </summary>
    public string SuffixString
    {
      get
      {
        string result = this.primitive.SuffixString;
        GC.KeepAlive(this);
        return result;
      }

      set
      {
        if (this.primitive.SuffixString == value)
        {
          GC.KeepAlive(this);
        }
        else
        {
          this.Backup();
          this.primitive.SuffixString = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 測定値を変更する際に、リンクしているエンティティの位置を更新します。
    /// </summary>
    /// <param name="viewport">ビューポート</param>
    /// <param name="basePointName">相対基点</param>
    /// <param name="newLength">新しい寸法値</param>
    public void UpdateLinkedEntity(
        Viewport viewport,
        string basePointName,
        double newLength)
    {
      // Changes the measured length to newLength by moving one measure point along the measured
      // line and carrying the entity linked on that side with it. basePointName picks the side
      // that stays: side 0 keeps the start and moves the end, and side 1 keeps the end and moves
      // the start. An unchanged length, or a name that maps to no side, does nothing.
      if (newLength != this.Length)
      {
        int dragLineNo = this.PointNameToDragLineNoWithOnLine(basePointName);

        if (dragLineNo >= 0)
        {
          LinkageItem linkBaseDrag, linkMoveDrag;
          Math.Line line = default(Math.Line);

          // line runs from the moving point (S) to the fixed point (E). linkMoveDrag is the drag
          // link on the moving side, and linkBaseDrag is the one on the fixed side.
          if (dragLineNo == 1)
          {
            line.S = this.MeasurePoint0;
            line.E = this.MeasurePoint1;
            linkMoveDrag = this.GetLinkItem("DragPoint0");
            linkBaseDrag = this.GetLinkItem("DragPoint1");
          }
          else
          {
            line.S = this.MeasurePoint1;
            line.E = this.MeasurePoint0;
            linkMoveDrag = this.GetLinkItem("DragPoint1");
            linkBaseDrag = this.GetLinkItem("DragPoint0");
          }

          // When both drag points link to the same entity, a negative length is clamped to 0, and
          // if the length is already 0 the call ends without change.
          if (linkBaseDrag != null
              && linkMoveDrag != null
              && linkBaseDrag.ID == linkMoveDrag.ID
              && newLength < 0)
          {
            newLength = 0;

            if (0 == this.Length)
            {
              return;
            }
          }

          // 移動ベクトル取得
          Math.Point move;
          // Coincident measure points give no direction, so Vector is used instead. Keeping the
          // end moves the start by −Vector×newLength, and keeping the start moves the end by
          // +Vector×newLength.
          if (line.E.IsNear(line.S))
          {
            if (dragLineNo == 1)
            {
              move = -this.Vector * newLength;
            }
            else
            {
              move = this.Vector * newLength;
            }
          }
          else
          {
            // rate stretches the fixed-to-moving span to the new length. For example, fixed point
            // (0,0,0), moving point (100,0,0) and newLength 150 give rate 1.5, the interpolated
            // point (150,0,0) and move (50,0,0).
            double rate = newLength / line.Length();
            move = Math.Line.Lerp(line.E, line.S, rate) - line.S;
          }

          // Backup comes after the early returns, so a call that changes nothing records no undo
          // step.
          this.Backup();

          // 移動先座標確定
          if (dragLineNo == 0)
          {
            this.primitive.EndPoint = this.primitive.EndPoint + move;
          }
          else
          {
            this.primitive.StartPoint = this.primitive.StartPoint + move;
          }

          // 3D measures do not carry linked entities along; instead the link on the moving side is
          // removed.
          if (this.Is3DType)
          {
            if (linkMoveDrag != null)
            {
              // 3D型の寸法は移動側のリンクを削除
              this.DeleteLinkageItem(linkMoveDrag.Name);
            }
          }
          else
          {
            if (linkMoveDrag != null)
            {
              uint id = linkMoveDrag.ID;
              // A link that points at this measure itself is not acted on.
              if (id != this.ID)
              {
                DbEntity entity = this.FindEntity(id);

                if (entity != null)
                {
                  // A target that IsEditableEntitiy rejects loses its link on this side, and the
                  // neighbour measure's matching drag link is removed too.
                  if (!this.IsEditableEntitiy(entity, viewport))
                  {
                    // 図形が編集可能ではない時はリンク削除
                    this.DeleteLinkageItemWithNeighbor(linkMoveDrag);
                  }
                  else if (linkBaseDrag != null
                    && linkBaseDrag.ID != this.ID
                    && linkMoveDrag.ID == linkBaseDrag.ID)
                  {
                    // 両端が同じ図形にリンクされている場合は、その図形の寸法移動処理を行う
                    var moveMeasure = entity as IMeasure;
                    if (moveMeasure != null)
                    {
                      // When both ends link to one entity, that entity resizes itself through
                      // MeasureMove. It receives both point names, this measure's normal, the
                      // negated line vector, the new length and the ratio of new to old length;
                      // for example, 150 over a line of 100 gives AfterRate 1.5.
                      MeasureArg measureArg = new MeasureArg();
                      measureArg.BasePointName = linkBaseDrag.Parameter1;
                      measureArg.MovePointName = linkMoveDrag.Parameter1;
                      // 法線
                      var normal = this.Normal;
                      measureArg.Normal = normal;
                      // 移動方向のベクトル
                      var vector = -line.Vector;
                      measureArg.Vector = vector;
                      measureArg.MoveLength = newLength;
                      measureArg.AfterRate = newLength / line.Length();

                      // If the entity refuses the move, only this side's link is removed and the
                      // entity stays where it was.
                      if (!moveMeasure.MeasureMove(measureArg))
                      {
                        // 移動できない場合はリンクを外す
                        this.DeleteLinkageItem(linkMoveDrag.Name);
                      }
                    }
                    else
                    {
                      // 寸法移動に対応していない図形はリンクを外す
                      this.DeleteLinkageItem(linkMoveDrag.Name);
                    }
                  }
                  else if (entity.GetType() == typeof(Measure)
                      && this.PointNameToDragLineNoWithOnLine(linkMoveDrag.Parameter1) != -1)
                  {
                    // リンク先が寸法の場合は、軸上の操作で移動する
                    var mea = entity as Measure;
                    if (mea != null)
                    {
                      // A linked measure is stretched through its own ModifyOnAxis. Its
                      // MeasureLeftPoint or MeasureRightPoint handle is chosen by which of its
                      // points the link names, and receives Math.Point.Valvavan of its Vector and
                      // move, negated for the left handle.
                      ModifyOnAxisArg arg = new ModifyOnAxisArg();
                      if (this.PointNameToDragLineNoWithOnLine(linkMoveDrag.Parameter1) == 0)
                      {
                        arg.Name = "MeasureLeftPoint";
                        var vec = mea.Vector;
                        arg.Value = -Math.Point.Valvavan(vec, move);
                      }
                      else
                      {
                        arg.Name = "MeasureRightPoint";
                        var vec = mea.Vector;
                        arg.Value = Math.Point.Valvavan(vec, move);
                      }

                      mea.ModifyOnAxis(arg);
                    }
                  }
                  else
                  {
                    // Any other target is moved by move. A sleeve also brings its route entities
                    // when the IsSleeveExpand setting is on.
                    DbEntities linkDestEnts = new DbEntities();

                    if (entity is ISleeve)
                    {
                      var settingKey = "StaticSettings.Facility.IsSleeveExpand";
                      // The setting is read with false as the default, so without it a sleeve
                      // moves alone.
                      var result = Application.Parameters.GetBoolean(settingKey, false);
                      if (result == true)
                      {
                        linkDestEnts.Add(this.Database.Document.FindRouteEntitiesBySleeve(entity));
                        linkDestEnts.Add(entity);
                      }
                      else
                      {
                        linkDestEnts.Add(entity);
                      }
                    }
                    else
                    {
                      linkDestEnts.Add(entity);
                    }

                    // Container movers first collect their dependent entities into ents2 and a
                    // per-ID dictionary before any entity is moved. Those dependents then join the
                    // list and are moved in the second pass.
                    DbEntities ents2 = new DbEntities();

                    Dictionary<uint, DbEntities> dic_ENTS = new Dictionary<uint, DbEntities>();

                    MoveArg mvarg = new MoveArg();
                    mvarg.MoveVector = move;

                    // 先にコンテナ移動の対象図形を集める
                    foreach (DbEntity ent2 in linkDestEnts)
                    {
                      if (ent2 is IContainerMove)
                      {
                        var ent3 = ent2 as IContainerMove;
                        dic_ENTS[ent2.ID] = ent3.GetContainerMoveEntities(mvarg, viewport, ents2);
                      }
                    }

                    linkDestEnts.Add(ents2);
                    foreach (DbEntity ent2 in linkDestEnts)
                    {
                      if (ent2 is IContainerMove)
                      {
                        var ent3 = ent2 as IContainerMove;
                        ent3.ContainerMove(mvarg, dic_ENTS[ent2.ID]);
                      }
                      else if (ent2 is IMove)
                      {
                        var ent3 = ent2 as IMove;

                        // An entity that reports whether it may move along Vector, and says no, is
                        // unlinked instead, and the loop continues with the next entity.
                        if (ent2 is IMeasureMoveable moveableMeasure)
                        {
                          var direction = this.Vector;
                          if (!moveableMeasure.IsMoveable(this.CurrentViewport, direction))
                          {
                            // 移動できない場合はリンクを外す
                            this.DeleteLinkageItemWithNeighbor(linkMoveDrag);
                            continue;
                          }
                        }

                        // 移動
                        ent3.Move(mvarg);
                      }
                    }
                  }
                }
              }
            }

            // For 2D measures, the drag point on the moved side then snaps back to its link, and
            // the neighbour measure on that side is told to follow.
            if (dragLineNo == 0)
            {
              this.UpdateByLinkage("DragPoint1", null, null, new DbEntities());
              int moveDragNo = 1;
              this.ReviceNeighbor(moveDragNo);
            }
            else
            {
              this.UpdateByLinkage("DragPoint0", null, null, new DbEntities());
              int moveDragNo = 0;
              this.ReviceNeighbor(moveDragNo);
            }
          }
        }
      }
    }

    /// <summary>
    /// 測定値を変更する際に、リンクしているエンティティの位置を更新します。
    /// </summary>
    /// <param name="basePointName">相対基点</param>
    /// <param name="newLength">新しい寸法値</param>
    public void UpdateLinkedEntity(string basePointName, double newLength)
    {
      // The current viewport is passed on for the editability checks in the full overload.
      Viewport viewport = this.CurrentViewport;

      this.UpdateLinkedEntity(viewport, basePointName, newLength);
    }

    /// <summary>
    /// 隣接する寸法の引出端点を更新します
    /// </summary>
    /// <param name="moveDragNo">移動した側の番号</param>
    public void ReviceNeighbor(int moveDragNo)
    {
      // Finds the neighbour linked on the moved side. The neighbour's drag point on the side its
      // link names is set to this measure's moved drag point, then re-snapped through
      // UpdateByLinkage with a list that already holds this measure.
      LinkageItem linkNeighborMeasure = this.GetLinkageItem("NeighborMeasure" + moveDragNo);

      if (linkNeighborMeasure != null)
      {
        DbEntity neighborEntity = this.FindEntity(linkNeighborMeasure.ID);
        if (neighborEntity != null)
        {
          // Only exact Measure instances are adjusted, not derived types.
          if (neighborEntity.GetType() == typeof(Measure))
          {
            DbEntities baseEntities = new DbEntities();
            baseEntities.Add(this);
            var neighborMeasure = (Measure)neighborEntity;

            if (this.PointNameToDragLineNoWithOnLine(linkNeighborMeasure.Parameter1) == 0)
            {
              neighborMeasure.DragPoint0 = moveDragNo == 0 ? this.DragPoint0 : this.DragPoint1;
              neighborMeasure.UpdateByLinkage("DragPoint0", null, null, baseEntities);
            }
            else
            {
              neighborMeasure.DragPoint1 = moveDragNo == 0 ? this.DragPoint0 : this.DragPoint1;
              neighborMeasure.UpdateByLinkage("DragPoint1", null, null, baseEntities);
            }
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 測点名称からDragLineNoの数値を返します。
    /// </summary>
    /// <param name="pointName">点名称</param>
    /// <returns>0 or 1、取得できない場合は-1を返します。</returns>
    public int PointNameToDragLineNo(string pointName)
    {
      // Start-side names give 0, end-side names give 1, and anything else, including null or
      // empty, gives −1. Unlike PointNameToDragLineNoWithOnLine, names on the drag lines such as
      // OnLineLeft[t] are not recognised.
      if (string.IsNullOrEmpty(pointName))
      {
        GC.KeepAlive(this);
        return -1;
      }

      switch (pointName)
      {
        // 始点
        case "MeasurePoint0":
        case "MeasureLeftPoint":
        case "BasePoint":
        case "DragPoint0":
        case "OffsetPoint0":
        GC.KeepAlive(this);
        return 0;

        // 終点
        case "MeasurePoint1":
        case "MeasureRightPoint":
        case "DragPoint1":
        case "OffsetPoint1":
        GC.KeepAlive(this);
        return 1;

        default:
        // 該当なし
        return -1;
      }
    }

    /// <summary>
    /// 測点名称からDragLineNoの数値を返します。
    /// </summary>
    /// <param name="pointName">点名称</param>
    /// <returns>0 or 1、取得できない場合は-1を返します。</returns>
    public int PointNameToDragLineNoWithOnLine(string pointName)
    {
      // Uses the same mapping, plus points on the drag lines: names whose base part is OnLineLeft
      // give 0 and OnLineRight give 1.
      if (string.IsNullOrEmpty(pointName))
      {
        GC.KeepAlive(this);
        return -1;
      }

      switch (pointName)
      {
        // 始点
        case "MeasurePoint0":
        case "MeasureLeftPoint":
        case "BasePoint":
        case "DragPoint0":
        case "OffsetPoint0":
        GC.KeepAlive(this);
        return 0;

        // 終点
        case "MeasurePoint1":
        case "MeasureRightPoint":
        case "DragPoint1":
        case "OffsetPoint1":
        GC.KeepAlive(this);
        return 1;

        default:
        {
          // GetParameterName yields the name part, which GetParameter also compares against
          // OnLineLeft and OnLineRight.
          string sParameterName = StringConvert.GetParameterName(pointName);
          if (sParameterName == "OnLineLeft")
          {
            GC.KeepAlive(this);
            return 0;
          }

          if (sParameterName == "OnLineRight")
          {
            GC.KeepAlive(this);
            return 1;
          }

          // 該当なし
          return -1;
        }
      }
    }

    /// <summary>
    /// リンク先の座標に引出線を合わせます
    /// </summary>
    /// <param name="link">リンクアイテム</param>
    public void ExpandDragLine(LinkageItem link)
    {
      DbEntity entity;
      string parameter = null;

      // Reads the parameter named by the link's Parameter1 from the linked entity and writes it to
      // this measure's parameter named by the link's Name, for example DragPoint0. It goes through
      // SetParameter, so the drag point setter's projection and Backup apply. A missing entity or
      // unknown parameter leaves everything unchanged.
      entity = this.FindEntity(link.ID);
      if (entity != null)
      {
        if (entity.GetParameter(link.Parameter1, ref parameter))
        {
          this.SetParameter(link.Name, parameter);
        }
      }
    }

    /// <summary>
    /// リンク情報とリンク点を取得
    /// </summary>
    /// <remarks>引出線リンク情報は壊さないように注意</remarks>
    public void GetLinkagePoint(int dragLineNo, ref uint linkID, ref string parameterName, ref Math.Point point)
    {
      // The outputs are reset first, so an unlinked side reports ID 0 and an empty name while
      // still giving its own drag point. A side number other than 0 or 1 leaves the point Empty.
      linkID = 0;
      parameterName = string.Empty;
      point = Math.Point.Empty;

      var baseLink = this.GetDragPointLinkageItem(dragLineNo);
      if (dragLineNo == 0)
      {
        point = this.DragPoint0;
      }
      else if (dragLineNo == 1)
      {
        point = this.DragPoint1;
      }

      if (baseLink != null)
      {
        linkID = baseLink.ID;
        parameterName = baseLink.Parameter1;
      }
    }

    /// <summary>
    /// リンク点の更新: each drag point linked to an entity is put back on the linked point (after a
    /// rotation of the measure, say); an unlinked drag point stays where it is.
    /// </summary>
    public void UpdateLinkPoints()
    {
      Math.Point point = Math.Point.Empty;
      // GetLinkagePoint leaves point untouched on failure, so each side is assigned only when its
      // own lookup succeeds.
      if (this.GetLinkagePoint(0, ref point)) this.DragPoint0 = point;
      if (this.GetLinkagePoint(1, ref point)) this.DragPoint1 = point;
    }

    /// <summary>
    /// リンク情報とリンク点を取得
    /// </summary>
    /// <remarks>引出線リンク情報は壊さないように注意</remarks>
    public bool GetLinkagePoint(int dragLineNo, ref Math.Point point)
    {
      // Returns false and leaves point unchanged when the side has no link, the linked entity is
      // gone, or the entity has no such parameter. Otherwise the entity's parameter string is
      // parsed into point.
      var baseLink = this.GetDragPointLinkageItem(dragLineNo);
      if (baseLink == null)
      {
        return false;
      }

      string value = null;

      var baseEntity = this.FindEntity(baseLink.ID);
      if (baseEntity == null)
      {
        return false;
      }

      if (baseEntity.GetParameter(baseLink.Parameter1, ref value))
      {
        point = Math.Point.Parse(value);
        GC.KeepAlive(this);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Snaps the drag point named linkageName (DragPoint0/DragPoint1) back onto the entity it is
    /// linked to. updatedEntities holds the measures already updated in this round: one of them is
    /// not updated again, and this measure is added to it.
    /// </summary>
    public void UpdateByLinkage(string linkageName, DbEntity senderEntity, string parameter, DbEntities updatedEntities)
    {
      if (updatedEntities != null && updatedEntities.Contains(this))
      {
        return;
      }
      LinkageItem link = base.GetLinkageItem(linkageName);
      if (link != null)
      {
        this.ExpandDragLine(link);
      }
      if (updatedEntities != null)
      {
        updatedEntities.Add(this);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 始線・終線のリンク情報を取得
    /// </summary>
    public LinkageItem GetDragPointLinkageItem(int dragLineNo)
    {
      // Only 0 and 1 are valid sides; any other number yields null.
      if (dragLineNo == 0)
      {
        return base.GetLinkageItem("DragPoint0");
      }
      else if (dragLineNo == 1)
      {
        return base.GetLinkageItem("DragPoint1");
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// 2点の寸法か否かを判定
    /// </summary>
    /// <param name="isModifyPointOfMeasure">測点ドラッグ時の判定の場合はtrue</param>
    /// <returns>2点の寸法ではない場合にfalse</returns>
    private bool IsTwoPointMeasure(bool isModifyPointOfMeasure)
    {
      // A side disqualifies the measure when its drag line has a non-zero length and is shown. For
      // example, DragLengthS 300 with HideDrag0 false returns false, while the same length with
      // HideDrag0 true passes.
      if (!ValleLia.Math.Calc.IsNearZero(this.DragLengthS) && !this.HideDrag0)
      {
        // 引出線が始点側にある時はfalse
        return false;
      }

      if (!Math.Calc.IsNearZero(this.DragLengthE) && !this.HideDrag1)
      {
        // 引出線が終点側にある時はfalse
        return false;
      }

      uint id0 = this.NeighborId0;
      uint id1 = this.NeighborId1;

      if (id0 != 0)
      {
        var neighbor = this.FindEntity(id0) as Measure;
        // Neighbours that are sum measures are not tested. Every other neighbour must pass
        // IsNeighborTwoPointMeasure on the side that links back here.
        if (neighbor != null && !neighbor.IsSumMeasure())
        {
          if (!this.IsNeighborTwoPointMeasure(neighbor, isModifyPointOfMeasure))
          {
            return false;
          }
        }
      }

      if (id1 != 0)
      {
        var neighbor = this.FindEntity(id1) as Measure;
        if (neighbor != null && !neighbor.IsSumMeasure())
        {
          if (!this.IsNeighborTwoPointMeasure(neighbor, isModifyPointOfMeasure))
          {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// 2点の寸法か否かを判定
    /// </summary>
    /// <returns>2点の寸法ではない場合にfalse</returns>
    public bool IsTwoPointMeasure()
    {
      return this.IsTwoPointMeasure(false);
    }

    /// <summary>
    /// 尺度を変換せずに標準尺度を0にします
    /// </summary>
    public void SetScaleModePaperNoRevise()
    {
      // Unlike the StandardScale setter, this keeps the text, arrow and spacing sizes at their
      // values.
      this.Backup();
      this.primitive.StandardScale = 0;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 同じビューポート、向きベクトルの寸法に隣接情報をリンクさせます。
    /// </summary>
    public void UpdateMeasureLinkageItems()
    {
      // 3D measures never join neighbour chains, matching AddLink_NeighborMeasure0/1, which refuse
      // them.
      if (this.Is3DType)
      {
        return;
      }

      // All neighbour links along the chain are refreshed first, so the walk below reads current
      // IDs.
      this.UpdateAllNeighborLink();

      uint id0 = this.NeighborId0;
      uint id1 = this.NeighborId1;

      if (id0 == 0 && id1 == 0)
      {
        return;
      }

      // checkedMeasures is the whole connected group before the rebuild. Members left outside the
      // rebuilt chain get position-based neighbour links from it at the end.
      List<Measure> checkedMeasures = this.GetAllNeighborLinkMeasure();
      Measure measure, checkMeasure;
      Measure pivotMeasure;
      Measure sumMeasure = null;
      // measureLinkageItems gathers the chain's drag points: first this measure's start, then the
      // start side, where each neighbour merges its near point into the last item and appends its
      // far point, then this measure's end and the end side likewise. n measures thus give n+1
      // items, which are sorted along Vector afterwards.
      MeasureLinkageItems measureLinkageItems = new MeasureLinkageItems();
      List<Measure> linkMeasures = new List<Measure>();
      uint linkId = 0;
      string parameterName = null;
      Math.Point point = default(Math.Point);

      linkMeasures.Add(this);

      this.GetLinkagePoint(0, ref linkId, ref parameterName, ref point);
      measureLinkageItems.Add(linkId, parameterName, point, this.IsMeasure(linkId), this.HideDrag0, this.FixDragLengthS);

      // An ID already visited ends the walk, so a circular chain cannot loop forever.
      List<uint> margeIds = new List<uint>();
      margeIds.Add(this.ID);

      measure = this;
      // before is the ID the walk came from. Comparing it with the next measure's NeighborId0
      // tells which of that measure's slots leads onward.
      uint before = this.ID;
      if (id0 != 0)
      {
        while (true)
        {
          if (margeIds.Contains(id0))
          {
            break;
          }

          margeIds.Add(id0);

          checkMeasure = measure;

          measure = this.FindEntity(id0) as Measure;
          if (measure == null)
          {
            break;
          }

          // 途中で向きが反転している場合は、次のIDを逆側から取得
          bool isReverse = false;
          // When the measure the walk came from is not the next measure's NeighborId0, the walk
          // continues through NeighborId0. Otherwise the next measure faces the other way, so the
          // walk continues through NeighborId1 with isReverse set.
          if (before != measure.NeighborId0)
          {
            before = id0;
            id0 = measure.NeighborId0;
          }
          else
          {
            before = id0;
            id0 = measure.NeighborId1;
            isReverse = true;
          }

          // A measure that is not a neighbour of the previous one ends the walk. If it has no
          // neighbour links at all, it is kept as the sum measure.
          if (!checkMeasure.IsNeighbor(measure))
          {
            // 隣接リンクを持たない寸法は合計寸法とする
            if (measure.NeighborId0 == 0 && measure.NeighborId1 == 0)
            {
              sumMeasure = measure;
            }

            break;
          }

          if (!this.Vector.IsParallel(measure.Vector))
          {
            break;
          }

          // Being parallel is not enough. The BasePoint difference must have no component along
          // YVector, so the measure lies on the same dimension line.
          if (!Calc.IsNearZero((this.BasePoint - measure.BasePoint).ComponentsOfVector(this.YVector)))
          {
            break;
          }

          // Start-side measures are inserted at the front; the list is sorted properly later.
          linkMeasures.Insert(0, measure);

          // end is the most recently gathered point, which the next measure's near drag point is
          // expected to match.
          Math.Point end = measureLinkageItems[measureLinkageItems.Count - 1].Point;

          // 始点側から取得するか
          bool startFirst;
          // startFirst means DragPoint0 is the near end (merged) and DragPoint1 the far end
          // (appended). A zero-length measure falls back to the reverse flag. Otherwise the
          // decision depends on which drag point alone matches end; in the reversed case
          // DragPoint0 is near unless only DragPoint1 matches.
          if (measure.DragPoint0.IsNear(measure.DragPoint1))
          {
            startFirst = isReverse;
          }
          else if (!isReverse)
          {
            startFirst = end.IsNear(measure.DragPoint0) && !end.IsNear(measure.DragPoint1);
          }
          else
          {
            startFirst = !(end.IsNear(measure.DragPoint1) && !end.IsNear(measure.DragPoint0));
          }

          if (startFirst)
          {
            measure.GetLinkagePoint(0, ref linkId, ref parameterName, ref point);
            measureLinkageItems.MargeLast(linkId, parameterName, point, this.IsMeasure(linkId), measure.HideDrag0, measure.FixDragLengthS);
            measure.GetLinkagePoint(1, ref linkId, ref parameterName, ref point);
            measureLinkageItems.Add(linkId, parameterName, point, this.IsMeasure(linkId), measure.HideDrag1, measure.FixDragLengthE);
          }
          else
          {
            measure.GetLinkagePoint(1, ref linkId, ref parameterName, ref point);
            measureLinkageItems.MargeLast(linkId, parameterName, point, this.IsMeasure(linkId), measure.HideDrag1, measure.FixDragLengthE);
            measure.GetLinkagePoint(0, ref linkId, ref parameterName, ref point);
            measureLinkageItems.Add(linkId, parameterName, point, this.IsMeasure(linkId), measure.HideDrag0, measure.FixDragLengthS);
          }

          if (id0 == 0)
          {
            break;
          }
        }
      }

      this.GetLinkagePoint(1, ref linkId, ref parameterName, ref point);
      // This measure's end is appended after the start-side points, and the end-side walk then
      // merges into it.
      measureLinkageItems.Add(linkId, parameterName, point, this.IsMeasure(linkId), this.HideDrag1, this.FixDragLengthE);

      pivotMeasure = this;
      before = this.ID;
      if (id1 != 0)
      {
        while (true)
        {
          if (margeIds.Contains(id1))
          {
            break;
          }

          margeIds.Add(id1);

          checkMeasure = pivotMeasure;

          pivotMeasure = this.FindEntity(id1) as Measure;
          if (pivotMeasure == null)
          {
            break;
          }

          // 途中で向きが反転している場合は、次のIDを逆側から取得
          bool isReverse = false;
          if (before != pivotMeasure.NeighborId1)
          {
            before = id1;
            id1 = pivotMeasure.NeighborId1;
          }
          else
          {
            before = id1;
            id1 = pivotMeasure.NeighborId0;
            isReverse = true;
          }

          if (!checkMeasure.IsNeighbor(pivotMeasure))
          {
            // 隣接リンクを持たない寸法は合計寸法とする
            if (pivotMeasure.NeighborId0 == 0 && pivotMeasure.NeighborId1 == 0)
            {
              sumMeasure = pivotMeasure;
            }

            break;
          }

          if (!this.Vector.IsParallel(pivotMeasure.Vector))
          {
            break;
          }

          if (!Calc.IsNearZero((this.BasePoint - pivotMeasure.BasePoint).ComponentsOfVector(this.YVector)))
          {
            break;
          }

          linkMeasures.Add(pivotMeasure);

          Math.Point end = measureLinkageItems[measureLinkageItems.Count - 1].Point;

          // 終点側から取得するか
          bool endFirst;
          // Mirrors the start side with DragPoint0 and DragPoint1 swapped. A reversed measure on
          // this side always takes DragPoint1 as its near end.
          if (pivotMeasure.DragPoint0.IsNear(pivotMeasure.DragPoint1))
          {
            endFirst = isReverse;
          }
          else if (!isReverse)
          {
            endFirst = end.IsNear(pivotMeasure.DragPoint1) && !end.IsNear(pivotMeasure.DragPoint0);
          }
          else
          {
            endFirst = true;
          }

          if (endFirst)
          {
            pivotMeasure.GetLinkagePoint(1, ref linkId, ref parameterName, ref point);
            measureLinkageItems.MargeLast(linkId, parameterName, point, this.IsMeasure(linkId), pivotMeasure.HideDrag1, pivotMeasure.FixDragLengthE);
            pivotMeasure.GetLinkagePoint(0, ref linkId, ref parameterName, ref point);
            measureLinkageItems.Add(linkId, parameterName, point, this.IsMeasure(linkId), pivotMeasure.HideDrag0, pivotMeasure.FixDragLengthS);
          }
          else
          {
            pivotMeasure.GetLinkagePoint(0, ref linkId, ref parameterName, ref point);
            measureLinkageItems.MargeLast(linkId, parameterName, point, this.IsMeasure(linkId), pivotMeasure.HideDrag0, pivotMeasure.FixDragLengthS);
            pivotMeasure.GetLinkagePoint(1, ref linkId, ref parameterName, ref point);
            measureLinkageItems.Add(linkId, parameterName, point, this.IsMeasure(linkId), pivotMeasure.HideDrag1, pivotMeasure.FixDragLengthE);
          }

          if (id1 == 0)
          {
            break;
          }
        }
      }

      // Items are sorted by position along Vector, so items no and no+1 bound the no-th measure.
      measureLinkageItems.Sort(this.Vector);

      if (sumMeasure == null)
      {
        // If the walk found no sum measure, one that links both open ends of the chain is searched
        // for.
        sumMeasure = this.GetSumMeasure(linkMeasures);
      }

      // linkMeasures is sorted by Center along the same Vector, which aligns index no with items
      // no and no+1.
      linkMeasures.Sort(new MeasureComparer(this.Vector));

      // Every neighbour link in the chain is removed on both ends before the links are rebuilt in
      // sorted order.
      for (int i = 0; i < linkMeasures.Count; i++)
      {
        linkMeasures[i].RemoveNeiborLink(0);
        linkMeasures[i].DeleteLinkageItem("NeighborMeasure0");

        linkMeasures[i].RemoveNeiborLink(1);
        linkMeasures[i].DeleteLinkageItem("NeighborMeasure1");
      }

      // 2つ以上あれば隣接情報の更新をかける
      if (linkMeasures.Count < 2)
      {
        // 1つでも隣接情報はクリアが必要
        if (linkMeasures.Count > 0)
        {
          // A lone measure has no chain to rebuild, but its group still gets position-based links,
          // without the sum measure.
          if (sumMeasure != null && checkedMeasures.Contains(sumMeasure))
          {
            checkedMeasures.Remove(sumMeasure);
          }

          this.SetNeigborLinkByPos(checkedMeasures);
        }

        return;
      }

      int no;

      // Each measure takes item no as its start and item no+1 as its end. Locks are released while
      // the points are assigned and then restored from the items; releasing a lock also re-snaps
      // that side to its link through the FixDragLength setters.
      for (no = 0; no < linkMeasures.Count; no++)
      {
        // 引出長の固定を解除
        linkMeasures[no].FixDragLengthS = false;
        linkMeasures[no].FixDragLengthE = false;

        linkMeasures[no].DragPoint0 = measureLinkageItems[no].Point;
        linkMeasures[no].DragPoint1 = measureLinkageItems[no + 1].Point;

        // 引出長の固定を戻す
        linkMeasures[no].FixDragLengthS = measureLinkageItems[no].FixDragLength;
        linkMeasures[no].FixDragLengthE = measureLinkageItems[no + 1].FixDragLength;

        string dragPointStr = "DragPoint0";
        // A link to an outside entity (a non-zero ID other than the measure itself) is added only
        // if it is missing or different. Otherwise the drag link is removed.
        if (measureLinkageItems[no].ID != 0 && measureLinkageItems[no].ID != linkMeasures[no].ID)
        {
          LinkageItem dragPoint = linkMeasures[no].GetLinkageItem(dragPointStr);

          if (dragPoint == null || dragPoint.ID != measureLinkageItems[no].ID || dragPoint.Parameter1 != measureLinkageItems[no].ParameterName)
          {
            linkMeasures[no].AddLinkItem(dragPointStr, this.FindEntity(measureLinkageItems[no].ID), measureLinkageItems[no].ParameterName);
          }
        }
        else
        {
          linkMeasures[no].DeleteLinkageItem(dragPointStr);
        }

        string dragPoint1Str = "DragPoint1";
        if (measureLinkageItems[no + 1].ID != 0 && measureLinkageItems[no + 1].ID != linkMeasures[no].ID)
        {
          LinkageItem dragPoint = linkMeasures[no].GetLinkageItem(dragPoint1Str);

          if (dragPoint == null || dragPoint.ID != measureLinkageItems[no + 1].ID || dragPoint.Parameter1 != measureLinkageItems[no + 1].ParameterName)
          {
            linkMeasures[no].AddLinkItem(dragPoint1Str, this.FindEntity(measureLinkageItems[no + 1].ID), measureLinkageItems[no + 1].ParameterName);
          }
        }
        else
        {
          linkMeasures[no].DeleteLinkageItem(dragPoint1Str);
        }

        // Each end drag line is hidden and each start keeps its item's flag, so at a shared point
        // only the next measure's start line can show. The last measure's end then takes its own
        // item's flag.
        linkMeasures[no].HideDrag0 = measureLinkageItems[no].HideDrag;
        linkMeasures[no].HideDrag1 = true;

        if (no != 0)
        {
          // no + 1 - 2 is the previous measure. NeighborMeasure0 links to that measure's
          // MeasurePoint1, and NeighborMeasure1 links to the next measure's MeasurePoint0.
          linkMeasures[no].AddLink_NeighborMeasure0(linkMeasures[no + 1 - 2], "MeasurePoint1");
        }

        if (no < linkMeasures.Count - 1)
        {
          linkMeasures[no].AddLink_NeighborMeasure1(linkMeasures[no + 1], "MeasurePoint0");
        }
        else
        {
          linkMeasures[no].HideDrag1 = measureLinkageItems[no + 1].HideDrag;
        }
      }

      if (sumMeasure != null)
      {
        string parameterName2;
        parameterName2 = "MeasurePoint0";
        // The sum measure's drag ends link to the first measure's MeasurePoint0 and the last
        // measure's MeasurePoint1, and snap there. Once a snap succeeds, that end measure gets a
        // neighbour link back to the sum measure.
        sumMeasure.AddLinkItem("DragPoint0", linkMeasures[0], parameterName2);
        if (sumMeasure.GetLinkagePoint(0, ref point))
        {
          sumMeasure.DragPoint0 = point;
          string parameterName3;
          parameterName3 = "MeasurePoint0";
          linkMeasures[0].AddLink_NeighborMeasure0(sumMeasure, parameterName3);
        }

        string parameterName1;
        parameterName1 = "MeasurePoint1";
        int linkMeasureIndex = linkMeasures.Count - 1;
        string linkageName;
        linkageName = "DragPoint1";
        sumMeasure.AddLinkItem(linkageName, linkMeasures[linkMeasureIndex], parameterName1);
        if (sumMeasure.GetLinkagePoint(1, ref point))
        {
          sumMeasure.DragPoint1 = point;
          string parameterName4;
          parameterName4 = "MeasurePoint1";
          linkMeasures[linkMeasures.Count - 1].AddLink_NeighborMeasure1(sumMeasure, parameterName4);
        }

        // The sum measure is taken out of checkedMeasures, so SetNeigborLinkByPos gives it no
        // neighbour links.
        if (checkedMeasures.Contains(sumMeasure))
        {
          checkedMeasures.Remove(sumMeasure);
        }
      }

      // Group members left out of the chain get neighbour links where their measure points line
      // up.
      this.SetNeigborLinkByPos(checkedMeasures);

      // Measures that link to chain members are re-pointed to whichever member now sits at their
      // drag point, and then every member recomputes its W×H values.
      this.UpdateLinkedMeasureLinkage(linkMeasures, sumMeasure);

      foreach (Measure mea in linkMeasures)
      {
        mea.UpdateWHInformation();
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 指定の寸法が隣接しているかを判定
    /// </summary>
    public bool IsNeighbor(Measure measure)
    {
      // A neighbour must be a different measure in the same viewport and layer, parallel and on
      // the same line (the Center difference has no YVector component). Any of three link patterns
      // then counts: mutual neighbour links, the other's drag link to a named point of this
      // measure, or this measure's drag link to the other.
      if (measure != null && this.ID != measure.ID)
      {
        if (this.ViewportName != measure.ViewportName)
        {
          GC.KeepAlive(this);
          return false;
        }

        if (this.LayerID != measure.LayerID)
        {
          GC.KeepAlive(this);
          return false;
        }

        Math.Point measureVector = measure.Vector;
        Math.Point vector = this.Vector;
        if (!vector.IsParallel(measureVector))
        {
          GC.KeepAlive(this);
          return false;
        }

        Math.Point yVector = this.YVector;
        Math.Point measureCenter = measure.Center;
        Math.Point f_MesureCenter = this.Center - measureCenter;
        if (!Calc.IsNearZero(f_MesureCenter.ComponentsOfVector(yVector)))
        {
          GC.KeepAlive(this);
          return false;
        }

        // 互いに隣接リンクしている場合
        uint id0 = this.NeighborId0;
        uint id1 = this.NeighborId1;
        if (id0 == measure.ID || id1 == measure.ID)
        {
          uint measureId0 = measure.NeighborId0;
          uint measureId1 = measure.NeighborId1;
          if (measureId0 == this.ID || measureId1 == this.ID)
          {
            return true;
          }
        }

        // 相手の引出線がこの寸法にリンクしている場合
        LinkageItem destStart = measure.GetLinkageItem("DragPoint0");
        LinkageItem destEnd = measure.GetLinkageItem("DragPoint1");

        if ((destStart != null && destStart.ID == this.ID && this.PointNameToDragLineNoWithOnLine(destStart.Parameter1) != -1)
        || (destEnd != null && destEnd.ID == this.ID && this.PointNameToDragLineNoWithOnLine(destEnd.Parameter1) != -1))
        {
          return true;
        }

        // この寸法の引出線が相手にリンクしている場合
        LinkageItem srcStart = this.GetLinkageItem("DragPoint0");
        LinkageItem srcEnd = this.GetLinkageItem("DragPoint1");

        // Here this measure's own drag link must name a point of the other measure. The name
        // mapping used is identical for every Measure, so calling it on this measure gives the
        // same result.
        if ((srcStart != null && srcStart.ID == measure.ID && this.PointNameToDragLineNoWithOnLine(srcStart.Parameter1) != -1)
        || (srcEnd != null && srcEnd.ID == measure.ID && this.PointNameToDragLineNoWithOnLine(srcEnd.Parameter1) != -1))
        {
          return true;
        }

        return false;
      }

      GC.KeepAlive(this);
      return false;
    }

    /// <summary>
    /// 寸法が全て隣接でつながっていればtrue
    /// </summary>
    public static bool IsAllNeighbors(IEnumerable<Measure> measures)
    {
      // Duplicates by EntityKey are dropped, then every pair is tested with IsNeighbor to build an
      // adjacency map. The set passes when each measure has a neighbour and fewer than three have
      // exactly one. For example, a chain A–B–C has two ends and passes, a single measure fails,
      // and an empty input passes.
      EntityKeySet checkedEnts = new EntityKeySet();
      List<Measure> targetMeasures = new List<Measure>();

      foreach (Measure mea in measures)
      {
        EntityKey eKey = mea.EntityKey;

        if (!checkedEnts.Contains(eKey))
        {
          targetMeasures.Add(mea);

          EntityKey eKey_1 = mea.EntityKey;
          checkedEnts.Add(eKey_1);
        }
      }

      // 寸法ごとの隣接寸法
      EntityKeyDictionary<EntityKeySet> linkedMeasureDic = new EntityKeyDictionary<EntityKeySet>();

      int i;
      for (i = 0; i < targetMeasures.Count - 1; i++)
      {
        Measure srcMea = targetMeasures[i];

        int j;
        for (j = i + 1; j < targetMeasures.Count; j++)
        {
          Measure destMea = targetMeasures[j];

          if (srcMea.IsNeighbor(destMea))
          {
            // 互いに隣接として登録
            EntityKey eKeySk = srcMea.EntityKey;
            EntityKey eKeyDk = destMea.EntityKey;

            if (!linkedMeasureDic.ContainsKey(eKeySk))
            {
              linkedMeasureDic[eKeySk] = new EntityKeySet();
            }

            linkedMeasureDic[eKeySk].Add(eKeyDk);

            if (!linkedMeasureDic.ContainsKey(eKeyDk))
            {
              linkedMeasureDic[eKeyDk] = new EntityKeySet();
            }

            linkedMeasureDic[eKeyDk].Add(eKeySk);
          }
        }
      }

      // 隣接のない寸法があるか、端となる寸法が3つ以上あればfalse
      int endCount = 0;
      foreach (Measure measure in targetMeasures)
      {
        EntityKey eKey_0 = measure.EntityKey;

        if (!linkedMeasureDic.ContainsKey(eKey_0))
        {
          return false;
        }

        EntityKey eKey_1 = measure.EntityKey;
        if (linkedMeasureDic[eKey_1].Count == 1)
        {
          endCount++;
        }
      }

      return endCount < 3;
    }

    /// <summary>
    /// リンク情報のName(キーのこと)を入れ替える
    /// </summary>
    public void SwapNeighborLinkage()
    {
      // Both items are read before either is changed, so each side gets the other's old target. A
      // missing side becomes a deleted link on the opposite side.
      LinkageItem baseNeighborMeasure = base.GetLinkageItem("NeighborMeasure0");
      LinkageItem moveNeighborMeasure = base.GetLinkageItem("NeighborMeasure1");
      string parameterName;

      if (baseNeighborMeasure != null)
      {
        parameterName = baseNeighborMeasure.Parameter1;
        this.AddLink_NeighborMeasure1(this.FindEntity(baseNeighborMeasure.ID), parameterName);
      }
      else
      {
        this.DeleteLinkageItem("NeighborMeasure1");
      }

      if (moveNeighborMeasure != null)
      {
        parameterName = moveNeighborMeasure.Parameter1;
        this.AddLink_NeighborMeasure0(this.FindEntity(moveNeighborMeasure.ID), parameterName);
      }
      else
      {
        this.DeleteLinkageItem("NeighborMeasure0");
      }
    }

    /// <summary>
    /// 寸法に隣接情報を追加します
    /// </summary>
    /// <param name="moveDragNo">この寸法の始点・終点のどちらか</param>
    /// <param name="id">寸法等のID</param>
    /// <param name="pointName">寸法等の点名称</param>
    /// <returns>処理完了ならtrue、失敗ならfalseを返します。</returns>
    private bool UpdateNeighborLink(int moveDragNo, uint id, string pointName)
    {
      // Joins side moveDragNo of this measure and the point pointName of measure id as mutual
      // neighbours, returning true only when new links were written. A non-measure target is
      // handed to UpdateNeighborLink_LinkedEntity, and the result is still false.
      if (id != 0 && !string.IsNullOrEmpty(pointName))
      {
        if (this.Is3DType)
        {
          return false;
        }

        var entity = this.FindEntity(id);
        if (entity == null)
        {
          return false;
        }
        else if (entity.GetType() != typeof(Measure))
        {
          this.UpdateNeighborLink_LinkedEntity(moveDragNo, entity, pointName);
          return false;
        }

        Measure measure = (Measure)entity;

        Math.Point normal = this.Normal;
        // Both the normals and the measuring directions must be parallel.
        if (measure.Normal.IsParallel(normal))
        {
          Math.Point vector = this.Vector;

          if (measure.Vector.IsParallel(vector))
          {
            int dragNo = measure.PointNameToDragLineNoWithOnLine(pointName);

            LinkageItem baseLink = this.GetLinkageItem("NeighborMeasure" + moveDragNo);
            LinkageItem moveLink = measure.GetLinkageItem("NeighborMeasure" + dragNo);

            // If this side already has a neighbour that links back, or the target's side has a
            // neighbour linking back to the target, existing pairs are kept and nothing is
            // written. A neighbour ID that no longer resolves also stops the call.
            if (baseLink != null)
            {
              Measure baseMeasure = this.FindEntity(baseLink.ID) as Measure;
              if (baseMeasure == null || baseMeasure.NeighborId0 == this.ID || baseMeasure.NeighborId1 == this.ID)
              {
                return false;
              }
            }

            if (moveLink != null)
            {
              Measure moveMeasure = this.FindEntity(moveLink.ID) as Measure;

              if (moveMeasure == null || moveMeasure.NeighborId0 == measure.ID || moveMeasure.NeighborId1 == measure.ID)
              {
                GC.KeepAlive(this);
                return false;
              }
            }

            Math.Point basePoint = default(Math.Point);
            Math.Point movePoint = default(Math.Point);

            if (moveDragNo == 0)
            {
              basePoint = this.MeasurePoint0;
            }
            else
            {
              basePoint = this.MeasurePoint1;
            }

            if (dragNo == 0)
            {
              movePoint = measure.MeasurePoint0;
            }
            else
            {
              movePoint = measure.MeasurePoint1;
            }

            // The two measure points must coincide, for example this start and the other's end
            // both at (1000,0,0).
            if (Calc.IsNearZero(basePoint.Distance(movePoint)))
            {
              if (moveDragNo == 0)
              {
                this.AddLink_NeighborMeasure0(measure, pointName);
              }
              else
              {
                this.AddLink_NeighborMeasure1(measure, pointName);
              }

              // The back link names this measure's MeasurePoint0 or MeasurePoint1 according to
              // moveDragNo. This side's drag line gets the opposite visibility of the other's
              // linked side, so exactly one of the two coincident drag lines stays shown.
              bool hideDrag;
              if (dragNo == 0)
              {
                string parameterName;
                if (moveDragNo != 0)
                {
                  parameterName = "MeasurePoint1";
                }
                else
                {
                  parameterName = "MeasurePoint0";
                }

                measure.AddLink_NeighborMeasure0(this, parameterName);

                hideDrag = !measure.HideDrag0;
              }
              else
              {
                string parameterName;
                if (moveDragNo != 0)
                {
                  parameterName = "MeasurePoint1";
                }
                else
                {
                  parameterName = "MeasurePoint0";
                }

                measure.AddLink_NeighborMeasure1(this, parameterName);

                hideDrag = dragNo == 1 && !measure.HideDrag1;
              }

              if (hideDrag)
              {
                if (moveDragNo == 0)
                {
                  this.HideDrag0 = true;
                }
                else
                {
                  this.HideDrag1 = true;
                }
              }
              else
              {
                if (moveDragNo == 0)
                {
                  this.HideDrag0 = false;
                }
                else
                {
                  this.HideDrag1 = false;
                }
              }

              return true;
            }

            return false;
          }
        }

        GC.KeepAlive(this);
        return false;
      }

      return false;
    }

    /// <summary>
    /// 寸法に隣接情報を追加します
    /// </summary>
    /// <param name="noLinkCheck">リンク先の図形についての更新を行わない場合true</param>
    public void UpdateNeighborLink(bool noLinkCheck)
    {
      // Handles measures that link a drag point to this measure, pass IsNeighbor and are not yet
      // recorded as neighbours. Each gets mutual neighbour links, a drag link to this measure's
      // drag point on the matching side, and adjusted hide flags.
      if (this.Is3DType)
      {
        return;
      }

      uint baseRotateOtherMeasureId0 = this.NeighborId0;
      uint moveRotateOtherMeasureId1 = this.NeighborId1;

      LinkageItem linkBaseDrag = this.GetDragPointLinkageItem(0);
      LinkageItem linkMoveDrag = this.GetLinkageItem("DragPoint1");

      List<uint> ids = this.GetLinkedList();
      if (ids != null && ids.Count > 0)
      {
        // この寸法にリンクしている寸法の隣接情報を設定
        foreach (uint id in ids)
        {
          if (baseRotateOtherMeasureId0 != id && moveRotateOtherMeasureId1 != id)
          {
            Measure mea = this.FindEntity(id) as Measure;

            if (mea != null && this.IsNeighbor(mea))
            {
              LinkageItem measureBaseStart = mea.GetLinkageItem("DragPoint0");
              LinkageItem measureBaseEnd = mea.GetLinkageItem("DragPoint1");

              // When the other's DragPoint0 is on this measure, it is re-linked to this measure's
              // drag point on that side, and its start line takes the opposite visibility of that
              // side.
              if (measureBaseStart != null && measureBaseStart.ID == this.ID)
              {
                int dragNo = this.PointNameToDragLineNoWithOnLine(measureBaseStart.Parameter1);

                if (dragNo != -1)
                {
                  if (dragNo == 0)
                  {
                    mea.AddLink_DragPoint0(this, "DragPoint0");
                    this.AddLink_NeighborMeasure0(mea, measureBaseStart.Parameter1);
                    mea.HideDrag0 = !this.HideDrag0;
                  }
                  else
                  {
                    mea.AddLink_DragPoint0(this, "DragPoint1");
                    this.AddLink_NeighborMeasure1(mea, measureBaseStart.Parameter1);
                    mea.HideDrag0 = !this.HideDrag1;
                  }

                  mea.AddLink_NeighborMeasure0(this, measureBaseStart.Parameter1);
                }
              }
              else if (measureBaseEnd != null && measureBaseEnd.ID == this.ID)
              {
                // When the other's DragPoint1 is on this measure, it is re-linked likewise. Here
                // it is this measure's side that takes the opposite visibility of the other's end
                // line.
                int dragNo = this.PointNameToDragLineNoWithOnLine(measureBaseEnd.Parameter1);

                if (dragNo != -1)
                {
                  if (dragNo == 0)
                  {
                    mea.AddLink_DragPoint1(this, "DragPoint0");
                    this.AddLink_NeighborMeasure0(mea, measureBaseEnd.Parameter1);
                    this.HideDrag0 = !mea.HideDrag1;
                  }
                  else
                  {
                    mea.AddLink_DragPoint1(this, "DragPoint1");
                    this.AddLink_NeighborMeasure1(mea, measureBaseEnd.Parameter1);
                    this.HideDrag1 = !mea.HideDrag1;
                  }

                  mea.AddLink_NeighborMeasure1(this, measureBaseEnd.Parameter1);
                }
              }
            }
          }
        }
      }

      // リンク先の図形についても更新
      if (!noLinkCheck)
      {
        // Unless noLinkCheck is set, the entities at this measure's own drag links are handled
        // too. Linked measures run with noLinkCheck true, so the recursion stops one level deep,
        // and then measures sharing the same linked point are searched through
        // UpdateNeighborLink_LinkedEntity.
        if (linkBaseDrag != null)
        {
          Measure linkBaseMeasure = this.FindEntity(linkBaseDrag.ID) as Measure;
          if (linkBaseMeasure != null)
          {
            linkBaseMeasure.UpdateNeighborLink(true);
            this.UpdateNeighborLink_LinkedEntity(0, linkBaseMeasure, linkBaseDrag.Parameter1);
          }
          else
          {
            var lkItem = linkBaseDrag.Parameter1;
            this.UpdateNeighborLink_LinkedEntity(0, this.FindEntity(linkBaseDrag.ID), lkItem);
          }
        }

        if (linkMoveDrag != null)
        {
          Measure linkMoveMeasure = this.FindEntity(linkMoveDrag.ID) as Measure;
          if (linkMoveMeasure != null)
          {
            linkMoveMeasure.UpdateNeighborLink(true);
            this.UpdateNeighborLink_LinkedEntity(1, linkMoveMeasure, linkMoveDrag.Parameter1);
          }
          else
          {
            var lkItem = linkMoveDrag.Parameter1;
            this.UpdateNeighborLink_LinkedEntity(1, this.FindEntity(linkMoveDrag.ID), lkItem);
          }
        }
      }
    }

    /// <summary>
    /// 寸法に隣接情報を追加します（リンク先の図形についても更新します）
    /// </summary>
    public void UpdateNeighborLink()
    {
      this.UpdateNeighborLink(false);
    }

    /// <summary>
    /// 指定IDの図形が寸法ならtrue
    /// </summary>
    public bool IsMeasure(uint id)
    {
      // The as-cast gives null for entities that are not measures, so those give false.
      return this.FindEntity(id) as Measure != null;
    }

    /// <summary>
    /// 合計寸法ならtrue
    /// </summary>
    public bool IsSumMeasure()
    {
      // A sum measure has exactly two linkage items and no neighbour links. Both items point to
      // measures parallel to it at named points, and each of those measures' neighbour slot on the
      // linked side is empty or points back here.
      List<LinkageItem> items = this.GetLinkageItems();
      if (items.Count != 2)
      {
        GC.KeepAlive(this);
        return false;
      }

      // 隣接リンクを持つ場合は合計寸法ではない
      if (this.NeighborId0 != 0 || this.NeighborId1 != 0)
      {
        return false;
      }

      // 両端のリンク先が寸法かどうか
      Measure measure1 = this.FindEntity(items[0].ID) as Measure;
      Measure measure2 = this.FindEntity(items[1].ID) as Measure;

      if (measure1 != null && measure2 != null)
      {
        Math.Point measureVector1 = measure1.Vector;
        Math.Point vector = this.Vector;

        if (vector.IsParallel(measureVector1))
        {
          Math.Point measureVector2 = measure2.Vector;
          Math.Point vector2 = this.Vector;

          if (vector2.IsParallel(measureVector2))
          {
            int i = this.PointNameToDragLineNoWithOnLine(items[0].Parameter1);
            int j = this.PointNameToDragLineNoWithOnLine(items[1].Parameter1);

            if (i != -1 && j != -1)
            {
              // 始点
              if (i == 0)
              {
                if (measure1.NeighborId0 != 0)
                {
                  if (measure1.NeighborId0 != this.ID)
                  {
                    return false;
                  }
                }
              }
              else if (i == 1)
              {
                if (measure1.NeighborId1 != 0)
                {
                  if (measure1.NeighborId1 != this.ID)
                  {
                    return false;
                  }
                }
              }

              // 終点
              if (j == 0)
              {
                if (measure2.NeighborId0 != 0)
                {
                  if (measure2.NeighborId0 != this.ID)
                  {
                    return false;
                  }
                }
              }
              else if (j == 1)
              {
                if (measure2.NeighborId1 != 0)
                {
                  if (measure2.NeighborId1 != this.ID)
                  {
                    return false;
                  }
                }
              }

              return true;
            }

            GC.KeepAlive(this);
            return false;
          }
        }

        GC.KeepAlive(this);
        return false;
      }

      GC.KeepAlive(this);
      return false;
    }

    /// <summary>
    /// この合計寸法で合計されている寸法を返す
    /// </summary>
    public List<Measure> GetMeasuresUnderSumMeasure()
    {
      // Returns an empty list unless this is a sum measure. Measures in the first linked measure's
      // chain are added except that measure and this one. Measures in the second's chain are added
      // except that measure, this one, and any already taken from the first chain.
      List<Measure> measures = new List<Measure>();

      if (this.IsSumMeasure())
      {
        Measure measure1 = null;
        Measure measure2 = null;

        List<LinkageItem> items = this.GetLinkageItems();

        if (items.Count == 2)
        {
          measure1 = this.FindEntity(items[0].ID) as Measure;
          measure2 = this.FindEntity(items[1].ID) as Measure;
        }

        if (measure1 != null && measure2 != null)
        {
          var checkedEnts = new EntityKeySet();

          foreach (Measure measure in measure1.GetAllNeighborLinkMeasure())
          {
            EntityKey eKey_0 = measure1.EntityKey;

            if (!(measure.EntityKey == eKey_0))
            {
              EntityKey eKey_1 = this.EntityKey;

              if (!(measure.EntityKey == eKey_1))
              {
                EntityKey eKey = measure.EntityKey;
                checkedEnts.Add(eKey);
                measures.Add(measure);
              }
            }
          }

          foreach (Measure measure in measure2.GetAllNeighborLinkMeasure())
          {
            EntityKey eKey_0 = measure2.EntityKey;

            if (!(measure.EntityKey == eKey_0))
            {
              EntityKey eKey_1 = this.EntityKey;

              if (!(measure.EntityKey == eKey_1))
              {
                EntityKey eKey = measure.EntityKey;

                if (!checkedEnts.Contains(eKey))
                {
                  measures.Add(measure);
                }
              }
            }
          }
        }
      }

      GC.KeepAlive(this);

      return measures;
    }

    /// <summary>
    /// 指定座標に一致するこの寸法のパラメータ名を取得します
    /// </summary>
    /// <param name="point">座標</param>
    /// <returns>パラメータ名、一致しない場合はnull</returns>
    public string GetLinkageParameterName(Math.Point point)
    {
      // Points are moved into the measure's plane frame, so only X and Y are compared. Drag points
      // take priority over measure points when they coincide, and then the two drag lines are
      // tried, producing names like OnLineLeft[0.5]. null means no match.
      Math.Point vector = this.Vector;
      Matrix matrix = Matrix.ToPlane(this.Normal, vector);
      Math.Point dragPoint0 = this.DragPoint0 * matrix;
      Math.Point dragPoint1 = this.DragPoint1 * matrix;
      Math.Point measurePoint0 = this.MeasurePoint0 * matrix;
      Math.Point measurePoint1 = this.MeasurePoint1 * matrix;
      Math.Point target = point * matrix;

      if (dragPoint0.IsNearXY(target))
      {
        GC.KeepAlive(this);
        return "DragPoint0";
      }

      if (dragPoint1.IsNearXY(target))
      {
        GC.KeepAlive(this);
        return "DragPoint1";
      }

      if (measurePoint0.IsNearXY(target))
      {
        GC.KeepAlive(this);
        return "MeasurePoint0";
      }

      if (measurePoint1.IsNearXY(target))
      {
        GC.KeepAlive(this);
        return "MeasurePoint1";
      }

      if (Math.Line.IsOnLineXY(measurePoint0, dragPoint0, target))
      {
        double interpolater = Math.Line.GetProjectInterpolaterXY(measurePoint0, dragPoint0, target);
        string result = string.Format("OnLineLeft[{0}]", interpolater);
        GC.KeepAlive(this);
        return result;
      }

      if (Math.Line.IsOnLineXY(measurePoint1, dragPoint1, target))
      {
        double interpolater = Math.Line.GetProjectInterpolaterXY(measurePoint1, dragPoint1, target);
        string result = string.Format("OnLineRight[{0}]", interpolater);
        GC.KeepAlive(this);
        return result;
      }

      GC.KeepAlive(this);
      return null;
    }

    /// <summary>
    /// 隣接する寸法に合わせて引出線の表示・非表示を更新します
    /// </summary>
    public void UpdateLeadLineHide()
    {
      // Two-point measures are left alone. For a neighbour on the same line, this side's drag line
      // takes the opposite visibility of the neighbour's linked side whenever either is shown. For
      // an offset neighbour, both lines are shown and other measures' neighbour links to that
      // neighbour are removed.
      if (this.IsTwoPointMeasure())
      {
        return;
      }

      Measure neighbor0 = this.FindEntity(this.NeighborId0) as Measure;
      if (neighbor0 != null)
      {
        Math.Point yVector = this.YVector;
        Math.Point center = this.Center;
        Math.Point diff = neighbor0.Center - center;
        if (Calc.IsNearZero(diff.ComponentsOfVector(yVector)))
        {
          if (neighbor0.NeighborId0 == this.ID && (!this.HideDrag0 || !neighbor0.HideDrag0))
          {
            this.HideDrag0 = !neighbor0.HideDrag0;
          }
          else if (neighbor0.NeighborId1 == this.ID && (!this.HideDrag0 || !neighbor0.HideDrag1))
          {
            this.HideDrag0 = !neighbor0.HideDrag1;
          }
        }
        else
        {
          if (neighbor0.NeighborId0 == this.ID && (!this.HideDrag0 || !neighbor0.HideDrag0))
          {
            this.HideDrag0 = false;
            neighbor0.HideDrag0 = false;
          }
          else if (neighbor0.NeighborId1 == this.ID && (!this.HideDrag0 || !neighbor0.HideDrag1))
          {
            this.HideDrag0 = false;
            neighbor0.HideDrag1 = false;
          }

          neighbor0.RemoveSumMeasureLinkage();
        }
      }

      Measure neighbor1 = this.FindEntity(this.NeighborId1) as Measure;
      if (neighbor1 != null)
      {
        Math.Point yVector = this.YVector;
        Math.Point center = this.Center;
        Math.Point diff = neighbor1.Center - center;
        if (Calc.IsNearZero(diff.ComponentsOfVector(yVector)))
        {
          if (neighbor1.NeighborId0 == this.ID && (!this.HideDrag1 || !neighbor1.HideDrag0))
          {
            this.HideDrag1 = !neighbor1.HideDrag0;
          }
          else if (neighbor1.NeighborId1 == this.ID && (!this.HideDrag1 || !neighbor1.HideDrag1))
          {
            this.HideDrag1 = !neighbor1.HideDrag1;
          }
        }
        else
        {
          if (neighbor1.NeighborId0 == this.ID && (!this.HideDrag1 || !neighbor1.HideDrag0))
          {
            this.HideDrag1 = false;
            neighbor1.HideDrag0 = false;
          }
          else if (neighbor1.NeighborId1 == this.ID && (!this.HideDrag1 || !neighbor1.HideDrag1))
          {
            this.HideDrag1 = false;
            neighbor1.HideDrag1 = false;
          }

          neighbor1.RemoveSumMeasureLinkage();
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 指定側の隣接寸法との相互リンクを削除します
    /// </summary>
    /// <param name="no">始点側なら0、終点側なら1</param>
    public void RemoveNeiborLink(int no)
    {
      // Links are removed only when the neighbour points back from either slot; a one-sided link
      // stays in place. Any side number other than 0 is treated as 1.
      uint neighborId;
      if (no == 0)
      {
        neighborId = this.NeighborId0;
      }
      else
      {
        neighborId = this.NeighborId1;
      }

      if (neighborId > 0)
      {
        Measure neighbor = this.FindEntity(neighborId) as Measure;
        if (neighbor != null)
        {
          if (neighbor.NeighborId0 == this.ID)
          {
            neighbor.DeleteLinkageItem("NeighborMeasure0");
            if (no == 0)
            {
              this.DeleteLinkageItem("NeighborMeasure0");
            }
            else
            {
              this.DeleteLinkageItem("NeighborMeasure1");
            }
          }
          else if (neighbor.NeighborId1 == this.ID)
          {
            neighbor.DeleteLinkageItem("NeighborMeasure1");
            if (no == 0)
            {
              this.DeleteLinkageItem("NeighborMeasure0");
            }
            else
            {
              this.DeleteLinkageItem("NeighborMeasure1");
            }
          }
        }
      }
    }

    /// <summary>
    /// コンマなしの測定値を取得します
    /// </summary>
    /// <param name="withAffix">接頭語・接尾語を付ける場合はtrue</param>
    public string GetMeasureValueWithoutComma(bool withAffix)
    {
      // Manual text is returned as typed. An automatic value is parsed back to a double and
      // reprinted with double.ToString instead of the primitive's formatting. For example, value
      // 1500 with prefix W and suffix mm gives W1500mm.
      string value = this.primitive.Value;
      if (this.Manualed)
      {
        return value;
      }

      double number = StringConvert.ToDouble(value);

      if (withAffix)
      {
        string result = number.ToString();
        if (!string.IsNullOrEmpty(this.PrefixString))
        {
          result = this.PrefixString + result;
        }

        if (!string.IsNullOrEmpty(this.SuffixString))
        {
          result = result + this.SuffixString;
        }

        GC.KeepAlive(this);
        return result;
      }

      string text = number.ToString();
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// W×H情報を更新
    /// </summary>
    /// <returns>W×H情報が有効な場合、または無効に変わった場合は true、それ以外は false</returns>
    public bool UpdateWHInformation()
    {
      // W×H values exist only for a model-space measure whose two drag points link to the same
      // entity. That entity must implement IMeasureWHNotation with notation enabled and return
      // lengths for the two linked point names along Vector. Every other case clears the values,
      // and Backup runs only when something actually changes.
      var baseLink = this.GetLinkageItem("DragPoint0");
      var moveLink = this.GetLinkageItem("DragPoint1");

      if (!this.PaperModel && baseLink != null && moveLink != null)
      {
        var id = baseLink.ID;
        if (id == moveLink.ID)
        {
          var entity = this.FindEntity(id);

          var whNotationEntity = entity as IMeasureWHNotation;
          if (whNotationEntity != null && whNotationEntity.IsEnableWHNotation)
          {
            double width = 0.0, height = 0.0;
            Math.Point vector = this.Vector;

            if (!whNotationEntity.GetWHLength(baseLink.Parameter1, moveLink.Parameter1, vector, ref width, ref height))
            {
              if (this.isValidWHLength)
              {
                this.Backup();
                this.isValidWHLength = false;
                return true;
              }
              else
              {
                return false;
              }
            }

            // New values are stored when validity was off, or when either length differs beyond
            // IsNearValue's tolerance. An unchanged valid result still returns true.
            if (!this.isValidWHLength || !Math.Calc.IsNearValue(this.wLength, width) || !Math.Calc.IsNearValue(this.hLength, height))
            {
              this.Backup();
              this.isValidWHLength = true;
              this.wLength = width;
              this.hLength = height;
              return true;
            }

            return true;
          }
          else
          {
            if (this.isValidWHLength)
            {
              this.Backup();
              this.isValidWHLength = false;
              return true;
            }
            else
            {
              return false;
            }
          }
        }
      }

      // This is reached when the measure is a paper model, a drag link is missing, or the two
      // links point at different entities.
      if (this.isValidWHLength)
      {
        this.Backup();
        this.isValidWHLength = false;
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// 旧データの文字余白を変換します
    /// </summary>
    public void MeasureMarginConvert03010002()
    {
      // Adds 0.3 of spacing. When TextDistanceY is near zero it goes to VerticalMargin. Otherwise
      // TextDistanceY grows by StandardScale×0.3, by 0.3/TransformScale on a paper-scale surface,
      // or by plain 0.3. For example, StandardScale 50 adds 15, and TransformScale 0.01 adds 30.
      if (Math.Calc.IsNearZero(this.TextDistanceY))
      {
        this.VerticalMargin += 0.3;
      }
      else
      {
        if (this.StandardScale != 0)
        {
          double incrementalScale = this.StandardScale * 0.3;
          this.TextDistanceY += incrementalScale;
        }
        else
        {
          var drawingSurface = this.OwnerDrawingSurface;
          if (drawingSurface != null && drawingSurface.TransformScale != 0)
          {
            double incrementalScale = 0.3 / drawingSurface.TransformScale;
            this.TextDistanceY += incrementalScale;
          }
          else
          {
            this.TextDistanceY += 0.3;
          }
        }
      }
    }

    /// <summary>
    /// 隣接寸法が2点の寸法かどうかを判定
    /// </summary>
    /// <param name="neighbor">隣接寸法</param>
    /// <param name="isModifyPointOfMeasure">測点ドラッグ時の判定の場合はtrue</param>
    /// <returns>隣接寸法が2点の寸法ならtrue、そうでないならfalse</returns>
    private bool IsNeighborTwoPointMeasure(Measure neighbor, bool isModifyPointOfMeasure)
    {
      // During a measure-point drag, the neighbour's recorded state wins when present. Otherwise
      // the neighbour passes only if the side that links back here has a near-zero drag length and
      // a hidden drag line.
      if (isModifyPointOfMeasure)
      {
        bool twoPointMeasure = false;

        if (this.CheckTwoPointMeasure(neighbor, ref twoPointMeasure))
        {
          return twoPointMeasure;
        }
      }

      uint neighbor0 = neighbor.NeighborId0;
      uint neighbor1 = neighbor.NeighborId1;

      if (neighbor0 == this.ID)
      {
        if (!Calc.IsNearZero(neighbor.DragLengthS) || !neighbor.HideDrag0)
        {
          GC.KeepAlive(this);
          return false;
        }
      }

      if (neighbor1 == this.ID)
      {
        if (!Calc.IsNearZero(neighbor.DragLengthE) || !neighbor.HideDrag1)
        {
          GC.KeepAlive(this);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// 隣接寸法に前回の状態が記録してあるかを調べる
    /// </summary>
    /// <param name="neighbor">隣接寸法</param>
    /// <param name="twoPointMeasure">前回状態を受け取るbool型変数</param>
    /// <returns>前回状態の記録があるならtrue、ないならfalse</returns>
    private bool CheckTwoPointMeasure(Measure neighbor, ref bool twoPointMeasure)
    {
      // Reads the neighbour's transient field, not this measure's; null means nothing was
      // recorded.
      object twoPointMeasureObject = neighbor.wasTwoPointMeasure;
      if (twoPointMeasureObject == null)
      {
        return false;
      }

      twoPointMeasure = (bool)twoPointMeasureObject;

      return true;
    }

    /// <summary>
    /// この寸法と隣接寸法すべての隣接情報を更新。
    /// </summary>
    private void UpdateAllNeighborLink()
    {
      // Refreshes this measure first, then walks each direction of the chain and refreshes every
      // measure it reaches. The next ID is read after each refresh, so it reflects links that
      // refresh just wrote. margeIds stops circular walks, and the same reversal rule as
      // UpdateMeasureLinkageItems picks the onward slot.
      this.UpdateNeighborLink();

      uint baseRotateOtherMeasureId0 = this.NeighborId0;
      uint moveRotateOtherMeasureId1 = this.NeighborId1;

      Measure checkMeasure;
      List<uint> margeIds;

      uint id_0 = this.ID;
      margeIds = new List<uint>();
      margeIds.Add(this.ID);

      if (baseRotateOtherMeasureId0 != 0)
      {
        while (!margeIds.Contains(baseRotateOtherMeasureId0))
        {
          margeIds.Add(baseRotateOtherMeasureId0);

          checkMeasure = this.FindEntity(baseRotateOtherMeasureId0) as Measure;
          if (checkMeasure == null)
          {
            break;
          }

          checkMeasure.UpdateNeighborLink();

          // 途中で向きが反転している場合は、次のIDを逆側から取得
          if (id_0 != checkMeasure.NeighborId0)
          {
            id_0 = baseRotateOtherMeasureId0;
            baseRotateOtherMeasureId0 = checkMeasure.NeighborId0;
          }
          else
          {
            id_0 = baseRotateOtherMeasureId0;
            baseRotateOtherMeasureId0 = checkMeasure.NeighborId1;
          }

          if (baseRotateOtherMeasureId0 == 0)
          {
            break;
          }
        }
      }

      uint id = this.ID;
      if (moveRotateOtherMeasureId1 != 0)
      {
        while (!margeIds.Contains(moveRotateOtherMeasureId1))
        {
          margeIds.Add(moveRotateOtherMeasureId1);

          checkMeasure = this.FindEntity(moveRotateOtherMeasureId1) as Measure;
          if (checkMeasure == null)
          {
            break;
          }

          checkMeasure.UpdateNeighborLink();

          // 途中で向きが反転している場合は、次のIDを逆側から取得
          if (id != checkMeasure.NeighborId1)
          {
            id = moveRotateOtherMeasureId1;
            moveRotateOtherMeasureId1 = checkMeasure.NeighborId1;
          }
          else
          {
            id = moveRotateOtherMeasureId1;
            moveRotateOtherMeasureId1 = checkMeasure.NeighborId0;
          }

          if (moveRotateOtherMeasureId1 == 0)
          {
            break;
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// リンク先が寸法でない場合に、同じ点にリンクしている寸法と隣接情報を設定
    /// </summary>
    private void UpdateNeighborLink_LinkedEntity(int moveDragNo, DbEntity ent, string pointName)
    {
      // Scans the measures linking to ent, a non-measure entity. The first measure whose item
      // attaches to ent at pointName, and which is parallel, a neighbour on the same line, not a
      // two-point measure and not linked through a Neighbor item, is joined to this measure's side
      // moveDragNo. The scan stops at the first success.
      if (ent != null)
      {
        List<uint> linkIds = ent.GetLinkedList();

        if (linkIds == null)
        {
          GC.KeepAlive(this);
          return;
        }

        foreach (uint id in linkIds)
        {
          var entity = this.FindEntity(id);

          if (entity == null)
          {
            continue;
          }

          if (entity.ID == this.ID)
          {
            continue;
          }

          if (entity.GetType() != typeof(Measure))
          {
            continue;
          }

          var sourceMeasure = (Measure)entity;

          // 2点の寸法は循環するので除外
          if (sourceMeasure.IsTwoPointMeasure() == true)
          {
            continue;
          }

          int i = 0;
          // Items are read by index over CountLinkageItem, so every item of that measure is
          // checked, not just its drag links.
          for (; i < entity.CountLinkageItem(); i++)
          {
            var linkageItem = entity.GetLinkageItem(i);

            if (linkageItem == null)
            {
              continue;
            }

            if (linkageItem.ID != ent.ID)
            {
              continue;
            }

            if (linkageItem.Parameter1 != pointName)
            {
              continue;
            }

            var p_vector = this.Vector;
            var p_mesure_vector = sourceMeasure.Vector;
            if (!p_mesure_vector.IsParallel(p_vector))
            {
              continue;
            }

            if (!this.IsNeighbor(sourceMeasure))
            {
              continue;
            }

            var p_yVector = this.YVector;
            var p_mesureCenter = sourceMeasure.Center;
            var f_mesureCenter = this.Center - p_mesureCenter;
            if (!Calc.IsNearZero(f_mesureCenter.ComponentsOfVector(p_yVector)))
            {
              continue;
            }

            // Neighbor items are skipped, leaving only items whose name can select a side.
            if (linkageItem.Name.StartsWith("Neighbor"))
            {
              continue;
            }

            var name = linkageItem.Name;
            // The other measure's own item name, such as DragPoint0 or DragPoint1, serves as the
            // point name and so selects its side.
            bool isOk = this.UpdateNeighborLink(moveDragNo, entity.ID, name);

            if (!isOk)
            {
              continue;
            }

            GC.KeepAlive(this);
            return;
          }
        }
      }
    }

    /// <summary>
    /// 隣接寸法の引出長を、この寸法の引出長に合わせて更新
    /// </summary>
    /// <param name="moveDragNo">引出長を変更した始点・終点のどちらか</param>
    private void ReviseNeighborDragLength(int moveDragNo)
    {
      // Copies this side's drag length to the neighbour's linked side and locks it there. The sign
      // flips when the YVectors differ; for example, 300 becomes −300 for a neighbour facing the
      // other way.
      LinkageItem neighborMeasure = this.GetLinkageItem("NeighborMeasure" + moveDragNo);

      if (neighborMeasure != null)
      {
        DbEntity neighborMeasureEntity = this.FindEntity(neighborMeasure.ID);
        if (neighborMeasureEntity != null)
        {
          if (neighborMeasureEntity.GetType() == typeof(Measure))
          {
            double dragLength;
            if (moveDragNo == 0)
            {
              dragLength = this.DragLengthS;
            }
            else
            {
              dragLength = this.DragLengthE;
            }

            double length = dragLength;
            Measure measure = (Measure)neighborMeasureEntity;

            Math.Point measureYVector = measure.YVector;
            Math.Point c_MesureYVector = this.YVector;
            if (!c_MesureYVector.IsNear(measureYVector))
            {
              length = dragLength * -1;
            }

            if (this.PointNameToDragLineNoWithOnLine(neighborMeasure.Parameter1) == 0)
            {
              measure.DragLengthS = length;
              measure.FixDragLengthS = true;
            }
            else
            {
              measure.DragLengthE = length;
              measure.FixDragLengthE = true;
            }
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 隣接寸法の引出長の固定状態を更新
    /// </summary>
    /// <param name="moveDragNo">固定状態を変更した始点・終点のどちらか</param>
    /// <param name="fix">固定させるのならtrue、させないならfalse</param>
    private void ReviseNeighborFixDragLength(int moveDragNo, bool fix)
    {
      // Carries the lock flag to the neighbour's linked side. SetParameter calls this after
      // setting this measure's own flag.
      LinkageItem neighborMeasure = this.GetLinkageItem("NeighborMeasure" + moveDragNo);

      if (neighborMeasure != null)
      {
        DbEntity neighborMeasureEntity = this.FindEntity(neighborMeasure.ID);
        if (neighborMeasureEntity != null)
        {
          if (neighborMeasureEntity.GetType() == typeof(Measure))
          {
            Measure measure = (Measure)neighborMeasureEntity;

            if (this.PointNameToDragLineNoWithOnLine(neighborMeasure.Parameter1) == 0)
            {
              measure.FixDragLengthS = fix;
            }
            else
            {
              measure.FixDragLengthE = fix;
            }
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 合計寸法を取得
    /// </summary>
    private Measure GetSumMeasure(List<Measure> measures)
    {
      // Searches measures linked to any chain member, other than its neighbours, for a parallel
      // one with exactly two linkage items. Both items must be on chain members at named points
      // whose neighbour slots on those sides are empty, that is the open ends of the chain. The
      // first match is returned, else null.
      List<LinkageItem> measureItems;
      Dictionary<uint, Measure> dictionaryMeasures = new Dictionary<uint, Measure>();

      foreach (Measure measure1 in measures)
      {
        dictionaryMeasures[measure1.ID] = measure1;
      }

      foreach (Measure measure3 in measures)
      {
        List<uint> linkList = measure3.GetLinkedList();

        if (linkList == null || linkList.Count == 0)
        {
          continue;
        }

        foreach (uint mid in linkList)
        {
          if (mid != measure3.NeighborId0 && mid != measure3.NeighborId1)
          {
            Measure measure4 = this.FindEntity(mid) as Measure;
            if (measure4 == null)
            {
              continue;
            }

            Math.Point measureVector4 = measure4.Vector;
            Math.Point measure3Vector = measure3.Vector;
            if (!measure3Vector.IsParallel(measureVector4))
            {
              continue;
            }

            measureItems = measure4.GetLinkageItems();

            // 両端が対象の寸法にリンクしている必要あり
            if (measureItems.Count != 2 || !dictionaryMeasures.ContainsKey(measureItems[0].ID) || !dictionaryMeasures.ContainsKey(measureItems[1].ID))
            {
              continue;
            }

            int sourceDragNo = this.PointNameToDragLineNoWithOnLine(measureItems[0].Parameter1);
            int destDragNo = this.PointNameToDragLineNoWithOnLine(measureItems[1].Parameter1);

            if (sourceDragNo != -1 && destDragNo != -1)
            {
              if ((sourceDragNo == 0 && dictionaryMeasures[measureItems[0].ID].NeighborId0 == 0)
                  || (sourceDragNo == 1 && dictionaryMeasures[measureItems[0].ID].NeighborId1 == 0))
              {
                if ((destDragNo == 0 && dictionaryMeasures[measureItems[1].ID].NeighborId0 == 0)
                    || (destDragNo == 1 && dictionaryMeasures[measureItems[1].ID].NeighborId1 == 0))
                {
                  GC.KeepAlive(this);
                  return measure4;
                }
              }
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// 寸法にリンクしている寸法のリンク情報を更新
    /// </summary>
    /// <param name="measures">リンク情報を更新する寸法リスト</param>
    /// <param name="all">合計寸法</param>
    private void UpdateLinkedMeasureLinkage(List<Measure> measures, Measure all)
    {
      // After a chain is rebuilt, measures linking to chain members (other than the sum measure)
      // are re-pointed. Each drag link moves to whichever member now has a named point at that
      // drag point's position, found through GetLinkageParameterName.
      Measure linkedMeasure;
      List<Measure> linkedMeasures = new List<Measure>();

      List<uint> linkList;
      DbEntities target = new DbEntities();
      foreach (Measure measure in measures)
      {
        if ((linkList = measure.GetLinkedList()) != null && linkList.Count != 0)
        {
          foreach (uint mid in linkList)
          {
            if (all == null || mid != all.ID)
            {
              linkedMeasure = this.FindEntity(mid) as Measure;
              if (linkedMeasure != null)
              {
                linkedMeasures.Add(linkedMeasure);
              }
            }
          }

          // target holds the chain members that have incoming links, and only items pointing at
          // them are re-pointed.
          target.Add(measure);
        }
      }

      foreach (Measure mea in linkedMeasures)
      {
        List<LinkageItem> items;

        items = mea.GetLinkageItems();
        if (items == null || items.Count == 0)
        {
          continue;
        }

        foreach (LinkageItem mi in items)
        {
          if (target.Contains(mi.ID))
          {
            // The item's Name, which is the linking measure's own point, picks which of its drag
            // points to locate.
            int dragLineNoOwen = this.PointNameToDragLineNoWithOnLine(mi.Name);
            Math.Point dragPoint;
            if (dragLineNoOwen == -1)
            {
              continue;
            }
            else if (dragLineNoOwen != 0)
            {
              dragPoint = mea.DragPoint1;
            }
            else
            {
              dragPoint = mea.DragPoint0;
            }

            Measure measure = null;
            string parameterName = null;
            foreach (Measure candidate in measures)
            {
              parameterName = candidate.GetLinkageParameterName(dragPoint);
              if (string.IsNullOrEmpty(parameterName))
              {
                continue;
              }

              measure = candidate;
              break;
            }

            // If no member has a point there, the old link stays.
            if (measure != null)
            {
              mea.DeleteLinkageItem(mi.ID, mi.Name);
              mea.AddLinkageItem(mi.Name, measure, parameterName, null);
            }
          }
        }
      }

      // Measures outside the chain that link to the sum measure are re-pointed when the point name
      // at their drag point changed. If no name matches, their drag point is set from the sum
      // measure's value for the old parameter name.
      if (all != null)
      {
        linkedMeasures.Clear();

        linkList = all.GetLinkedList();

        if (linkList != null && linkList.Count > 0)
        {
          foreach (uint mid in linkList)
          {
            if (!target.Contains(mid))
            {
              linkedMeasure = this.FindEntity(mid) as Measure;

              if (linkedMeasure != null)
              {
                linkedMeasures.Add(linkedMeasure);
              }
            }
          }
        }

        if (linkedMeasures.Count > 0)
        {
          foreach (Measure mea in linkedMeasures)
          {
            string parameter;
            List<LinkageItem> items;

            items = mea.GetLinkageItems();
            if (items == null || items.Count == 0)
            {
              continue;
            }

            foreach (LinkageItem mi in items)
            {
              uint mid = mi.ID;
              if (all.ID == mid)
              {
                int dragLineNoOwen = this.PointNameToDragLineNoWithOnLine(mi.Name);
                Math.Point dragPoint;
                if (dragLineNoOwen == -1)
                {
                  continue;
                }
                else if (dragLineNoOwen != 0)
                {
                  dragPoint = mea.DragPoint1;
                }
                else
                {
                  dragPoint = mea.DragPoint0;
                }

                string parameterName = all.GetLinkageParameterName(dragPoint);

                if (!string.IsNullOrEmpty(parameterName))
                {
                  if (parameterName != mi.Parameter1)
                  {
                    mea.DeleteLinkageItem(mi.ID, mi.Name);
                    mea.AddLinkageItem(mi.Name, all, parameterName, null);
                  }
                }
                else
                {
                  parameter = null;
                  if (all.GetParameter(mi.Parameter1, ref parameter))
                  {
                    mea.SetParameter(mi.Name, parameter);
                  }
                }
              }
            }
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 隣接でつながっている全ての寸法を取得
    /// </summary>
    private List<Measure> GetAllNeighborLinkMeasure()
    {
      // Walks NeighborId0/NeighborId1 depth first with an explicit stack. measureIds prevents
      // revisits, so each reachable measure appears once, with this measure first. IDs that do not
      // resolve to a measure are marked and skipped.
      Stack<uint> measureStack = new Stack<uint>();
      List<uint> measureIds;
      List<Measure> vlist = new List<Measure>();

      measureIds = new List<uint>();
      measureIds.Add(this.ID);
      vlist.Add(this);

      uint before = this.NeighborId0;
      uint next = this.NeighborId1;

      if (before > 0)
      {
        measureStack.Push(before);
      }

      if (next > 0)
      {
        measureStack.Push(next);
      }

      if (measureStack.Count <= 0)
      {
        GC.KeepAlive(this);
        return vlist;
      }

      uint measureId;
      Measure measure;

      do
      {
        measureId = measureStack.Pop();

        if (!measureIds.Contains(measureId))
        {
          measureIds.Add(measureId);
          measure = this.FindEntity(measureId) as Measure;

          if (measure != null)
          {
            vlist.Add(measure);

            uint linkMeasure0 = measure.NeighborId0;
            uint linkMeasure1 = measure.NeighborId1;

            if (linkMeasure0 > 0 && !measureIds.Contains(linkMeasure0))
            {
              measureStack.Push(linkMeasure0);
            }

            if (linkMeasure1 > 0 && !measureIds.Contains(linkMeasure1))
            {
              measureStack.Push(linkMeasure1);
            }
          }
        }
      }
      while (measureStack.Count > 0);

      GC.KeepAlive(this);
      return vlist;
    }

    /// <summary>
    /// 位置が一致する寸法同士に隣接情報を設定
    /// </summary>
    private void SetNeigborLinkByPos(List<Measure> allMeasures)
    {
      // For each measure with a free side, the first other measure whose free or back-pointing
      // slot has a measure point at the same position along Vector becomes its neighbour on that
      // side. Only the along-Vector component is compared, and only the measure with the free side
      // gets a link item.
      Measure checkMeasure;
      foreach (Measure measure in allMeasures)
      {
        Math.Point vector = measure.Vector;
        uint neighborId0 = measure.NeighborId0;
        uint neighborId1 = measure.NeighborId1;

        if (neighborId0 == 0)
        {
          Math.Point measure0Point = measure.MeasurePoint0;

          foreach (Measure tempMeasure in allMeasures)
          {
            checkMeasure = tempMeasure;
            if (measure.ID != checkMeasure.ID)
            {
              if (checkMeasure.NeighborId0 == 0 || checkMeasure.NeighborId0 == measure.ID)
              {
                // For example, with Vector (1,0,0) the points (500,0,0) and (500,300,0) differ
                // only across the line, so they match.
                Math.Point checkMeasure0Point = checkMeasure.MeasurePoint0 - measure0Point;
                if (Calc.IsNearZero(checkMeasure0Point.ComponentsOfVector(vector)))
                {
                  measure.AddLink_NeighborMeasure0(checkMeasure, "MeasurePoint0");
                  break;
                }
              }

              if (checkMeasure.NeighborId1 == 0 || checkMeasure.NeighborId1 == measure.ID)
              {
                Math.Point checkMeasure1Point = checkMeasure.MeasurePoint1 - measure0Point;
                if (Calc.IsNearZero(checkMeasure1Point.ComponentsOfVector(vector)))
                {
                  measure.AddLink_NeighborMeasure0(checkMeasure, "MeasurePoint1");
                  break;
                }
              }
            }
          }
        }

        if (neighborId1 == 0)
        {
          Math.Point measure1Point = measure.MeasurePoint1;

          foreach (Measure tempMeasure in allMeasures)
          {
            checkMeasure = tempMeasure;
            if (measure.ID != checkMeasure.ID)
            {
              if (checkMeasure.NeighborId0 == 0 || checkMeasure.NeighborId0 == measure.ID)
              {
                Math.Point measure0Point = checkMeasure.MeasurePoint0 - measure1Point;
                if (Calc.IsNearZero(measure0Point.ComponentsOfVector(vector)))
                {
                  measure.AddLink_NeighborMeasure1(checkMeasure, "MeasurePoint0");
                  break;
                }
              }

              if (checkMeasure.NeighborId1 == 0 || checkMeasure.NeighborId1 == measure.ID)
              {
                Math.Point measure1Point2 = checkMeasure.MeasurePoint1 - measure1Point;
                if (Calc.IsNearZero(measure1Point2.ComponentsOfVector(vector)))
                {
                  measure.AddLink_NeighborMeasure1(checkMeasure, "MeasurePoint1");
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
    /// 隣接以外でリンクしている寸法から、この寸法への隣接情報を削除
    /// </summary>
    private void RemoveSumMeasureLinkage()
    {
      // Measures linked to this one but not its neighbours lose any Neighbor link that points at
      // this measure.
      List<uint> linkList = this.GetLinkedList();

      if (linkList != null && linkList.Count != 0)
      {
        uint id0 = this.NeighborId0;
        uint id1 = this.NeighborId1;

        foreach (uint eId in linkList)
        {
          if (id0 != eId && id1 != eId)
          {
            var foundEnt = this.FindEntity(eId) as Measure;

            if (foundEnt != null)
            {
              if (foundEnt.NeighborId0 == this.ID)
              {
                foundEnt.DeleteLinkageItem("NeighborMeasure0");
              }

              if (foundEnt.NeighborId1 == this.ID)
              {
                foundEnt.DeleteLinkageItem("NeighborMeasure1");
              }
            }
          }
        }

        GC.KeepAlive(this);
      }
      else
      {
        GC.KeepAlive(this);
        return;
      }
    }

    /// <summary>
    /// 指定した図形は編集可能ならtrue、編集不可能ならfalseを返す
    /// </summary>
    private bool IsEditableEntitiy(DbEntity linkEntity, Viewport viewport)
    {
      // ベースライン
      string baseLine = "Architecture.ArchiBaseLine";
      // Base lines are editable only if base-line selection is enabled and their layer is shown
      // and searchable in the viewport. Modules are not editable, and every other entity is.
      if (linkEntity.EntityType.StartsWith(baseLine))
      {
        // ベースラインを選択出来ないならFALSE
        if (!Application.SelectEntitySettings.SelectArchiBaseLine)
        {
          GC.KeepAlive(this);
          return false;
        }

        var ent = (Entity)linkEntity;
        if (!this.Database.IsLayerDisplay(ent.LayerID, viewport)
          || !this.Database.IsLayerSearch(ent.LayerID, viewport))
        {
          GC.KeepAlive(this);
          return false;
        }
      }

      if (linkEntity.IsModule)
      {
        GC.KeepAlive(this);
        return false;
      }

      return true;
    }

    /// <summary>
    /// リンク情報を削除し、隣接寸法の同じリンク情報も削除する
    /// </summary>
    /// <param name="linkageItem">削除するリンク情報</param>
    private void DeleteLinkageItemWithNeighbor(LinkageItem linkageItem)
    {
      // The link is removed from this measure first. Then the neighbour on the same side drops any
      // drag link to the same entity and parameter, because in a chain both measures share that
      // point.
      if (linkageItem != null)
      {
        this.DeleteLinkageItem(linkageItem.Name);

        // A name that maps to no side ends the call after the removal.
        int dragLineNo = this.PointNameToDragLineNo(linkageItem.Name);
        uint neighborId;

        if (dragLineNo == 0)
        {
          neighborId = this.NeighborId0;
        }
        else if (dragLineNo == 1)
        {
          neighborId = this.NeighborId1;
        }
        else
        {
          return;
        }

        if (neighborId != 0)
        {
          Measure neighborMeasure = this.FindEntity(neighborId) as Measure;
          if (neighborMeasure != null)
          {
            var keys = new string[] { "DragPoint0", "DragPoint1" };
            uint linkId = linkageItem.ID;
            string linkParameter1 = linkageItem.Parameter1;
            foreach (string itemName in keys)
            {
              var item = neighborMeasure.GetLinkageItem(itemName);
              if (item != null)
              {
                if (item.ID == linkId && item.Parameter1 == linkParameter1)
                {
                  neighborMeasure.DeleteLinkageItem(item.Name);
                }
              }
            }

            GC.KeepAlive(this);
          }
        }
      }
    }

    /// <summary>
    /// W×H表記のプリミティブを作成
    /// </summary>
    /// <returns>標準の表記の場合はnull</returns>
    private Primitives.Measure CreateWHNotationPrimitive(bool isRubber)
    {
      // The (3D) suffix is added only while drawing the rubber band of a 3D model-space measure.
      var is3dMode = (isRubber && this.Is3DType && this.IsModel) ? true : false;

      // A clone carries the W×H text as manual text, so displaying it never changes the stored
      // primitive.
      if (this.WHMode && this.isValidWHLength && !string.IsNullOrEmpty(this.ValueWH))
      {
        // W×H表示の寸法線
        var primitive = (Primitives.Measure)this.primitive.Clone();

        // In both formats {0} is Value (the W side), {1} ValueWH, {2} prefix and {3} suffix. For
        // example, W 1500, H 900 and suffix mm give 1500mm×900mm, or with wrapping 1500mm followed
        // by ×900mm on the next line.
        string format;

        if (this.WordwrapInWH)
        {
          // 折り返しあり
          format = "{2}{0}{3}\n×{2}{1}{3}";

          // Wrapped text is left-fitted and top-anchored at the chosen base position, matching
          // what TextAlignment reports in that state.
          primitive.TextFitting = Alignment.Left;

          if (this.BasePositionInWHWordwrap == MeasureStyleSetting.Alignment.Left)
          {
            primitive.TextPosition = Alignment.LeftTop;
          }
          else if (this.BasePositionInWHWordwrap == MeasureStyleSetting.Alignment.Right)
          {
            primitive.TextPosition = Alignment.RightTop;
          }
          else
          {
            primitive.TextPosition = Alignment.Top;
          }
        }
        else
        {
          // 折り返しなし
          format = "{2}{0}{3}×{2}{1}{3}";

          if (is3dMode == true)
          {
            format += "(3D)";
          }
        }

        primitive.Manualed = true;
        primitive.TextString = string.Format(format, this.Value, this.ValueWH, this.PrefixString, this.SuffixString);
        primitive.TextLineSpace = this.LineVacancyInWH;

        GC.KeepAlive(this);
        return primitive;
      }
      else
      {
        // null tells callers to use the stored primitive unchanged.
        if (!is3dMode)
        {
          // 標準寸法線
          GC.KeepAlive(this);
          return null;
        }

        var primitive = (Primitives.Measure)this.primitive.Clone();
        primitive.Manualed = true;

        // The 3D label without W×H is prefix, value and suffix followed by (3D).
        string format = "{1}{0}{2}(3D)";
        primitive.TextString = string.Format(format, this.Value, this.PrefixString, this.SuffixString);

        GC.KeepAlive(this);
        return primitive;
      }
    }

    /// <summary>
    /// W×H表記のプリミティブを作成
    /// </summary>
    /// <returns>標準の表記の場合はnull</returns>
    private Primitives.Measure CreateWHNotationPrimitive()
    {
      return this.CreateWHNotationPrimitive(false);
    }

    /// <summary>
    /// 軸上の操作用トラッカを作成する
    /// </summary>
    private Tracker CreateModifyMeasureOnAxisTracker(
      IDrawingSurface drawingSurface,
      string name,
      Math.Point point,
      Math.Point basePoint,
      Math.Point vector)
    {
      // No handle is made when IsNearXY holds for the axis after the surface transform.
      Math.Point trackerVector = vector;
      Matrix m = drawingSurface.TransformMatrix;
      trackerVector *= m;

      if (trackerVector.IsNearXY())
      {
        GC.KeepAlive(this);
        return null;
      }

      // trackerInfo packs the name, base point, axis, layout ID and viewport ID for the
      // Cmd.Common.ModifyOnAxis command.
      var trackerInfo = string.Format(
        "TrackerInfo|{0}|{1}|{2}|{3}|{4}|0|Measure",
        name,
        basePoint,
        vector,
        drawingSurface.LayoutID,
        drawingSurface.ViewportID);

      var tracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyOnAxis", trackerInfo);
      if (tracker == null)
      {
        return null;
      }

      tracker.ClientColorNo = SystemColorNo.ModifyTracker0;
      tracker.CursorName = "ModifyOnAxis";
      tracker.Mode = TrackerMode.Normal;

      var text = tracker.ToolTipText;
      // The tooltip text's placeholder is filled with the display name for the handle.
      tracker.ToolTipText = string.Format(text, Application.get_Names(name));

      GC.KeepAlive(this);
      return tracker;
    }

    /// <summary>
    /// エンティティの種類を取得
    /// </summary>
    public override string EntityType
    {
      get
      {
        return "General.Measure.Measure";
      }
    }

    /// <summary>
    /// ツールチップメッセージを取得
    /// </summary>
    public override string ToolTipMessage
    {
      get
      {
        string result = base.ToolTipMessage;

        // With extended tooltips on, the neighbour IDs and both drag links are appended, with なし
        // for any that are missing.
        if (Application.PartsOptionSettings.ExtendedInfoToolTip)
        {
          result += "\n情報拡張 -------------------------------------\n";

          // リンク情報
          uint id0 = this.NeighborId0;
          string str = "";

          if (id0 != 0)
          {
            str += string.Format("NeighborMeasure0( ID:{0} )\n", id0);
          }
          else
          {
            str += "NeighborMeasure0( なし )\n";
          }

          uint id1 = this.NeighborId1;
          if (id1 != 0)
          {
            str += string.Format("NeighborMeasure1( ID:{0} )\n", id1);
          }
          else
          {
            str += "NeighborMeasure1( なし )\n";
          }

          LinkageItem baseDragItem = this.GetLinkageItem("DragPoint0");
          LinkageItem moveDragItem = this.GetLinkageItem("DragPoint1");

          if (baseDragItem != null)
          {
            str += string.Format("DragPoint0( ID:{0}, Parameter1:{1} )\n", baseDragItem.ID, baseDragItem.Parameter1);
          }
          else
          {
            str += "DragPoint0( なし )\n";
          }

          if (moveDragItem != null)
          {
            str += string.Format("DragPoint1( ID:{0}, Parameter1:{1} )", moveDragItem.ID, moveDragItem.Parameter1);
          }
          else
          {
            str += "DragPoint1( なし )";
          }

          result += str;
        }

        GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// ビューポートの影線探索の対象外ならtrueを取得
    /// </summary>
    /// <value>
    /// <para>常にtrue</para>
    /// </value>
    public override bool NotSearchForShadingOfViewportBar
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// エンティティをクローンして返します
    /// </summary>
    public override DbEntity Clone()
    {
      // Clone builds an empty measure and copies through Copy, so cloning and copying follow the
      // same rules.
      Measure measurer = new Measure();
      measurer.Copy(this);
      return measurer;
    }

    /// <summary>
    /// 指定したエンティティからデータをコピー
    /// </summary>
    /// <param name="sourceEntity">コピー元となるエンティティ</param>
    public override void Copy(DbEntity sourceEntity)
    {
      base.Copy(sourceEntity);

      Measure source = sourceEntity as Measure;
      if (source != null)
      {
        // The primitive's contents and every W×H field are copied, including the transient
        // two-point record.
        this.primitive.Copy(source.primitive);
        this.isValidWHLength = source.isValidWHLength;
        this.wLength = source.wLength;
        this.hLength = source.hLength;
        this.isWHMode = source.isWHMode;
        this.isWordwrapWH = source.isWordwrapWH;
        this.linespaceWH = source.linespaceWH;
        this.basePositionWHWordwrap = source.basePositionWHWordwrap;
        this.textStringWH = source.textStringWH;
        this.is3DType = source.is3DType;
        this.wasTwoPointMeasure = source.wasTwoPointMeasure;
      }
    }

    /// <summary>
    /// ディクショナリからデータを読込む処理
    /// </summary>
    /// <param name="reader">ディクショナリリーダ</param>
    public override void Read(DictionaryReader reader)
    {
      // Each W×H field gets its default before its ref read, so basePositionWHWordwrap starts as
      // Center and textStringWH as empty.
      base.Read(reader);

      // プリミティブ
      this.primitive.Read(reader, string.Empty);

      // WH表記
      this.isValidWHLength = false;
      this.wLength = 0.0;
      this.hLength = 0.0;

      reader.ReadBoolean("isValidWHLength", ref this.isValidWHLength);
      reader.ReadDouble("wLength", ref this.wLength);
      reader.ReadDouble("hLength", ref this.hLength);

      // W×H表記
      this.isWHMode = false;
      this.isWordwrapWH = false;
      this.linespaceWH = 0.0;

      reader.ReadBoolean("isWHMode", ref this.isWHMode);
      reader.ReadBoolean("isWordwrapWH", ref this.isWordwrapWH);
      reader.ReadDouble("linespaceWH", ref this.linespaceWH);

      this.basePositionWHWordwrap = MeasureStyleSetting.Alignment.Center;
      reader.ReadEnum<MeasureStyleSetting.Alignment>("basePositionWHWordwrap", ref this.basePositionWHWordwrap);

      this.textStringWH = string.Empty;
      reader.ReadString("textStringWH", ref this.textStringWH);

      // その他
      this.is3DType = false;
      reader.ReadBoolean("is3DType", ref this.is3DType);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// ディクショナリへデータを書込む処理
    /// </summary>
    /// <param name="writer">ディクショナリライタ</param>
    public override void Write(DictionaryWriter writer)
    {
      // Keys match Read one for one. TextStringWH is written through the property, so null is
      // written as empty.
      base.Write(writer);

      // プリミティブ
      this.primitive.Write(writer, string.Empty);

      // WH表記
      writer.WriteBoolean("isValidWHLength", this.isValidWHLength);
      writer.WriteDouble("wLength", this.wLength);
      writer.WriteDouble("hLength", this.hLength);

      // W×H表記
      writer.WriteBoolean("isWHMode", this.isWHMode);
      writer.WriteBoolean("isWordwrapWH", this.isWordwrapWH);
      writer.WriteDouble("linespaceWH", this.linespaceWH);
      writer.WriteEnum<MeasureStyleSetting.Alignment>("basePositionWHWordwrap", this.basePositionWHWordwrap);

      string str3 = "textStringWH";
      writer.WriteString(str3, this.TextStringWH);

      // その他
      writer.WriteBoolean("is3DType", this.is3DType);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// パラメータ名からパラメータ値を取得
    /// </summary>
    /// <param name="name">パラメータ名</param>
    /// <param name="value">パラメータ値</param>
    public override bool GetParameter(string name, ref string value)
    {
      // Base-class names win. After that each name maps to one property, with FontRatio reported
      // as a percentage (0.8 gives 80). Names of the form OnLineLeft[t] or OnLineRight[t] return
      // the point at t on that drag line, using 0 as the fallback passed to
      // GetParameterBracketToDouble. Any other name returns false.
      if (base.GetParameter(name, ref value))
      {
        return true;
      }
      else if (name == "PaperModel")
      {
        bool paperModel = this.PaperModel;
        value = paperModel.ToString();
      }
      else if (name == "Normal")
      {
        Math.Point normal = this.Normal;
        value = normal.ToString();
      }
      else if (name == "Vector")
      {
        Math.Point vector = this.Vector;
        value = vector.ToString();
      }
      else if (name == "YVector")
      {
        Math.Point yVector = this.YVector;
        value = yVector.ToString();
      }
      else if (name == "PenColor")
      {
        short penColor = this.PenColor;
        value = penColor.ToString();
      }
      else if (name == "PenWidth")
      {
        short penWidth = this.PenWidth;
        value = penWidth.ToString();
      }
      else if (name == "PenPattern")
      {
        short penPattern = this.PenPattern;
        value = penPattern.ToString();
      }
      else if (name == "CGColor")
      {
        uint cGColor = this.CGColor;
        value = cGColor.ToString();
      }
      else if (name == "Offset")
      {
        double offset = this.Offset;
        value = offset.ToString();
      }
      else if (name == "Gap")
      {
        double gap = this.Gap;
        value = gap.ToString();
      }
      else if (name == "FixDragLengthS")
      {
        bool fixDragLengthS = this.FixDragLengthS;
        value = fixDragLengthS.ToString();
      }
      else if (name == "FixDragLengthE")
      {
        bool fixDragLengthE = this.FixDragLengthE;
        value = fixDragLengthE.ToString();
      }
      else if (name == "Length")
      {
        double length = this.Length;
        value = length.ToString();
      }
      else if (name == "HideMeasure")
      {
        bool hideMeasure = this.HideMeasure;
        value = hideMeasure.ToString();
      }
      else if (name == "DragLengthS")
      {
        double dragLengthS = this.DragLengthS;
        value = dragLengthS.ToString();
      }
      else if (name == "DragLengthE")
      {
        double dragLengthE = this.DragLengthE;
        value = dragLengthE.ToString();
      }
      else if (name == "TextDistanceX")
      {
        double textDistanceX = this.TextDistanceX;
        value = textDistanceX.ToString();
      }
      else if (name == "TextDistanceY")
      {
        double textDistanceY = this.TextDistanceY;
        value = textDistanceY.ToString();
      }
      else if (name == "TextLowerSide")
      {
        bool textLowerSide = this.TextLowerSide;
        value = textLowerSide.ToString();
      }
      else if (name == "TextString")
      {
        value = this.TextString;
      }
      else if (name == "TextPoint")
      {
        Math.Point textPoint = this.TextPoint;
        value = textPoint.ToString();
      }
      else if (name == "HideDrag0")
      {
        bool hideDrag = this.HideDrag0;
        value = hideDrag.ToString();
      }
      else if (name == "HideDrag1")
      {
        bool hideDrag = this.HideDrag1;
        value = hideDrag.ToString();
      }
      else if (name == "HideText")
      {
        bool hideText = this.HideText;
        value = hideText.ToString();
      }
      else if (name == "Center")
      {
        Math.Point center = this.Center;
        value = center.ToString();
      }
      else if (name == "DragPoint0")
      {
        Math.Point dragPoint = this.DragPoint0;
        value = dragPoint.ToString();
      }
      else if (name == "DragPoint1")
      {
        Math.Point dragPoint = this.DragPoint1;
        value = dragPoint.ToString();
      }
      else if (name == "MeasurePoint0")
      {
        Math.Point measurePoint0 = this.MeasurePoint0;
        value = measurePoint0.ToString();
      }
      else if (name == "MeasurePoint1")
      {
        Math.Point measurePoint1 = this.MeasurePoint1;
        value = measurePoint1.ToString();
      }
      else if (name == "BasePoint")
      {
        Math.Point basePoint = this.BasePoint;
        value = basePoint.ToString();
      }
      else if (name == "ArrowTypeS")
      {
        EdgeMark.Type arrowTypeS = this.ArrowTypeS;
        value = arrowTypeS.ToString();
      }
      else if (name == "ArrowTypeE")
      {
        EdgeMark.Type arrowTypeE = this.ArrowTypeE;
        value = arrowTypeE.ToString();
      }
      else if (name == "ArrowL")
      {
        float arrowL = this.ArrowL;
        value = arrowL.ToString();
      }
      else if (name == "ArrowW")
      {
        float arrowW = this.ArrowW;
        value = arrowW.ToString();
      }
      else if (name == "ArrowD")
      {
        float arrowD = this.ArrowD;
        value = arrowD.ToString();
      }
      else if (name == "Value")
      {
        value = this.Value;
      }
      else if (name == "Manualed")
      {
        bool manualed = this.Manualed;
        value = manualed.ToString();
      }
      else if (name == "Is3DType")
      {
        bool is3D = this.Is3DType;
        value = is3D.ToString();
      }
      else if (name == "WHMode")
      {
        bool wHMode = this.WHMode;
        value = wHMode.ToString();
      }
      else if (name == "WHValue")
      {
        value = this.ValueWH;
      }
      else if (name == "WHWordwrap")
      {
        bool wordwrapInWH = this.WordwrapInWH;
        value = wordwrapInWH.ToString();
      }
      else if (name == "WHLineVacancy")
      {
        double vacancyInWH = this.LineVacancyInWH;
        value = vacancyInWH.ToString();
      }
      else if (name == "FontName")
      {
        value = this.FontName;
      }
      else if (name == "Bold")
      {
        bool textBold = this.Bold;
        value = textBold.ToString();
      }
      else if (name == "Italic")
      {
        bool textItalic = this.Italic;
        value = textItalic.ToString();
      }
      else if (name == "FontSize")
      {
        double fontSize = this.FontSize;
        value = fontSize.ToString();
      }
      else if (name == "TextColor")
      {
        short textColor = this.TextColor;
        value = textColor.ToString();
      }
      else if (name == "FontRatio")
      {
        double fontRatio = this.FontRatio * 100;
        value = fontRatio.ToString();
      }
      else if (name == "ScaleModePaper")
      {
        bool scaleModePaper = this.ScaleModePaper;
        value = scaleModePaper.ToString();
      }
      else if (name == "StandardScale")
      {
        double standardScale = this.StandardScale;
        value = standardScale.ToString();
      }
      else if (name == "DigitNumber")
      {
        int digitNumber = this.DigitNumber;
        value = digitNumber.ToString();
      }
      else if (name == "CharVacancy")
      {
        double charVacancy = this.CharVacancy;
        value = charVacancy.ToString();
      }
      else if (name == "VerticalMargin")
      {
        double verticalMargin = this.VerticalMargin;
        value = verticalMargin.ToString();
      }
      else if (name == "Background")
      {
        bool background = this.Background;
        value = background.ToString();
      }
      else if (name == "Billboard")
      {
        bool billboard = this.Billboard;
        value = billboard.ToString();
      }
      else if (name == "TextReverse")
      {
        bool textReverse = this.TextReverse;
        value = textReverse.ToString();
      }
      else if (name == "TextShowZero")
      {
        bool textShowZero = this.TextShowZero;
        value = textShowZero.ToString();
      }
      else if (name == "TextCommaOff")
      {
        bool textCommaOff = this.TextCommaOff;
        value = textCommaOff.ToString();
      }
      else if (name == "MeasureBaseAlignment")
      {
        Alignment textPosition = this.TextAlignment;
        value = textPosition.ToString();
      }
      else if (name == "PrefixString")
      {
        value = this.PrefixString;
      }
      else if (name == "SuffixString")
      {
        value = this.SuffixString;
      }
      else
      {
        var parameterName = StringConvert.GetParameterName(name);
        double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);

        if (parameterName == "OnLineLeft")
        {
          Math.Point onLine = this.get_OnLineLeft(interpolater);
          value = onLine.ToString();
        }
        else if (parameterName == "OnLineRight")
        {
          Math.Point onLine = this[interpolater];
          value = onLine.ToString();
        }
        else
        {
          GC.KeepAlive(this);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// パラメータ名を指定してパラメータ値をセット
    /// </summary>
    /// <param name="name">パラメータ名</param>
    /// <param name="value">パラメータ値</param>
    public override bool SetParameter(string name, string value)
    {
      // Mirrors GetParameter through the property setters, so Backup and each setter's side
      // effects apply. FontRatio takes a percentage (80 gives 0.8). YVector and the OnLine names
      // cannot be set, and unknown names return false.
      if (base.SetParameter(name, value))
      {
        return true;
      }
      else
      {
        if (name == "Normal")
        {
          var normal = Math.Point.Parse(value);
          this.Normal = normal;
        }
        else if (name == "Vector")
        {
          var vector = Math.Point.Parse(value);
          this.Vector = vector;
        }
        else if (name == "PaperModel")
        {
          this.PaperModel = StringConvert.ToBoolean(value);
        }
        else if (name == "PenColor")
        {
          this.PenColor = StringConvert.ToInt16(value);
        }
        else if (name == "PenWidth")
        {
          this.PenWidth = StringConvert.ToInt16(value);
        }
        else if (name == "PenPattern")
        {
          this.PenPattern = StringConvert.ToInt16(value);
        }
        else if (name == "CGColor")
        {
          this.CGColor = StringConvert.ToUInt32(value);
        }
        else if (name == "Offset")
        {
          this.Offset = StringConvert.ToDouble(value);
        }
        else if (name == "Gap")
        {
          this.Gap = StringConvert.ToDouble(value);
        }
        else if (name == "FixDragLengthS")
        {
          this.FixDragLengthS = StringConvert.ToBoolean(value);
          // The lock is read back after it is set and passed to the neighbour on the same side.
          this.ReviseNeighborFixDragLength(0, this.FixDragLengthS);
        }
        else if (name == "FixDragLengthE")
        {
          this.FixDragLengthE = StringConvert.ToBoolean(value);
          this.ReviseNeighborFixDragLength(1, this.FixDragLengthE);
        }
        else if (name == "Length")
        {
          this.Length = StringConvert.ToDouble(value);
        }
        else if (name == "HideMeasure")
        {
          this.HideMeasure = StringConvert.ToBoolean(value);
        }
        else if (name == "DragLengthS")
        {
          this.DragLengthS = StringConvert.ToDouble(value);
        }
        else if (name == "DragLengthE")
        {
          this.DragLengthE = StringConvert.ToDouble(value);
        }
        else if (name == "TextDistanceX")
        {
          this.TextDistanceX = StringConvert.ToDouble(value);
        }
        else if (name == "TextDistanceY")
        {
          this.TextDistanceY = StringConvert.ToDouble(value);
        }
        else if (name == "TextLowerSide")
        {
          this.TextLowerSide = StringConvert.ToBoolean(value);
        }
        else if (name == "TextString")
        {
          this.TextString = value;
        }
        else if (name == "TextPoint")
        {
          var textPoint = Math.Point.Parse(value);
          this.TextPoint = textPoint;
        }
        else if (name == "HideDrag0")
        {
          this.HideDrag0 = StringConvert.ToBoolean(value);
        }
        else if (name == "HideDrag1")
        {
          this.HideDrag1 = StringConvert.ToBoolean(value);
        }
        else if (name == "HideText")
        {
          this.HideText = StringConvert.ToBoolean(value);
        }
        else if (name == "Center")
        {
          var center = Math.Point.Parse(value);
          this.Center = center;
        }
        else if (name == "BasePoint")
        {
          var basePoint = Math.Point.Parse(value);
          this.BasePoint = basePoint;
        }
        else if (name == "DragPoint0")
        {
          var dragPoint = Math.Point.Parse(value);
          this.DragPoint0 = dragPoint;
        }
        else if (name == "DragPoint1")
        {
          var dragPoint = Math.Point.Parse(value);
          this.DragPoint1 = dragPoint;
        }
        else if (name == "MeasurePoint0")
        {
          var measurePoint = Math.Point.Parse(value);
          this.MeasurePoint0 = measurePoint;
        }
        else if (name == "MeasurePoint1")
        {
          var measurePoint = Math.Point.Parse(value);
          this.MeasurePoint1 = measurePoint;
        }
        else if (name == "ArrowTypeS")
        {
          this.ArrowTypeS = StringConvert.ToEnum<EdgeMark.Type>(value);
        }
        else if (name == "ArrowTypeE")
        {
          this.ArrowTypeE = StringConvert.ToEnum<EdgeMark.Type>(value);
        }
        else if (name == "ArrowL")
        {
          this.ArrowL = StringConvert.ToSingle(value);
        }
        else if (name == "ArrowW")
        {
          this.ArrowW = StringConvert.ToSingle(value);
        }
        else if (name == "ArrowD")
        {
          this.ArrowD = StringConvert.ToSingle(value);
        }
        else if (name == "Value")
        {
          this.Value = value;
        }
        else if (name == "Manualed")
        {
          this.Manualed = StringConvert.ToBoolean(value);
        }
        else if (name == "Is3DType")
        {
          this.Is3DType = StringConvert.ToBoolean(value);
        }
        else if (name == "WHMode")
        {
          this.WHMode = StringConvert.ToBoolean(value);
        }
        else if (name == "WHValue")
        {
          this.ValueWH = value;
        }
        else if (name == "WHWordwrap")
        {
          this.WordwrapInWH = StringConvert.ToBoolean(value);
        }
        else if (name == "WHLineVacancy")
        {
          this.LineVacancyInWH = StringConvert.ToDouble(value);
        }
        else if (name == "DigitNumber")
        {
          this.DigitNumber = StringConvert.ToInt32(value);
        }
        else if (name == "FontName")
        {
          this.FontName = value;
        }
        else if (name == "Bold")
        {
          this.Bold = StringConvert.ToBoolean(value);
        }
        else if (name == "Italic")
        {
          this.Italic = StringConvert.ToBoolean(value);
        }
        else if (name == "TextColor")
        {
          this.TextColor = StringConvert.ToInt16(value);
        }
        else if (name == "FontSize")
        {
          this.FontSize = StringConvert.ToDouble(value);
        }
        else if (name == "FontRatio")
        {
          this.FontRatio = StringConvert.ToDouble(value) * 0.01;
        }
        else if (name == "ScaleModePaper")
        {
          this.ScaleModePaper = StringConvert.ToBoolean(value);
        }
        else if (name == "StandardScale")
        {
          this.StandardScale = StringConvert.ToDouble(value);
        }
        else if (name == "CharVacancy")
        {
          this.CharVacancy = StringConvert.ToDouble(value);
        }
        else if (name == "VerticalMargin")
        {
          this.VerticalMargin = StringConvert.ToDouble(value);
        }
        else if (name == "Background")
        {
          this.Background = StringConvert.ToBoolean(value);
        }
        else if (name == "Billboard")
        {
          this.Billboard = StringConvert.ToBoolean(value);
        }
        else if (name == "TextReverse")
        {
          this.TextReverse = StringConvert.ToBoolean(value);
        }
        else if (name == "TextShowZero")
        {
          this.TextShowZero = StringConvert.ToBoolean(value);
        }
        else if (name == "TextCommaOff")
        {
          this.TextCommaOff = StringConvert.ToBoolean(value);
        }
        else if (name == "MeasureBaseAlignment")
        {
          this.TextAlignment = StringConvert.ToEnum<ValleLia.Drawing.Text.Alignment>(value);
        }
        else if (name == "PrefixString")
        {
          this.PrefixString = value;
        }
        else if (name == "SuffixString")
        {
          this.SuffixString = value;
        }
        else
        {
          return false;
        }

        return true;
      }
    }

    /// <summary>
    /// プロパティの値が適切か確認します。
    /// </summary>
    /// <param name="errs">エラーメッセージを格納する文字列コレクション。</param>
    /// <returns>プロパティの値が適切なら true。適切でないと判断されたら false。</returns>
    public override bool CheckParameters(StringCollection errs)
    {
      bool isOK = true;

      // Checks stop at the first failing group, so a negative length hides any font error and at
      // most one message is added. Length 0 passes, while size and ratio must be strictly
      // positive.
      if (this.Length < 0)
      {
        isOK = false;
        if (errs != null)
        {
          errs.Add("長さに0以下の数値は指定できません");
        }
      }
      else
      {
        if (this.FontSize <= 0)
        {
          isOK = false;
          if (errs != null)
          {
            errs.Add("サイズに0以下の数値は指定できません");
          }
        }
        else
        {
          if (this.FontRatio <= 0)
          {
            isOK = false;
            if (errs != null)
            {
              errs.Add("縦横比に0以下の数値は指定できません");
            }
          }
        }
      }

      GC.KeepAlive(this);
      return isOK;
    }

    /// <summary>
    /// パラメータリンクするパラメータ名リストを取得します
    /// </summary>
    public override StringCollection GetParameterNamesOfParameterLink()
    {
      // W×H entries appear only when W×H values are available, and the deeper ones only when the
      // mode is on and wrapping. StandardScale appears only when the scale is not paper-based.
      var sc = base.GetParameterNamesOfParameterLink();

      sc.Add("Common.PaperModel");
      sc.Add("Design.PenColor");
      sc.Add("Design.PenWidth");
      sc.Add("Design.PenPattern");
      sc.Add("Design.CGColor");
      sc.Add("Basic.Value");
      sc.Add("Basic.Manualed");
      sc.Add("Basic.Is3DType");

      if (this.isValidWHLength)
      {
        sc.Add("MeasureWHNotation.WHMode");
        if (this.WHMode == true)
        {
          sc.Add("MeasureWHNotation.WHValue");
          sc.Add("MeasureWHNotation.WHWordwrap");
          if (this.WordwrapInWH == true)
          {
            sc.Add("MeasureWHNotation.WHLineVacancy");
          }
        }
      }

      sc.Add("Shape.Gap");
      sc.Add("Shape.Offset");
      sc.Add("Shape.FixDragLengthS");
      sc.Add("Shape.FixDragLengthE");

      sc.Add("Arrow.ArrowTypeS");
      sc.Add("Arrow.ArrowTypeE");
      sc.Add("Arrow.ArrowW");
      sc.Add("Arrow.ArrowL");
      sc.Add("Arrow.ArrowD");

      sc.Add("MeasureValue.FontName");
      sc.Add("MeasureValue.Bold");
      sc.Add("MeasureValue.Italic");
      sc.Add("MeasureValue.FontRatio");
      sc.Add("MeasureValue.FontSize");
      sc.Add("MeasureValue.ScaleModePaper");
      if (!this.ScaleModePaper)
      {
        sc.Add("MeasureValue.StandardScale");
      }

      sc.Add("MeasureValue.DigitNumber");
      sc.Add("MeasureValue.TextShowZero");
      sc.Add("MeasureValue.TextCommaOff");
      sc.Add("MeasureValue.CharVacancy");
      sc.Add("MeasureValue.VerticalMargin");
      sc.Add("MeasureValue.Background");
      sc.Add("MeasureValue.Billboard");
      sc.Add("MeasureValue.TextReverse");
      sc.Add("MeasureValue.MeasureBaseAlignment");

      sc.Add("Geometry.BasePoint");

      sc.Add("Display.HideDrag0");
      sc.Add("Display.HideDrag1");
      sc.Add("Display.HideText");

      GC.KeepAlive(this);

      return sc;
    }

    /// <summary>
    /// プロパティIDリストを取得します
    /// </summary>
    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
    {
      // Builds the same list as for parameter links, plus TextColor, Normal and Vector, and prefix
      // and suffix only for automatic measures.
      var sc = base.GetPropertyIDs(arg);

      sc.Add("Common.PaperModel");
      sc.Add("Design.PenColor");
      sc.Add("Design.PenWidth");
      sc.Add("Design.PenPattern");
      sc.Add("Design.CGColor");
      sc.Add("Basic.Value");
      sc.Add("Basic.Manualed");
      sc.Add("Basic.Is3DType");

      if (this.isValidWHLength)
      {
        sc.Add("MeasureWHNotation.WHMode");
        if (this.WHMode == true)
        {
          sc.Add("MeasureWHNotation.WHValue");
          sc.Add("MeasureWHNotation.WHWordwrap");
          if (this.WordwrapInWH == true)
          {
            sc.Add("MeasureWHNotation.WHLineVacancy");
          }
        }
      }

      sc.Add("Shape.Gap");
      sc.Add("Shape.Offset");
      sc.Add("Shape.FixDragLengthS");
      sc.Add("Shape.FixDragLengthE");

      sc.Add("Arrow.ArrowTypeS");
      sc.Add("Arrow.ArrowTypeE");
      sc.Add("Arrow.ArrowW");
      sc.Add("Arrow.ArrowL");
      sc.Add("Arrow.ArrowD");

      sc.Add("MeasureValue.FontName");
      sc.Add("MeasureValue.Bold");
      sc.Add("MeasureValue.Italic");
      sc.Add("MeasureValue.TextColor");
      sc.Add("MeasureValue.FontRatio");
      sc.Add("MeasureValue.FontSize");
      sc.Add("MeasureValue.ScaleModePaper");
      if (!this.ScaleModePaper)
      {
        sc.Add("MeasureValue.StandardScale");
      }

      sc.Add("MeasureValue.DigitNumber");
      sc.Add("MeasureValue.TextShowZero");
      sc.Add("MeasureValue.TextCommaOff");
      sc.Add("MeasureValue.CharVacancy");
      sc.Add("MeasureValue.VerticalMargin");
      sc.Add("MeasureValue.Background");
      sc.Add("MeasureValue.Billboard");
      sc.Add("MeasureValue.TextReverse");
      sc.Add("MeasureValue.MeasureBaseAlignment");

      if (!this.Manualed)
      {
        sc.Add("MeasureValue.PrefixString");
        sc.Add("MeasureValue.SuffixString");
      }

      sc.Add("Geometry.BasePoint");
      sc.Add("Geometry.Normal");
      sc.Add("Geometry.Vector");

      sc.Add("Display.HideDrag0");
      sc.Add("Display.HideDrag1");
      sc.Add("Display.HideText");

      GC.KeepAlive(this);
      return sc;
    }

    /// <summary>
    /// 図形IDが置き換えられた場合の処理
    /// </summary>
    public override void ReplacedEntityID(ReplacedInformation info)
    {
      base.ReplacedEntityID(info);

      // リンク元エンティティが変更されたかもしれないので、
      // W×H情報を更新
      this.UpdateWHInformation();
    }

    /// <summary>
    /// 文字を持つ図形ならtrue
    /// </summary>
    public override bool IsExpSelText()
    {
      return true;
    }

    /// <summary>
    /// 文字の尺度を取得
    /// </summary>
    public override double GetExpSelTextScale()
    {
      return this.StandardScale;
    }

    /// <summary>
    /// 文字のサイズを取得
    /// </summary>
    public override double GetExpSelTextSize()
    {
      return this.FontSize;
    }

    /// <summary>
    /// リンク先エンティティが削除された時の処理
    /// </summary>
    /// <param name="linkageName">linkageItemの名称</param>
    /// <param name="senderEntity">リンク先エンティティ</param>
    /// <param name="parameter1">linkageItemのparameter1</param>
    /// <param name="parameter2">linkageItemのparameter2</param>
    /// <returns>他の図形への削除通知を終了する場合は true を返します。</returns>
    public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
    {
      if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
      {
        return true;
      }

      // Losing a neighbour shows that side's drag line again. Losing any other link may remove the
      // W×H source, so those values are recomputed. Returning false lets other entities be
      // notified as well.
      if (linkageName == "NeighborMeasure0")
      {
        this.HideDrag0 = false;
      }
      else if (linkageName == "NeighborMeasure1")
      {
        this.HideDrag1 = false;
      }
      else
      {
        // リンク元エンティティが削除されたかもしれないので、W×H情報を更新
        this.UpdateWHInformation();
      }

      return false;
    }

    /// <summary>
    /// リンク図形への通知処理の後の処理
    /// </summary>
    public override void AfterNotifyLinkedEntity()
    {
      // After the linked entities are notified, the chain is rebuilt from this measure.
      this.UpdateMeasureLinkageItems();
    }

    /// <summary>
    /// 描画用エンティティを作成して返します
    /// </summary>
    /// <param name="drawingSurface">描画面</param>
    /// <returns>描画用エンティティを返します</returns>
    public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
    {
      DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);

      if (drawEntity == null)
      {
        return null;
      }

      // When the normal is edge-on to the view (its transformed Z is near zero), only a dummy
      // point is drawn, at the average of the two measure points and the two offset points.
      if (drawingSurface != null)
      {
        Matrix m = drawingSurface.TransformMatrix;
        Math.Point nor = this.primitive.Normal * m;

        if (Calc.IsNearZero(nor.Z))
        {
          // 描画面に垂直な場合はダミー点のみ描画
          var dummyPoint = new Primitives.Point();
          Math.Point offsetPoint1 = this.primitive[drawingSurface];
          Math.Point offsetPoint0 = this.primitive.get_OffsetPoint0(drawingSurface);
          Math.Point measurePoint1 = this.MeasurePoint1;
          dummyPoint.Location = (this.MeasurePoint0 + measurePoint1 + offsetPoint0 + offsetPoint1) / 4;
          dummyPoint.AddDrawItemsToDummyPoint(drawEntity, drawingSurface);
          GC.KeepAlive(this);
          return drawEntity;
        }
      }

      var isRubber = drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Rubber;
      Primitive primitive = this.CreateWHNotationPrimitive(isRubber);

      // In check mode the colour goes onto a clone, or onto the W×H clone, leaving the stored
      // primitive untouched. Otherwise the stored primitive is drawn directly when there is no W×H
      // variant.
      if (CheckMode)
      {
        if (primitive == null)
        {
          primitive = this.primitive.Clone();
        }

        Color color = GetDisplayCheckColor();
        primitive.SetPenColor(color);
      }
      else
      {
        if (primitive == null)
        {
          primitive = this.primitive;
        }
      }

      primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

      GC.KeepAlive(this);
      return drawEntity;
    }

    /// <summary>
    /// キー、端点、ノード点を作成して返します
    /// </summary>
    /// <param name="drawingSurface">描画面</param>
    /// <returns>キーリストを返します</returns>
    public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
    {
      SearchPoints searchPoints = new SearchPoints();

      if (drawingSurface != null)
      {
        Matrix m = drawingSurface.TransformMatrix;
        Math.Point nor = this.primitive.Normal * m;
        // Edge-on measures offer no snap points.
        if (Calc.IsNearZero(nor.Z))
        {
          GC.KeepAlive(this);
          return searchPoints;
        }
      }

      // Hidden drag points are not snap targets. Measure points and both drag lines are always
      // registered, the lines as OnLineLeft and OnLineRight.
      if (!this.HideDrag0)
      {
        Math.Point destPoint = this.DragPoint0;
        searchPoints.AddPoint("DragPoint0", destPoint, drawingSurface);
      }

      if (!this.HideDrag1)
      {
        Math.Point destPoint = this.DragPoint1;
        searchPoints.AddPoint("DragPoint1", destPoint, drawingSurface);
      }

      Math.Point srcPoint = this.MeasurePoint0;
      searchPoints.AddPoint("MeasurePoint0", srcPoint, drawingSurface);

      Math.Point srcPoint2 = this.MeasurePoint1;
      searchPoints.AddPoint("MeasurePoint1", srcPoint2, drawingSurface);

      Math.Point destPoint0 = this.DragPoint0;
      Math.Point srcPoint0 = this.MeasurePoint0;
      Math.Line textDistance = new Math.Line(srcPoint0, destPoint0);
      searchPoints.AddOnLine("OnLineLeft", textDistance, drawingSurface);

      Math.Point destPoint1 = this.DragPoint1;
      Math.Point srcPoint1 = this.MeasurePoint1;
      Math.Line textDistance1 = new Math.Line(srcPoint1, destPoint1);
      searchPoints.AddOnLine("OnLineRight", textDistance1, drawingSurface);

      GC.KeepAlive(this);
      return searchPoints;
    }

    /// <summary>
    /// トラッカの一覧を作成して返します
    /// </summary>
    /// <param name="drawingSurface">描画面</param>
    /// <returns>トラッカリストを返します</returns>
    public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
    {
      Tracker tracker;
      Trackers trackers = new Trackers();

      if (drawingSurface != null)
      {
        Matrix matrix = drawingSurface.TransformMatrix;
        Math.Point nor = this.primitive.Normal * matrix;
        // Edge-on measures get no trackers.
        if (Calc.IsNearZero(nor.Z))
        {
          GC.KeepAlive(this);
          return trackers;
        }
      }

      Math.Point destPoint = default(Math.Point);

      // 寸法値
      if (!this.HideText)
      {
        // The two text handles sit at the midpoints of opposite edges of the text box. The box
        // comes from the W×H variant when it applies, because its text differs from the stored
        // one.
        Primitives.Measure whPrimitive = this.CreateWHNotationPrimitive();

        Math.Point[] points;
        if (whPrimitive != null)
        {
          points = whPrimitive.GetTextEdge(drawingSurface);
        }
        else
        {
          points = this.primitive.GetTextEdge(drawingSurface);
        }

        // 文字列の辺の中点
        Math.Point normal = this.Normal;
        Math.Point vector = this.Vector;
        tracker = this.CreateModifyOnPlaneTracker(drawingSurface, "MeasureTextPoint", (points[0] + points[3]) / 2d, (points[0] + points[3]) / 2d, normal, vector, true);
        trackers.Add(tracker);

        // 文字列の反対側の辺の中点
        Math.Point normal1 = this.Normal;
        Math.Point vector1 = this.Vector;
        tracker = this.CreateModifyOnPlaneTracker(drawingSurface, "MeasureTextPoint", (points[1] + points[2]) / 2d, (points[1] + points[2]) / 2d, normal1, vector1, true);
        trackers.Add(tracker);
      }

      // 始点側引出長
      destPoint = this.primitive.get_OffsetPoint0(drawingSurface);
      Math.Point vector2 = this.YVector * -1;

      // Offset handles move along −YVector through ModifyOnAxis. With a zero drag length they
      // still hit-test but show no key.
      tracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, PrmName.get_OffsetPoints(0), destPoint, destPoint, vector2, SystemColorNo.ModifyTracker3);

      if (Calc.IsNearZero(this.DragLengthS) && tracker != null)
      {
        // 当たり判定はしてよいが、キーを出してはいけない
        tracker.Mode = TrackerMode.DisableKey;
      }

      trackers.Add(tracker);

      // 終点側引出長
      destPoint = this.primitive[drawingSurface];
      Math.Point vector3 = this.YVector * -1;

      tracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, PrmName.get_OffsetPoints(1), destPoint, destPoint, vector3, SystemColorNo.ModifyTracker3);

      if (Calc.IsNearZero(this.DragLengthE) && tracker != null)
      {
        // 当たり判定はしてよいが、キーを出してはいけない
        tracker.Mode = TrackerMode.DisableKey;
      }

      trackers.Add(tracker);

      // 両側の引出長
      Math.Point dragPoint0 = this.primitive.get_OffsetPoint0(drawingSurface);
      Math.Point dragPoint1 = this.primitive[drawingSurface];

      // The middle handle sits between both offset points and starts from the mean drag length, so
      // 200 and 400 give 300. ModifyOnAxis then sets both sides to the new value.
      Math.Point center = (dragPoint0 + dragPoint1) / 2;
      double dragLength = (this.DragLengthS + this.DragLengthE) / 2;
      Math.Point vector4 = this.YVector * -1;

      tracker = this.CreateModifyLeadCenterPointOnAxisTracker(drawingSurface, "OffsetPoint", center, center, vector4, dragLength);
      trackers.Add(tracker);

      // 中央点
      Math.Point tPoint, tVector;
      tPoint = this.Center;
      tVector = this.YVector;
      // MeasureTopPoint shifts the whole dimension line along YVector through
      // ModifyPointOfMeasure.
      tracker = this.CreateModifyPointOfMeasureTracker(drawingSurface, "MeasureTopPoint", tPoint, tPoint, tVector);
      trackers.Add(tracker);

      // 始点側測定点
      Math.Point midCenter = this.MeasurePoint0;
      // The measure-point handles sit halfway between each measure point and its offset point,
      // moving along −Vector or Vector. ModifyOnAxis turns their movement into a length change.
      destPoint = (this.primitive.get_OffsetPoint0(drawingSurface) + midCenter) / 2;
      Math.Point vector5 = this.Vector * -1;

      tracker = this.CreateModifyMeasureOnAxisTracker(drawingSurface, "MeasureLeftPoint", destPoint, destPoint, vector5);

      if (Calc.IsNearZero(this.DragLengthS) && tracker != null)
      {
        // 当たり判定はしてよいが、キーを出してはいけない
        tracker.Mode = TrackerMode.DisableKey;
      }

      trackers.Add(tracker);

      // 終点側測定点
      midCenter = this.MeasurePoint1;
      Math.Point point = (this.primitive[drawingSurface] + midCenter) / 2;
      Math.Point cutVector = this.Vector;

      tracker = this.CreateModifyMeasureOnAxisTracker(drawingSurface, "MeasureRightPoint", point, point, cutVector);

      if (Calc.IsNearZero(this.DragLengthE) && tracker != null)
      {
        // 当たり判定はしてよいが、キーを出してはいけない
        tracker.Mode = TrackerMode.DisableKey;
      }

      trackers.Add(tracker);

      // 始点側のリンクトラッカ（リンクされている場合はリンク先の座標）
      if (this.GetLinkagePoint(0, ref destPoint))
      {
        // Link trackers sit at the linked target point when it resolves, and at the drag point
        // otherwise.
        tracker = this.CreateLinkTracker(drawingSurface, "DragPoint0", destPoint);
      }
      else
      {
        Math.Point dragPoint = this.DragPoint0;
        tracker = this.CreateLinkTracker(drawingSurface, "DragPoint0", dragPoint);
      }

      trackers.Add(tracker);

      // 終点側のリンクトラッカ（リンクされている場合はリンク先の座標）
      if (this.GetLinkagePoint(1, ref destPoint))
      {
        tracker = this.CreateLinkTracker(drawingSurface, "DragPoint1", destPoint);
      }
      else
      {
        Math.Point dragPoint = this.DragPoint1;
        tracker = this.CreateLinkTracker(drawingSurface, "DragPoint1", dragPoint);
      }

      trackers.Add(tracker);

      // 引出線の回転トラッカ
      tracker = null;
      Matrix m = drawingSurface.TransformMatrix;
      Math.Point vector6 = this.Vector * m;

      // Rotate handles for the drag lines exist only when Vector has a Z component on this
      // surface.
      if (!Calc.IsNearZero(vector6.Z))
      {
        Math.Point vector7 = this.YVector;
        if (drawingSurface != null)
        {
          Matrix m_0 = drawingSurface.TransformMatrix;
          vector7 *= m_0;
        }

        double angle = vector7.AngleXY();

        Math.Point vector8 = this.YVector;
        // The handle's base direction follows the side the drag line points to: against YVector it
        // uses YVector and angle, otherwise −YVector and angle − 180.
        if (((this.DragPoint0 - this.MeasurePoint0).ComponentsOfVector(vector8)) < 0)
        {
          tracker = this.CreateAxisRotateTracker(drawingSurface, "DragPoint0", this.MeasurePoint0, this.DragPoint0, this.YVector, angle);
        }
        else
        {
          tracker = this.CreateAxisRotateTracker(drawingSurface, "DragPoint0", this.MeasurePoint0, this.DragPoint0, -this.YVector, angle - 180);
        }

        trackers.Add(tracker);

        Math.Point vector9 = this.YVector;
        if (((this.DragPoint1 - this.MeasurePoint1).ComponentsOfVector(vector9)) < 0)
        {
          tracker = this.CreateAxisRotateTracker(drawingSurface, "DragPoint1", this.MeasurePoint1, this.DragPoint1, this.YVector, angle);
        }
        else
        {
          tracker = this.CreateAxisRotateTracker(drawingSurface, "DragPoint1", this.MeasurePoint1, this.DragPoint1, -this.YVector, angle - 180);
        }

        trackers.Add(tracker);
      }

      // 引出線がない場合、またはリンクがない場合は回転と移動トラッカを作成
      if ((Calc.IsNearZero(this.DragLengthS) || this.HideDrag0) && (Calc.IsNearZero(this.DragLengthE) || this.HideDrag1) || (base.CountLinkageItem() == 0))
      {
        // Rotate and move handles at the centre of the four corner points are added when neither
        // side shows a drag line with length, or when nothing is linked at all.
        Math.Point center1 = (this.MeasurePoint0 + this.MeasurePoint1 + this.primitive.get_OffsetPoint0(drawingSurface) + this.primitive[drawingSurface]) / 4;
        Math.Point vector = -this.Vector;
        Math.Point normal = this.Normal;
        tracker = this.CreateRotateTracker(drawingSurface, center1, base.GetRotateTrackerAngle(normal, vector, drawingSurface));
        trackers.Add(tracker);
        tracker = this.CreateMoveTracker(drawingSurface, center1);
        trackers.Add(tracker);
      }

      GC.KeepAlive(this);

      return trackers;
    }

    /// <summary>
    /// 陰線処理用エンティティを作成します（寸法では作成しません）
    /// </summary>
    /// <param name="drawingSurface">描画面</param>
    /// <param name="gap">ギャップ部分を指定します</param>
    /// <returns>常にnull</returns>
    public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
    {
      // Measures never take part in hidden-line processing.
      return null;
    }

    /// <summary>
    /// 影付き用図形を作成して返します
    /// </summary>
    /// <param name="shadingDocument">影付き</param>
    /// <returns>影付き用図形を返します</returns>
    public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
    {
      // Nothing is produced unless the shading settings ask for measures.
      if (!((ShadingCreateSettings)shadingDocument.Settings).CreateMeasure)
      {
        return null;
      }

      var shadingEntity = base.CreateBasicShadingEntity(shadingDocument);

      if (shadingEntity == null)
      {
        return null;
      }

      var primitive = this.CreateWHNotationPrimitive();
      // As in CreateDrawEntity, check mode colours a clone, so the stored primitive keeps its CG
      // colour.
      if (CheckMode)
      {
        if (primitive == null)
        {
          primitive = (Primitives.Measure)this.primitive.Clone();
        }

        Color color = GetDisplayCheckColor();
        primitive.SetCGColor(color);
      }
      else
      {
        if (primitive == null)
        {
          primitive = this.primitive;
        }
      }

      primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);

      GC.KeepAlive(this);
      return shadingEntity;
    }

    /// <summary>
    /// 包囲箱を取得します
    /// </summary>
    public override Box GetBoundingBox()
    {
      Box result = this.primitive.GetBoundingBox();
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// ビューポートのクリップ用箱と交差する部分を持つならtrue
    /// </summary>
    public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
    {
      Math.Point destPoint = this.primitive.EndPoint;
      Math.Point srcPoint = this.primitive.StartPoint;
      // The measure line and both drag lines are each tested, and any hit counts.
      if (clipBox.Intersects(srcPoint, destPoint))
      {
        GC.KeepAlive(this);
        return true;
      }

      Math.Point dragPoint = this.primitive.DragPoint0;
      Math.Point point = this.primitive.StartPoint;
      if (clipBox.Intersects(point, dragPoint))
      {
        GC.KeepAlive(this);
        return true;
      }

      Math.Point dragPoint1 = this.primitive.DragPoint1;
      Math.Point pre1Point1 = this.primitive.EndPoint;
      if (clipBox.Intersects(pre1Point1, dragPoint1))
      {
        GC.KeepAlive(this);
        return true;
      }

      return false;
    }

    /// <summary>
    /// 始点側引出端点にリンクするエンティティの登録
    /// </summary>
    /// <param name="entity">リンク先エンティティ</param>
    /// <param name="propertyName">リンク先プロパティ名</param>
    public void AddLink_DragPoint0(DbEntity entity, string propertyName)
    {
      // A 3D measure refuses measure targets. Otherwise the link is added, and the drag point is
      // set at once from the target's parameter value when the target provides one.
      string parameter = null;

      if (this.Is3DType == false || (entity is Measure) == false)
      {
        this.AddLinkItem("DragPoint0", entity, propertyName);

        if (entity != null)
        {
          parameter = null;
          if (entity.GetParameter(propertyName, ref parameter))
          {
            this.SetParameter("DragPoint0", parameter);
          }
        }
      }
    }

    /// <summary>
    /// 終点側引出端点にリンクするエンティティの登録
    /// </summary>
    /// <param name="entity">リンク先エンティティ</param>
    /// <param name="propertyName">リンク先プロパティ名</param>
    public void AddLink_DragPoint1(DbEntity entity, string propertyName)
    {
      string parameter = null;

      if (this.Is3DType == false || (entity is Measure) == false)
      {
        this.AddLinkItem("DragPoint1", entity, propertyName);

        if (entity != null)
        {
          parameter = null;
          if (entity.GetParameter(propertyName, ref parameter))
          {
            this.SetParameter("DragPoint1", parameter);
          }
        }
      }
    }

    /// <summary>
    /// NeighborMeasure0にリンクする寸法の登録
    /// </summary>
    /// <param name="entity">リンク先エンティティ</param>
    /// <param name="propertyName">リンク先プロパティ名</param>
    public void AddLink_NeighborMeasure0(DbEntity entity, string propertyName)
    {
      // Neighbour links are made only between measures that are both 2D.
      if (this.Is3DType == false)
      {
        Measure measure = entity as Measure;
        if (measure != null && measure.Is3DType == false)
        {
          this.AddLinkItem("NeighborMeasure0", entity, propertyName);
        }
      }
    }

    /// <summary>
    /// NeighborMeasure1にリンクする寸法の登録
    /// </summary>
    /// <param name="entity">リンク先エンティティ</param>
    /// <param name="propertyName">リンク先プロパティ名</param>
    public void AddLink_NeighborMeasure1(DbEntity entity, string propertyName)
    {
      if (this.Is3DType == false)
      {
        Measure measure = entity as Measure;
        if (measure != null && measure.Is3DType == false)
        {
          this.AddLinkItem("NeighborMeasure1", entity, propertyName);
        }
      }
    }

    /// <summary>
    /// リンク登録処理
    /// </summary>
    /// <param name="LinkageName">リンクアイテムの名前</param>
    /// <param name="entity">リンク先エンティティ</param>
    /// <param name="propertyName">リンク先プロパティ名</param>
    /// <returns>リンクの登録に成功した場合はtrue,失敗した場合はfalse</returns>
    public bool AddLinkItem(string LinkageName, DbEntity entity, string propertyName)
    {
      string parameter = null;

      // Backup runs before the checks, so an undo step is recorded even when the link ends up
      // removed.
      this.Backup();

      // Links to this measure itself, to a null entity, or to a parameter the target cannot
      // provide are refused. A refused link also deletes any existing link of that name.
      if ((entity != null) && (entity.ID != this.ID))
      {
        parameter = null;

        if (entity.GetParameter(propertyName, ref parameter))
        {
          base.AddLinkageItem(LinkageName, entity, propertyName, null);
          return true;
        }
      }

      base.DeleteLinkageItem(LinkageName);
      return false;
    }

    /// <summary>
    /// 指定のキーのリンク情報を取得
    /// </summary>
    /// <param name="linkageName">リンクアイテムの名前</param>
    public LinkageItem GetLinkItem(string linkageName)
    {
      return base.GetLinkageItem(linkageName);
    }

    /// <summary>
    /// リンク図形が寸法の引出線の場合は、その引出線のリンク先図形にする。
    /// </summary>
    /// <param name="entity">リンク図形</param>
    /// <param name="propertyName">リンク図形のプロパティ名称</param>
    public void ReviseLinkEntity(ref DbEntity entity, ref string propertyName)
    {
      // When the target is a measure and propertyName names one of its sides, the pair is replaced
      // by whatever that side's drag link points to, so a new link reaches the underlying entity.
      // Unlinked sides and missing entities leave the pair unchanged.
      LinkageItem link;

      var measure = entity as Measure;

      if (measure != null)
      {
        int dragLineNo = this.PointNameToDragLineNoWithOnLine(propertyName);
        if (dragLineNo == -1)
        {
          return;
        }

        if (dragLineNo == 0)
        {
          link = measure.GetLinkageItem("DragPoint0");
        }
        else if (dragLineNo == 1)
        {
          link = measure.GetLinkageItem("DragPoint1");
        }
        else
        {
          GC.KeepAlive(this);
          return;
        }

        if (link == null)
        {
          return;
        }

        DbEntity tempEntity = this.FindEntity(link.ID);
        if (tempEntity == null)
        {
          return;
        }

        entity = tempEntity;
        propertyName = link.Parameter1;
      }
    }

    /// <summary>
    /// 出力2D用図形の抜き処理用図形を作成して返します。
    /// </summary>
    /// <param name="drawingSurface">描画面</param>
    /// <param name="export2DSettings">出力2D設定</param>
    /// <returns>抜き処理用図形を返します</returns>
    public override CuttingSpacesForExport2D CreateCuttingSpacesForExport2D(
        IDrawingSurface drawingSurface,
        Export2DSettings export2DSettings)
    {
      // Only measures with a filled text background produce a cut-out for 2D export.
      if (!this.Background)
      {
        return null;
      }

      var cuttingSpaces = new CuttingSpacesForExport2D();

      var prim = this.CreateWHNotationPrimitive();
      if (prim == null)
      {
        prim = this.primitive;
      }

      // The text box corners are shifted by the external base point, then mapped through the
      // surface's matrix, scale and offset, and collected as one polygon.
      var tPoint = prim.GetTextEdge(drawingSurface);

      // 文字の範囲
      var points = new PointArray();

      for (int i = 0; i < tPoint.Length; i++)
      {
        Math.Point p = tPoint[i] + export2DSettings.ExternalBasePoint;

        if (drawingSurface != null)
        {
          Matrix m = drawingSurface.TransformMatrix;
          p *= m;
          p *= drawingSurface.TransformScale;
          Math.Point offset = drawingSurface.TransformOffset;
          p += offset;
        }

        points.Add(p);
      }

      cuttingSpaces.Add(points);

      GC.KeepAlive(this);
      return cuttingSpaces;
    }

    /// <summary>
    /// 引出線の回転トラッカを作成する
    /// </summary>
    public Tracker CreateAxisRotateTracker(
        IDrawingSurface drawingSurface,
        string name,
        Math.Point point,
        Math.Point basePoint,
        Math.Point baseVector,
        double angle)
    {
      var trackerInfo = string.Format(
        "TrackerInfo|{0}|{1}|{2}|{3}",
        name,
        basePoint,
        this.Vector,
        baseVector);

      Tracker temporaryRotateTracker = this.CreateBasicTracker(
        drawingSurface,
        point,
        "Cmd.Common.MeasureAxisRotate",
        trackerInfo);

      if (temporaryRotateTracker == null)
      {
        return null;
      }

      // The rotate icon offset is a radius of 24 rotated by angle and rounded, with Y negated for
      // the Offset field. For example, angle 0 gives Width 24 and Height 0.
      const double radius = 24.0;
      var offset = new Math.Point(radius, 0, 0);
      offset.RotateZ(angle);
      offset.Round(0);

      temporaryRotateTracker.ClientColorNo = SystemColorNo.ModifyTracker2;
      temporaryRotateTracker.Type = TrackerType.Rotate;
      temporaryRotateTracker.CursorName = "Rotate";
      temporaryRotateTracker.Mode = TrackerMode.Normal;

      // トラッカのタイプが Rotate の場合は
      // Offset 変数をトラッカの回転アイコンの描画に使用するので、
      // この変数に外部から値をセットしてはいけません
      temporaryRotateTracker.Offset.Width = (int)offset.X;
      temporaryRotateTracker.Offset.Height = (int)-(offset.Y);

      GC.KeepAlive(this);
      return temporaryRotateTracker;
    }

    /// <summary>
    /// 指定した図形と同じ形状かを返します
    /// </summary>
    /// <param name="dbEntity">指定の図形</param>
    /// <returns>true = 同じ形状である。false = 同じ形状でない</returns>
    public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
    {
      // Compares type, orientation, style and text settings first. Then each point is compared
      // after adding ExternalBasePoint for external entities, so both are compared at their placed
      // positions. Value and scale follow, and the W×H state is compared only when it is
      // available. Any difference returns false at once.
      Measure srcEntitiy = dbEntity as Measure;
      if (srcEntitiy == null)
      {
        return false;
      }

      if (this.EntityType != srcEntitiy.EntityType)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.Is3DType != srcEntitiy.Is3DType)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.ViewportName != srcEntitiy.ViewportName)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.Vector.IsNear(srcEntitiy.Vector) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.Normal.IsNear(srcEntitiy.Normal) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.YVector.IsNear(srcEntitiy.YVector) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.PaperModel != srcEntitiy.PaperModel)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (Calc.IsNearValue(this.Length, srcEntitiy.Length) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.ArrowTypeS != srcEntitiy.ArrowTypeS)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.ArrowTypeE != srcEntitiy.ArrowTypeE)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (Calc.IsNearValue(this.Gap, srcEntitiy.Gap) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (Calc.IsNearValue(this.TextDistanceX, srcEntitiy.TextDistanceX) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (Calc.IsNearValue(this.TextDistanceY, srcEntitiy.TextDistanceY) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.DigitNumber != srcEntitiy.DigitNumber)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.TextShowZero != srcEntitiy.TextShowZero)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.TextCommaOff != srcEntitiy.TextCommaOff)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.FontName != srcEntitiy.FontName)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.Bold != srcEntitiy.Bold)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.Italic != srcEntitiy.Italic)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.TextColor != srcEntitiy.TextColor)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (Calc.IsNearValue(this.FontSize, srcEntitiy.FontSize) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (Calc.IsNearValue(this.FontRatio, srcEntitiy.FontRatio) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (Calc.IsNearValue(this.CharVacancy, srcEntitiy.CharVacancy) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (Calc.IsNearValue(this.VerticalMargin, srcEntitiy.VerticalMargin) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.Background != srcEntitiy.Background)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.Billboard != srcEntitiy.Billboard)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.TextReverse != srcEntitiy.TextReverse)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.TextString != srcEntitiy.TextString)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.HideText != srcEntitiy.HideText)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.FixDragLengthS != srcEntitiy.FixDragLengthS)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.FixDragLengthE != srcEntitiy.FixDragLengthE)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.TextAlignment != srcEntitiy.TextAlignment)
      {
        GC.KeepAlive(this);
        return false;
      }

      Math.Point srcBase = this.BasePoint;
      Math.Point destBase = srcEntitiy.BasePoint;

      if (this.IsExternal)
      {
        Math.Point exBasePoint = this.ExternalBasePoint;
        srcBase += exBasePoint;
      }

      if (srcEntitiy.IsExternal)
      {
        Math.Point exBasePoint = srcEntitiy.ExternalBasePoint;
        destBase += exBasePoint;
      }

      if (srcBase.IsNear(destBase) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      Math.Point srcTextPoint = this.TextPoint;
      Math.Point destTextPoint = srcEntitiy.TextPoint;

      if (this.IsExternal)
      {
        Math.Point exBasePoint = this.ExternalBasePoint;
        srcTextPoint += exBasePoint;
      }

      if (srcEntitiy.IsExternal)
      {
        Math.Point exBasePoint = srcEntitiy.ExternalBasePoint;
        destTextPoint += exBasePoint;
      }

      if (srcTextPoint.IsNear(destTextPoint) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      Math.Point srcDragPoint0 = this.DragPoint0;
      Math.Point destDragPoint0 = srcEntitiy.DragPoint0;

      if (this.IsExternal)
      {
        Math.Point exBasePoint = this.ExternalBasePoint;
        srcDragPoint0 += exBasePoint;
      }

      if (srcEntitiy.IsExternal)
      {
        Math.Point exBasePoint = srcEntitiy.ExternalBasePoint;
        destDragPoint0 += exBasePoint;
      }

      if (srcDragPoint0.IsNear(destDragPoint0) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      Math.Point srcDragPoint1 = this.DragPoint1;
      Math.Point destDragPoint1 = srcEntitiy.DragPoint1;

      if (this.IsExternal)
      {
        Math.Point exBasePoint = this.ExternalBasePoint;
        srcDragPoint1 += exBasePoint;
      }

      if (srcEntitiy.IsExternal)
      {
        Math.Point exBasePoint = srcEntitiy.ExternalBasePoint;
        destDragPoint1 += exBasePoint;
      }

      if (srcDragPoint1.IsNear(destDragPoint1) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      Math.Point srcMeasurePoint0 = this.MeasurePoint0;
      Math.Point destMeasurePoint0 = srcEntitiy.MeasurePoint0;

      if (this.IsExternal)
      {
        Math.Point exBasePoint = this.ExternalBasePoint;
        srcMeasurePoint0 += exBasePoint;
      }

      if (srcEntitiy.IsExternal)
      {
        Math.Point exBasePoint = srcEntitiy.ExternalBasePoint;
        destMeasurePoint0 += exBasePoint;
      }

      if (srcMeasurePoint0.IsNear(destMeasurePoint0) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      Math.Point srcMeasurePoint1 = this.MeasurePoint1;
      Math.Point destMeasurePoint1 = srcEntitiy.MeasurePoint1;

      if (this.IsExternal)
      {
        Math.Point exBasePoint = this.ExternalBasePoint;
        srcMeasurePoint1 += exBasePoint;
      }

      if (srcEntitiy.IsExternal)
      {
        Math.Point exBasePoint = srcEntitiy.ExternalBasePoint;
        destMeasurePoint1 += exBasePoint;
      }

      if (srcMeasurePoint1.IsNear(destMeasurePoint1) == false)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.Value != srcEntitiy.Value)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.Manualed != srcEntitiy.Manualed)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.ScaleModePaper != srcEntitiy.ScaleModePaper)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.ScaleModePaper == false)
      {
        if (Calc.IsNearValue(this.StandardScale, srcEntitiy.StandardScale) == false)
        {
          GC.KeepAlive(this);
          return false;
        }
      }

      if (this.AvailableWHMode != srcEntitiy.AvailableWHMode)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (this.AvailableWHMode == true)
      {
        if (this.WHMode != srcEntitiy.WHMode)
        {
          GC.KeepAlive(this);
          return false;
        }

        if (this.WordwrapInWH != srcEntitiy.WordwrapInWH)
        {
          GC.KeepAlive(this);
          return false;
        }

        if (Calc.IsNearValue(this.LineVacancyInWH, srcEntitiy.LineVacancyInWH) == false)
        {
          GC.KeepAlive(this);
          return false;
        }

        if (this.BasePositionInWHWordwrap != srcEntitiy.BasePositionInWHWordwrap)
        {
          GC.KeepAlive(this);
          return false;
        }

        if (this.TextStringWH != srcEntitiy.TextStringWH)
        {
          GC.KeepAlive(this);
          return false;
        }

        if (this.WLength != srcEntitiy.WLength)
        {
          GC.KeepAlive(this);
          return false;
        }

        if (this.HLength != srcEntitiy.HLength)
        {
          GC.KeepAlive(this);
          return false;
        }

        if (this.ValueWH != srcEntitiy.ValueWH)
        {
          GC.KeepAlive(this);
          return false;
        }

        if (this.IsInWHNotationOnAuto != srcEntitiy.IsInWHNotationOnAuto)
        {
          GC.KeepAlive(this);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// 移動処理を行います
    /// </summary>
    /// <param name="arg">移動処理時の引数オブジェクト</param>
    public virtual void Move(MoveArg arg)
    {
      // Transformations record one undo step and act only on the primitive; links are not updated
      // here.
      this.Backup();
      this.primitive.Move(arg.MoveVector);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 回転処理を行います
    /// </summary>
    /// <param name="arg">回転処理時の引数オブジェクト</param>
    public virtual void Rotate(RotateArg arg)
    {
      this.Backup();

      // Rotation and reversal happen about arg.BasePoint by moving it to the origin, transforming,
      // and moving back. Scale does the same and also passes MeasureTextScaling to the primitive.
      Math.Point pre1Point = -arg.BasePoint;
      this.primitive.Move(pre1Point);
      this.primitive.Rotate(arg.RotateMatrix);
      this.primitive.Move(arg.BasePoint);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 拡大縮小処理を行います
    /// </summary>
    /// <param name="arg">拡大縮小処理時の引数オブジェクト</param>
    public virtual void Scale(ScaleArg arg)
    {
      this.Backup();

      Math.Point pre1Point = -arg.BasePoint;
      this.primitive.Move(pre1Point);
      this.primitive.Scale(arg.Scale, arg.MeasureTextScaling);
      this.primitive.Move(arg.BasePoint);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 反転処理を行います
    /// </summary>
    /// <param name="arg">反転処理時の引数オブジェクト</param>
    public virtual void Reverse(ReverseArg arg)
    {
      this.Backup();

      Math.Point pre1Point = -arg.BasePoint;
      this.primitive.Move(pre1Point);
      this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
      this.primitive.Move(arg.BasePoint);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// リンク処理を行います
    /// </summary>
    /// <param name="arg">リンク処理時の引数オブジェクト</param>
    public virtual void Link(LinkArg arg)
    {
      // After the link is stored, measures sharing the linked point are searched. The existing
      // neighbour on that side, if still a neighbour, gets the same target on its opposite drag
      // point, so both ends meeting there follow it.
      if (this.AddLinkItem(arg.PointName, arg.LinkedEntity, arg.LinkedPropertyName))
      {
        int dragLineNo = this.PointNameToDragLineNoWithOnLine(arg.PointName);

        this.UpdateNeighborLink_LinkedEntity(dragLineNo, arg.LinkedEntity, arg.LinkedPropertyName);

        if (dragLineNo == 0)
        {
          uint id = this.NeighborId0;
          Measure neighborMeasure = this.FindEntity(id) as Measure;
          if (neighborMeasure != null && neighborMeasure.IsNeighbor(this))
          {
            neighborMeasure.AddLinkItem("DragPoint1", arg.LinkedEntity, arg.LinkedPropertyName);
          }
        }
        else if (dragLineNo == 1)
        {
          uint id = this.NeighborId1;
          Measure neighborMeasure = this.FindEntity(id) as Measure;

          if (neighborMeasure != null && neighborMeasure.IsNeighbor(this))
          {
            neighborMeasure.AddLinkItem("DragPoint0", arg.LinkedEntity, arg.LinkedPropertyName);
          }
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// プリミティブリストを作成して返します。
    /// </summary>
    public virtual PrimitiveList CreatePrimitiveList()
    {
      var result = new PrimitiveList();

      // The list holds a copy, either the W×H variant or a clone, and never the stored primitive.
      var primitive = this.CreateWHNotationPrimitive();
      if (primitive == null)
      {
        primitive = (Primitives.Measure)this.primitive.Clone();
      }

      result.Add(primitive);

      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// 平面上の操作処理を行います
    /// </summary>
    /// <param name="arg">平面上の操作処理時の引数オブジェクト</param>
    public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
    {
      // Backup runs before the name check, so any name records an undo step.
      this.Backup();

      if (arg.Name == "MeasureTextPoint")
      {
        // XValue moves the text along Vector and YValue along YVector, each through TextPoint. For
        // example, XValue 10 and YValue −5 shift it by 10·Vector − 5·YVector.
        Math.Point pre1Point = this.Vector * arg.XValue;
        Math.Point dragPoint = this.TextPoint + pre1Point;
        this.TextPoint = dragPoint;

        Math.Point cutPoint = this.YVector * arg.YValue;
        Math.Point onLine = this.TextPoint + cutPoint;
        this.TextPoint = onLine;
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// 軸上の操作処理を行います
    /// </summary>
    /// <param name="arg">軸上の操作処理時の引数オブジェクト</param>
    public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
    {
      this.Backup();
      // The left handle changes the length by arg.Value while keeping the end (DragPoint1 as
      // base), then rebuilds the chain; for example, length 1000 with Value 200 gives 1200. The
      // right handle keeps the start instead.
      if (arg.Name == "MeasureLeftPoint")
      {
        double lineVacancy;
        double onLineRight = arg.Value;
        lineVacancy = this.Length + onLineRight;
        this.UpdateLinkedEntity("DragPoint1", lineVacancy);
        this.UpdateMeasureLinkageItems();
      }
      else if (arg.Name == "MeasureRightPoint")
      {
        double onLineRight;
        double onLineLeft = arg.Value;
        onLineRight = this.Length + onLineLeft;
        this.UpdateLinkedEntity("DragPoint0", onLineRight);
        this.UpdateMeasureLinkageItems();
      }
      else if (arg.Name == "OffsetPoint(0)")
      {
        Math.Point offsetVector0;
        double onLineLeft = arg.Value;

        // The side offset handles are built along −YVector. If the incoming axis equals YVector
        // the value is negated, so the drag keeps its sense. The change is added to the drag
        // length, which is then locked and copied to the neighbour.
        offsetVector0 = this.YVector;
        if (offsetVector0.IsNear(arg.Vector))
        {
          onLineLeft *= -1;
        }

        this.DragLengthS += onLineLeft;
        this.FixDragLengthS = true;
        this.ReviseNeighborDragLength(0);
      }
      else if (arg.Name == "OffsetPoint(1)")
      {
        Math.Point offsetVector1;
        double onLineRight = arg.Value;

        offsetVector1 = this.YVector;
        if (offsetVector1.IsNear(arg.Vector))
        {
          onLineRight *= -1;
        }

        this.DragLengthE += onLineRight;
        this.FixDragLengthE = true;
        this.ReviseNeighborDragLength(1);
      }
      else if (arg.Name == "OffsetPoint")
      {
        Math.Point offsetVector0;
        double onLineLeft = arg.Value;

        offsetVector0 = this.YVector;
        if (offsetVector0.IsNear(arg.Vector))
        {
          onLineLeft *= -1;
        }

        // The middle handle sets both lengths to the value itself instead of adding to them.
        this.DragLengthS = onLineLeft;
        this.DragLengthE = onLineLeft;
        this.FixDragLengthS = true;
        this.FixDragLengthE = true;
        this.ReviseNeighborDragLength(0);
        this.ReviseNeighborDragLength(1);
      }
    }

    /// <summary>
    /// 寸法位置の操作処理を行います
    /// </summary>
    /// <param name="arg">寸法位置の操作処理時の引数オブジェクト</param>
    public virtual void ModifyPointOfMeasure(ModifyPointOfMeasureArg arg)
    {
      this.Backup();
      // The previous record is cleared, and the two-point state is recorded before anything moves,
      // so neighbours checking during this drag see the state from before it.
      this.wasTwoPointMeasure = null;

      if (arg.Name == "MeasureTopPoint")
      {
        double offset = arg.Value;
        bool twoPointMeasure = this.IsTwoPointMeasure(true);
        this.wasTwoPointMeasure = twoPointMeasure;

        {
          // offset is flipped when the handle axis does not match YVector, so it is always
          // measured along YVector.
          if (!this.YVector.IsNear(arg.Vector))
          {
            offset *= -1;
          }

          Math.Point move = this.YVector * offset;

          // The line moves by offset across itself, and both drag lengths grow by the same amount;
          // for example, offset 50 turns lengths 0 and 0 into 50 and 50.
          this.Center = this.Center + move;

          this.DragLengthS += offset;
          this.DragLengthE += offset;

          // For a two-point measure, a drag line is shown only on a side whose length is non-zero
          // after the move.
          if (!Calc.IsNearZero(offset) && twoPointMeasure)
          {
            this.HideDrag0 = Calc.IsNearZero(this.DragLengthS);
            this.HideDrag1 = Calc.IsNearZero(this.DragLengthE);

            // A two-point measure with zero offset and gap takes both from the entity's measure
            // style settings, or from the default style index in the application settings when
            // that load fails.
            if (this.Offset == 0 && this.Gap == 0)
            {
              // 2点の寸法で、オフセット0、ギャップ0なら、設定から値を読み取り、
              // その値を現在の図形に反映させる。
              string dicIndex;
              string dicPath;
              string dicKey = "Cmd.MeasureCreatePanelStyle.Measure.";
              MeasureStyleSetting dicStyle = new MeasureStyleSetting();
              if (!dicStyle.Load(dicKey, this.Settings))
              {
                dicIndex = "Default.MeasureStyleSettings.Index.Measure";
                int selectedIndex = Application.Settings.GetInt32(dicIndex, 0);
                dicPath = ".";
                string path = "Default.MeasureStyleSettings.";
                dicStyle.Load(path + selectedIndex + dicPath, Application.Settings);
              }

              this.Offset = dicStyle.Offset;
              this.Gap = dicStyle.Gap;
            }
          }
        }
      }
    }

    /// <summary>
    /// クリップボードにコピーする文字列を取得します。
    /// 戻り値によって正常に取得できたかを判断します。
    /// </summary>
    /// <param name="arg">引数オブジェクト</param>
    /// <returns>
    /// 正常に取得できた場合は true
    /// </returns>
    public virtual bool GetCopyToClipboard(CopyToClipboardArg arg)
    {
      // The clipboard gets Value, which in automatic W×H mode is only the W length.
      arg.Text = this.Value;
      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 寸法の始線、終線の座標リンク情報
    /// </summary>
    private class MeasureLinkageItem
    {
      /// <summary>
      /// リンク先のID
      /// </summary>
      public uint ID;

      /// <summary>
      /// リンク先のポイント名
      /// </summary>
      public string ParameterName;

      /// <summary>
      /// 座標
      /// </summary>
      public Math.Point Point;

      /// <summary>
      /// リンク先が寸法かどうか
      /// </summary>
      public bool Measure;

      /// <summary>
      /// 引出線を消すかどうかのデータ
      /// </summary>
      public bool HideDrag;

      /// <summary>
      /// 引出線の長さを固定するかどうかのデータ
      /// </summary>
      public bool FixDragLength;

      /// <summary>
      /// MeasureLinkageItemクラスの新しいインスタンスを初期化
      /// </summary>
      /// <param name="id">リンク先のID</param>
      /// <param name="parameterName">リンク先のポイント名</param>
      /// <param name="point">座標</param>
      /// <param name="measure">リンク先が寸法かどうか</param>
      /// <param name="hideDrag">引出線を消すかどうかのデータ</param>
      /// <param name="fixDragLength">引出線の長さを固定するかどうかのデータ</param>
      public MeasureLinkageItem(
        uint id,
        string parameterName,
        Math.Point point,
        bool measure,
        bool hideDrag,
        bool fixDragLength)
      {
        // Measure records whether the target is a measure. MargeLast lets a later non-measure
        // target replace an unlinked item, and lets any target replace a measure item.
        this.ID = id;
        this.ParameterName = parameterName;
        this.Point = point;
        this.Measure = measure;
        this.HideDrag = hideDrag;
        this.FixDragLength = fixDragLength;
      }
    }

    /// <summary>
    /// 座標リンク情報の順序付け
    /// </summary>
    private class MeasureLinkageItemComparer : IComparer<MeasureLinkageItem>
    {
      /// <summary>
      /// 並べる方向のベクトル
      /// </summary>
      private Math.Point vector;

      /// <summary>
      /// MeasureLinkageItemComparerクラスの新しいインスタンスを初期化
      /// </summary>
      /// <param name="vector">並べる方向のベクトル</param>
      public MeasureLinkageItemComparer(Math.Point vector)
      {
        this.vector = vector;
      }

      /// <summary>
      /// 2つの座標リンク情報を比較します
      /// </summary>
      /// <param name="x">比較する最初の値</param>
      /// <param name="y">比較する2つ目の値</param>
      /// <returns>xがyより小さい場合は負、同じ場合は0、大きい場合は正の数値を返します。</returns>
      public int Compare(MeasureLinkageItem x, MeasureLinkageItem y)
      {
        // Nulls sort first, and two nulls compare equal.
        if (x == null)
        {
          int i = 0;
          if (y != null)
          {
            i = -1;
          }

          return i;
        }

        if (y == null)
        {
          return 1;
        }

        double c_Mesure1, c_Mesure2;

        // Items are ordered by their point's component along vector. For example, with vector
        // (1,0,0), points at x 0, 500 and 1200 sort in that order.
        c_Mesure1 = x.Point.ComponentsOfVector(this.vector);
        c_Mesure2 = y.Point.ComponentsOfVector(this.vector);
        double d_Mesure1 = c_Mesure1;

        int res = d_Mesure1.CompareTo(c_Mesure2);
        GC.KeepAlive(this);
        return res;
      }
    }

    /// <summary>
    /// 寸法の順序付け
    /// </summary>
    private class MeasureComparer : IComparer<Measure>
    {
      /// <summary>
      /// 並べる方向のベクトル
      /// </summary>
      private Math.Point vector;

      /// <summary>
      /// MeasureComparerクラスの新しいインスタンスを初期化
      /// </summary>
      /// <param name="vector">並べる方向のベクトル</param>
      public MeasureComparer(Math.Point vector)
      {
        this.vector = vector;
      }

      /// <summary>
      /// 2つの寸法を中央点の位置で比較します
      /// </summary>
      /// <param name="x">比較する最初の値</param>
      /// <param name="y">比較する2つ目の値</param>
      /// <returns>xがyより小さい場合は負、同じ場合は0、大きい場合は正の数値を返します。</returns>
      public int Compare(Measure x, Measure y)
      {
        if (x == null)
        {
          int i = 0;
          if (y != null)
          {
            i = -1;
          }

          return i;
        }

        if (y == null)
        {
          return 1;
        }

        double c_Mesure1, c_Mesure2;

        // Measures are ordered by Center along vector, matching the item order used in
        // UpdateMeasureLinkageItems.
        Math.Point mesureCenter1 = x.Center;
        c_Mesure1 = mesureCenter1.ComponentsOfVector(this.vector);
        Math.Point mesureCenter2 = y.Center;
        c_Mesure2 = mesureCenter2.ComponentsOfVector(this.vector);
        double d_Mesure1 = c_Mesure1;

        int res = d_Mesure1.CompareTo(c_Mesure2);
        GC.KeepAlive(this);
        return res;
      }
    }

    /// <summary>
    /// 座標リンク情報のリスト
    /// </summary>
    private class MeasureLinkageItems
    {
      /// <summary>
      /// 座標リンク情報
      /// </summary>
      private List<MeasureLinkageItem> measureLinkageItems;

      /// <summary>
      /// MeasureLinkageItemsクラスの新しいインスタンスを初期化
      /// </summary>
      public MeasureLinkageItems()
      {
        this.measureLinkageItems = new List<MeasureLinkageItem>();
      }

      /// <summary>
      /// リストに入っているアイテムの数を取得
      /// </summary>
      public int Count
      {
        get
        {
          int result = this.measureLinkageItems.Count;
          GC.KeepAlive(this);
          return result;
        }
      }

      /// <summary>
      /// 要素を取り出す
      /// </summary>
      public MeasureLinkageItem this[int i]
      {
        get
        {
          MeasureLinkageItem result = this.measureLinkageItems[i];
          GC.KeepAlive(this);
          return result;
        }
      }

      /// <summary>
      /// 座標リンク情報の追加
      /// </summary>
      public void Add(uint id, string parameterName, Math.Point point, bool measure, bool hideDrag, bool fixDragLength)
      {
        this.measureLinkageItems.Add(new MeasureLinkageItem(id, parameterName, point, measure, hideDrag, fixDragLength));
        GC.KeepAlive(this);
      }

      /// <summary>
      /// 指定したIDを持つ座標リンクがあるか。
      /// </summary>
      public bool Contains(uint id)
      {
        for (int i = 0; i < this.measureLinkageItems.Count; i++)
        {
          if (this.measureLinkageItems[i].ID == id)
          {
            return true;
          }
        }

        GC.KeepAlive(this);
        return false;
      }

      /// <summary>
      /// IDにマッチする座標リンク情報を消去
      /// </summary>
      public bool Remove(uint id)
      {
        for (int i = 0; i < this.measureLinkageItems.Count; i++)
        {
          if (this.measureLinkageItems[i].ID == id)
          {
            this.measureLinkageItems.RemoveAt(i);
            return true;
          }
        }

        GC.KeepAlive(this);
        return false;
      }

      /// <summary>
      /// 座標リンク情報をベクトル方向に並べ替えます。
      /// </summary>
      public void Sort(Math.Point vector)
      {
        // List.Sort is not stable, so items at equal positions along vector may change order.
        this.measureLinkageItems.Sort(new MeasureLinkageItemComparer(vector));
        GC.KeepAlive(this);
      }

      /// <summary>
      /// 最後の座標リンク情報に新しい情報をマージ
      /// </summary>
      /// <param name="id">リンク先のID</param>
      /// <param name="parameterName">リンク先のポイント名</param>
      /// <param name="point">座標</param>
      /// <param name="measure">リンク先が寸法かどうか</param>
      /// <param name="hideDrag">引出線を消すかどうかのデータ</param>
      /// <param name="fixDragLength">引出線の長さを固定するかどうかのデータ</param>
      public void MargeLast(uint id, string parameterName, Math.Point point, bool measure, bool hideDrag, bool fixDragLength)
      {
        // Merges one measure's near-side data into the last item; an empty list is left alone.
        if (this.measureLinkageItems.Count == 0)
        {
          GC.KeepAlive(this);
          return;
        }

        MeasureLinkageItem measureLinkageItem;
        bool lastHideDrag, hideDrag2;
        int lastMeasureId;

        lastMeasureId = this.measureLinkageItems.Count - 1;

        measureLinkageItem = this.measureLinkageItems[lastMeasureId];

        lastHideDrag = measureLinkageItem.HideDrag;
        // hideDrag2 keeps the original flag, because the next step may overwrite it and the point
        // choice below depends on the original value.
        hideDrag2 = lastHideDrag;

        // A hidden last drag line takes the incoming side's hide and lock flags.
        if (lastHideDrag)
        {
          measureLinkageItem.HideDrag = hideDrag;
          measureLinkageItem.FixDragLength = fixDragLength;
        }

        if (id == 0)
        {
          GC.KeepAlive(this);
          return;
        }

        // A non-zero ID replaces an unlinked item only when its target is not a measure, and
        // replaces a measure item in any case. The point is replaced only when the last drag line
        // was hidden.
        if ((measureLinkageItem.ID == 0 && !measure) || measureLinkageItem.Measure)
        {
          measureLinkageItem.ID = id;
          measureLinkageItem.ParameterName = parameterName;

          if (hideDrag2)
          {
            measureLinkageItem.Point = point;
          }

          measureLinkageItem.Measure = measure;
        }
      }
    }
  }
}
