/*
 * Wraps one hatch primitive as a drawing entity. Nearly every property and edit forwards to the
 * primitive this object owns, and most mutating paths call base.Backup() before the primitive
 * changes, usually only when the new value differs. Frame color, width and pattern live in two
 * layers: the displayFrame* fields hold the user's choice, where 0 means follow the pen, and the
 * primitive's Frame* values hold the attribute actually used. The pen setters, FrameDisplay, the
 * Frame* setters and Read must keep those two layers in step. Move, Rotate, Scale and Reverse
 * choose between pattern-carrying and pattern-keeping primitive calls by FixedPattern, then call
 * AdjustPatternBasePoint, which slides the pattern origin by whole pattern periods toward the
 * outline's base point. The remaining members serve the host: string parameters, property IDs,
 * persistence, draw, hidden-line and shading output, snap points, trackers and opening edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Color = System.Drawing.Color;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Circle = ValleLia.Math.Circle;
using Arc = ValleLia.Math.Arc;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// ハッチングを表現する図形エンティティのクラスです。
    /// </summary>
    [Serializable]
    public class Hatch : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnPlane, IPrimitiveHL_Flags, IShadingAlphaType, IOpeningEdit
    {
        /// <summary>
        /// 図形プリミティブを取得します。
        /// </summary>
        private ValleLia.Primitives.Hatch primitive;
        
        /// <summary>
        /// パターン図形の位置を固定するか否かを取得/設定します。
        /// </summary>
        private bool fixedPattern;
        
        /// <summary>
        /// 外周輪郭線の色を取得/設定します。
        /// </summary>
        private short displayFrameColor;
        
        /// <summary>
        /// 外周輪郭線の太さを取得/設定します。
        /// </summary>
        private short displayFrameWidth;
        
        /// <summary>
        /// 外周輪郭線のパターンを取得/設定します。
        /// </summary>
        private short displayFramePattern;
        
        /// <summary>
        /// Hatchオブジェクトを初期化します。
        /// </summary>
        public Hatch() : base()
        {           
            // The entity owns this primitive for its whole life. Copy fills it through
            // primitive.Copy instead of assigning a new instance, so it is never replaced after
            // construction.
            this.primitive = new ValleLia.Primitives.Hatch();
            // New hatches start with a fixed pattern, so Move, Rotate, Scale, Reverse and the
            // BasePoint setter use the WithoutPattern primitive calls until FixedPattern is
            // cleared.
            this.fixedPattern = true;
        }
        
        #region プロパティ属性

        /// <summary>
        /// ペーパー空間かを取得/設定します。
        /// </summary>
        public bool PaperModel
        {
            // No field backs this flag; it is the negation of base.IsModel, and the setter below
            // changes that state through LayoutID and ViewportName.
            get { return (!base.IsModel); }

            set
            {
                // Nothing happens, not even a backup, when the requested space equals the current
                // one.
                if (this.PaperModel != value)
                {
                    // The backup is taken before any transform, so it holds the geometry in the
                    // old coordinate space.
                    base.Backup();

                    // True means converting model coordinates to paper. The primitive is rotated,
                    // scaled and then moved by the owner surface's transform. The else branch
                    // undoes a viewport's transform in the reverse order: move by the negated
                    // offset, scale by the reciprocal, then rotate by the reverse matrix.
                    if (value == true)
                    {
                        IDrawingSurface drawingSurface = base.OwnerDrawingSurface;
                        // Without an owning surface the geometry is left untouched and only
                        // LayoutID is switched to the current layout.
                        if (drawingSurface != null)
                        {
                            Matrix inverseRotate = drawingSurface.TransformMatrix;

                            this.primitive.Rotate(inverseRotate);
                            this.primitive.Scale(drawingSurface.TransformScale);
                            Math.Point offset = drawingSurface.TransformOffset;
                            this.primitive.Move(offset);
                        }
                        base.LayoutID = base.CurrentLayoutID;
                    }
                    else
                    {
                        Viewport viewport = base.CurrentViewport;
                        if (viewport != null)
                        {
                            Math.Point offset = -viewport.TransformOffset;
                            this.primitive.Move(offset);
                            // Reciprocal of the viewport scale. For example, a TransformScale of
                            // 0.02 scales the primitive by 50. A zero scale would give infinity
                            // here.
                            double scale = 1.0/viewport.TransformScale;
                            this.primitive.Scale(scale);
                            Matrix rotate = viewport.TransformReverseMatrix;
                            this.primitive.Rotate(rotate);
                            // LayoutID 0 together with the viewport's name records that the entity
                            // now belongs to model space. When there is no current viewport, this
                            // branch is skipped and only the backup has been taken.
                            base.LayoutID = 0;
                            base.ViewportName = viewport.Name;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 法線ベクトルを取得/設定します。
        /// </summary>
        public Math.Point Normal
        {
            get { return this.primitive.Normal; }
            
            set
            {
                // The comparison is exact, and the value is stored without normalization, so any
                // vector the caller passes becomes the plane normal used by
                // AdjustPatternBasePoint, trackers and opening edits.
                if (this.primitive.Normal != value)
                {
                    base.Backup();
                    this.primitive.Normal = value;
                }
            }
        }
        
        /// <summary>
        /// 方向ベクトルを取得/設定します。
        /// </summary>
        public Math.Point Vector
        {
            get { return this.primitive.Vector; }
            
            set
            {
                if (this.primitive.Vector != value)
                {
                    base.Backup();
                    this.primitive.Vector = value;
                }
            }
        }
        
        /// <summary>
        /// Y方向ベクトルを取得します。
        /// </summary>
        public Math.Point YVector
        {
            // YVector comes from the primitive and has no setter. GetParameter reports it, but
            // SetParameter does not accept it.
            get { return this.primitive.YVector; }
        }

        /// <summary>
        /// 図形の色を取得/設定します。
        /// </summary>
        public override short PenColor
        {
            get { return this.primitive.PenColor; }
            set 
            {
                // A pen color change also becomes the effective frame color while
                // displayFrameColor is 0 ("follow pen"). For example, with displayFrameColor 0,
                // changing PenColor from 3 to 5 sets the frame color to 5. With displayFrameColor
                // 7, the frame stays at 7.
                if (this.primitive.PenColor != value)
                {
                    base.Backup();
                    this.primitive.PenColor = value;

                    if (this.displayFrameColor == 0)
                    {
                        this.primitive.FrameColor = value;
                    }
                }
            }
        }
        
        /// <summary>
        /// 図形の太さを取得/設定します。
        /// </summary>
        public override short PenWidth
        {
            get { return this.primitive.PenWidth; }
            set
            {
                if (this.primitive.PenWidth != value)
                {
                    base.Backup();
                    this.primitive.PenWidth = value;

                    // The same follow-pen rule as PenColor, applied to width: a 0 in
                    // displayFrameWidth makes the frame width track PenWidth.
                    if (this.displayFrameWidth == 0)
                    {
                        this.primitive.FrameWidth = value;
                    }
                }
            }
        }
        
        /// <summary>
        /// 図形のパターンを取得/設定します。
        /// </summary>
        public override short PenPattern
        {
            get { return this.primitive.PenPattern; }
            set
            {
                if (this.primitive.PenPattern != value)
                {
                    base.Backup();
                    this.primitive.PenPattern = value;

                    // The same follow-pen rule applied to the line pattern through
                    // displayFramePattern.
                    if (this.displayFramePattern == 0)
                    {
                        this.primitive.FramePattern = value;
                    }
                }
            }
        }

        /// <summary>
        /// 図形の表示属性の組み合わせを取得/設定します。
        /// </summary>
        public override PaintFlags Paint
        {
            get { return this.primitive.Paint; }
            set
            {
                // The remaining design properties (Paint, AlwaysPaint, CGColor) are plain
                // change-guarded forwards to the primitive, with a backup only when the value
                // differs.
                if (this.primitive.Paint != value)
                {
                    base.Backup();
                    this.primitive.Paint = value;
                }
            }
        }
        
        /// <summary>
        /// 図形を常に描画するか否かを取得/設定します。
        /// </summary>
        public override bool AlwaysPaint
        {
            get { return this.primitive.AlwaysPaint; }
            set 
            {
                if (this.primitive.AlwaysPaint != value)
                {
                    base.Backup();
                    this.primitive.AlwaysPaint = value;
                }
            }
        }
        
        /// <summary>
        /// 図形陰線色を取得/設定します。
        /// </summary>
        public override uint CGColor
        {
            get { return this.primitive.CGColor; }
            set
            {
                if (this.primitive.CGColor != value)
                {
                    base.Backup();
                    this.primitive.CGColor = value;
                }
            }
        }
        
        /// <summary>
        /// 図形がベースフロアを有効とする要素であるか否かを取得します。
        /// 図形が配置されているレイアウトがモデル空間の場合はtrue、
        /// ペーパー空間の場合はfalseです。
        /// </summary>
        public override bool UsedBaseFloor
        {
            // The base floor applies only to model-space entities; paper-space hatches report
            // false.
            get { return (this.IsModel); }
        }
        
        /// <summary>
        /// パターンのコードを取得/設定します。
        /// </summary>
        public string PatternCode
        {
            get { return this.primitive.PatternCode; }
            set
            {
                if (this.primitive.PatternCode != value)
                {
                    base.Backup();
                    this.primitive.PatternCode = value;
                }
            }
        }
        
        /// <summary>
        ///パターンの名称を取得します。
        /// </summary>
        public string PatternName
        {
            get 
            {
                // An empty or null code and a code absent from Application.TilePatterns both yield
                // the same fallback name. When codes repeat in the list, the first matching
                // entry's name is returned.
                if (string.IsNullOrEmpty(this.PatternCode))
                {
                    return "その他";
                }
                foreach (TilePattern pattern in Application.TilePatterns.TilePatternList)
                {
                    if (pattern.Code == this.PatternCode)
                    {
                        return pattern.Name;
                    }
                }
                return "その他";
            }
        }
        
        /// <summary>
        /// ハッチングパターン名を取得/設定します。
        /// </summary>
        public string HatchName
        {
            get { return this.primitive.HatchName; }
            set
            {
                if (this.primitive.HatchName != value)
                {
                    base.Backup();
                    this.primitive.HatchName = value;
                }
            }
        }

        /// <summary>
        /// ハッチングパターンを構成するパラメータのリストを取得します。
        /// </summary>
        public List<double> PatternParameters
        {
            get { return this.primitive.PatternParameters; }
        }
        
        /// <summary>
        /// ハッチングパターンに名称が定義されているか否かを取得します。
        /// </summary>
        public bool HasPatternCode
        {
            get
            {
                // Uses the same lookup as PatternName. A non-empty code that no tile pattern
                // carries still returns false, which is how GetParameterNamesOfParameterLink
                // decides whether HatchName is offered.
                if (string.IsNullOrEmpty(this.PatternCode))
                {
                    return false;
                }
                foreach (TilePattern pattern in Application.TilePatterns.TilePatternList)
                {
                    if (pattern.Code == this.PatternCode)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// パターンの基点位置を取得/設定します。
        /// </summary>
        public Math.Point PatternBasePoint
        {
            get { return this.primitive.PatternBasePoint; }
            set
            {
                // After storing the point, AdjustPatternBasePoint may replace it with a shifted
                // one, so reading PatternBasePoint back can differ from the value just set.
                if (this.primitive.PatternBasePoint != value)
                {
                    base.Backup();
                    this.primitive.PatternBasePoint = value;
                    this.AdjustPatternBasePoint();
                }
            }
        }
        
        /// <summary>
        /// パターン回転角度を取得/設定します。
        /// </summary>
        public double PatternAngle
        {
            get { return this.primitive.PatternAngle; }
            set
            {
                // The angle is normalized before the comparison, so two inputs that normalize to
                // the same stored angle cause no backup.
                value = Angle.Revise360(value);
                if (this.primitive.PatternAngle != value)
                {
                    base.Backup();
                    this.primitive.PatternAngle = value;
                }
            }
        }

        /// <summary>
        /// パターン尺度を取得/設定します/
        /// </summary>
        public double PatternScale
        {
            get { return this.primitive.PatternScale; }
            set
            {
                // The scale is passed on unchanged. Zero or negative values are not rejected here,
                // although AdjustPatternBasePoint multiplies dash lengths and offsets by this
                // value.
                if (this.primitive.PatternScale != value)
                {
                    base.Backup();
                    this.primitive.PatternScale = value;
                }
            }
        }
        
        /// <summary>
        /// ダブルパターンか否かを取得/設定します。
        /// </summary>
        public bool DoublePattern
        {
            get { return this.primitive.DoublePattern; }
            set
            {
                if (this.primitive.DoublePattern != value)
                {
                    base.Backup();
                    this.primitive.DoublePattern = value;
                }
            }
        }

        /// <summary>
        /// 外周輪郭線の表示を取得/設定します。
        /// </summary>
        public bool FrameDisplay
        {
            get { return this.primitive.FrameDisplay; }
            set
            {
                if (this.primitive.FrameDisplay != value)
                {
                    base.Backup();
                    this.primitive.FrameDisplay = value;

                    // The effective frame attributes are refreshed only when the frame is switched
                    // on. Every attribute still set to follow the pen (display value 0) takes the
                    // current pen value at that moment. Switching the frame off leaves them as
                    // they are.
                    if (this.primitive.FrameDisplay)
                    {
                        if (this.displayFrameColor == 0)
                        {
                            this.primitive.FrameColor = this.PenColor;
                        }

                        if (this.displayFrameWidth == 0)
                        {
                            this.primitive.FrameWidth = this.PenWidth;
                        }

                        if (this.displayFramePattern == 0)
                        {
                            this.primitive.FramePattern = this.PenPattern;
                        }

                    }
                }
            }
        }
        
        /// <summary>
        /// 外周輪郭線の色を取得/設定します。
        /// </summary>
        public short FrameColor
        {
            // The getter returns the user's choice, where 0 means follow the pen, not the color
            // the primitive actually draws with.
            get { return this.displayFrameColor; }
            set
            {
                if (this.displayFrameColor != value)
                {
                    base.Backup();

                    this.displayFrameColor = value;
                    // Setting 0 re-links the frame to the pen by copying the current PenColor. For
                    // example, FrameColor 0 while PenColor is 4 gives an effective frame color of
                    // 4, and later PenColor changes keep following.
                    if (value == 0)
                    {
                        this.primitive.FrameColor = this.PenColor;
                    }
                    else
                    {
                        this.primitive.FrameColor = value;
                    }
                }
            }
        }
        
        /// <summary>
        /// 外周輪郭線の太さを取得/設定します。
        /// </summary>
        public short FrameWidth
        {
            get { return this.displayFrameWidth; }
            set
            {
                if (this.displayFrameWidth != value)
                {
                    base.Backup();
                    this.displayFrameWidth = value;
                    // Same scheme as FrameColor: 0 copies PenWidth into the primitive, and any
                    // other value is used as the frame width directly.
                    if (value == 0)
                    {
                        this.primitive.FrameWidth = this.PenWidth;
                    }
                    else
                    {
                        this.primitive.FrameWidth = value;
                    }
                }
            }
        }

        /// <summary>
        /// 外周輪郭線のパターンを取得/設定します。
        /// </summary>
        public short FramePattern
        {
            get { return this.displayFramePattern; }
            set
            {
                if (this.displayFramePattern != value)
                {
                    base.Backup();
                    this.displayFramePattern = value;
                    // Same scheme for the pattern: 0 copies PenPattern, and any other value is
                    // used as is.
                    if (value == 0)
                    {
                        this.primitive.FramePattern = this.PenPattern;
                    }
                    else
                    {
                        this.primitive.FramePattern = value;
                    }
                }
            }
        }

        /// <summary>
        /// パターン図形の位置を固定するか否かを取得/設定します。
        /// </summary>
        public bool FixedPattern
        {
            get { return this.fixedPattern; }
            set
            {
                // Toggling only changes the flag. Existing geometry and pattern position are not
                // touched; the flag affects later geometric edits.
                if (this.fixedPattern != value)
                {
                    base.Backup();
                    this.fixedPattern = value;
                }
            }
        }

        /// <summary>
        /// 図形を構成する頂点の個数を取得します。
        /// </summary>
        public int VertexCount
        {
            get { return this.primitive.VertexCount; }
        }

        /// <summary>
        /// 図形を構成する頂点の座標を取得します。
        /// </summary>
        /// <param name="i">取得する頂点の添え字。</param>
        /// <returns>頂点の座標。</returns>
        public Math.Point get_Vertex(int i)
        {
            return this.primitive.get_Vertex(i);
        }

        /// <summary>
        /// 図形を構成する頂点の座標を設定します。
        /// </summary>
        /// <param name="i">設定する頂点の添え字。</param>
        /// <param name="point">設定する頂点の座標。</param>
        public void set_Vertex(int i, Math.Point point)
        {
            // The current vertex is read first, so an out-of-range index fails in the primitive's
            // getter before any backup. Setting an identical point takes no backup, unlike the
            // SetVertex overloads below.
            if (this.primitive.get_Vertex(i) != point)
            {
                base.Backup();
                this.primitive.SetVertex(i, point);
            }
        }

        /// <summary>
        /// The get_/set_ form of the Radius indexer, as the commands call it.
        /// </summary>
        public double get_Radius(int i) { return this[i]; }
        public void set_Radius(int i, double value) { this[i] = value; }

        /// <summary>
        /// 図形を構成する頂点の丸み半径を取得/設定します。
        /// </summary>
        /// <param name="i">取得/設定する頂点の添え字。</param>
        public double this[int i]
        {
            get { return this.primitive[i]; }
            set
            {
                // Reads and writes the corner radius of vertex i, which CreateTrackers tests (a
                // radius above 0) to decide whether a corner tracker is shown.
                if (this.primitive[i] != value)
                {
                    base.Backup();
                    this.primitive[i] = value;
                }
            }
        }

        /// <summary>
        /// 図形の基準点を取得/設定します。
        /// </summary>
        public override Math.Point BasePoint
        {
            get { return this.primitive.GetBasePoint(); }
            set
            {
                // The requested point is turned into a displacement from the current base point
                // and applied to the whole outline. A fixed pattern moves without its pattern.
                // Unlike Move(MoveArg), this setter does not call AdjustPatternBasePoint
                // afterwards.
                if (this.BasePoint != value)
                {
                    base.Backup();
                    Math.Point difference = value - this.BasePoint;
                    if (this.FixedPattern == true)
                    {
                        this.primitive.MoveWithoutPattern(difference);
                    }
                    else
                    {
                        this.primitive.Move(difference);
                    }
                }
		}
	}

         /// <summary>
        /// 開口図形を対象とした編集における基準点座標を取得します。
        /// </summary>
        public virtual Math.Point OpeningEditBasePoint
        {
            // By default the opening-edit plane passes through BasePoint. Subclasses may override
            // this, and GetOpeningEditSurface reads the override.
            get { return this.BasePoint; }
        }

        /// <summary>
        /// ハッチ図形を構成する頂点の座標と、RoundCornerのRadiusを設定します。
        /// </summary>
        /// <param name="index">設定する頂点の添え字。</param>
        /// <param name="vertex">設定する頂点の座標。</param>
        /// <param name="radius">設定する頂点の丸み半径。</param>
        public void SetVertex(int index, Math.Point vertex, double radius)
        {
            // This overload and the other vertex edits below back up unconditionally, even when
            // the call turns out to change nothing.
            base.Backup();
            this.primitive.SetVertex(index, vertex, radius);
        }
        
        /// <summary>
        /// ハッチ図形を構成する頂点の座標を設定します。
        /// </summary>
        /// <param name="index">設定する頂点の添え字。</param>
        /// <param name="vertex">設定する頂点の座標。</param>
        public void SetVertex(int index, Math.Point vertex)
        {
            base.Backup();
            this.primitive.SetVertex(index, vertex);
        }
        
        /// <summary>
        /// ハッチ図形に頂点を追加します。
        /// </summary>
        /// <param name="vertex">追加する頂点の座標。</param>
        /// <param name="radius">追加する頂点の丸み半径。</param>
        public void AddVertex(Math.Point vertex, double radius)
        {
            base.Backup();
            // Appends at the end of the outline. The radius sets the corner rounding of the new
            // vertex.
            this.primitive.AddVertex(vertex, radius);
        }
        
        /// <summary>
        /// ハッチ図形に頂点を追加します。
        /// </summary>
        /// <param name="vertex">追加する頂点の座標。</param>
        public void AddVertex(Math.Point vertex)
        {
            base.Backup();
            this.primitive.AddVertex(vertex);
        }
        
        /// <summary>
        /// ハッチ図形の指定の位置に頂点を挿入します。
        /// </summary>
        /// <param name="index">挿入する頂点の添え字。</param>
        /// <param name="vertex">挿入する頂点の座標。</param>
        /// <param name="radius">挿入する頂点の丸み半径。</param>
        public void InsertVertex(int index, Math.Point vertex, double radius)
        {
            base.Backup();
            // Inserts before the given index, shifting later vertices. Radii and tracker indices
            // for later vertices shift with them.
            this.primitive.InsertVertex(index, vertex, radius);
        }

        /// <summary>
        /// ハッチ図形の指定の位置に頂点を挿入します。
        /// </summary>
        /// <param name="index">挿入する頂点の添え字。</param>
        /// <param name="vertex">挿入する頂点の座標。</param>
        public void InsertVertex(int index, Math.Point vertex)
        {
            base.Backup();
            this.primitive.InsertVertex(index, vertex);
        }

        /// <summary>
        /// ハッチ図形を構成する指定の添え字の頂点を削除します。
        /// </summary>
        /// <param name="index">削除する頂点の添え字。</param>
        public void RemoveVertexAt(int index)
        {
            base.Backup();
            // Removing vertices can bring the count to 2 or fewer, at which point
            // AdjustPatternBasePoint stops adjusting.
            this.primitive.RemoveVertexAt(index);
        }

        /// <summary>
        /// ハッチ図形の輪郭を構成する全ての頂点を破棄します。
        /// </summary>
        public void ClearVertices()
        {
            base.Backup();
            // After clearing, VertexCount is 0, so AdjustPatternBasePoint returns immediately
            // until at least three vertices are added again.
            this.primitive.ClearVertices();
        }

        /// <summary>
        /// ハッチ図形を構成する頂点座標のコレクションを取得します。
        /// </summary>
        /// <returns>頂点座標のコレクション</returns>
        public PointArray GetVertices()
        {
            return this.primitive.GetVertices();
        }

        /// <summary>
        /// ハッチ図形を構成する頂点座標のコレクションを設定します。
        /// </summary>
        /// <param name="points">頂点座標のコレクション</param>
        public void SetVertices(PointArray points)
        {
            base.Backup();
            // Replaces the whole outline in one step, under a single backup.
            this.primitive.SetVertices(points);
        }

        /// <summary>
        /// パターン基点を調整して整えます。
        /// </summary>
        public void AdjustPatternBasePoint()
        {
            // Outlines with two or fewer vertices have no area, so the pattern origin is left
            // alone.
            if (this.VertexCount <= 2)
            {
                return;
            }

            // With no pattern lines there is no period to snap to. This check also ensures the
            // interval lists below receive at least one entry before xInterval[0] is read.
            if (this.primitive.Patterns.Count <= 0)
            {
                return;
            }

            Math.Point basePoint = this.BasePoint;
            Math.Point adjustPoint = this.PatternBasePoint;
            Math.Point normal = this.Normal;
            Math.Point vector = this.Vector;
            Matrix planeMatrix;
            
            // All later work happens in the hatch's own plane: the outline, the base point and the
            // pattern point are mapped by ToPlane so that only X and Y matter, and the result is
            // mapped back with FromPlane at the end.
            planeMatrix = Matrix.ToPlane(normal, vector);

            PointArray vertices = this.primitive.GetPoints();
            vertices *= planeMatrix;
            basePoint *= planeMatrix;
            
            adjustPoint *= planeMatrix;

            Point2DArray points = new Point2DArray(vertices);

            Point2D adjustPoint2D = new Point2D(this.PatternBasePoint);
            
            // A pattern base point that already lies inside the outline by the AlternateContains
            // test is kept as is. Only points outside are pulled closer.
            if (points.AlternateContains(adjustPoint2D) == true)
            {
                return;
            }
            
            // For each pattern line family, these lists collect the X and Y distance after which
            // that family repeats. The per-family values are then combined by least common
            // multiple.
            List<double> xInterval = new List<double>();
            List<double> yInterval = new List<double>();
            
            foreach (Primitives.Hatch.Pattern pattern in this.primitive.Patterns)
            {
                // One dash cycle length is the sum of absolute dash and gap lengths, times the
                // pattern scale. For example, a line style {5, -3} at scale 2 gives (5 + 3) * 2 =
                // 16. A solid line gives 0.
                double lineLength = 0;
                foreach (double value in pattern.LineStyle)
                {
                    lineLength += System.Math.Abs(value);
                }
                lineLength *= this.PatternScale;

                Point2D unitN = new Point2D(1, 0);
                // unitN is the direction of this family's lines (pattern rotation plus family
                // angle), and offset is the displacement between neighboring lines, rotated and
                // scaled the same way.
                unitN.Rotate(this.PatternAngle + pattern.Angle);
                Point2D offset = pattern.Offset;
                offset.Rotate(this.PatternAngle);
                offset *= this.PatternScale;

                // Dashes add a second period along the line. When lineLength is 0, only the
                // spacing between lines matters.
                bool adjustLineFrag = (0.0 < lineLength);
                bool unitNXIsNotNearZero = (Calc.IsNearZero(unitN.X) == false);
                bool unitNYIsNotNearZero = (Calc.IsNearZero(unitN.Y) == false);
                bool offsetXIsNotNearZero = (Calc.IsNearZero(offset.X) == false);
                bool offsetYIsNotNearZero = (Calc.IsNearZero(offset.Y) == false);
                // The branches below choose by which components of offset and unitN are near zero,
                // so that no division by a near-zero component happens.
                if (offsetXIsNotNearZero == true)
                {
                    if (offsetYIsNotNearZero == true)
                    {
                        if (unitNXIsNotNearZero == true)
                        {
                            if (unitNYIsNotNearZero == true)
                            {
                                // For sloped lines with a sloped offset, x is the distance along X
                                // between neighboring lines measured at the same Y, and y is the
                                // distance along Y at the same X. Both come from intersecting the
                                // line through the offset with the axis.
                                double x = System.Math.Abs(offset.X - offset.Y * unitN.X / unitN.Y);
                                double y = System.Math.Abs(offset.Y - offset.X * unitN.Y / unitN.X);
                                if (adjustLineFrag == true)
                                {
                                    // With dashes, the period along each axis must also be a whole
                                    // number of dash cycles projected on that axis. Hence the LCM
                                    // with unitN.X * lineLength and unitN.Y * lineLength.
                                    x = this.GetLCM(x, unitN.X * lineLength);
                                    y = this.GetLCM(y, unitN.Y * lineLength);
                                }
                                xInterval.Add(x);
                                yInterval.Add(y);
                            }
                            else
                            {
                                // Here the lines are horizontal (unitN.Y near zero). Along X the
                                // family repeats every dash cycle, or every 1 unit when solid. The
                                // dashed Y value scales the LCM of offset.X and the cycle by the
                                // offset's slope.
                                if (adjustLineFrag == true)
                                {
                                    xInterval.Add(lineLength);
                                    yInterval.Add(this.GetLCM(offset.X, lineLength) * offset.Y / offset.X);
                                }
                                else
                                {
                                    xInterval.Add(1);
                                    yInterval.Add(System.Math.Abs(offset.Y));
                                }
                            }
                        }
                        else
                        {
                            if (unitNYIsNotNearZero == true)
                            {
                                xInterval.Add(System.Math.Abs(offset.X));
                                if (adjustLineFrag == true)
                                {
                                    xInterval.Add(this.GetLCM(offset.Y, lineLength) * offset.X / offset.Y);
                                    yInterval.Add(lineLength);
                                }
                                else
                                {
                                    xInterval.Add(System.Math.Abs(offset.X));
                                    yInterval.Add(1);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The offset has no Y component, so neighboring lines are spaced purely
                        // along X and the X period is |offset.X|.
                        xInterval.Add(System.Math.Abs(offset.X));
                        if (unitNYIsNotNearZero == true)
                        {
                            if (unitNXIsNotNearZero == true)
                            {
                                // For sloped lines, the Y period is derived from offset.X through
                                // the ratio of unitN's components, then widened to whole dash
                                // cycles when dashed.
                                double y = System.Math.Abs(offset.X * unitN.X / unitN.Y);
                                if (adjustLineFrag == true)
                                {
                                    y = this.GetLCM(y, unitN.Y * lineLength);
                                }
                                yInterval.Add(y);
                            }
                            else
                            {
                                if (adjustLineFrag == true)
                                {
                                    yInterval.Add(lineLength);
                                }
                                else
                                {
                                    yInterval.Add(1);
                                }
                            }
                        }
                        else
                        {
                            // Lines parallel to X with an X-only offset give no repeat along Y. A
                            // 0 entry suppresses the Y shift later on.
                            yInterval.Add(0.0);
                        }
                    }
                }
                else
                {
                    if (offsetYIsNotNearZero == true)
                    {
                        // With an offset purely along Y, the Y period is |offset.Y|. For example,
                        // horizontal lines at angle 0 with offset (0, 3) and a 16-unit dash cycle
                        // give a Y period of 3 and an X period of 16.
                        yInterval.Add(System.Math.Abs(offset.Y));
                        if (unitNXIsNotNearZero == true)
                        {
                            if (unitNYIsNotNearZero == true)
                            {
                                double x = System.Math.Abs(offset.Y * unitN.Y / unitN.X);
                                if (adjustLineFrag == true)
                                {
                                    x = this.GetLCM(x, unitN.X * lineLength);
                                }
                                xInterval.Add(x);
                            }
                            else
                            {
                                if (adjustLineFrag == true)
                                {
                                    xInterval.Add(lineLength);
                                }
                                else
                                {
                                    xInterval.Add(1); 
                                }
                            }
                        }
                        else
                        {
                            // Vertical lines with a Y-only offset give no repeat along X, recorded
                            // as 0.
                            xInterval.Add(0.0);
                        }
                    }
                    else
                    {
                        // A family whose offset is zero in both axes has no period at all. Zeros
                        // are recorded for both axes, and the remaining families are not examined.
                        xInterval.Add(0);
                        yInterval.Add(0);
                        break;
                    }
                }
            }

            double xMinimum = xInterval[0];
            for (int i = 1; i < xInterval.Count; ++i)
            {
                // Any later zero interval means that axis has no common period, so the minimum is
                // forced to 0 and the shift on that axis is skipped.
                if (Calc.IsNearZero(xInterval[i]) == true)
                {
                    xMinimum = 0;
                    break;
                }
                // Periods of several families combine by LCM. For example, X periods 6 and 4 give
                // 12, the first distance at which both families repeat together.
                xMinimum = this.GetLCM(xMinimum, xInterval[i]);
            }

            double yMinimum = yInterval[0];
            for (int i = 1; i < yInterval.Count; ++i)
            {
                if (Calc.IsNearZero(yInterval[i]) == true)
                {
                    yMinimum = 0;
                    break;
                }
                yMinimum = this.GetLCM(yMinimum, yInterval[i]);
            }
            
            double xDistance = 0;
            if (Calc.IsNearZero(xMinimum) == false)
            {
                // The pattern point moves toward the outline's base point by a whole number of
                // periods, rounded to the nearest count. For example, with period 10, base X 36
                // and pattern X 2: (36 − 2) / 10 = 3.4 rounds to 3, so the shift is 30 and the new
                // X is 32.
                xDistance = Calc.Round((basePoint.X - adjustPoint.X) / xMinimum, 0) * xMinimum;
            }
            double yDistance = 0;
            if (Calc.IsNearZero(yMinimum) == false)
            {
                yDistance = Calc.Round((basePoint.Y - adjustPoint.Y) / yMinimum, 0) * yMinimum;
            }
            // Z is kept from the in-plane pattern point, and FromPlane maps the result back to
            // model space.
            Math.Point result = new Math.Point(adjustPoint.X + xDistance, adjustPoint.Y + yDistance, adjustPoint.Z);
            result *= Matrix.FromPlane(normal, vector);
            // Writes to the primitive directly, not through the PatternBasePoint setter, so this
            // adds no extra backup and does not call AdjustPatternBasePoint again.
            this.primitive.PatternBasePoint = result;
        }
        
        /// <summary>
        /// ハッチ外周の外部にある開口を削除します。
        /// </summary>
        public void RemoveOutsideOpenings()
        {
            base.Backup();
            // Openings lying outside the outer boundary are dropped in one step under a single
            // backup.
            this.primitive.RemoveOutsideOpenings();
        }

        /// <summary>
        /// ハッチパターンのための外周線分情報を追加します。
        /// </summary>
        /// <param name="angle">パターン線の角度。</param>
        /// <param name="p">パターン線の基点。</param>
        /// <param name="offset">パターン線のオフセット角度。</param>
        /// <param name="lineStyle">パターンの間隔のコレクション。</param>
        public void AddPattern(double angle, Point2D p, Point2D offset, params double[] lineStyle)
        {
            base.Backup();
            // Each call adds one line family, which AdjustPatternBasePoint and
            // GetHatchLinesAndPoints then take into account. lineStyle holds the dash and gap
            // lengths whose absolute values make up the dash cycle.
            this.primitive.AddPattern(angle, p, offset, lineStyle);            
        }
        
        /// <summary>
        /// ハッチパターンのための外周線分情報を追加します。
        /// </summary>
        /// <param name="angle">パターンの線の角度。</param>
        /// <param name="x">パターンの線の基点のX座標。</param>
        /// <param name="y">パターンの線の基点のY座標。</param>
        /// <param name="offsetX">パターンの線のオフセット角度のX座標。</param>
        /// <param name="offsetY">パターンの線のオフセット角度のY座標。</param>
        /// <param name="lineStyle">パターンの間隔のコレクション。</param>
        public void AddPattern(double angle, double x, double y, double offsetX, double offsetY, params double[] lineStyle)
        {
            base.Backup();
            this.primitive.AddPattern(angle, x, y, offsetX, offsetY, lineStyle);
        }
        
        /// <summary>
        /// ハッチングパターンを構成するパターンを削除します。
        /// </summary>
        /// <param name="index">削除する線分情報の添え字。</param>
        public void RemovePatternAt(int index)
        {
            base.Backup();
            // Removes the family directly from the primitive's Patterns collection. Removing the
            // last one makes AdjustPatternBasePoint return early.
            this.primitive.Patterns.RemoveAt(index);
        }
        
        /// <summary>
        /// ハッチングパターンを構成する全てのパターンを削除します。
        /// </summary>
        public void ClearPattern()
        {
            base.Backup();
            // Empties Patterns directly, which also disables pattern base point snapping until
            // families are added again.
            this.primitive.Patterns.Clear();
        }

        /// <summary>
        /// ハッチ図形の領域に丸み形状がある場合の頂点座標のコレクションを取得します。
        /// </summary>
        /// <returns>頂点座標のコレクション</returns>
        public PointArray GetCornerRoundedVertices()
        {
            // The outline with corner radii applied. CreateTrackers places corner trackers at this
            // collection's entries.
            return this.primitive.GetCornerRoundedVertices();
        }
        
        /// <summary>
        /// ハッチパターンを構成する線分と点のリストを取得します。
        /// </summary>
        /// <param name="lines">直線図形のリスト。</param>
        /// <param name="points">点図形のリスト。</param>
        public void GetHatchLinesAndPoints(List<Math.Line> lines, List<Math.Point> points)
        {
            // Fills the caller's lists rather than returning new ones. CreateSearchPoints turns
            // their contents into snap points.
            this.primitive.GetHatchLinesAndPoints(lines, points);
        }
        
        /// <summary>
        /// 外周線分について、分割方針に基づいて分割した線図形のリストを取得します。
        /// </summary>
        /// <param name="divideSetting">分割方針。</param>
        /// <returns>分割線図形のリスト。</returns>
        public List<ValleLia.Primitives.Line> GetBorderLines(DivideSetting divideSetting)
        {
            // The divide setting decides how curved border parts are split into lines.
            return this.primitive.GetBorderLines(divideSetting);
        }

        /// <summary>
        /// 図形を描画することが可能か否かを取得します。
        /// </summary>
        /// <returns>図形を描画することが可能な場合はtrue。不可能な場合はfalse。</returns>
        public bool CanDraw()
        {
            return this.primitive.CanDraw();
        }
        
        /// <summary>
        /// パターンの書式ファイルから取得したパラメーター文字列のリストを指定して、ハッチパターン情報を生成します。
        /// </summary>
        /// <param name="params">パターンの書式ファイルから取得したパラメーター文字列のリスト。</param>
        public void SetPatternParameters(List<double> @params)
        {
            // Forwards the numeric pattern parameters to the primitive, which builds the pattern
            // from them.
            this.primitive.SetPatternParameters(@params);
        }
        #endregion

        #region メソッド属性
        /// <summary>
        /// 二つの正数の最大公約数を取得します。
        /// </summary>
        /// <param name="value1">取得する正数。</param>
        /// <param name="value2">取得するもう一方の正数。</param>
        /// <returns>二つの正数の最大公約数の値を返却します。</returns>
        private double GetGCD(double value1, double value2)
        {
            // Euclid's algorithm on doubles, with 0.001 as the tolerance for "divides evenly". For
            // example, 6 and 4: 6 − 1·4 = 2, then 4 − 2·2 = 0, which is below 0.001, so 2 is
            // returned. For 1.5 and 2: the remainder is 0.5, then 0, so 0.5 is returned.
            double temp;
            double n = System.Math.Abs(value1);
            double m = System.Math.Abs(value2);

            // Shortcuts: values equal within 0.001 return the first value, and a value near 1
            // returns that value. For example, GCD(1, 7.3) is about 1, so the LCM below becomes
            // about 7.3.
            if (Calc.IsNearValue(n, m, 0.001) == true)
            {
                return n;
            }
            if (Calc.IsNearValue(n, 1.0, 0.001) == true)
            {
                return n;
            }
            if (Calc.IsNearValue(m, 1.0, 0.001) == true)
            {
                return m;
            }
            
            double max = System.Math.Max(n, m);
            double min = System.Math.Min(n, m);
            
            // The remainder is computed as max − trunc(max / min) · min, the floating-point
            // counterpart of the integer modulo.
            temp = max - System.Math.Truncate(max / min) * min;
            if(temp >= 0.001)
            {
                for(;;)
                {
                    max = min;
                    min = temp;
                    temp = max - System.Math.Truncate(max / temp) * temp;
                    
                    if(temp < 0.001)
                    {
                        break;
                    }
                }
            }
            return min;
        }

        /// <summary>
        /// 二つの数値から最小公倍数を算出する。
        /// </summary>
        /// <param name="value1">算出する数値の一つ。</param>
        /// <param name="value2">算出するもう一方の数値。</param>
        /// <returns>最小公倍数値を返却する。</returns>
        private double GetLCM(double value1, double value2)
        {
            // LCM = |a·b| / GCD(a, b), rounded by Calc.Round. For example, 1.5 and 2 give 3 / 0.5
            // = 6, and 6 and 4 give 24 / 2 = 12.
            return Calc.Round(System.Math.Abs(value1 * value2 / this.GetGCD(value1, value2)));
        }

        #endregion

        #region デリゲートメソッド等

        /// <summary>
        /// 図形の種類を表す文字列を取得します。
        /// </summary>
        public override string EntityType
        {
            // The type key the host uses to identify this entity kind.
            get { return "General.Hatch.Hatch"; }
        }
        
        /// <summary>
        /// 図形を複製します。
        /// </summary>
        /// <returns>複製した結果の図形。</returns>
        public override DbEntity Clone()
        {
            // Cloning builds a fresh Hatch and runs Copy, so the clone gets its own primitive
            // holding copied contents.
            Hatch entity = new Hatch();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// 指定の図形を自身に複製します。
        /// </summary>
        /// <param name="sourceEntity">複製する元となる図形。</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base fields are always copied. The primitive and the four hatch fields are copied
            // only when the source is a Hatch, so any other entity type contributes only its base
            // data.
            base.Copy(sourceEntity);
            
            Hatch hatch = sourceEntity as Hatch;
            if (hatch != null)
            {
                this.primitive.Copy(hatch.primitive);
                this.fixedPattern = hatch.fixedPattern;
                this.displayFrameColor = hatch.displayFrameColor;
                this.displayFrameWidth = hatch.displayFrameWidth;
                this.displayFramePattern = hatch.displayFramePattern;
            }
        }

        /// <summary>
        /// 図形情報を読み込みます。
        /// </summary>
        /// <param name="reader">図形情報を読み込むDictionaryReaderオブジェクト。</param>
        public override void Read(DictionaryReader reader)
        {
            // The read order mirrors Write: base data, then the primitive with an empty key
            // prefix, then the hatch-specific keys.
            base.Read(reader);
            this.primitive.Read(reader, "");
            reader.ReadBoolean("FixedPattern", ref this.fixedPattern);

            // When DisplayFrameColor is absent from the data, the user's choice is inferred. A
            // frame color equal to the pen color is taken as follow-pen (0), anything else as an
            // explicit color. This inference relies on PenColor, which the primitive read above
            // has already loaded.
            if (reader.ReadInt16("DisplayFrameColor", ref this.displayFrameColor) == false)
            {
                short frameColor = this.primitive.FrameColor;
                if (frameColor == this.PenColor)
                {
                    this.displayFrameColor = 0;
                }
                else
                {
                    this.displayFrameColor = frameColor;
                }
            }

            // The same inference for width: a frame width equal to PenWidth means follow the pen.
            if (reader.ReadInt16("DisplayFrameWidth", ref this.displayFrameWidth) == false)
            {
                short frameWidth = this.primitive.FrameWidth;
                if (frameWidth == this.PenWidth)
                {
                    this.displayFrameWidth = 0;
                }
                else
                {
                    this.displayFrameWidth = frameWidth;
                }
            }

            // The same inference for the pattern against PenPattern.
            if (reader.ReadInt16("DisplayFramePattern", ref this.displayFramePattern) == false)
            {
                short framePattern = this.primitive.FramePattern;
                if (framePattern == this.PenPattern)
                {
                    this.displayFramePattern = 0;
                }
                else
                {
                    this.displayFramePattern = framePattern;
                }
            }
        }
        
        /// <summary>
        /// 図形情報を書き込みます。
        /// </summary>
        /// <param name="writer">図形情報を書き込むDictionaryWriterオブジェクト。</param>
        public override void Write(DictionaryWriter writer)
        {
            // All three display fields are written, including 0, so a later Read takes the stored
            // values and never falls back to inference.
            base.Write(writer);
            this.primitive.Write(writer, "");
            writer.WriteBoolean("FixedPattern", this.fixedPattern);
            writer.WriteInt16("DisplayFrameColor", this.displayFrameColor);
            writer.WriteInt16("DisplayFrameWidth", this.displayFrameWidth);
            writer.WriteInt16("DisplayFramePattern", this.displayFramePattern);
        }

        /// <summary>
        /// 指定の図形情報から、所定の属性名の属性値を文字列で取得します。
        /// </summary>
        /// <param name="name">取得する属性名。</param>
        /// <param name="value">取得した属性値を格納する文字列。</param>
        /// <returns>目的の属性名が存在する場合はtrue。存在しない場合はfalseです。</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // Base parameters take precedence, so a name the base class answers is never matched
            // here.
            if (base.GetParameter(name, ref value) == true)
            {
                return true;
            }

            // Names are normalized with StringConvert.GetParameterName before matching.
            // SetParameter below compares the raw name instead.
            string parameter = StringConvert.GetParameterName(name);

            if (parameter == "PaperModel")  //ペーパー空間
            {
                value = this.PaperModel.ToString();
            }
            else if (parameter == "Normal") //法線ベクトル
            {
                value = this.Normal.ToString();
            }
            else if (parameter == "Vector") //方向ベクトル
            {
                 value = this.Vector.ToString();
            }
            else if (parameter == "YVector")    //Yベクトル
            {
                 value = this.YVector.ToString();
            }
            else if (parameter == "PenColor")  //描画色
            {
                value = this.PenColor.ToString();
            }
            else if (parameter == "PenWidth")  //線幅   
            {
                value = this.PenWidth.ToString();
            }
            else if (parameter == "PenPattern")   //線種  
            {
                value = this.PenPattern.ToString();
            }
            else if (parameter == "Paint")    //線の表示属性
            {
                value = this.Paint.ToString();
            }
            else if (parameter == "CGColor")    //陰線色
            {
                value = this.CGColor.ToString();
            }
            else if (parameter == "PatternName")    //パターン名
            {
                value = this.PatternName;
            }
            else if (parameter == "HatchName")  //パターン名
            {
                value = this.HatchName;
            }
            else if (parameter == "PatternBasePoint")   //パターン基点
            {
                value = this.PatternBasePoint.ToString();
            }
            else if (parameter == "PatternAngle")  //パターン回転角
            {
                value = this.PatternAngle.ToString();
            }
            else if (parameter == "PatternScale")   //パターン尺度
            {
                value = this.PatternScale.ToString();
            }
            else if (parameter == "FixedPattern")   //パターン位置固定フラグ
            {
                value = this.FixedPattern.ToString();
            }
            else if (parameter == "FrameDisplay")    //外周表示フラグ
            {
                value = this.FrameDisplay.ToString();
            }
            else if (parameter == "FrameColor") //外周線色
            {
                value = this.FrameColor.ToString();
            }
            else if (parameter == "FrameWidth")    //外周線幅
            {
                value = this.FrameWidth.ToString();
            }
            else if (parameter == "FramePattern")  //外周線種
            {
                value = this.FramePattern.ToString();
            }
            else if (parameter == "BasePoint")  //ベース点
            {
                value = this.BasePoint.ToString();
            }
            else if (parameter == "CenterPoint")    //中心点
            {
                // CenterPoint is an alias that reports the same base point as BasePoint.
                value = this.BasePoint.ToString();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 指定の図形情報から、所定の属性名の属性値を文字列から設定します。
        /// </summary>
        /// <param name="name">設定する属性名。</param>
        /// <param name="value">設定する属性値の文字列。</param>
        /// <returns>目的の属性名が存在する場合はtrue。存在しない場合はfalse。</returns>
        public override bool SetParameter(string name, string value)
        {
            // Values are applied through the public setters, so backups, follow-pen syncing, angle
            // normalization and pattern point snapping all happen just as in interactive edits.
            if (base.SetParameter(name, value) == true)
            {
                return true;
            }

            if (name == "PaperModel")    //ペーパー空間
            {
                this.PaperModel = StringConvert.ToBoolean(value);
            }
            else if (name == "PenColor")    //描画色
            {
                // The text is parsed as unsigned 16-bit and cast to short. In C#'s default
                // unchecked context, values above 32767 wrap; for example, 40000 becomes −25536.
                this.PenColor = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "PenWidth")    //線幅
            {
                this.PenWidth = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "PenPattern")   //線種
            {
                this.PenPattern = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "Paint")       //線の表示属性
            {
                 this.Paint = StringConvert.ToEnum<PaintFlags>(value);
            }
            else if (name == "CGColor")     //陰線色
            {
                 this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "PatternBasePoint")  //パターン基点
            {
                // Math.Point.Parse runs before the setter, so a malformed string fails before any
                // backup is taken.
                Math.Point point = Math.Point.Parse(value);
                this.PatternBasePoint = point;
            }
            else if (name == "PatternAngle")     //パターン回転角度
            {
                 this.PatternAngle = StringConvert.ToDouble(value);
            }
            else if (name == "PatternScale")   //パターン尺度
            {
                this.PatternScale = StringConvert.ToDouble(value);
            }
            else if (name == "FixedPattern")    //パターン位置の固定
            {
                this.FixedPattern = StringConvert.ToBoolean(value);
            }
            else if (name == "FrameDisplay")     //外周線の表示
            {
                this.FrameDisplay = StringConvert.ToBoolean(value);
            }
            else if (name == "FrameColor")       //外周線色
            {
                 this.FrameColor = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "FrameWidth")      //外周線幅
            {
                this.FrameWidth = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "FramePattern")     //外周線種
            {
                 this.FramePattern = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "BasePoint")    //ベース点
            {
                Math.Point point = Math.Point.Parse(value);
                this.BasePoint = point;
            }
            else if (name == "CenterPoint")     //中心点
            {
                Math.Point point = Math.Point.Parse(value);
                this.BasePoint = point;
            }
            else
            {
                // Unknown names, including read-only ones such as YVector, PatternName, Normal and
                // Vector, return false.
                return false;
            }
            return true;
        }


        /// <summary>
        /// 設定した属性値の整合性をチェックします。
        /// </summary>
        /// <param name="errs">不整合と判定された属性名のリスト。</param>
        /// <returns>整合していると判定された場合はtrue。不整合が含まれる場合はfalseです。</returns>
        public override bool CheckParameters(StringCollection errs)
        {
              // Every combination of values is accepted: errs is left untouched and true is
              // returned.
              return true;
        }

        /// <summary>
        /// パラメーターリンクの機能として連動させることが可能な属性名の一覧を取得します。
        /// </summary>
        /// <returns>変更に連動させることが可能な属性一覧。</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Starts from the base list and appends hatch names in property-group order (Common,
            // Design, Shape, Geometry).
            StringCollection stringCollection = base.GetParameterNamesOfParameterLink();

            stringCollection.Add("Common.PaperModel");
            stringCollection.Add("Design.PenColor");
            stringCollection.Add("Design.PenWidth");
            stringCollection.Add("Design.PenPattern");
            stringCollection.Add("Design.Paint");
            stringCollection.Add("Design.CGColor");
            
            stringCollection.Add("Shape.PatternName");
            // HatchName is linkable only when the code matches no registered tile pattern.
            // GetPropertyIDs tests only whether PatternCode is empty, so a non-empty but
            // unregistered code shows up in one list and not the other.
            if (this.HasPatternCode == false)
            {
                stringCollection.Add("Shape.HatchName");
            }
            stringCollection.Add("Shape.PatternBasePoint");
            stringCollection.Add("Shape.PatternAngle");
            stringCollection.Add("Shape.PatternScale");
            stringCollection.Add("Shape.FixedPattern");
            stringCollection.Add("Shape.FrameDisplay");
            // The frame color, width and pattern entries are offered only while the frame is
            // displayed.
            if (this.FrameDisplay == true)
            {
                stringCollection.Add("Shape.FrameColor");
                stringCollection.Add("Shape.FrameWidth");
                stringCollection.Add("Shape.FramePattern");
            }

            stringCollection.Add("Geometry.BasePoint");
            stringCollection.Add("Geometry.CenterPoint");
            stringCollection.Add("Geometry.Normal");
            stringCollection.Add("Geometry.Vector");
            
            return stringCollection;
        }
        
        /// <summary>
        /// 図形情報のプロパティ属性の一覧を取得します。
        /// </summary>
        /// <param name="arg">プロパティIDの一覧を取得するための引数。</param>
        /// <returns>プロパティ属性の一覧。</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Same names and the same conditions as the link list, except for the HatchName
            // condition.
            StringCollection stringCollection = base.GetPropertyIDs(arg);

            //ペーパー空間
            stringCollection.Add("Common.PaperModel");

            //描画色
            stringCollection.Add("Design.PenColor");

            //線幅
            stringCollection.Add("Design.PenWidth");

            //線種
            stringCollection.Add("Design.PenPattern");

            //線の表示属性
            stringCollection.Add("Design.Paint");

            //陰線色
            stringCollection.Add("Design.CGColor");

            //パターン名称
            stringCollection.Add("Shape.PatternName");

            //ハッチパターン名
            if (string.IsNullOrEmpty(this.PatternCode) == true)
            {
                // HatchName is listed only when no pattern code is set at all.
                stringCollection.Add("Shape.HatchName");
            }

            //パターン基点
            stringCollection.Add("Shape.PatternBasePoint");

            //パターン回転角度
            stringCollection.Add("Shape.PatternAngle");

            //パターン尺度
            stringCollection.Add("Shape.PatternScale");

            //パターン位置の固定
            stringCollection.Add("Shape.FixedPattern");

            //外周線の表示
            stringCollection.Add("Shape.FrameDisplay");

            //外周線色
            if (this.FrameDisplay == true)
            {
                stringCollection.Add("Shape.FrameColor");
                
                //外周線幅
                stringCollection.Add("Shape.FrameWidth");

                //外周線種
                stringCollection.Add("Shape.FramePattern");
            }

            //ベース点
            stringCollection.Add("Geometry.BasePoint");
            //中心点
            stringCollection.Add("Geometry.CenterPoint");

			//法線ベクトル
			stringCollection.Add("Geometry.Normal");

            //方向ベクトル
            stringCollection.Add("Geometry.Vector");
            
            return stringCollection;
        }

        /// <summary>
        /// 図形情報所定のプロパティ属性の状態を取得します。
        /// </summary>
        /// <param name="propertyID">プロパティIDを指定します。</param>
        /// <returns>状態ステータスコード。</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // Only a Normal state from the base is refined; ReadOnly or None from the base passes
            // through unchanged. IDs not listed below, such as Geometry.CenterPoint, also keep the
            // base state.
            PropertyState propertyState = base.GetPropertyState(propertyID);
            if (propertyState == PropertyState.Normal)
            {
                // Most IDs become ReadOnly. The name IDs and the Normal and Vector IDs become
                // None, and the three frame IDs depend on FrameDisplay.
                if (propertyID == "Common.PaperModel")
                {
                    //ペーパー空間
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.PenColor")
                {
                    //描画色
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    //線幅
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    //線種
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.Paint")
                {
                    //線の表示属性
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.CGColor")
                {
                    //陰線色
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.PatternName")
                {
                    //パターン名称
                    propertyState = PropertyState.None;
                }
                else if (propertyID == "Shape.HatchName")
                {
                    //ハッチパターン名
                    propertyState = PropertyState.None;
                }
                else if (propertyID == "Shape.PatternBasePoint")
                {
                    //パターン基点
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.PatternAngle")
                {
                    //パターン回転角度
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.PatternScale")
                {
                    //パターン尺度
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.FixedPattern")
                {
                    //パターン位置の固定
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.FrameDisplay")
                {
                    //外周線の表示
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.FrameColor")
                {
                    //外周線色
                    propertyState = (this.FrameDisplay == false) ? PropertyState.Normal : PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.FrameWidth")
                {
                    //外周線幅
                    propertyState = (this.FrameDisplay == false) ? PropertyState.Normal : PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.FramePattern")
                {
                    //外周線種
                    propertyState = (this.FrameDisplay == false) ? PropertyState.Normal : PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    //ベース点
                    propertyState = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.Normal")
                {
                    //法線ベクトル
                    propertyState = PropertyState.None;
                }
                else if (propertyID == "Geometry.Vector")
                {
                    //方向ベクトル
                    propertyState = PropertyState.None;
                }
            }
            return propertyState;
        }

        /// <summary>
        /// 図形エンティティを作成します。
        /// </summary>
        /// <param name="drawingSurface">描画対象の描画面。</param>
        /// <returns>作成された図形エンティティ。</returns>
        public override DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // A null basic entity means nothing is drawn on this surface, and null is passed on.
            DrawEntity entity = base.CreateBasicDrawEntity(drawingSurface);
            if (entity == null)
            {
                return null;
            }

            // In check mode a clone is recolored and drawn, so the stored primitive keeps its real
            // pen color.
            if (base.CheckMode == true)
            {
                ValleLia.Primitives.Primitive clone = this.primitive.Clone();
                Color color = base.GetDisplayCheckColor();
                clone.SetPenColor(color);
                clone.AddDrawItemsToDrawEntity(entity, drawingSurface);
            }
            else
            {
                this.primitive.AddDrawItemsToDrawEntity(entity, drawingSurface);
            }

            return entity;
        }
        
        /// <summary>
        /// 図形オブジェクトを作成します。
        /// </summary>
        /// <param name="drawingSurface">作成する図形オブジェクトが描画される、描画面を指定します。</param>
        /// <returns>作成されたオブジェクト。</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
			// Builds snap candidates in this order: opening edges and points, the outer border,
			// opening crossing points, outline vertices, and pattern line and point features.
			SearchPoints searchPoints = new SearchPoints();

            List<Math.Line> borderLines = new List<Math.Line>();
            List<ValueType> borders = new List<ValueType>();
            List<ValueType[]> openings = new List<ValueType[]>();
            // The primitive fills three lists: plain border lines, typed border parts (arcs or
            // lines) and, for each opening, an array of its parts.
            this.primitive.GetBorderLines(borderLines, borders, openings);

            for (int i = 0; i < openings.Count; ++i)
		    {
                for (int j = 0; j < openings[i].Length; ++j)
				{
                    // A circular opening gives its center as a point. A straight opening segment
                    // gives both end points. The on-line snaps for openings exist only while the
                    // frame is displayed.
                    if (typeof(Circle).IsInstanceOfType(openings[i][j]))
                    {
                        Math.Circle circle = (Math.Circle)openings[i][j];
                        if (this.FrameDisplay == true)
                        {
				            // Names carry the opening index i, formatted with the invariant
				            // culture, so every part of one opening shares a name.
				            searchPoints.AddOnLine(string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0}({1})", "OnLineOpening", i), circle, drawingSurface);
                        }
                        searchPoints.AddPoint(string.Format(CultureInfo.InvariantCulture.NumberFormat, "OpeningCenter({0})", i), circle.Center, drawingSurface);
                    }
                    else if (typeof(Line).IsInstanceOfType(openings[i][j]))
                    {
                        Math.Line segment = (Math.Line)openings[i][j];
                        if (this.FrameDisplay == true)
                        {
				            searchPoints.AddOnLine(string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0}({1})", "OnLineOpening", i), segment, drawingSurface);
                        }
                        searchPoints.AddPoint(string.Format(CultureInfo.InvariantCulture.NumberFormat, "OpeningPassPoint({0})", i), segment.S, drawingSurface);
                        searchPoints.AddPoint(string.Format(CultureInfo.InvariantCulture.NumberFormat, "OpeningPassPoint({0})", i), segment.E, drawingSurface);
                    }
				}
            }

            if (this.FrameDisplay == true)
            {
                // The typed border list is preferred because it keeps arcs. The plain line list is
                // used only when the typed list is empty.
                if (borders.Count > 0)
                {
                    foreach (ValueType value in borders)
                    {
                        if (typeof(Arc).IsInstanceOfType(value))
                        {
                            searchPoints.AddOnLine("OnLine", (Math.Arc)value, drawingSurface);
                        }
                        else if (typeof(Line).IsInstanceOfType(value))
                        {
                            searchPoints.AddOnLine("OnLine", (Math.Line)value, drawingSurface);
                        }
                    }
                }
                else
                {
                    foreach (Math.Line border in borderLines)
                    {
				        searchPoints.AddOnLine("OnLine", border, drawingSurface);
                    }
                }
            }

            // Without a surface, the application's shading divide setting is used. Otherwise the
            // setting is derived from the surface's scale, so crossing points follow the viewing
            // scale.
            DivideSetting divideSetting;
            if (drawingSurface == null)
            {
                divideSetting = Application.ShadingSettings.DivideSetting; 
            }
            else
            {
                divideSetting = Calc.GetModelDivideSetting(drawingSurface.TransformScale);
            }
            foreach (Math.Point point in this.primitive.GetOpeningCrossedPoints(divideSetting))
            {
				searchPoints.AddPoint("OpeningPassPoint", point, drawingSurface);
            }

			// Each outline vertex gets a name from PrmName.get_PassPoints(i), which ties the snap
			// point to its vertex index.
			for (int i = 0; i < this.primitive.VertexCount; ++i)
			{
				Math.Point point = this.primitive.get_Vertex(i);
				searchPoints.AddPoint(PrmName.get_PassPoints(i), point, drawingSurface);
			}
			
            List<Math.Line> lines = new List<Math.Line>();
            List<Math.Point> points = new List<Math.Point>();
            this.primitive.GetHatchLinesAndPoints(lines, points);
            
            // Every pattern line offers start, end, middle and on-line snaps, and every pattern
            // point offers its center.
            for (int i = 0; i < lines.Count; ++i)
            {
                searchPoints.AddPoint("StartPointOfPatternLine", lines[i].S, drawingSurface);
                searchPoints.AddPoint("EndPointOfPatternLine", lines[i].E, drawingSurface);
                searchPoints.AddPoint("MiddlePointOfPatternLine", lines[i].Middle, drawingSurface);
				searchPoints.AddOnLine("OnLineOfPatternLine", lines[i], drawingSurface);
            }
            
            for (int i = 0; i < points.Count; ++i)
            {
                searchPoints.AddPoint("CenterPointOfPatternPoint", points[i], drawingSurface);
            }

			return searchPoints;
        }
        
        /// <summary>
        /// トラッカーオブジェクトを作成します。
        /// </summary>
        /// <param name="drawingSurface">作成するトラッカーオブジェクトが描画される、描画面を指定します。</param>
        /// <returns>作成されたトラッカーオブジェクトの配列。数が０の場合に作成できないを意味します。</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
			// The drawing surface is dereferenced right away, so it must not be null.
			Trackers trackers = new Trackers();
            
			Matrix excludeRotateZOfDrawingSurface = drawingSurface.TransformMatrix;

			// The surface's Z axis, expressed through its transform. Outline trackers are built
			// only when the hatch normal is parallel to it, that is, when the hatch is seen
			// face-on.
			Math.Point toZVector = Math.Point.ZVector * excludeRotateZOfDrawingSurface;
            
            Math.Point normal = this.Normal;

            if (normal.IsParallel(toZVector) == true)
            {
                //描画面に平行な場合は頂点のトラッカーを作成します
				PointArray vertices = this.GetVertices();
                
				PointArray roundedVertices = this.GetCornerRoundedVertices();

				for (int i = 0; i < this.VertexCount; ++i)
				{
                    int next;
                    // Edge i runs from vertex i to the next vertex, wrapping to 0 after the last.
                    // For example, with 4 vertices, edge 3 joins vertices 3 and 0, and its tracker
                    // sits at their midpoint.
                    if (i == (vertices.Count - 1))
                    {
                        next = 0;
                    }
                    else
                    {
                        next = i + 1;
                    }
                    Math.Point nextVertex = vertices[next];
                    
                    Math.Point point = (vertices[i] + nextVertex) / 2;

                    // The attachment "TrackerInfo|i" tells the HatchEdit commands which vertex or
                    // edge the tracker belongs to.
                    string strAttachment = string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0}|{1}", "TrackerInfo", i);

				    // The move-line tracker (Trace mode) and the divide-line tracker from the next
				    // loop sit at the same edge midpoint and differ in command, color and mode.
				    Tracker movLineTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.General.HatchEdit.MoveLine", strAttachment);
				    movLineTracker.ClientColorNo = SystemColorNo.GridSnap;
				    movLineTracker.Type = TrackerType.LineFunctional;
				    movLineTracker.Mode = TrackerMode.Trace;
				    trackers.Add(movLineTracker);
				}

				for (int i = 0; i < vertices.Count; ++i)
				{
                    int next;
                    if (i == (vertices.Count - 1))
                    {
                        next = 0;
                    }
                    else
                    {
                        next = i + 1;
                    }
                    Math.Point nextVertex = vertices[next];
                    
                    //カラートラッカーを作成
                    Math.Point point = (vertices[i] + nextVertex) / 2;
                    
				    string strAttachment = string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0}|{1}", "TrackerInfo", i);
				    Tracker divLineTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.General.HatchEdit.DivideLine", strAttachment);
                    divLineTracker.ClientColorNo = SystemColorNo.Vertex;
				    divLineTracker.Type = TrackerType.LineFunctional;
				    divLineTracker.Mode = TrackerMode.Persistent;
				    trackers.Add(divLineTracker);
                }
                
				for (int i = 0; i < vertices.Count; ++i)
				{
				    // Vertex trackers start the MovePoint command at each outline vertex.
				    string strAttachment = string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0}|{1}", "TrackerInfo", i);

                    //カラートラッカーを作成
				    Tracker vertexTracker = this.CreateBasicTracker(drawingSurface, vertices[i], "Cmd.General.HatchEdit.MovePoint", strAttachment);
				    vertexTracker.ClientColorNo = SystemColorNo.GridSnap;
				    vertexTracker.Type = TrackerType.PointMovable;
				    vertexTracker.Mode = TrackerMode.Trace;
				    trackers.Add(vertexTracker);
				}
                
				// Corner trackers are created only for vertices whose radius is above 0, placed at
				// the rounded vertex position.
				for (int i = 0; i < roundedVertices.Count; ++i)
				{
					//カラートラッカーを作成
					if(this[i] > 0)
					{
						string strAttachment = string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0}|{1}", "TrackerInfo", i);
						Tracker corTracker = this.CreateBasicTracker(drawingSurface, roundedVertices[i], "Cmd.General.HatchEdit.EditCurve", strAttachment);
						corTracker.ClientColorNo = SystemColorNo.CurrentLayerEntity;
						corTracker.Type = TrackerType.LineFunctional;
						corTracker.Mode = TrackerMode.Persistent;
						trackers.Add(corTracker);
					}
				}
            }
                
            Math.Point directionVector = this.Vector;
            Math.Point normalVector = this.Normal;
            Math.Point basePointOfPattern = this.PatternBasePoint;
            Math.Point patternBasePoint = this.PatternBasePoint;
                
            // The pattern base point tracker is always created. Its name "BasePointOfPattern" is
            // what ModifyOnPlane checks for, and it works on the plane given by Normal and Vector.
            Tracker patternBasePointTracker = this.CreateModifyOnPlaneTracker(drawingSurface, "BasePointOfPattern", patternBasePoint, basePointOfPattern, normalVector, directionVector);
            patternBasePointTracker.ClientColorNo = SystemColorNo.VertexAndCenterAndMiddle;
            patternBasePointTracker.Type = TrackerType.LineFunctional;
            patternBasePointTracker.Mode = TrackerMode.Persistent;
            trackers.Add(patternBasePointTracker);
            
            Math.Point directionVectorOfPattern = this.Vector;
            Math.Point normalVectorOfPattern = this.Normal;
            Math.Point basePointOfPatternLine = this.BasePoint;

            // The rotate and move trackers are always added, both anchored at the outline's base
            // point.
            Tracker rotate = this.CreateRotateTracker(drawingSurface, basePointOfPatternLine, this.GetRotateTrackerAngle(normalVectorOfPattern, directionVectorOfPattern, drawingSurface));
            trackers.Add(rotate);

            Math.Point basePointOfCirclePattern = this.BasePoint;
            Tracker moveTrackerOfCirclePattern = this.CreateMoveTracker(drawingSurface, basePointOfCirclePattern);
            trackers.Add(moveTrackerOfCirclePattern);
            
            return trackers;
        }
        
        /// <summary>
        /// 隠線図形の作成をします。
        /// </summary>
        /// <param name="drawingSurface">作成する図形オブジェクトが描画される、描画面を指定します。</param>
        /// <param name="hiddenLineSettings">隠線情報を格納した隠線情報オブジェクト。</param>
        /// <returns>作成された隠線図形オブジェクト。</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            // Hidden-line output uses the basic hidden entity with 0.0f as its second argument and
            // adds the primitive's hidden items; a null basic entity means nothing is produced.
            HiddenEntity entity = base.CreateBasicHiddenEntity(drawingSurface, 0.0f);
            if (entity == null)
            {
                return null;
            }
        
            this.primitive.AddHiddenItemsToHiddenEntity(entity, drawingSurface);
            
            return entity;
        }

        /// <summary>
        /// 陰線図形の作成をします。
        /// </summary>
        /// <param name="shadingDocument">陰線図形を作成する陰線ドキュメント。</param>
        /// <returns>作成された陰線図形オブジェクト。</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // No shading entity is made when the shading settings turn line creation off.
            if (shadingDocument.Settings.CreateLine == false)
            {
                return null;
            }
            
            ShadingEntity entity = base.CreateBasicShadingEntity(shadingDocument);
            if (entity == null)
            {
                return null;
            }
            
            // As in CreateDrawEntity, check mode colors a clone (here its CG color), leaving the
            // stored primitive as it is.
            if (base.CheckMode == true)
            {
                ValleLia.Primitives.Primitive clone = this.primitive.Clone();
                Color color = base.GetDisplayCheckColor();
                clone.SetCGColor(color);
                clone.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
            }
            else
            {
                this.primitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
            }

            return entity;
        }

        /// <summary>
        /// 図形を内包する最小の四角形を取得します。
        /// </summary>
        /// <returns>図形を内包する最小の四角形。</returns>
        public override Box GetBoundingBox()
        {
            // The bounding box comes straight from the primitive.
            return this.primitive.GetBoundingBox();
        }

        /// <summary>
        /// 指定のビューポートクリップボックスとの交差判定（包含判定を含む）を行います。
        /// </summary>
        /// <param name="clipBox">交差判定を行うビューポートクリップボックスを指定します。</param>
        /// <returns>交差判定結果。交差と判定される場合はtrue。</returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Clip testing uses the primitive's points with the second argument set to true.
            return clipBox.Intersects(this.primitive.GetPoints(), true);
        }
        
        /// <summary>
        /// 指定した図形と、図形属性の条件・座標の距離の条件を満たしているか否かを取得します。
        /// </summary>
        /// <param name="dbEntity">比較対象の図形。</param>
        /// <returns>図形属性の条件・座標の距離の条件を満たしている場合はtrue。満たしていない場合はfalse。</returns>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            // Overlap candidates must be hatches in the same viewport with the same FixedPattern
            // flag before geometry is compared.
            Hatch hatch = dbEntity as Hatch;
            if (hatch == null)
            {
                return false;
            }

            if (this.ViewportName != hatch.ViewportName)
            {
                return false;
            }

            if (this.fixedPattern != hatch.fixedPattern)
            {
                return false;
            }

            ValleLia.Primitives.Hatch otherPrimitive = hatch.primitive;

            ValleLia.Primitives.Hatch thisPrimitive = this.primitive;
            // External entities are compared at their external base point. The primitive is cloned
            // before the move, so the stored geometry is not shifted by the comparison.
            if (this.IsExternal == true)
            {
                thisPrimitive = (ValleLia.Primitives.Hatch)thisPrimitive.Clone();

                Math.Point externalBasePoint = this.ExternalBasePoint;
                
                thisPrimitive.Move(externalBasePoint);
            }
            
            if (hatch.IsExternal == true)
            {
                otherPrimitive = (ValleLia.Primitives.Hatch)otherPrimitive.Clone();
                
                Math.Point externalBasePoint = hatch.ExternalBasePoint;

                otherPrimitive.Move(externalBasePoint);
            }

            if (thisPrimitive.IsNearPrimitiveForOverlapEntity(otherPrimitive) == false)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region IMove メンバ

        /// <summary>
        /// 図形を移動させます。
        /// </summary>
        /// <param name="arg">移動のための各種情報を格納したオブジェクト。</param>
        public virtual void Move(MoveArg arg)
        {
            // One backup covers both the move and the pattern point snapping that follows, so a
            // single undo reverts both.
            base.Backup();
            // With a fixed pattern, the outline moves and the pattern does not.
            // AdjustPatternBasePoint then pulls the pattern origin back near the moved outline by
            // whole periods.
            if (this.FixedPattern == true)
            {
                this.primitive.MoveWithoutPattern(arg.MoveVector);
            }
            else
            {
                this.primitive.Move(arg.MoveVector);
            }
            this.AdjustPatternBasePoint();
        }

        #endregion

        #region IRotate メンバ

        /// <summary>
        /// 図形を回転させます。
        /// </summary>
        /// <param name="arg">回転のための各種情報を格納したオブジェクト。</param>
        public virtual void Rotate(RotateArg arg)
        {            
            base.Backup();
            
            if (this.FixedPattern == true)
            {
                // The primitive's rotate works about the origin, so the shape is shifted by
                // −BasePoint, rotated, and shifted back. A fixed pattern uses RotateWithoutPattern
                // for the rotation step.
                Math.Point moveOffset = -arg.BasePoint;
                this.primitive.Move(moveOffset);
                this.primitive.RotateWithoutPattern(arg.RotateMatrix);
                this.primitive.Move(arg.BasePoint);
            }
            else
            {
                Math.Point moveOffset = -arg.BasePoint;
                this.primitive.Move(moveOffset);
                this.primitive.Rotate(arg.RotateMatrix);
                this.primitive.Move(arg.BasePoint);
            }
            this.AdjustPatternBasePoint();
        }
        #endregion

        #region IScale メンバ

        /// <summary>
        /// 図形を拡縮させます。
        /// </summary>
        /// <param name="arg">拡縮のための各種情報を格納したオブジェクト。</param>
        public virtual void Scale(ScaleArg arg)
        {
            base.Backup();
            if (this.FixedPattern == true)
            {
                // Scaling about a base point works the same way. For example, scale 2 about (1,1)
                // takes vertex (3,1) to (2,0), then (4,0), then (5,1). With a fixed pattern, every
                // step uses the WithoutPattern calls.
                Math.Point moveOffset = -arg.BasePoint;
                this.primitive.MoveWithoutPattern(moveOffset);
                this.primitive.ScaleWithoutPattern(arg.Scale);
                this.primitive.MoveWithoutPattern(arg.BasePoint);
            }
            else
            {
                Math.Point moveOffset = -arg.BasePoint;
                this.primitive.Move(moveOffset);
                this.primitive.Scale(arg.Scale);
                this.primitive.Move(arg.BasePoint);
            }
            this.AdjustPatternBasePoint();
        }


        #endregion

        #region IReverse メンバ

        /// <summary>
        /// 図形を反転させます。
        /// </summary>
        /// <param name="arg">反転のための各種情報を格納したオブジェクト。</param>
        public virtual void Reverse(ReverseArg arg)
        {
            base.Backup();
            if (this.FixedPattern == true)
            {
                // Mirroring uses the same shift, mirror, shift-back order, with the per-axis
                // ReverseX, ReverseY and ReverseZ flags passed through.
                Math.Point moveOffset = -arg.BasePoint;
                this.primitive.MoveWithoutPattern(moveOffset);
                this.primitive.ReverseWithoutPattern(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                this.primitive.MoveWithoutPattern(arg.BasePoint);
            }
            else
            {
                Math.Point moveOffset = -arg.BasePoint;
                this.primitive.Move(moveOffset);
                this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                this.primitive.Move(arg.BasePoint);
            }
            this.AdjustPatternBasePoint();
        }
        #endregion

        #region ICreatePrimitiveList メンバ

        /// <summary>
        /// 図形を構成するプリミティブのリストを作ります。
        /// </summary>
        /// <returns>図形を構成するプリミティブのリスト。</returns>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // The list holds a clone, so callers can change the returned primitive without
            // affecting this entity.
            PrimitiveList list = new PrimitiveList();
            list.Add(this.primitive.Clone());
            return list;
        }

        #endregion

        #region IModifyOnPlane メンバ

        /// <summary>
        /// 指定の平面上にて図形の属性の変更を行います。
        /// </summary>
        /// <param name="arg">属性の変更のための各種情報を格納したオブジェクト。</param>
        public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
        {
            // Only the pattern base point tracker is handled. Any other name is ignored, and no
            // backup is taken.
            if (arg.Name == "BasePointOfPattern")
            {
                Math.Point vector = this.Vector;
                Matrix planeMatrix = Matrix.FromPlane(this.Normal, vector);
                
                // The handle reports a delta in plane coordinates. It is mapped through FromPlane
                // and added to the current pattern point, then goes through the PatternBasePoint
                // setter, which takes a backup and snaps the point.
                Math.Point basePointAfter = new Math.Point(arg.XValue, arg.YValue, 0);
                Math.Point basePointAfterOfZ0 = basePointAfter * planeMatrix;
                    
                Math.Point basePoint = this.PatternBasePoint + basePointAfterOfZ0;

                this.PatternBasePoint = basePoint;
            }
        }

        #endregion

        #region IPrimitiveHL_Flags メンバ

        /// <summary>
        /// 図形の隠線・陰線処理のフラグを取得/設定します。
        /// </summary>
        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                return this.primitive.HL_Flags;
            }
            set
            {
                // Change-guarded like the other flags: a backup is taken only when the value
                // differs.
                if (this.PrimitiveHL_Flags != value)
                {
                    base.Backup();
                    this.primitive.HL_Flags = value;
                }
            }
        }

        #endregion

        #region IShadingAlphaType メンバ

        /// <summary>
        /// 図形の陰影の計算モデルを取得/設定します。
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                return this.primitive.ShadingAlphaType;
            }

            set
            {
                // Same change-guarded forward for the shading alpha model.
                if (this.primitive.ShadingAlphaType != value)
                {
                    base.Backup();
                    this.primitive.ShadingAlphaType = value;
                }
            }
        }

        #endregion

        #region IOpeningEdit メンバ

        /// <summary>
        /// 開口図形を対象とした編集における編集方向ベクトルを取得します。
        /// </summary>
        /// <returns>編集方向ベクトル</returns>
        /// <param name="drawingSurface">開口の編集対象の描画面</param>
        public virtual Math.Point GetOpeningEditVector(IDrawingSurface drawingSurface)
        {
            // The edit direction and normal are the hatch's own Vector and Normal, whatever
            // surface is passed.
            return this.Vector;
        }

        /// <summary>
        /// 開口図形を対象とした編集における編集法線ベクトルを取得します。
        /// </summary>
        /// <param name="drawingSurface">開口の編集対象の描画面</param>
        /// <returns>編集法線ベクトル</returns>
        public virtual Math.Point GetOpeningEditNormal(IDrawingSurface drawingSurface)
        {
            return this.Normal;
        }

        /// <summary>
        /// 指定の描画面が開口図形の編集を実行するのに有効か否かを取得します。
        /// </summary>
        /// <param name="drawingSurface">開口の編集対象の描画面。</param>
        /// <returns>編集を実行するに有効である場合はtrue。無効な場合はfalse。</returns>
        public virtual bool CanOpeningSurface(IDrawingSurface drawingSurface)
        {
            // Non-viewport surfaces always qualify. A viewport qualifies only when its normal is
            // parallel to the hatch normal, so openings are edited face-on.
            Viewport viewport = drawingSurface as Viewport;

            if (viewport != null)
            {
                Math.Point normal = this.Normal;
                Math.Point viewportNormal = viewport.Normal;
                if (viewportNormal.IsParallel(normal) == true)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// 開口の編集対象の編集平面を取得します。    
        /// </summary>
        /// <returns>編集対象の編集平面。</returns>
        public virtual Plane[] GetOpeningEditSurface()
        {
            // A single edit plane, passing through OpeningEditBasePoint with the hatch normal.
            Plane[] planes = new Plane[1];
            
            Math.Point normal = this.Normal;

            Math.Point basePoint = this.OpeningEditBasePoint;

            Plane plane = new Plane(basePoint, normal);
            planes [0] = plane;

            return planes;
        }

        /// <summary>
        /// 編集対象の開口編集ビューポートを指定します。
        /// </summary>
        /// <param name="viewport">編集時に基準として使用されている描画面。</param>
        public virtual void SetOpeningEditViewport(Viewport viewport)
        {
        }

        /// <summary>
        /// 開口図形を構成する指定の添え字の頂点のコレクションを取得します。
        /// </summary>
        /// <param name="index">取得する対象の開口図形の添え字。</param>
        /// <returns>目的のコレクション。</returns>
        public virtual PointArray GetOpeningEditPoints(int index)
        {
            return this.primitive.GetOpeningPoints(index);
        }
        
        /// <summary>
        /// 開口図形を構成する指定の添え字の円形を取得します。
        /// </summary>
        /// <param name="index">取得する対象となる開口図形の添え字。</param>
        /// <returns>目的の円形。</returns>
        public virtual Math.Circle GetOpeningEditCircle(int index)
        {
            return this.primitive.GetOpeningCircle(index);
        }

        /// <summary>
        /// 指定の添え字の開口図形を構成する頂点を設定します。
        /// 頂点が開口として無効な場合は、その開口を削除します。
        /// </summary>
        /// <param name="drawingSurface">開口を編集するビューポート。</param>
        /// <param name="index">設定する対象となる開口図形の添え字。</param>
        /// <param name="points">開口を構成する頂点座標。</param>
        /// <param name="pointsDetail">開口を構成する頂点がどのような状態で設定された頂点であるか。</param>
        public virtual void SetOpeningEditPoints(IDrawingSurface drawingSurface, int index, PointArray points, IOpeningEdit.PointsDetail pointsDetail)
        {
            // An invalid index is ignored with no backup. A valid index with an unusable point
            // array removes that opening instead of storing the points.
            if (this.primitive.IsValidOpeningIndex(index) == true)
            {
                base.Backup();
                
                if (this.primitive.IsValidOpeningPointArray(points) == true)
                {
                    this.primitive.SetOpeningPoints(index, points);
                }
                else
                {
                    this.primitive.RemoveOpeningAt(index);
                }
            }
        }

        /// <summary>
        /// 指定の添え字の円形の開口の中心と半径を設定します。
        /// 半径が開口として無効な場合は、その開口を削除します。
        /// </summary>
        /// <param name="drawingSurface">開口を編集するビューポート。</param>
        /// <param name="index">設定する対象となる開口図形の添え字。</param>
        /// <param name="center">開口の中心点座標。</param>
        /// <param name="radius">開口の半径。</param>
        public virtual void SetOpeningEditCircle(IDrawingSurface drawingSurface, int index, Math.Point center, double radius)
        {
            // Same pattern for circles: an invalid radius removes the opening at a valid index.
            if (this.primitive.IsValidOpeningIndex(index) == true)
            {
                base.Backup();
                
                if (this.primitive.IsValidOpeningRadius(radius) == true)
                {
                    this.primitive.SetOpeningCircle(index, center, radius);
                }
                else
                {
                    this.primitive.RemoveOpeningAt(index);
                }
            }
        }

        /// <summary>
        /// 円形の開口を追加します。
        /// </summary>
        /// <param name="drawingSurface">開口を編集するビューポート。</param>
        /// <param name="center">開口の中心点座標</param>
        /// <param name="radius">開口の半径</param>
        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, Math.Point center, double radius)
        {
            // An unusable radius is silently ignored, with no backup and no opening added.
            if (this.primitive.IsValidOpeningRadius(radius) == true)
            {
                base.Backup();
                this.primitive.AddOpening(center, radius);
            }
        }

        /// <summary>
        /// 頂点で構成される開口を末尾に追加します。
        /// </summary>
        /// <param name="drawingSurface">開口を編集するビューポート。</param>
        /// <param name="points">開口図形を構成する頂点。</param>
        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, PointArray points)
        {
            // An unusable point array is likewise ignored without a backup.
            if (this.primitive.IsValidOpeningPointArray(points) == true)
            {
                base.Backup();
                this.primitive.AddOpening(points);
            }
        }

        /// <summary>
        /// 開口図形にエラーがあるか否かを取得します。
        /// </summary>
        /// <returns>開口の集合にエラーがある場合はtrue。</returns>
        public virtual bool IsOpeningEditError()
        {
            // Reports whether the primitive finds an error in its set of openings.
            return this.primitive.IsOpeningError();
        }

        /// <summary>
        /// 指定の添え字の開口図形を削除します。
        /// </summary>
        /// <param name="index">削除する開口図形の添え字。</param>
        public virtual void RemoveOpeningEditAt(int index)
        {
            // Out-of-range indices are ignored without a backup.
            if (this.primitive.IsValidOpeningIndex(index) == true)
            {
                base.Backup();
                this.primitive.RemoveOpeningAt(index);
            }
        }

        /// <summary>
        /// 開口図形の個数を取得します。
        /// </summary>
        /// <returns>開口図形の個数。</returns>
        public virtual int GetOpeningEditCount()
        {
            // Opening indices run from 0 to this count minus 1. The Get, Set, Remove and
            // IsOpeningEditCircle members take indices in that range.
            return this.primitive.GetOpeningCount();
        }

        /// <summary>
        /// 指定の添え字の開口図形が円形形状であるか否かを取得します。
        /// </summary>
        /// <param name="index">目的の開口図形の添え字。</param>
        /// <returns>目的の開口図形が円形形状である場合はtrue。</returns>
        public virtual bool IsOpeningEditCircle(int index)
        {
            return this.primitive.IsOpeningCircle(index);
        }

        /// <summary>
        /// 円形の開口を、既定の分割設定に基づいて矩形要素の開口に変更します。
        /// </summary>
        public virtual void OpeningCircleToRect()
        {
            // Circles are replaced using Calc.DefaultDivideSetting, not the surface-based setting
            // used for snap points. Nothing happens, and no backup is taken, when no circular
            // opening exists.
            if (this.primitive.ExistsOpeningCircle() == true)
            {
                base.Backup();
                this.primitive.UpdateOpeningCircleToRect(Calc.DefaultDivideSetting);
            }
        }

        #endregion    
    }
}
