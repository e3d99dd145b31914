/*
 * Models a line entity that holds two geometric forms at once. The unbounded form is an Xline
 * primitive with a start point, a direction Vector, an optional second YVector and a both-ways
 * flag. The finite form is a pair of segments in line and line2. The Style field selects which
 * form the property getters, drawing, snapping, trackers and bounds read; Move, Rotate, Reverse
 * and Scale transform every stored shape, and the StartPoint setter writes both forms. Setters and
 * commands call Backup before changing state. Values travel as strings through GetParameter and
 * SetParameter and persist through Read and Write under the key prefixes "", "Line." and "Line2.";
 * partial deletion builds new InterimLine copies and hands linked items to the first of them.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Primitives.Line;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// 仮線
    /// </summary>
    [Serializable]
    public class InterimLine : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyNearPoint, ICreatePrimitiveList, IDeleteRange, IStretch
    {
        #region 変数

        /// <summary>線分</summary>
        private Primitives.Xline primitive;
        /// <summary>線分</summary>
        private Primitives.Line line;
        /// <summary>線分2</summary>
        private Primitives.Line line2;
        /// <summary>画法</summary>
        private StyleFlags style;

        #endregion

        #region 列挙

        /// <summary>
        /// 画法
        /// </summary>
        public enum StyleFlags : int
        {
            /// <summary>仮線</summary>
            XLine = 0,
            /// <summary>線分</summary>
            Line = 1,
            // the names the commands use
            Xline = XLine,
            /// <summary>
            /// Normal and Xline share value 0 with XLine, so they compare equal to it. Most methods
            /// branch on Style == Line and send every other value, including 2 to 11, down the
            /// unbounded-line path. IsZeroLength, Stretch and DeleteRangeCutEntity instead test
            /// against XLine, so they send those same values down the segment path.
            /// </summary>
            Normal = XLine,
            Arrow = 2,
            Definition = 3,
            Finite = 4,
            Indefinite = 5,
            Infinite = 6,
            StartPoint = 7,
            ThreePoint = 8,
            ThroughPoints = 9,
            TwoPoint = 10,
            Vector = 11,
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InterimLine()
        {
            // All three shapes are created up front so the getters can read them without null
            // checks; line2 can still become null later, when Copy takes a source whose line2 is
            // null.
            primitive = new Primitives.Xline();
            line = new Primitives.Line();
            line2 = new Primitives.Line();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 図面か？
        /// </summary>
        public bool PaperModel
        {
            get
            {
                // Paper space is just the negation of the base IsModel flag; the setter below
                // converts coordinates when the flag flips.
                return !IsModel;
            }

            set
            {
                // Acts only on a real change, so assigning the current value neither records an
                // undo state nor transforms the coordinates a second time.
                if (PaperModel != value)
                {
                    // Backup runs before any coordinate is touched, so the saved state is the
                    // pre-conversion geometry, even when no surface or viewport turns out to be
                    // available below.
                    Backup();

                    if (value) // 図面にする。
                    {
                        // Without a drawing surface the coordinates are left as they are, yet the
                        // layout is still switched below.
                        IDrawingSurface drawingSurface = OwnerDrawingSurface;
                        if (drawingSurface != null)
                        {
                            // Model to paper: directions are only rotated by TransformMatrix,
                            // while positions are rotated, then scaled by TransformScale, then
                            // shifted by TransformOffset, in that order. Example with identity
                            // matrix, scale 2 and offset (10,0): start (1,1) becomes (2,2), then
                            // (12,2), while a direction (1,0) stays (1,0).
                            primitive.Vector *= drawingSurface.TransformMatrix;
                            primitive.YVector *= drawingSurface.TransformMatrix;
                            primitive.StartPoint *= drawingSurface.TransformMatrix;
                            primitive.StartPoint *= drawingSurface.TransformScale;
                            primitive.Move(drawingSurface.TransformOffset);

                            line.Shape *= drawingSurface.TransformMatrix;
                            line.Shape *= drawingSurface.TransformScale;
                            line.Shape.Move(drawingSurface.TransformOffset);

                            // The second segment is converted only when it exists and has a shape,
                            // the same condition Move, Rotate, Reverse and Scale use.
                            if (line2 != null && !line2.Shape.IsEmpty)
                            {
                                line2.Shape *= drawingSurface.TransformMatrix;
                                line2.Shape *= drawingSurface.TransformScale;
                                line2.Shape.Move(drawingSurface.TransformOffset);
                            }
                        }

                        // A paper entity belongs to the layout that is current at the moment of
                        // the switch.
                        LayoutID = CurrentLayoutID;
                    }
                    else // 図面にしない。
                    {
                        // Paper to model runs the exact reverse order: remove TransformOffset,
                        // apply TransformReverseMatrix, then divide by the viewport Scale. With a
                        // viewport of offset (10,0), scale 2 and identity matrix, (12,2) goes to
                        // (2,2) and back to (1,1).
                        Viewport viewport = CurrentViewport;
                        if (viewport != null)
                        {
                            primitive.Move(-viewport.TransformOffset);
                            // Directions again skip the offset and scale steps; only positions get
                            // them.
                            primitive.Vector *= viewport.TransformReverseMatrix;
                            primitive.YVector *= viewport.TransformReverseMatrix;
                            primitive.StartPoint *= viewport.TransformReverseMatrix;
                            primitive.StartPoint *= 1 / viewport.Scale;

                            line.Shape.Move(-viewport.TransformOffset);
                            line.Shape *= viewport.TransformReverseMatrix;
                            line.Shape *= 1 / viewport.Scale;

                            if (line2 != null && !line2.Shape.IsEmpty)
                            {
                                line2.Shape.Move(-viewport.TransformOffset);
                                line2.Shape *= viewport.TransformReverseMatrix;
                                line2.Shape *= 1 / viewport.Scale;
                            }

                            // Model entities carry no layout, so the viewport name is recorded
                            // instead. When there is no current viewport, neither the geometry nor
                            // these identifiers change, although Backup has already run.
                            LayoutID = 0;
                            ViewportName = viewport.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ベクトル
        /// </summary>
        public Math.Point Vector
        {
            get
            {
                // In Line style the direction comes from the finite segment, otherwise from the
                // Xline, so the value read depends on Style.
                if (Style == StyleFlags.Line) return line.Shape.Vector; else return primitive.Vector;
            }

            set
            {
                // The equality check uses the style-dependent getter, but the assignment goes only
                // to the Xline. The segment's direction changes only through StartPoint and
                // EndPoint.
                if (Vector == value) return;
                Backup();
                primitive.Vector = value;
            }
        }

        /// <summary>
        /// Ｙベクトル
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                // The second direction exists only on the Xline. It is the axis of the cross form
                // that get_OnLinePoint2, snapping and clipping use.
                return primitive.YVector;
            }

            set
            {
                if (YVector == value) return;
                Backup();
                primitive.YVector = value;
            }
        }

        /// <summary>
        /// 線色
        /// </summary>
        public override short PenColor
        {
            get
            {
                // The Xline is the reference for pen attributes. The setter writes the same value
                // into every existing shape, so whichever one Style selects is drawn alike.
                return primitive.PenColor;
            }

            set
            {
                if (PenColor != value)
                {
                    Backup();
                    primitive.PenColor = value;
                    line.PenColor = value;
                    // line2 may be null after Copy, so it is updated only when present; PenWidth
                    // and PenPattern below follow the same rule.
                    if (line2 != null)
                    {
                        line2.PenColor = value;
                    }
                }
            }
        }

        /// <summary>
        /// 線幅
        /// </summary>
        public override short PenWidth
        {
            get
            {
                // Read from the Xline like PenColor; the setter keeps the value in step across the
                // shapes.
                return primitive.PenWidth;
            }

            set
            {
                if (PenWidth != value)
                {
                    Backup();
                    primitive.PenWidth = value;
                    line.PenWidth = value;
                    if (line2 != null)
                    {
                        line2.PenWidth = value;
                    }
                }
            }
        }

        /// <summary>
        /// 線種
        /// </summary>
        public override short PenPattern
        {
            get
            {
                // Same pattern as PenColor: read from the Xline, written to every existing shape.
                return primitive.PenPattern;
            }

            set
            {
                if (PenPattern != value)
                {
                    Backup();
                    primitive.PenPattern = value;
                    line.PenPattern = value;
                    if (line2 != null)
                    {
                        line2.PenPattern = value;
                    }
                }
            }
        }

        /// <summary>
        /// レイヤの基準高さを使用するか？
        /// </summary>
        public override bool UsedBaseFloor
        {
            get
            {
                // Only model-space instances use the layer's base height; paper instances report
                // false.
                return IsModel;
            }
        }

        /// <summary>
        /// 両方向か？
        /// </summary>
        public bool IsBoth
        {
            get
            {
                // Whether the unbounded line also runs backwards from its start point. It is
                // stored on the Xline even in Line style. It drives snapping, clip tests, tracker
                // placement and the ray splitting in partial deletion.
                return primitive.IsBoth;
            }

            set
            {
                if (IsBoth != value)
                {
                    Backup();
                    primitive.IsBoth = value;
                }
            }
        }

        /// <summary>
        /// 十字線か？
        /// </summary>
        public bool IsCrossLine
        {
            get
            {
                // Cross-form flag, stored on the Xline. In Line style it makes snapping and
                // clipping use line2 as the second arm and places the trackers at the midpoint.
                // For the unbounded form it enables the YVector arm. Cross entities refuse partial
                // deletion.
                return primitive.IsCrossLine;
            }

            set
            {
                if (IsCrossLine != value)
                {
                    Backup();
                    primitive.IsCrossLine = value;
                }
            }
        }

        /// <summary>
        /// 画法
        /// </summary>
        public StyleFlags Style
        {
            get
            {
                return style;
            }

            set
            {
                // Changing Style converts no geometry; it only selects which of the stored shapes
                // later reads and drawing use.
                if (style != value)
                {
                    Backup();
                    style = value;
                }
            }
        }

        /// <summary>
        /// 始点
        /// </summary>
        public Math.Point StartPoint
        {
            get
            {
                // Line style returns the segment start, otherwise the Xline start; the two agree
                // after any write through this setter, because it writes both.
                Math.Point startPoint = primitive.StartPoint;
                if (Style == StyleFlags.Line)
                {
                    startPoint = line.Shape.S;
                }
                return startPoint;
            }

            set
            {
                // The comparison goes through the style-dependent getter, so a value equal to the
                // selected start is ignored even if the other shape differs.
                if (StartPoint == value) return;

                Backup();
                // Writing both starts keeps the Xline and the segment anchored at one point.
                // BasePoint and the pieces built by partial deletion depend on this when they move
                // a start and then switch Style.
                primitive.StartPoint = value;
                line.Shape.S = value;
            }
        }

        /// <summary>
        /// 終点
        /// </summary>
        public Math.Point EndPoint
        {
            get 
            {
                // Only the segment has an end, so this reads line whatever Style is.
                return line.Shape.E;
            }

            set
            {
                if (line.Shape.E == value) return;

                Backup();
                line.Shape.E = value;
            }
        }

        /// <summary>
        /// 始点2
        /// </summary>
        public Math.Point StartPoint2
        {
            get 
            {
                // Falls back to Point.Empty when Copy has nulled line2, so BasePoint2 and snapping
                // get a value.
                if (line2 != null)
                {
                    return line2.Shape.S;
                }
                else
                {
                    return Math.Point.Empty;
                }
            }

            set
            {
                if (StartPoint2 == value) return;

                // With no line2 the assignment is dropped and no Backup is taken.
                if (line2 != null)
                {
                    Backup();
                    line2.Shape.S = value;
                }
            }
        }

        /// <summary>
        /// 終点2
        /// </summary>
        public Math.Point EndPoint2
        {
            get
            {
                if (line2 != null)
                {
                    return line2.Shape.E;
                }
                else
                {
                    return Math.Point.Empty;
                }

            }

            set
            {
                if (line2.Shape.E == value) return;

                if (line2 != null)
                {
                    Backup();
                    line2.Shape.E = value;
                }
            }
        }

        /// <summary>
        /// 基準点
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                // The unbounded form anchors at its start point. Line style uses the segment
                // midpoint; for example, S (0,0) and E (4,2) give (2,1).
                Math.Point basePoint = StartPoint;
                if (Style == StyleFlags.Line)
                {
                    Math.Point endPoint = EndPoint;
                    basePoint = (StartPoint + endPoint) / 2;
                }

                return basePoint;
            }

            set
            {
                // The shift v is measured from the current base point. In Line style both ends
                // move by v, keeping length and direction: setting (3,1) on the segment above
                // gives v (1,0), S (1,0) and E (5,2). In other styles the start is set to the
                // value directly and v goes unused. Each endpoint setter takes its own Backup.
                Math.Point v = value - BasePoint;
                if (Style == StyleFlags.Line)
                {
                    StartPoint = StartPoint + v;

                    EndPoint = EndPoint + v;
                }
                else
                {
                    StartPoint = value;
                }
            }
        }

        /// <summary>
        /// 基準点2
        /// </summary>
        public Math.Point BasePoint2
        {
            get
            {
                Math.Point endPoint2 = EndPoint2;
                // Midpoint of the second segment; with line2 null both ends read as Point.Empty.
                Math.Point basePoint2 = (StartPoint2 + endPoint2) / 2;

                return basePoint2;
            }

            set
            {
                Math.Point v = value - BasePoint2;

                // Moves both ends of line2 by the offset between the requested and current
                // midpoint, so its length and direction are kept.
                StartPoint2 = StartPoint2 + v;

                EndPoint2 = EndPoint2 + v;
            }
        }

        /// <summary>
        /// 線分上の点
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Math.Point get_OnLinePoint(double interpolater)
        {
            // Line style interpolates along the finite segment with Lerp. Otherwise the result is
            // StartPoint plus Vector times the ratio, so the ratio counts in lengths of Vector:
            // start (1,0), Vector (2,0) and ratio 0.5 give (2,0).
            if (Style == StyleFlags.Line)
            {
                Math.Point p = line.Shape.Lerp(interpolater);
                return p;
            }
            Math.Point endPoint = primitive.Vector * interpolater;
            Math.Point p2 = primitive.StartPoint + endPoint;

            return p2;
        }

        /// <summary>
        /// 線分2上の点
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        public Math.Point get_OnLinePoint2(double interpolater)
        {
            // Same formula along YVector, always from the Xline start whatever Style is;
            // GetParameter uses it for OnXline with a non-zero index.
            Math.Point endPoint = primitive.YVector * interpolater;
            Math.Point p = primitive.StartPoint + endPoint;

            return p;
        }

        /// <summary>
        /// 線分3上の点
        /// </summary>
        /// <param name="interpolater"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("OnLinePoint3")]
        public Math.Point this[double interpolater]
        {
            get
            {
                // IndexerName gives this indexer the metadata name OnLinePoint3 instead of Item.
                // It interpolates on line2 and yields Point.Empty when line2 is null.
                if (line2 != null)
                {
                    return line2.Shape.Lerp(interpolater);
                }
                else
                {
                    return Math.Point.Empty;
                }
            }
        }

        #endregion

        #region パブリック関数

        #region ZeroLength

        /// <summary>
        /// ゼロの長さ？
        /// </summary>
        /// <param name="epsilon">誤差</param>
        /// <returns></returns>
        public bool IsZeroLength(double epsilon)
        {
            // The XLine style is unbounded and never counts as zero length. Any other style is
            // zero length only when every segment that exists is within epsilon of zero, and a
            // null segment does not block the result. Example: a line of length 5 with a
            // zero-length line2 gives false.
            if (Style != StyleFlags.XLine)
            {
                bool ret1 = true;
                if (line != null)
                {
                    ret1 = ret1 && line.Shape.IsZeroLength(epsilon);
                }

                bool ret2 = true;
                if (line2 != null)
                {
                    ret2 = ret2 && line2.Shape.IsZeroLength(epsilon);
                }

                if (ret1 && ret2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ゼロの長さ？
        /// </summary>
        /// <returns></returns>
        public bool IsZeroLength()
        {
            // Default tolerance of 0.001; Stretch uses the looser 0.01 before deleting.
            return IsZeroLength(0.001);
        }

        #endregion

        #endregion

        #region Override

        /// <summary>
        /// エンティティタイプ
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "General.InterimLine.InterimLine";
            }
        }

        /// <summary>
        /// レイヤ番号検索関数を使わない？
        /// </summary>
        public override bool NotFit
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// レイヤ色検索関数でレイヤを使わない？
        /// </summary>
        public override bool NotUseLayerBySearchPoint
        {
            get
            {
                return true;
            }
        }

        #region Operator

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns></returns>
        public override DbEntity Clone()
        {
            // The fresh instance owns its own three shapes from the constructor, and Copy fills
            // them from this one, so the clone shares no shape objects with the original.
            InterimLine entity = new InterimLine();
            entity.Copy(this);

            return entity;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="sourceEntity">コピー元</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // The base copies the common attributes first. Geometry is copied only when the source
            // is also an InterimLine; otherwise this entity keeps its own shapes.
            base.Copy(sourceEntity);

            if (sourceEntity is InterimLine source)
            {
                line.Copy(source.line);
                // A null line2 on the source carries over as null here, which is why the getters
                // and transforms check line2 for null.
                if (source.line2 != null)
                {
                    line2.Copy(source.line2);
                }
                else
                {
                    line2 = null;
                }
                primitive.Copy(source.primitive);

                style = source.style;
            }
        }

        #endregion

        /// <summary>
        /// ディクショナリからロード
        /// </summary>
        /// <param name="reader">リーダ</param>
        public override void Read(DictionaryReader reader)
        {
            // The base fields are read first, then each shape from its own key prefix: the Xline
            // with no prefix and the segments under Line. and Line2.; Write uses the same prefixes
            // and order.
            base.Read(reader);

            // 各実データ
            primitive.Read(reader, "");
            line.Read(reader, "Line.");
            line2.Read(reader, "Line2.");
            reader.ReadEnum("Style", ref style);
        }
        
        /// <summary>
        /// ディクショナリに保存
        /// </summary>
        /// <param name="writer">ライタ</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            // 各実データ
            // 通常起こらないが念のための措置
            if (primitive == null)
            {
                primitive = new Primitives.Xline();
            }
            if (line == null)
            {
                line = new Primitives.Line();
            }
            if (line2 == null)
            {
                line2 = new Primitives.Line();
            }
            primitive.Write(writer, "");
            line.Write(writer, "Line.");
            line2.Write(writer, "Line2.");
            writer.WriteEnum("Style", style);
        }

        /// <summary>
        /// パラメータの値を文字列で取得する
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="value">値</param>
        /// <returns>エラー判定</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class answers first; true means it handled the name and filled value.
            if (base.GetParameter(name, ref value)) return true;

            // The reduced name is matched below, while the full name is still passed on so that
            // OnLine and OnXline can read their bracket and parenthesis arguments.
            string prmName = StringConvert.GetParameterName(name);

            if (prmName == "Vector")
            {
                Math.Point v = Vector;
                value = v.ToString();
            }
            else if (prmName == "PenColor")
            {
                short v = PenColor;
                value = v.ToString();
            }
            else if (prmName == "PenWidth")
            {
                short v = PenWidth;
                value = v.ToString();
            }
            else if (prmName == "PenPattern")
            {
                short v = PenPattern;
                value = v.ToString();
            }
            else if (prmName == "PaperModel")
            {
                bool v = PaperModel;
                value = v.ToString();
            }
            else if (prmName == "IsBoth")
            {
                bool v = IsBoth;
                value = v.ToString();
            }
            else if (prmName == "IsCrossLine")
            {
                bool v = IsCrossLine;
                value = v.ToString();
            }
            else if (prmName == "BasePoint")
            {
                Math.Point v = BasePoint;
                value = v.ToString();
            }
            else if (prmName == "CenterPoint")
            {
                // CenterPoint and CrossPoint report the same BasePoint. This matches the snap
                // names CreateSearchPoints gives to the segment midpoint and to the unbounded
                // start.
                Math.Point v = BasePoint;
                value = v.ToString();
            }
            else if (prmName == "CrossPoint")
            {
                Math.Point v = BasePoint;
                value = v.ToString();
            }
            else if (prmName == "StartPoint")
            {
                Math.Point v = StartPoint;
                value = v.ToString();
            }
            else if (prmName == "EndPoint")
            {
                Math.Point v = EndPoint;
                value = v.ToString();
            }
            else if (prmName == "OnLine")
            {
                // The ratio comes from the bracket argument and defaults to 0. get_OnLinePoint
                // interprets it, so its meaning follows Style.
                double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
                Math.Point v = get_OnLinePoint(interpolater);
                value = v.ToString();
            }
            else if (prmName == "OnXline")
            {
                int index = StringConvert.GetParameterParenthesisToInt(name, 0);
                double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
                // Index 0 in parentheses selects the main direction, and any other index selects
                // the YVector arm; both read the ratio from the bracket argument.
                if (index == 0)
                {
                    Math.Point v = get_OnLinePoint(interpolater);
                    value = v.ToString();
                }
                else
                {
                    Math.Point v = get_OnLinePoint2(interpolater);
                    value = v.ToString();
                }
            }
            else
            {
                // Unknown names return false, telling the caller that this entity does not supply
                // the parameter.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 文字列でパラメータの値を設定する
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="value">値</param>
        /// <returns>エラー判定</returns>
        public override bool SetParameter(string name, string value)
        {
            // Unlike GetParameter, names are compared exactly, without GetParameterName, so only
            // plain names can be set. Vector, OnLine and OnXline cannot be set this way.
            if (base.SetParameter(name, value)) return true;

            // 末端要素
            if (name == "PaperModel")
            {
                PaperModel = StringConvert.ToBoolean(value);
            }
            else if (name == "PenColor")
            {
                // The value is parsed as unsigned 16-bit and then cast to short, so inputs above
                // 32767 wrap to negative: 65535 becomes -1.
                PenColor = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "PenWidth")
            {
                PenWidth = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "PenPattern")
            {
                PenPattern = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "IsBoth")
            {
                IsBoth = StringConvert.ToBoolean(value);
            }
            else if (name == "IsCrossLine")
            {
                IsCrossLine = StringConvert.ToBoolean(value);
            }
            else if (name == "BasePoint")
            {
                Math.Point p = Math.Point.Parse(value);
                // BasePoint, CenterPoint and CrossPoint all go through the BasePoint setter, which
                // moves the whole segment in Line style and only the start otherwise.
                BasePoint = p;
            }
            else if (name == "CenterPoint")
            {
                Math.Point p = Math.Point.Parse(value);
                BasePoint = p;
            }
            else if (name == "CrossPoint")
            {
                Math.Point p = Math.Point.Parse(value);
                BasePoint = p;
            }
            else if (name == "StartPoint")
            {
                Math.Point p = Math.Point.Parse(value);
                StartPoint = p;
            }
            else if (name == "EndPoint")
            {
                Math.Point p = Math.Point.Parse(value);
                EndPoint = p;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// パラメータ値の正当性をチェックし不当な値を修正する
        /// </summary>
        /// <param name="errs">エラーメッセージ</param>
        /// <returns>エラー判定</returns>
        public override bool CheckParameters(StringCollection errs)
        {
            // Reports every parameter set as valid and adds nothing to errs.
            return true;
        }

        /// <summary>
        /// パラメータリンク可能なパラメータ名称一覧を取得する
        /// </summary>
        /// <returns>プロパティ名称</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Extends the base list. StartPoint and EndPoint are offered for linking, while Vector
            // and the second-arm points are not.
            StringCollection list = base.GetParameterNamesOfParameterLink();
            list.Add("Common.PaperModel");
            list.Add("Design.PenColor");
            list.Add("Design.PenWidth");
            list.Add("Design.PenPattern");
            list.Add("Shape.IsBoth");
            list.Add("Shape.IsCrossLine");
            list.Add("Geometry.StartPoint");
            list.Add("Geometry.BasePoint");
            list.Add("Geometry.EndPoint");

            return list;
        }

        /// <summary>
        /// プロパティバーグループのID一覧を取得する
        /// </summary>
        /// <param name="arg">実行引数</param>
        /// <returns>プロパティ名称</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // The property bar lists Vector, which the link list lacks, but not StartPoint,
            // EndPoint, IsBoth or IsCrossLine.
            StringCollection list = base.GetPropertyIDs(arg);
            list.Add("Common.PaperModel");
            list.Add("Design.PenColor");
            list.Add("Design.PenWidth");
            list.Add("Design.PenPattern");
            list.Add("Geometry.BasePoint");
            list.Add("Geometry.Vector");

            return list;
        }

        /// <summary>
        /// プロパティの表示有無を取得する
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <returns></returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState state = base.GetPropertyState(propertyID);

            // Only IDs the base leaves at None are decided here. Pen attributes, PaperModel and
            // BasePoint become read-only, Vector is kept at None explicitly, and every other ID
            // keeps the base state.
            if (state == PropertyState.None)
            {
                if (propertyID == "Common.PaperModel")
                {
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.PenColor")
                {
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.Vector")
                {
                    state = PropertyState.None;
                }
            }

            return state;
        }

        /// <summary>
        /// 寸法用IDを取得
        /// </summary>
        /// <param name="arg">引数</param>
        /// <returns>寸法用ID</returns>
        public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            StringCollection strings = new StringCollection();

            // The IDs follow the snap names from CreateSearchPoints, prefixed by form: Line.OnLine
            // for segments, and Xline. plus the first OnXlines name otherwise.
            if (Style == StyleFlags.Line)
            {
                string prefix = "Line" + ".";

                strings.Add(prefix + "OnLine");

            }
            else // 仮線
            {
                string prefix = "Xline" + ".";

                strings.Add(prefix + PrmName.get_OnXlines(0));
            }

            return strings;
        }

        /// <summary>
        /// 描画要素リストを作成する
        /// </summary>
        /// <param name="drawingSurface">作成元の描画面</param>
        /// <returns>描画要素リスト</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // チェック作成方法によっては描かない。
            if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.White)
            {
                // White mode produces no drawing for this entity, and the caller receives null.
                return null; // 作らない。
            }

            // The base supplies the container; when it yields null, nothing is drawn.
            DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
                return null;

            // A default Color is kept unless check mode asks for the highlight colour.
            Color displayCheckColor = new Color();
            if (CheckMode)
            {
                displayCheckColor = GetDisplayCheckColor();
            }

            if (Style == StyleFlags.Line)
            {
                // This local shadows the primitive field inside the Line branch; the other branch
                // below uses the field.
                Primitive primitive;

                if (CheckMode)
                {
                    // In check mode a clone is recoloured, so the stored segment keeps its own pen
                    // colour.
                    Primitive prm = line.Clone();
                    prm.SetPenColor(displayCheckColor);
                    prm.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
                else
                {
                    line.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }

                // line2 is drawn only when its two ends are apart, whether or not IsCrossLine is
                // set; a degenerate second segment is skipped.
                if (line2 != null && !line2.Shape.S.IsNear(line2.Shape.E))
                {
                    if (CheckMode)
                    {
                        primitive = line2.Clone();
                        primitive.SetPenColor(displayCheckColor);
                        primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                    }
                    else
                    {
                        line2.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                    }
                }
            }
            else // if (Style == StyleFlags.XLine)
            {
                // Every style other than Line, including 2 to 11, draws only the Xline.
                if (CheckMode)
                {
                    Primitive prm = primitive.Clone();
                    prm.SetPenColor(displayCheckColor);
                    prm.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
                else
                {
                    primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
            }

            return drawEntity;
        }

        /// <summary>
        /// 捕捉点リストを作成する
        /// </summary>
        /// <param name="drawingSurface">図面面情報</param>
        /// <returns>捕捉点リスト</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();

            if (Style == StyleFlags.Line)
            {
                // For a cross segment, the midpoint is offered as CrossPoint and line2 as an
                // on-line target, with no end points. For a plain segment, the midpoint is offered
                // as CenterPoint together with both ends. In both cases the main segment is added
                // after the branch.
                if (IsCrossLine)
                {
                    Math.Point crossPoint = (StartPoint + EndPoint) / 2;
                    searchPoints.AddPoint("CrossPoint", crossPoint, drawingSurface);

                    // 十字線の2本目の線分
                    searchPoints.AddOnLine("OnLine", StartPoint2, EndPoint2, drawingSurface);
                }
                else
                {
                    Math.Point centerPoint = (StartPoint + EndPoint) / 2;
                    searchPoints.AddPoint("CenterPoint", centerPoint, drawingSurface);
                    searchPoints.AddPoint("StartPoint", StartPoint, drawingSurface);
                    searchPoints.AddPoint("EndPoint", EndPoint, drawingSurface);
                }

                // 直線の線分
                searchPoints.AddOnLine("OnLine", StartPoint, EndPoint, drawingSurface);
            }
            else // if (Style == StyleFlags.XLine)
            {
                // For the unbounded form, the start point becomes the cross point when IsCrossLine
                // is set. The main arm is always added with IsBoth honoured, and the YVector arm
                // only for a cross.
                if (IsCrossLine)
                {
                    Math.Point crossPoint = StartPoint;
                    searchPoints.AddPoint("CrossPoint", crossPoint, drawingSurface);
                }

                Math.Point vector = Vector;
                Math.Point startPoint = StartPoint;
                searchPoints.AddOnLine(PrmName.get_OnXlines(0), startPoint, vector, IsBoth, drawingSurface);

                if (IsCrossLine)
                {
                    Math.Point yVector = YVector;
                    Math.Point startPoint2 = StartPoint;
                    searchPoints.AddOnLine(PrmName.get_OnXlines(1), startPoint2, yVector, IsBoth, drawingSurface);
                }
            }

            return searchPoints;
        }

        /// <summary>
        /// トラッカリストを作成する
        /// </summary>
        /// <param name="drawingSurface">トラッカを作成した図面面</param>
        /// <param name="point">ワールド座標系</param>
        /// <returns>トラッカリスト</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface, Math.Point point)
        {
            Trackers trackers = new Trackers();

            if (Style == StyleFlags.Line)
            {
                Math.Point basePoint = new Math.Point();
                Tracker tracker;

                if (IsCrossLine == false)
                {
                    // Without a cross, the move and rotate handles sit at the cursor's projection
                    // onto the segment. S, E and the cursor are first taken into surface
                    // coordinates: rotated by TransformMatrix, scaled, then offset. This makes the
                    // projection match what is on screen.
                    Math.Point sp = line.Shape.S;
                    Math.Point ep = line.Shape.E;
                    Math.Point p = point;
                    if (drawingSurface != null)
                    {
                        sp *= drawingSurface.TransformMatrix;
                        sp *= drawingSurface.TransformScale;
                        sp += drawingSurface.TransformOffset;

                        ep *= drawingSurface.TransformMatrix;
                        ep *= drawingSurface.TransformScale;
                        ep += drawingSurface.TransformOffset;

                        p *= drawingSurface.TransformMatrix;
                        p *= drawingSurface.TransformScale;
                        p += drawingSurface.TransformOffset;
                    }

                    // 射影率
                    double interpolater = ValleLia.Math.Line.GetProjectInterpolaterXY(sp, ep, p);
                    // The projection ratio clamps the handle to the segment: 1 or more puts it at
                    // E and 0 or less at S, both read straight from the model shape. For example,
                    // S (0,0), E (10,0) and a cursor at ratio 1.3 give E.
                    if (interpolater >= 1)
                        basePoint = line.Shape.E;
                    else if (interpolater <= 0)
                        basePoint = line.Shape.S;
                    else
                    {
                        // 射影した点
                        basePoint = ValleLia.Math.Line.ProjectXY(sp, ep, p);

                        // 画面系に変換
                        if (drawingSurface != null)
                        {
                            // A projected point is in surface coordinates, so the forward steps
                            // are undone in reverse order: subtract the offset, divide by the
                            // scale, then apply the inverse matrix.
                            basePoint -= drawingSurface.TransformOffset;
                            basePoint /= drawingSurface.TransformScale;
                            Matrix matrix = drawingSurface.TransformMatrix.Inverse();
                            basePoint *= matrix;
                        }
                    }

                    // Each end gets a resize handle whose direction points outward along the
                    // segment: -Vector at the start and Vector at the end.
                    Math.Point nearPointDirection = line.Shape.Vector * -1;
                    tracker = CreateModifyNearPointTracker(drawingSurface, "StartPoint", line.Shape.S, line.Shape.S, nearPointDirection);
                    trackers.Add(tracker);

                    {
                        Math.Point nearPointDirection2 = line.Shape.Vector;
                        tracker = CreateModifyNearPointTracker(drawingSurface, "EndPoint", line.Shape.E, line.Shape.E, nearPointDirection2);
                        trackers.Add(tracker);
                    }
                }
                else
                {
                    // With a cross the handles sit at the midpoint, and no end handles are
                    // created.
                    basePoint = BasePoint;
                }

                {
                    // The rotate handle is oriented along the perpendicular of E minus S.
                    Math.Point vector = (line.Shape.E - line.Shape.S).Vertical();
                    tracker = CreateRotateTracker(drawingSurface, basePoint, vector.AngleXY());
                    trackers.Add(tracker);
                }

                tracker = CreateMoveTracker(drawingSurface, basePoint);
                trackers.Add(tracker);
            }
            else // if (Style == StyleFlags.XLine)
            {
                Math.Point basePoint = new Math.Point();
                Tracker tracker;

                if (!IsCrossLine)
                {
                    // For the unbounded form, the reference segment runs from the start to start
                    // plus Vector and is transformed like the finite case.
                    Math.Point sp = BasePoint;
                    Math.Point ep = BasePoint + Vector;
                    Math.Point p = point;

                    if (drawingSurface != null)
                    {
                        sp *= drawingSurface.TransformMatrix;
                        sp *= drawingSurface.TransformScale;
                        sp += drawingSurface.TransformOffset;
                        
                        ep *= drawingSurface.TransformMatrix;
                        ep *= drawingSurface.TransformScale;
                        ep += drawingSurface.TransformOffset;

                        p *= drawingSurface.TransformMatrix;
                        p *= drawingSurface.TransformScale;
                        p += drawingSurface.TransformOffset;
                    }

                    // 射影率
                    double interpolater = ValleLia.Math.Line.GetProjectInterpolaterXY(sp, ep, p);
                    // Only a one-sided line clamps: a cursor at or behind the start puts the
                    // handle on the start. Otherwise the projection is used even beyond start plus
                    // Vector, since the line does not end there, and a two-sided line also accepts
                    // projections behind the start.
                    if (!IsBoth && interpolater <= 0)
                        basePoint = BasePoint;
                    else
                    {
                        // 射影した点
                        basePoint = ValleLia.Math.Line.ProjectXY(sp, ep, p);

                        // 画面系に変換
                        if (drawingSurface != null)
                        {
                            basePoint -= drawingSurface.TransformOffset;
                            basePoint /= drawingSurface.TransformScale;
                            Matrix matrix = drawingSurface.TransformMatrix.Inverse();
                            basePoint *= matrix;
                        }
                    }
                }
                else
                {
                    basePoint = BasePoint;
                }

                {
                    // The handle is oriented perpendicular to Vector; the unbounded form gets no
                    // end handles.
                    Math.Point vector = Vector.Vertical();
                    tracker = CreateRotateTracker(drawingSurface, basePoint, vector.AngleXY());
                    trackers.Add(tracker);
                }

                tracker = CreateMoveTracker(drawingSurface, basePoint);
                trackers.Add(tracker);
            }

            return trackers;
        }

        /// <summary>
        /// 隠線要素を作成する
        /// </summary>
        /// <param name="drawingSurface">作成元の図面面</param>
        /// <param name="hiddenLineSettings">隠線処理の設定</param>
        /// <returns>隠線要素</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            // No hidden-line output is produced for this entity, and CreateShadingEntity likewise
            // returns no shading output.
            return null;
        }

        /// <summary>
        /// シェーディング要素を作成する
        /// </summary>
        /// <param name="shadingDocument">作成元のシェーディング面</param>
        /// <returns>シェーディング要素</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            return null;
        }

        /// <summary>
        /// エンティティの境界矩形を取得する
        /// </summary>
        /// <returns>境界矩形</returns>
        public override Box GetBoundingBox()
        {
            // Bounds come from the selected form only; in Line style line2 does not widen the box.
            if (Style == StyleFlags.Line)
            {
                Box box = line.GetBoundingBox();
                return box;
            }
            else
            {
                Box box = primitive.GetBoundingBox();
                return box;
            }
        }

        /// <summary>
        /// 寸法補助線作成のための境界矩形を取得する
        /// </summary>
        /// <param name="viewport">図面面</param>
        /// <param name="point">確定点（図面系）</param>
        /// <returns>境界矩形（寸法補助線、寸法点を作成する情報）</returns>
        public override Box GetBoundingBoxForMeasureTracker(Viewport viewport, Math.Point point)
        {
            // The confirmed point is projected, through the viewport's ToPaperMatrix, onto the
            // line through the box centre along the box vector. The box is then collapsed to zero
            // size at that point, so measure trackers anchor there.
            Box boundingBox = GetBoundingBox();
            Math.Point v = boundingBox.Center + boundingBox.Vector;
            Math.Point boundingBoxPoint = ValleLia.Math.Line.Project(viewport.ToPaperMatrix, boundingBox.Center, v, point);

            boundingBox.Center = boundingBoxPoint;
            boundingBox.Width = 0;
            boundingBox.Height = 0;
            boundingBox.Depth = 0;
            return boundingBox;
        }

        /// <summary>
        /// クリッピング矩形内にあるか？
        /// </summary>
        /// <param name="clipBox">クリッピング矩形</param>
        /// <returns>判定</returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            if (Style == StyleFlags.Line)
            {
                // The segment form is visible when line meets the clip box, or line2 does for a
                // cross.
                if (clipBox.Intersects(line.Shape))
                {
                    return true;
                }

                if (IsCrossLine)
                {
                    if (line2 != null && clipBox.Intersects(line2.Shape))
                    {
                        return true;
                    }
                }
            }
            else
            {
                Primitives.Xline xline = primitive;
                // The unbounded form is tested from the start along Vector, as a ray or a full
                // line depending on IsBoth, and then along YVector for a cross.
                if (clipBox.Intersects(xline.StartPoint, xline.Vector, IsBoth))
                {
                    return true;
                }

                if (IsCrossLine)
                {
                    xline = primitive;
                    if (clipBox.Intersects(xline.StartPoint, xline.YVector, IsBoth))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        //--------------------

        #region 重ね書き判定用

        /// <summary>
        /// 重ね書き判定用の位置を決定する基準点群を取得する
        /// </summary>
        /// <returns>基準点群</returns>
        public override PointArray GetBasePointForOverlapEntity()
        {
            // Every instance reports the single point Point.Empty. Grouping by this point
            // therefore never separates two interim lines, and IsNearShapeForOverlapEntity decides
            // overlap.
            PointArray basePoints = new PointArray();

            Math.Point basePoint = Math.Point.Empty;
            basePoints.Add(basePoint);

            return basePoints;
        }

        /// <summary>
        /// エンティティ同士の外形が一致しているかを取得する
        /// </summary>
        /// <param name="dbEntity">エンティティ</param>
        /// <returns>判定</returns>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            if (!(dbEntity is InterimLine source)) return false;

            // Both directions and the style must match before any position is compared; Vector is
            // read through the style-dependent getter.
            if (!Vector.IsNear(source.Vector)) return false;
            if (!YVector.IsNear(source.YVector)) return false;
            if (Style != source.Style) return false;

            if (Style == StyleFlags.Line)
            {
                Math.Point basePoint1 = BasePoint;
                Math.Point basePoint2 = source.BasePoint;
                // Base points are shifted by ExternalBasePoint for external entities, so both are
                // compared in one frame.
                if (IsExternal)
                {
                    basePoint1 += ExternalBasePoint;
                }
                if (source.IsExternal)
                {
                    basePoint2 += source.ExternalBasePoint;
                }
                // Different base points are still accepted when the offset between them is
                // parallel to Vector, that is, when both segments lie on one line. With Vector
                // (1,0), bases (0,0) and (5,0) pass, while (0,0) and (0,3) fail.
                if (!basePoint1.IsNear(basePoint2)) // 基準点が違う
                {
                    Math.Point unitV = (basePoint2 - basePoint1).UnitVector();
                    if (!Vector.IsParallel(unitV)) // ベクトルが平行でない。
                    {
                        return false;
                    }
                }

                // Line style returns here, so the segment comparisons below apply only to the
                // other styles.
                return true;
            }
            else // if (Style == StyleFlags.XLine)
            {
                // Other styles compare the start points and the stored segment end points, each
                // shifted by ExternalBasePoint when external.
                Math.Point startPoint1 = StartPoint;
                Math.Point startPoint2 = source.StartPoint;
                if (IsExternal)
                {
                    startPoint1 += ExternalBasePoint;
                }
                if (source.IsExternal)
                {
                    startPoint2 += source.ExternalBasePoint;
                }
                if (!startPoint1.IsNear(startPoint2)) // 始点が違う。
                {
                    return false;
                }

                Math.Point endPoint1 = EndPoint;
                Math.Point endPoint2 = source.EndPoint;
                if (IsExternal)
                {
                    endPoint1 += ExternalBasePoint;
                }
                if (source.IsExternal)
                {
                    endPoint2 += source.ExternalBasePoint;
                }
                if (!endPoint1.IsNear(endPoint2)) // 終点が違う。
                {
                    return false;
                }
            }

            Primitives.Line line1 = line;
            Primitives.Line line2 = source.line;
            if (IsExternal)
            {
                // Clones are moved rather than the stored shapes, so the comparison leaves both
                // entities unchanged.
                line1 = (Primitives.Line)line1.Clone();
                line1.Move(ExternalBasePoint);
            }
            if (source.IsExternal)
            {
                line2 = (Primitives.Line)line2.Clone();
                line2.Move(source.ExternalBasePoint);
            }
            if (!line1.IsNearPrimitiveForOverlapEntity(line2))
            {
                return false;
            }

            // Both entities must agree on whether a usable second segment exists before the
            // segments themselves are compared.
            if ((this.line2 == null || this.line2.Shape.IsEmpty) != (source.line2 == null || source.line2.Shape.IsEmpty))
            {
                return false;
            }
            if (this.line2 != null && !this.line2.Shape.IsEmpty)
            {
                Primitives.Line line3 = this.line2;
                Primitives.Line line4 = source.line2;
                if (IsExternal)
                {
                    line3 = (Primitives.Line)line3.Clone();
                    line3.Move(ExternalBasePoint);
                }
                if (source.IsExternal)
                {
                    line4 = (Primitives.Line)line4.Clone();
                    line4.Move(source.ExternalBasePoint);
                }
                if (!line3.IsNearPrimitiveForOverlapEntity(line4))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        //--------------------

        #region Direct2Dコンバート

        /// <summary>
        /// 位置合わせの領域に対するバウンディングボックスを取得する
        /// </summary>
        /// <param name="drawingSurface">図形面</param>
        /// <returns>バウンディングボックス</returns>
        public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
        {
            if (Style == StyleFlags.Line)
            {
                // The segment form uses its real bounds. The unbounded form has none, so it gets a
                // 0.001 by 0.001 box at the start point, oriented along Vector with a
                // perpendicular normal.
                return GetBoundingBox();
            }
            else // if (Style == StyleFlags.XLine)
            {
                Box boundingBox = new Box();
                boundingBox.Width = 0.001;
                boundingBox.Height = 0.001;
                boundingBox.Depth = 0;
                boundingBox.Center = StartPoint;
                boundingBox.Normal = Vector.Vertical();
                boundingBox.Vector = Vector;
                return boundingBox;
            }
        }

        #endregion

        //--------------------

        #region コマンド用

        /// <summary>
        /// 移動する
        /// </summary>
        /// <param name="arg">移動引数</param>
        public virtual void Move(MoveArg arg)
        {
            // Every shape is moved, not only the one Style selects, so the forms stay aligned; an
            // empty line2 is skipped.
            Backup();

            line.Move(arg.MoveVector);
            if (line2 != null && !line2.Shape.IsEmpty)
            {
                line2.Move(arg.MoveVector);
            }
            primitive.Move(arg.MoveVector);
        }

        /// <summary>
        /// 回転する
        /// </summary>
        /// <param name="arg">回転引数</param>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();

            {
                // Rotation is about arg.BasePoint: each shape is shifted so the base sits at the
                // origin, rotated by RotateMatrix, then shifted back. With a quarter turn taking
                // (1,0) to (0,1) about (1,1), the point (2,1) goes to (1,0), then (0,1), then
                // (1,2).
                Math.Point v = -arg.BasePoint;
                line.Move(v);
            }
            if (line2 != null && !line2.Shape.IsEmpty)
            {
                Math.Point v = -arg.BasePoint;
                line2.Move(v);
            }

            line.Rotate(arg.RotateMatrix);
            if (line2 != null && !line2.Shape.IsEmpty)
            {
                line2.Rotate(arg.RotateMatrix);
            }

            line.Move(arg.BasePoint);
            if (line2 != null && !line2.Shape.IsEmpty)
            {
                line2.Move(arg.BasePoint);
            }

            {
                Math.Point v = -arg.BasePoint;
                primitive.Move(v);
            }
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
        }

        /// <summary>
        /// 鏡像する
        /// </summary>
        /// <param name="arg">鏡像引数</param>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();

            {
                // Mirroring uses the same shift, apply, shift-back pattern around arg.BasePoint
                // for each shape, with one flag per axis.
                Math.Point v = -arg.BasePoint;
                line.Move(v);
            }
            line.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            line.Move(arg.BasePoint);

            if (line2 != null && !line2.Shape.IsEmpty)
            {
                Math.Point v = -arg.BasePoint;
                line2.Move(v);
                line2.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                line2.Move(arg.BasePoint);
            }

            {
                Math.Point v = -arg.BasePoint;
                primitive.Move(v);
            }
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);
        }

        /// <summary>
        /// 拡大縮小する
        /// </summary>
        /// <param name="arg">拡大縮小引数</param>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();

            {
                // Scaling is about arg.BasePoint: scale 2 around (1,0) takes (3,0) to (2,0), then
                // (4,0), then (5,0). Every shape is scaled, so both forms stay matched.
                Math.Point v = -arg.BasePoint;
                line.Move(v);
            }
            line.Scale(arg.Scale);
            line.Move(arg.BasePoint);

            if (line2 != null && !line2.Shape.IsEmpty)
            {
                Math.Point v = -arg.BasePoint;
                line2.Move(v);
                line2.Scale(arg.Scale);
                line2.Move(arg.BasePoint);
            }

            {
                Math.Point v = -arg.BasePoint;
                primitive.Move(v);
            }
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
        }

        /// <summary>
        /// プリミティブリストを作成する
        /// </summary>
        /// <returns>プリミティブリスト</returns>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // Clones are returned so callers can change the list without touching this entity.
            // Line style yields the main segment and a non-empty line2; other styles yield only
            // the Xline.
            PrimitiveList list = new PrimitiveList();

            if (Style == StyleFlags.Line)
            {
                list.Add(line.Clone());
                if (line2 != null && !line2.Shape.IsEmpty)
                {
                    list.Add(line2.Clone());
                }
            }
            else
            {
                list.Add(primitive.Clone());
            }

            return list;
        }

        /// <summary>
        /// 基準点のオブジェクトキャプチャで接続するように伸縮する
        /// </summary>
        /// <param name="arg">伸縮引数</param>
        public virtual void ModifyNearPoint(ModifyNearPointArg arg)
        {
            // Backup is taken even when the angle test below leaves the segment unchanged. Only
            // line is edited, whatever Style is.
            Backup();

            double angle;

            Primitives.Line line = this.line;
            // The end to edit is chosen by the angle between arg.OldVector and the unit direction
            // from E to S, folded by Angle.Revise and made positive. Below 90 degrees the start
            // moves, above 90 the end moves, and near 90 nothing changes.
            Math.Point v = line.Shape.S - line.Shape.E;
            Math.Point unitV = v.UnitVector();
            angle = Math.Point.Angle(arg.OldVector, unitV);
            angle = System.Math.Abs(Angle.Revise(angle));
            // On-line mode extends along the segment. The shift is arg.Value times the segment
            // Vector, negated at the start to match the outward handle directions that
            // CreateTrackers assigns. In the other mode, arg.Vector is added to the chosen end
            // unchanged.
            if (arg.ModifyOnLineMode)
            {
                
                if (!Calc.IsNearValue(angle, 90))
                {
                    if (angle < 90)
                    {
                        Math.Point v2 = line.Shape.Vector * -1 * arg.Value;
                        line.Shape.S += v2;
                    }
                    else
                    {
                        Math.Point v3 = line.Shape.Vector * arg.Value;
                        line.Shape.E += v3;
                    }
                }
            }
            else
            {
                if (!Calc.IsNearValue(angle, 90))
                {
                    if (angle < 90)
                    {
                        line.Shape.S += arg.Vector;
                    }
                    else
                    {
                        line.Shape.E += arg.Vector;
                    }
                }
            }
        }

        /// <summary>
        /// 伸縮する
        /// </summary>
        /// <param name="arg">伸縮引数</param>
        public virtual void Stretch(StretchArg arg)
        {
            // Only the exact XLine style is exempt; every other style, including 2 to 11,
            // stretches its segments.
            if (Style == StyleFlags.XLine)
                return;

            {
                bool stretch = false;

                {
                    Primitives.Line line = this.line;
                    if (line != null && !line.Shape.IsEmpty)
                    {
                        ValleLia.Math.Line shape = this.line.Shape;
                        // StretchShape gets the shape by ref and reports whether it altered it.
                        // Only then is the result written back, with Backup taken just before.
                        if (arg.SelectRange.StretchShape(ref shape, arg.MoveVector))
                        {
                            Backup();

                            {
                                this.line.Shape = shape;
                            }

                            stretch = true;
                        }
                    }
                }

                {
                    Primitives.Line line2 = this.line2;
                    if (line2 != null && !line2.Shape.IsEmpty)
                    {
                        ValleLia.Math.Line shape = line2.Shape;
                        // line2 is stretched independently, so a selection range can catch either
                        // segment or both.
                        if (arg.SelectRange.StretchShape(ref shape, arg.MoveVector))
                        {
                            Backup();

                            {
                                this.line2.Shape = shape;
                            }

                            stretch = true;
                        }
                    }
                }

                if (stretch)
                {
                    // When a stretch collapses the segments to zero length within 0.01, the entity
                    // is removed rather than kept degenerate.
                    if (IsZeroLength(0.01))
                    {
                        Delete();
                    }
                }
            }
        }

        #endregion

        #endregion

        #region 部分削除

        private void DeleteRangeChangeLinkedItem(List<InterimLine> entities)
        {
            // With no new entities nothing is handed over. Otherwise each linked item recorded for
            // this entity goes to the first new entity under the same parameter name, and entries
            // with an empty name are skipped. linkedItemParameters is read by the index of
            // entityIndexes, so the two lists are used in parallel.
            if (entities != null && entities.Count > 0)
            {
                InterimLine firstEntity = entities[0];

                List<uint> entityIndexes = new List<uint>();
                StringCollection linkedItemParameters = new StringCollection();
                GetLinkedItemParameters(entityIndexes, linkedItemParameters);
                int count = entityIndexes.Count;
                for (int i = 0; i < count; i++)
                {
                    string prmName = linkedItemParameters[i];
                    if (!string.IsNullOrEmpty(prmName))
                    {
                        ChangeLinkedItem(prmName, firstEntity.ID, prmName);
                    }
                }
            }
        }

        private bool DeleteRangeCutEntity(Math.Rectangle range, bool inside)
        {
            // Cross forms are refused with an error message; the clipping below follows the main
            // direction only.
            if (IsCrossLine)
            {
                Message.Error("十字形の仮線は部分削除できません。");
                return false;
            }

            PointArray pointArray = new PointArray();

            // エンティティを矩形の平面の座標系に変換
            Matrix matrix = Matrix.ToPlane(range.Normal, range.Vector);
            // Both points are mapped into the rectangle's plane so the crossing tests can work in
            // XY. The second point is start plus Vector for the XLine style and the segment end
            // otherwise.
            Math.Point linePoint1 = StartPoint * matrix;
            bool isXLine = (Style == StyleFlags.XLine);
            Math.Point linePoint2;
            if (isXLine)
            {
                Math.Point v;
                {
                    Math.Point v1 = Vector;
                    v = StartPoint + v1;
                }
                linePoint2 = v * matrix;
            }
            else
            {
                linePoint2 = EndPoint * matrix;
            }

            // 矩形のすべての辺の外接点を計算
            Math.Point uv = (linePoint2 - linePoint1).UnitVectorXY();
            // Each of the four edges is intersected with the infinite line through the two points.
            // A crossing counts only when it lies strictly inside the edge (ratio between 0 and 1)
            // and ahead of the start along uv, or behind the start when IsBoth is set. For
            // segments, it must also not lie past the end point.
            for (int i = 0; i < 4; ++i)
            {
                Math.Point pt = new Math.Point();
                ValleLia.Math.Line line2 = range.get_EdgeLine(i);
                Math.Point ep2;
                {
                    Math.Point ep = line2.E * matrix;
                    ep2 = ep;
                }
                Math.Point sp2;
                {
                    Math.Point sp = line2.S * matrix;
                    sp2 = sp;
                }
                ValleLia.Math.Line line = new ValleLia.Math.Line(sp2, ep2);
                if (line.GetCrossPointXY(linePoint1, linePoint2,ref pt))
                {
                    double ip = line.GetProjectInterpolaterXY(pt);
                    Math.Point uv2;
                    {
                        Math.Point v1 = pt - linePoint1;
                        uv2 = v1.UnitVectorXY();
                    }
                    if (ip < 1 && ip > 0)
                    {
                        if (!uv2.IsNearXY(uv))
                        {
                            if (IsBoth)
                            {
                                Math.Point minusUV = -uv;
                                if (!uv2.IsNearXY(minusUV)) continue;
                            }
                            else
                                continue;
                        }

                        if (!isXLine)
                        {
                            Math.Point v1 = pt - linePoint2;
                            Math.Point uv3 = v1.UnitVectorXY();
                            // If pt is seen in the same direction from the end as from the start,
                            // it lies past the end.
                            if (uv2.IsNearXY(uv3)) continue; // 終点より外側
                        }

                        pointArray.Add(pt);
                    }
                }
            }

            // More than two crossings cannot be resolved into at most two pieces, so the cut is
            // abandoned with a debug message.
            if (pointArray.Count > 2)
            {
                Message.Debug("外接点が3点以上取れました。");
                return false;
            }

            List<InterimLine> newEntities = new List<InterimLine>();

            if (!inside)
            {
                // With inside false, the part within the rectangle is kept. No crossing and an
                // outside start means nothing lies inside, so true is returned with no new entity.
                // No crossing with an inside start reaches the final else and returns false.
                if (pointArray.Count == 0)
                {
                    Math.Point p1 = StartPoint;
                    if (range.Intersect3D(p1, null) != Math.Rectangle.ContainsRes.Inside)
                    {
                        return true;
                    }
                }

                if (pointArray.Count == 1)
                {
                    // One crossing: when the start is inside, the copy keeps the start and ends at
                    // the crossing; otherwise it starts at the crossing and keeps the stored
                    // segment end. Either way it becomes Line style, and since StartPoint writes
                    // both forms the result is a finite segment.
                    InterimLine entity = (InterimLine)CreateEntity(typeof(InterimLine));
                    entity.Copy(this);

                    Math.Point p1 = StartPoint;
                    if (range.Intersect3D(p1, null) == Math.Rectangle.ContainsRes.Inside)
                    {
                        Math.Point v;
                        {
                            Matrix inverse = matrix.Inverse();
                            v = pointArray[0] * inverse;
                        }
                        entity.EndPoint = v;
                    }
                    else
                    {
                        Math.Point v;
                        {
                            Matrix inverse = matrix.Inverse();
                            v = pointArray[0] * inverse;
                        }
                        entity.StartPoint = v;
                    }

                    entity.Style = StyleFlags.Line;
                    newEntities.Add(entity);
                }
                else if (pointArray.Count == 2)
                {
                    // Two crossings: the copy becomes the segment between them, in the order they
                    // were found.
                    InterimLine interimLine = (InterimLine)CreateEntity(typeof(InterimLine));
                    interimLine.Copy(this);

                    Math.Point v4;
                    {
                        Matrix inverse2 = matrix.Inverse();
                        v4 = pointArray[0] * inverse2;
                    }
                    interimLine.StartPoint = v4;

                    Math.Point v3;
                    {
                        Matrix inverse = matrix.Inverse();
                        v3 = pointArray[1] * inverse;
                    }
                    interimLine.EndPoint = v3;

                    interimLine.Style = StyleFlags.Line;
                    newEntities.Add(interimLine);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // With inside true, the part within the rectangle is removed. Every no-crossing
                // case ends in false: an inside start returns at once, and an outside start
                // reaches the final else.
                if (pointArray.Count == 0)
                {
                    Math.Point p1 = StartPoint;
                    if (range.Intersect3D(p1, null) == Math.Rectangle.ContainsRes.Inside)
                    {
                        return false;
                    }
                }

                if (pointArray.Count == 1)
                {
                    // One crossing: the start moves to the crossing when it was inside, otherwise
                    // the end does, so the outside piece remains; Style is left as it was.
                    InterimLine entity = (InterimLine)CreateEntity(typeof(InterimLine));
                    entity.Copy(this);

                    Math.Point p1 = StartPoint;
                    if (range.Intersect3D(p1, null) == Math.Rectangle.ContainsRes.Inside)
                    {
                        Math.Point v;
                        {
                            Matrix inverse = matrix.Inverse();
                            v = pointArray[0] * inverse;
                        }
                        entity.StartPoint = v;
                    }
                    else
                    {
                        Math.Point v;
                        {
                            Matrix inverse = matrix.Inverse();
                            v = pointArray[0] * inverse;
                        }
                        entity.EndPoint = v;
                    }

                    newEntities.Add(entity);
                }
                else if (pointArray.Count == 2)
                {
                    // p is ordered so that p[0] lies farther along uv than p[1], each mapped back
                    // to world coordinates with the inverse plane matrix. With start (0,0) and uv
                    // (1,0), crossings at x 5 and 8 give p[0] (8,0) and p[1] (5,0); crossings at x
                    // -3 and -7 give p[0] (-3,0) and p[1] (-7,0).
                    Math.Point[] p = new Math.Point[2];

                    Math.Point p1 = StartPoint;
                    if (range.Intersect3D(p1, null) == Math.Rectangle.ContainsRes.Inside)
                    {
                        Math.Point uv1;
                        {
                            Math.Point v2 = pointArray[0] - linePoint1;
                            uv1 = v2.UnitVectorXY();
                        }

                        if (uv.IsNearXY(uv1))
                        {
                            p[0] = pointArray[0] * matrix.Inverse();
                            p[1] = pointArray[1] * matrix.Inverse();
                        }
                        else
                        {
                            p[0] = pointArray[1] * matrix.Inverse();
                            p[1] = pointArray[0] * matrix.Inverse();
                        }
                    }
                    else
                    {
                        Math.Point uv1;
                        {
                            Math.Point v2 = pointArray[0] - linePoint1;
                            uv1 = v2.UnitVectorXY();
                        }

                        if (uv1.IsNearXY(uv))
                        {
                            Math.Point v3 = pointArray[1] - linePoint1;
                            Math.Point v4 = pointArray[0] - linePoint1;
                            if (v3.LengthXY() < v4.LengthXY())
                            {
                                p[0] = pointArray[0] * matrix.Inverse();
                                p[1] = pointArray[1] * matrix.Inverse();
                            }
                            else
                            {
                                p[0] = pointArray[1] * matrix.Inverse();
                                p[1] = pointArray[0] * matrix.Inverse();
                            }
                        }
                        else
                        {
                            Math.Point v3 = pointArray[0] - linePoint1;
                            Math.Point v4 = pointArray[1] - linePoint1;
                            if (v3.LengthXY() < v4.LengthXY())
                            {
                                p[0] = pointArray[0] * matrix.Inverse();
                                p[1] = pointArray[1] * matrix.Inverse();
                            }
                            else
                            {
                                p[0] = pointArray[1] * matrix.Inverse();
                                p[1] = pointArray[0] * matrix.Inverse();
                            }
                        }
                    }

                    InterimLine entity1 = (InterimLine)CreateEntity(typeof(InterimLine));
                    entity1.Copy(this);

                    // A two-sided XLine is split into two one-sided rays: one from p[1] running
                    // against the original direction and one from p[0] running with it. The
                    // stretch between them is dropped.
                    if (isXLine && IsBoth)
                    {
                        entity1.StartPoint = p[1];
                        entity1.Vector = -Vector;
                        entity1.IsBoth = false;
                        newEntities.Add(entity1);

                        InterimLine entity2 = (InterimLine)CreateEntity(typeof(InterimLine));
                        entity2.Copy(this);

                        entity2.StartPoint = p[0];
                        entity2.IsBoth = false;
                        newEntities.Add(entity2);
                    }
                    else
                    {
                        // Otherwise the first piece becomes a segment from p[1] back to the
                        // original start. The second keeps the original form but starts at p[0];
                        // for a segment, StartPoint moves its start, so it runs from p[0] to the
                        // original end.
                        entity1.StartPoint = p[1];
                        entity1.EndPoint = StartPoint;
                        entity1.Style = StyleFlags.Line;
                        newEntities.Add(entity1);

                        InterimLine entity2 = (InterimLine)CreateEntity(typeof(InterimLine));
                        entity2.Copy(this);

                        entity2.StartPoint = p[0];
                        newEntities.Add(entity2);
                    }
                }
                else
                {
                    return false;
                }
            }

            // Linked items are handed to the first new entity before success is reported.
            DeleteRangeChangeLinkedItem(newEntities);

            return true;
        }

        #endregion
    }
}
