/*
 * Represents a construction line that starts at a point and runs along a direction vector, either
 * one way or both ways, as a drawing entity. All of its geometry and pen attributes live in one
 * wrapped Primitives.Xline. Every property setter compares with the current value and calls Backup
 * before writing into that primitive, so assigning an unchanged value leaves the entity alone.
 * Transform operations such as move, rotate, scale, reverse and paper/model conversion shift the
 * primitive to a base point, apply the change and shift it back. Display, hidden-line, shading,
 * bounding and tracker methods all read from the same primitive, and a string-keyed parameter and
 * property layer lets the base class answer first.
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
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// 直線(Xline)[AutoCADと概ね同じ機能の図形]
    /// </summary>
    [Serializable]
    public class Xline : CommonEntity, IMove, IRotate, IReverse, ICreatePrimitiveList, IPrimitiveHL_Flags, IShadingAlphaType, IDeleteRange
    {
        /// <summary>
        /// Holds the start point, vector, IsBoth flag, pen attributes, shading colour, HL flags and
        /// alpha type. The entity keeps no geometry of its own, so Copy, Read, Write, Clone and
        /// every accessor go through this one object.
        /// </summary>
        private Primitives.Xline primitive;

        /// <summary>
        /// 初期化。
        /// </summary>
        public Xline()
        {
            // Created in the constructor so no accessor ever sees a null primitive. The
            // primitive's own defaults decide the initial start point, vector and IsBoth.
            this.primitive = new Primitives.Xline();
        }

        /// <summary>
        /// 本図に属すか否か。
        /// </summary>
        public bool PaperModel
        {
            // Paper membership is simply the negation of the base class's IsModel flag, so the two
            // views of the same state cannot disagree.
            get { return !base.IsModel; }
            set
            {
                // Coordinates are converted only on a real change; assigning the current value
                // again would otherwise transform the geometry a second time.
                if (this.PaperModel != value)
                {
                    // Backup runs before any coordinate or layout value is touched, so the saved
                    // state is the one from before the conversion.
                    base.Backup();

                    if (value)
                    {//モデルをペーパーへ。
                        // Model-to-paper conversion uses the owning drawing surface's transform.
                        // When there is no surface, the coordinates stay as they are and only the
                        // layout ID is changed.
                        IDrawingSurface ds = base.OwnerDrawingSurface;

                        if (ds != null)
                        {
                            // The two direction vectors are only multiplied by the matrix. The
                            // start point is multiplied, then scaled, then offset through Move, so
                            // the vectors pick up neither the scale nor the offset.
                            this.primitive.Vector *= ds.TransformMatrix;
                            this.primitive.YVector *= ds.TransformMatrix;
                            this.primitive.StartPoint *= ds.TransformMatrix;
                            // Scaling comes after the matrix and before the offset, so the offset
                            // is applied in paper units. Example: with an identity matrix, scale
                            // 0.01 and offset (100,0), a model start point (5000,0) becomes (50,0)
                            // and then (150,0).
                            this.primitive.StartPoint *= ds.TransformScale;
                            this.primitive.Move(ds.TransformOffset);
                        }

                        // The converted line is assigned to whichever layout is current at the
                        // time of the change.
                        base.LayoutID = base.CurrentLayoutID;
                    }
                    else
                    {//ペーパーをモデルへ。
                        // Paper-to-model conversion goes through the current viewport and undoes
                        // the forward steps in reverse order: first it removes the offset, then
                        // applies the reverse matrix, then divides by the viewport scale.
                        Viewport viewport = base.CurrentViewport;

                        if (viewport != null)
                        {
                            this.primitive.Move(-viewport.TransformOffset);
                            this.primitive.Vector *= viewport.TransformReverseMatrix;
                            this.primitive.YVector *= viewport.TransformReverseMatrix;
                            this.primitive.StartPoint *= viewport.TransformReverseMatrix;
                            // Example: with viewport offset (100,0), scale 0.01 and an identity
                            // reverse matrix, a paper start point (150,0) becomes (50,0) and then
                            // (5000,0), which reverses the forward example above.
                            this.primitive.StartPoint *= 1.0/viewport.Scale;
                            // Layout 0 together with the viewport name records that the line now
                            // lives in model space as seen through that viewport. If there is no
                            // current viewport, neither the geometry nor the layout changes.
                            base.LayoutID = 0;
                            base.ViewportName = viewport.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ベクトル。
        /// </summary>
        public Math.Point Vector
        {
            get
            {
                return this.primitive.Vector;
            }
            set
            {
                // An equal value skips Backup and the write entirely. The value is only compared,
                // so an unchanged assignment records nothing.
                if (this.Vector == value)
                {
                    // GC.KeepAlive does nothing except keep this object reachable up to this call;
                    // it changes no state.
                    GC.KeepAlive(this);
                }
                else
                {
                    base.Backup();
                    this.primitive.Vector = value;
                }
            }
        }

        /// <summary>
        /// ペン色。
        /// </summary>
        public override short PenColor
        {
            get
            {
                return this.primitive.PenColor;
            }
            set
            {
                // Uses the same compare-then-Backup pattern as the other setters. The value is
                // stored only in the primitive, which is also what the drawing and shading output
                // read.
                if (this.PenColor != value)
                {
                    base.Backup();
                    this.primitive.PenColor = value;
                }
            }
        }

        /// <summary>
        /// ペン幅。
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return this.primitive.PenWidth;
            }
            set
            {
                if (this.PenWidth != value)
                {
                    base.Backup();
                    this.primitive.PenWidth = value;
                }
            }
        }

        /// <summary>
        /// ペン模様。
        /// </summary>
        public override short PenPattern
        {
            get
            {
                return this.primitive.PenPattern;
            }
            set
            {
                if (this.PenPattern != value)
                {
                    base.Backup();
                    this.primitive.PenPattern = value;
                }
            }
        }

        /// <summary>
        /// 陰影用色コード。
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return this.primitive.CGColor;
            }
            set
            {
                // This setter compares against the primitive directly rather than through the
                // getter. The result is the same, because the getter returns the primitive's value
                // unchanged.
                if (this.primitive.CGColor != value)
                {
                    base.Backup();
                    this.primitive.CGColor = value;
                }
            }
        }

        /// <summary>
        /// 床を使用する。
        /// </summary>
        public override bool UsedBaseFloor
        {
            get
            {
                // Only lines in model space report that they use the base floor; paper lines
                // report false.
                return base.IsModel;
            }
        }

        /// <summary>
        /// 両方向に延びるか否か。
        /// </summary>
        public bool IsBoth
        {
            get
            {
                return this.primitive.IsBoth;
            }
            set
            {
                // IsBoth decides whether the line also runs backwards from StartPoint.
                // DeleteRangeCutEntity, the snap points, the clip-box test and the overlap
                // comparison all branch on it.
                if (this.IsBoth != value)
                {
                    base.Backup();
                    this.primitive.IsBoth = value;
                }
            }
        }

        /// <summary>
        /// 始点。
        /// </summary>
        public Math.Point StartPoint
        {
            get
            {
                return this.primitive.StartPoint;
            }
            set
            {
                if (this.StartPoint == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    base.Backup();
                    this.primitive.StartPoint = value;
                }
            }
        }

        /// <summary>
        /// 基準点を得る。
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                // The base point is the start point, so setting BasePoint moves the whole line
                // through the StartPoint setter, including its equality check and Backup.
                return this.StartPoint;
            }
            set
            {
                this.StartPoint = value;
            }
        }

        /// <summary>
        /// このXLine上の任意の位置の点を得る。
        /// </summary>
        /// <param name="interpolater">
        /// 始点からベクトル方向への倍率で、始点は0。
        /// </param>
        [System.Runtime.CompilerServices.IndexerName("OnLinePoint")]
        public Math.Point this[double interpolater]
        {
            get
            {
                // Returns the parametric point StartPoint + Vector × t. The parameter is not
                // clamped, so a negative t gives a point behind the start even on a one-way line.
                // Example: start (1,2,0), vector (3,0,0) and t = 2 give (7,2,0).
                Math.Point v = this.Vector * interpolater;
                Math.Point p = this.StartPoint + v;
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// リンクの付く図形を区切られたものに変更します。
        /// </summary>
        /// <param name="entities">新規に作成された図形の配列。</param>
        private void DeleteRangeChangeLinkedItem(List<Xline> entities)
        {
            // When no new entities were produced, there is nothing to relink and existing links
            // stay on this line.
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // Every link is redirected to the first entity in the list only, even when the cut
            // produced two pieces.
            Xline e = entities[0];
            List<uint> outerIDs = new List<uint>();
            StringCollection parameterNames = new StringCollection();
            // The base class fills both collections in parallel, so entry i of outerIDs pairs with
            // entry i of parameterNames. That is why one count drives the loop over both.
            base.GetLinkedItemParameters(outerIDs, parameterNames);

            int n = outerIDs.Count;

            for (int i = 0; i < n; i++)
            {
                string parameterName = parameterNames[i];

                // Link entries without a parameter name are skipped.
                if (!string.IsNullOrEmpty(parameterName))
                {
                    // Each named link is pointed at the same parameter name on the new entity's
                    // ID.
                    base.ChangeLinkedItem(parameterName, e.ID, parameterName);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// cutEntityless(範囲からはみ出した部分を捨てて書き換え)。
        /// </summary>
        /// <param name="range">はみ出しに使われる範囲(便宜上Rectangle)</param>
        /// <param name="inside">範囲内がfalseならXline、それ以外がtureならLineを残す</param>
        /// <returns>変更されました</returns>
        private bool DeleteRangeCutEntity(ValleLia.Math.Rectangle range, bool inside)
        {
            // The work happens in the rectangle's own plane. The plane matrix maps world points
            // into coordinates where the rectangle lies in XY, so only XY tests are needed below.
            Matrix plane = Matrix.ToPlane(range.Normal, range.Vector);
            Math.Point p0 = this.StartPoint * plane; //範囲の行列で表す。
            // A second point one Vector ahead of the start gives the line's direction within the
            // rectangle's plane.
            Math.Point pt = (this.StartPoint + this.Vector) * plane; //範囲の行列で表す。
            PointArray crosspoints = new PointArray();
            Math.Point xn = pt - p0;
            // The unit XY direction is used later to tell whether a crossing lies ahead of or
            // behind the start point.
            Math.Point unitv = xn.UnitVectorXY();//Xlineの向いている方。

            // Each of the rectangle's four edges is intersected with the infinite line through p0
            // and pt.
            for (int i = 0; i < 4; i++)
            {
                Math.Point crosspoint = default(Math.Point);
                ValleLia.Math.Line e = range.get_EdgeLine(i);
                Math.Point s = e.S * plane;
                Math.Point ee = e.E * plane;
                ValleLia.Math.Line l = new ValleLia.Math.Line(s, ee);

                if (l.GetCrossPointXY(p0, pt, ref crosspoint))
                {
                    // ip is the crossing's position along the edge, from S at 0 to E at 1. The
                    // bounds are strict, so crossings exactly at a corner are dropped.
                    double ip = l.GetProjectInterpolaterXY(crosspoint);
                    Math.Point v = crosspoint - p0;
                    Math.Point vn = v.UnitVectorXY();

                    if (ip < 1 && ip > 0)
                    {
                        // A crossing ahead of the start point always counts, while one behind it
                        // counts only when the line extends both ways. Example: with the start at
                        // the origin pointing along +X, a crossing at (-5,0) lies along -unitv and
                        // is kept only when IsBoth is true.
                        if (vn.IsNearXY(unitv) || (this.IsBoth && vn.IsNearXY(-unitv)))
                        {
                            crosspoints.Add(crosspoint);
                        }
                    }
                }
            }

            // More than two crossings cannot be split into pieces, so the method reports that
            // nothing changed.
            if (crosspoints.Count > 2)
            {
                Message.Debug("外接点が3点以上取れました。");
                GC.KeepAlive(this);
                return false;
            }

            List<Xline> list = new List<Xline>();

            if (inside == false)
            {//範囲の外にはみ出している部分のみを残す。
                // With no crossings the line misses the range entirely. It stays as it is, and the
                // method still reports true.
                if (crosspoints.Count == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                // A finite Line is created through the base class and takes this line's attributes
                // through Copy.
                Line l1 = (Line)base.CreateEntity(typeof(Line));
                l1.Copy(this);

                // With one crossing, the segment starts at the original start point. With two
                // crossings, it starts at the second crossing. In both cases it ends at the first
                // crossing.
                if (crosspoints.Count == 1)
                {//Xlineが始点側から入っていて、始点側に残る

                    Math.Point newpoint = this.StartPoint;

                    l1.StartPoint = newpoint;
                }
                else
                {//始点から終点に貫いている。
                    Matrix m2 = plane.Inverse();
                    Math.Point point2 = crosspoints[1] * m2;

                    l1.StartPoint = point2;
                }

                {//始点側で閉じる。
                    // Crossing points are in plane coordinates, so the inverse matrix brings them
                    // back to world space before they are assigned.
                    Matrix m = plane.Inverse();
                    Math.Point newpoint = crosspoints[0] * m;

                    l1.EndPoint = newpoint;
                }
            }
            else
            {//範囲の内側に含まれている部分のみを残す。
                if (crosspoints.Count == 1)
                {
                    // A single crossing becomes the start point of a new Xline copied from this
                    // one, which keeps the same vector and IsBoth.
                    Xline x = (Xline)base.CreateEntity(typeof(Xline));
                    x.Copy(this);

                    Matrix m = plane.Inverse();
                    Math.Point newpoint = crosspoints[0] * m;

                    x.StartPoint = newpoint;
                    list.Add(x);
                }
                else if (crosspoints.Count == 2)
                {
                    Math.Point start = default(Math.Point);
                    Math.Point end = default(Math.Point);
                    Math.Point p1 = this.StartPoint;

                    // Which crossing becomes start and which becomes end depends on whether the
                    // original start point lies inside the range and on the direction of the first
                    // crossing.
                    if (range.Intersect3D(p1, null) == ValleLia.Math.Rectangle.ContainsRes.Inside)
                    {
                        Math.Point vp = crosspoints[0] - p0;
                        Math.Point vn = vp.UnitVectorXY();

                        // If the start point is inside the range and the first crossing lies ahead
                        // of it, that crossing becomes start and the other becomes end; otherwise
                        // the two swap.
                        if (unitv.IsNearXY(vn))
                        {
                            Matrix mm1 = plane.Inverse();
                            start = crosspoints[0] * mm1;
                            Matrix mm2 = plane.Inverse();
                            end = crosspoints[1] * mm2;
                        }
                        else
                        {
                            Matrix mm1 = plane.Inverse();
                            start = crosspoints[1] * mm1;
                            Matrix mm2 = plane.Inverse();
                            end = crosspoints[0] * mm2;
                        }
                    }
                    else
                    {
                        Math.Point vp = crosspoints[0] - p0;
                        Math.Point vn = vp.UnitVectorXY();

                        // If the start point is outside, every branch leaves start as the crossing
                        // where the part beyond the range continues along Vector, and end as the
                        // crossing where the part behind it begins. Example: start (0,0), vector
                        // +X, range spanning x = 2 to 5 gives start (5,0) and end (2,0).
                        if (vn.IsNearXY(unitv))
                        {
                            Math.Point v1 = crosspoints[1] - p0;
                            Math.Point v2 = crosspoints[0] - p0;

                            if (v1.LengthXY() < v2.LengthXY())
                            {
                                Matrix mm1 = plane.Inverse();
                                start = crosspoints[0] * mm1;
                                Matrix mm2 = plane.Inverse();
                                end = crosspoints[1] * mm2;
                            }
                            else
                            {
                                Matrix mm1 = plane.Inverse();
                                start = crosspoints[1] * mm1;
                                Matrix mm2 = plane.Inverse();
                                end = crosspoints[0] * mm2;
                            }
                        }
                        else
                        {
                            // Here the first crossing lies behind the start point, so both
                            // crossings do, and the nearer one becomes start.
                            Math.Point v1 = crosspoints[0] - p0;
                            Math.Point v2 = crosspoints[1] - p0;

                            if (v1.LengthXY() < v2.LengthXY())
                            {
                                Matrix mm1 = plane.Inverse();
                                start = crosspoints[0] * mm1;
                                Matrix mm2 = plane.Inverse();
                                end = crosspoints[1] * mm2;
                            }
                            else
                            {
                                Matrix mm1 = plane.Inverse();
                                start = crosspoints[1] * mm1;
                                Matrix mm2 = plane.Inverse();
                                end = crosspoints[0] * mm2;
                            }
                        }
                    }

                    // When the line extends both ways, the result is two rays with IsBoth cleared:
                    // one from end pointing along -Vector, and one from start pointing along
                    // Vector.
                    if (this.IsBoth)
                    {
                        Xline l1 = (Xline)base.CreateEntity(typeof(Xline));
                        GC.KeepAlive(this);
                        l1.Copy(this);
                        GC.KeepAlive(this);
                        l1.StartPoint = end;
                        // Negating the vector makes the first piece run away from the range
                        // instead of back through it.
                        Math.Point v1 = -this.Vector;
                        l1.Vector = v1;
                        l1.IsBoth = false;
                        list.Add(l1);

                        Xline l2 = (Xline)base.CreateEntity(typeof(Xline));
                        GC.KeepAlive(this);
                        l2.Copy(this);
                        GC.KeepAlive(this);
                        l2.StartPoint = start;
                        l2.IsBoth = false;
                        list.Add(l2);
                    }
                    else
                    {
                        // For a one-way line, the part before the range is finite, running from
                        // end back to the original start point. The part after the range is a new
                        // Xline ray that begins at start.
                        Line l1 = (Line)base.CreateEntity(typeof(Line));
                        GC.KeepAlive(this);
                        l1.Copy(this);
                        l1.StartPoint = end;
                        Math.Point e1 = this.StartPoint;
                        l1.EndPoint = e1;
                        GC.KeepAlive(this);

                        Xline l2 = (Xline)base.CreateEntity(typeof(Xline));
                        GC.KeepAlive(this);
                        l2.Copy(this);
                        l2.StartPoint = start;
                        list.Add(l2);
                        GC.KeepAlive(this);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // Links are redirected to the first collected entity before success is reported.
            this.DeleteRangeChangeLinkedItem(list);
            return true;
        }

        /// <summary>
        /// Entityのタイプ。
        /// </summary>
        public override string EntityType
        {
            get
            {
                // A fixed type key for this entity class.
                return "General.Xline.Xline";
            }
        }

        /// <summary>
        /// 上位の境界図形にカットされない。
        /// </summary>
        public override bool NotFit
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// クローン。
        /// </summary>
        /// <returns>クローンされた自分。</returns>
        public override DbEntity Clone()
        {
            // Builds a fresh entity and fills it through Copy, so both the base data and the
            // primitive are duplicated.
            Xline entity = new Xline();

            entity.Copy(this);

            return entity;
        }

        /// <summary>
        /// コピー。
        /// </summary>
        /// <param name="sourceEntity">コピー元のEntity。</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            // Base data is copied from any source, but the primitive is copied only when the
            // source is also an Xline. Otherwise this line keeps its current geometry.
            Xline se = sourceEntity as Xline;

            if (se != null)
            {
                this.primitive.Copy(se.primitive);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 読込み。
        /// </summary>
        /// <param name="reader">読込み先。</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            // Read mirrors Write: the base entity's values come first, then the primitive's values
            // under an empty key prefix.
            this.primitive.Read(reader, "");
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 書込み。
        /// </summary>
        /// <param name="writer">書込み先。</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            this.primitive.Write(writer, "");
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータを読み込みます。
        /// </summary>
        /// <param name="name">パラメータ名。</param>
        /// <param name="value">値。</param>
        /// <returns>結果。</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class answers first; only names it does not recognise fall through to this
            // entity's own parameters.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            // The name is reduced to its parameter part. The full name is still used for OnXline,
            // whose bracket argument is read from it.
            string parameter = StringConvert.GetParameterName(name);

            if (parameter == "Vector")
            {
                value = this.Vector.ToString();
            }
            else if (parameter == "PenColor")
            {
                value = this.PenColor.ToString();
            }
            else if (parameter == "PenWidth")
            {
                value = this.PenWidth.ToString();
            }
            else if (parameter == "PenPattern")
            {
                value = this.PenPattern.ToString();
            }
            else if (parameter == "CGColor")
            {
                value = this.CGColor.ToString();
            }
            else if (parameter == "PaperModel")
            {
                value = this.PaperModel.ToString();
            }
            else if (parameter == "IsBoth")
            {
                value = this.IsBoth.ToString();
            }
            else if (parameter == "StartPoint")
            {
                value = this.StartPoint.ToString();
            }
            else if (parameter == "BasePoint")
            {
                value = this.BasePoint.ToString();
            }
            else if (parameter == "OnXline")
            {
                // OnXline reads the bracket value at index 0 from the full name as t and evaluates
                // the indexer. Example: t = 0.5 on start (0,0,0) with vector (4,0,0) yields
                // (2,0,0).
                Double d = StringConvert.GetParameterBracketToDouble(name, 0);
                Math.Point p = this[d];
                value = p.ToString();
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// この図形のパラメーターにvalueをセットします。
        /// </summary>
        /// <param name="name">パラメータ名。</param>
        /// <param name="value">値。</param>
        /// <returns>セットできない文字列はfalse。</returns>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }

            // The name is reduced to its parameter part first, as in GetParameter;
            // Vector and OnXline are readable but cannot be set through this method.
            name = StringConvert.GetParameterName(name);

            if (name == "PaperModel")
            {
                // Going through the property means that setting PaperModel here also converts the
                // coordinates between model and paper.
                this.PaperModel = StringConvert.ToBoolean(value);
            }
            else if (name == "PenColor")
            {
                // Pen values are parsed as unsigned 16-bit numbers and cast to short, so an input
                // above 32767 wraps to a negative value. For example, 65535 becomes -1.
                this.PenColor = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "IsBoth")
            {
                this.IsBoth = StringConvert.ToBoolean(value);
            }
            else if (name == "BasePoint")
            {
                Math.Point p = Math.Point.Parse(value);

                // BasePoint and StartPoint both end up in the StartPoint setter, so either name
                // moves the line.
                this.BasePoint = p;
            }
            else if (name == "StartPoint")
            {
                Math.Point p = Math.Point.Parse(value);

                this.StartPoint = p;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 各パラメーターにバグがないかをチェックする。
        /// </summary>
        /// <param name="errs">コレクションに文章を追加することで返す。null非対応。0件を推奨。</param>
        /// <returns>エラーがひとつでもあったらfalse。オーバーライド先でfalseにしたら親も呼んではいけない。</returns>
        public override bool CheckParameters(StringCollection errs)
        {
            // Makes no checks, leaves errs untouched and reports success.
            return true;
        }

        /// <summary>
        /// パラメータリンク可能なパラメータ名一覧。
        /// </summary>
        /// <returns>一覧。</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // The base class's linkable names come first, and this entity's names are appended
            // after them.
            StringCollection parameterNames = base.GetParameterNamesOfParameterLink();

            parameterNames.Add("Common.PaperModel");
            parameterNames.Add("Design.PenColor");
            parameterNames.Add("Design.PenWidth");
            parameterNames.Add("Design.PenPattern");
            parameterNames.Add("Design.CGColor");
            parameterNames.Add("Shape.IsBoth");
            parameterNames.Add("Geometry.CenterPoint");

            GC.KeepAlive(this);
            return parameterNames;
        }

        /// <summary>
        /// 表示させるプロパティ名の一覧を行います。
        /// </summary>
        /// <param name="arg">引数。</param>
        /// <returns>プロパティ名一覧。</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Property IDs are appended after the base ones; GetPropertyState below assigns each
            // of them a state.
            StringCollection propertyIDs = base.GetPropertyIDs(arg);

            propertyIDs.Add("Common.PaperModel");
            propertyIDs.Add("Design.PenColor");
            propertyIDs.Add("Design.PenWidth");
            propertyIDs.Add("Design.PenPattern");
            propertyIDs.Add("Design.CGColor");
            propertyIDs.Add("Shape.IsBoth");
            propertyIDs.Add("Geometry.BasePoint");
            propertyIDs.Add("Geometry.Vector");

            GC.KeepAlive(this);
            return propertyIDs;
        }

        /// <summary>
        /// イベントなどで使用するプロパティ状態を得ます。
        /// </summary>
        /// <param name="propertyID">プロパティID。</param>
        /// <returns>プロパティ状態。</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState state = base.GetPropertyState(propertyID); //親classの結果を取り込む。

            // Only IDs that the base class left as None are resolved here; any other state
            // returned by the base class is kept.
            if (state == PropertyState.None)
            {
                if (propertyID == "Common.PaperModel")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenColor")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.IsBoth")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.Vector")
                {
                    // The vector is listed as a property but marked read-only, while the base
                    // point stays editable.
                    state = PropertyState.ReadOnly;
                }
            }

            GC.KeepAlive(this);
            return state;
        }

        #region 表示要素作成
        /// <summary>
        /// 描画図形作成。
        /// </summary>
        /// <param name="drawingSurface">描画面。</param>
        /// <returns>描画図形。</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);

            if (drawEntity == null)
            {
                return null;
            }

            // Check mode recolours a clone, so the stored pen colour is never changed by display.
            if (this.CheckMode)
            {
                Primitive primitive = this.primitive.Clone();
                System.Drawing.Color color = base.GetDisplayCheckColor();

                primitive.SetPenColor(color);
                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }
            else
            {
                this.primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }

            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// マウス操作で検索されやすい点等の一覧。
        /// </summary>
        /// <param name="drawingSurface">新生成されるTrackerの属する描画面。</param>
        /// <returns>一覧。</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Offers two kinds of snap targets: the start point itself, and the whole line, which
            // is open in both directions when IsBoth is set.
            SearchPoints searchPoints = new SearchPoints();

            {
                Math.Point p = this.StartPoint;
                searchPoints.AddPoint("StartPoint", p, drawingSurface);
            }

            {
                Math.Point v = this.Vector;
                Math.Point p = this.StartPoint;
                string name = "OnXline";
                searchPoints.AddOnLine(name, p, v, this.IsBoth, drawingSurface);
            }

            GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// Trackerを作成します。
        /// </summary>
        /// <param name="drawingSurface">新生成されるTrackerが属する描画面。</param>
        /// <returns>生成されたTracker。</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();

            {
                Tracker tracker;

                {
                    Math.Point v = this.Vector;
                    // The rotate tracker sits at the base point, and its angle is taken from the
                    // vector turned perpendicular by Vertical.
                    Math.Point v1 = v.Vertical();
                    Math.Point bp = this.BasePoint;
                    tracker = base.CreateRotateTracker(drawingSurface, bp, v1.AngleXY());
                }

                trackers.Add(tracker);
            }

            {
                Tracker tracker;

                {
                    Math.Point bp = this.BasePoint;

                    tracker = base.CreateMoveTracker(drawingSurface, bp);
                }

                trackers.Add(tracker);
            }

            GC.KeepAlive(this);
            return trackers;
        }
        #endregion

        #region 隠線処理関係
        /// <summary>
        /// 隠線図形作成。
        /// </summary>
        /// <param name="drawingSurface">描画面。</param>
        /// <param name="hiddenLineSettings">隠線処理設定</param>
        /// <returns>隠線図形。</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            // The base hidden entity is created with a value of 0.0. If the base returns null, no
            // hidden-line output is produced for this line.
            HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, 0.0f);

            if (hiddenEntity == null)
            {
                return null;
            }

            // Hidden-line items come only from the primitive's geometry.
            this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            GC.KeepAlive(this);
            return hiddenEntity;
        }
        #endregion

        #region 陰影図作成関係
        /// <summary>
        /// 陰影図作成。
        /// </summary>
        /// <param name="shadingDocument">陰影図。</param>
        /// <returns>陰影図作成。</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // Shading output is produced only when line creation is enabled. The cast requires the
            // document's settings to be ShadingCreateSettings.
            if (!((ShadingCreateSettings)shadingDocument.Settings).CreateLine)
            {
                return null;
            }

            ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);

            if (shadingEntity == null)
            {
                return null;
            }

            // As in CreateDrawEntity, check mode colours a clone, this time through its CG colour,
            // so the stored colour stays as it is.
            if (this.CheckMode)
            {
                Primitive primitive = this.primitive.Clone();
                System.Drawing.Color color = base.GetDisplayCheckColor();

                primitive.SetCGColor(color);
                primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }

            GC.KeepAlive(this);
            return shadingEntity;
        }
        #endregion

        #region BoundingBox
        /// <summary>
        /// 自分を丁度囲う箱を得ます。
        /// </summary>
        /// <returns>矩形。</returns>
        public override Box GetBoundingBox()
        {
            // The box comes entirely from the primitive; the entity adds nothing of its own.
            Box box = this.primitive.GetBoundingBox();

            GC.KeepAlive(this);
            return box;
        }
        #endregion

        #region クリッピングボックス
        /// <summary>
        /// ペーパーのクリッピングボックスに掛かるか否か。
        /// </summary>
        /// <param name="clipBox">クリップボックス。</param>
        /// <returns>掛かる。</returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            Primitives.Xline primitive = this.primitive; //コード量短縮用。

            // The clip box receives the start point, the vector and IsBoth, so its test can take
            // into account which directions the line extends in.
            if (clipBox.Intersects(primitive.StartPoint, primitive.Vector, this.IsBoth))
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }
        #endregion

        #region 選択抜け防止用矩形
        /// <summary>
        /// 選択抜け防止用矩形。
        /// </summary>
        /// <returns>矩形の点（配列）</returns>
        public override PointArray GetBasePointForOverlapEntity()
        {
            // Returns a single point whose value is Point.Empty, independent of this line's
            // geometry.
            PointArray pts = new PointArray();
            Math.Point point = Math.Point.Empty;

            pts.Add(point);

            GC.KeepAlive(this);
            return pts;
        }

        /// <summary>
        /// (形の)類似判定。
        /// </summary>
        /// <param name="dbEntity">比べられる図形。</param>
        /// <returns>{等しい(true)|異なる(false)}</returns>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            // Two lines can only match if both are Xlines in the same viewport and share the same
            // IsBoth value.
            Xline entity = dbEntity as Xline;

            if (entity == null)
            {
                return false;
            }

            if (base.ViewportName != entity.ViewportName)
            {
                GC.KeepAlive(this);
                return false;
            }

            if ((this.IsBoth) != (entity.IsBoth))
            {
                GC.KeepAlive(this);
                return false;
            }

            // Lines that extend both ways match when they are parallel and the offset between
            // their base points is also parallel to the direction, so that both lie on one
            // infinite line. Example: vectors (1,0,0) with base points (0,0,0) and (5,0,0) match,
            // but (5,1,0) does not.
            if (this.IsBoth)
            {
                Math.Point v2 = entity.Vector;
                Math.Point v1 = this.Vector;

                if (!v1.IsParallel(v2))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                Math.Point p1 = this.BasePoint;
                Math.Point p2 = entity.BasePoint;
                // For entities marked external, ExternalBasePoint is added to the base point
                // before comparing, so both points are compared in shifted coordinates.
                if (this.IsExternal)
                {
                    Math.Point p = base.ExternalBasePoint;
                    p1 += p;
                }
                if (entity.IsExternal)
                {
                    Math.Point p = entity.ExternalBasePoint;
                    p2 += p;
                }

                // Coincident base points need no direction test; the offset would have no unit
                // vector.
                if (!p1.IsNear(p2))
                {
                    Math.Point uv1 = p2 - p1;
                    Math.Point uv2 = uv1.UnitVector();

                    if (!v1.IsParallel(uv2))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            else
            {
                // One-way lines must have nearly equal vectors and nearly equal start points, so
                // rays pointing in opposite directions, or with different vector lengths, never
                // match.
                Math.Point v2 = entity.Vector;
                Math.Point v1 = this.Vector;

                if (!(v1.IsNear(v2)))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                Math.Point p1 = this.StartPoint;
                Math.Point p2 = entity.StartPoint;

                if (this.IsExternal)
                {
                    Math.Point p = base.ExternalBasePoint;
                    p1 += p;
                }

                if (entity.IsExternal)
                {
                    Math.Point p = entity.ExternalBasePoint;
                    p2 += p;
                }

                if (!p1.IsNear(p2))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region 整列用の外形
        /// <summary>
        /// 整列用の外形を得る。
        /// </summary>
        /// <param name="drawingSurface">描画面。</param>
        /// <returns>外形。</returns>
        public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
        {
            // The alignment box is a 0.001 by 0.001 box with zero depth centred on the start
            // point, not the line's extent. It is oriented by the vector, with its normal
            // perpendicular to that vector.
            Box box = new Box();

            box.Width = 0.001;
            box.Height = 0.001;
            box.Depth = 0;

            {//中心は始点。
                Math.Point bp = this.StartPoint;
                box.Center = bp;
            }

            {//法線方向はベクトルに垂直な方向。
                Math.Point v = this.Vector;
                Math.Point vn = v.Vertical();
                box.Normal = vn;
            }

            {//向きはベクトルと同じ。
                Math.Point v = this.Vector;
                box.Vector = v;
            }

            return box;
        }
        #endregion

        #region IMove メンバ
        /// <summary>
        /// 移動。
        /// </summary>
        /// <param name="arg">移動する量。</param>
        public virtual void Move(MoveArg arg)
        {
            // Backup comes before the shift, so the saved state is the one before the move.
            base.Backup();
            this.primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }
        #endregion

        #region IRotate メンバ
        /// <summary>
        /// 回転
        /// </summary>
        /// <param name="arg">行列。</param>
        public virtual void Rotate(RotateArg arg)
        {
            base.Backup();
            // Rotation is about arg.BasePoint: the line is translated to the origin, rotated, and
            // translated back. Example: a 90° turn in XY about (1,0,0) moves start (2,0,0) to
            // (1,0,0), then (0,1,0), then (1,1,0).
            this.primitive.Move(-arg.BasePoint);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// スケール変更。
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            base.Backup();
            this.primitive.Move(-arg.BasePoint);
            // Scaling uses the same translate, apply, translate-back pattern, so the base point
            // stays fixed. Example: a scale of 2 about (1,0,0) moves start (2,0,0) to (3,0,0).
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        #endregion

        #region IReverse メンバ

        /// <summary>
        /// 反転。
        /// </summary>
        /// <param name="arg">反転する軸。</param>
        public virtual void Reverse(ReverseArg arg)
        {
            base.Backup();
            this.primitive.Move(-arg.BasePoint);
            // Mirrors along the selected axes about the base point, using the same pattern as
            // Rotate and Scale.
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        #endregion

        #region ICreatePrimitiveList メンバ

        /// <summary>
        /// プリミティブのリストを作る。
        /// </summary>
        /// <returns>プリミティブのリスト。</returns>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList primitiveList = new PrimitiveList();

            // The list receives a clone, so callers can change it without affecting this entity.
            primitiveList.Add(this.primitive.Clone());
            GC.KeepAlive(this);
            return primitiveList;
        }
        #endregion

        #region IPrimitiveHL_Flags メンバ

        /// <summary>
        /// プリミティブのHLフラグ。
        /// </summary>
        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                ushort hlFlags = this.primitive.HL_Flags;
                GC.KeepAlive(this);
                return hlFlags;
            }
            set
            {
                // HL flags follow the same compare-then-Backup pattern as the other properties,
                // reading the current value through the getter.
                if (this.PrimitiveHL_Flags != value)
                {
                    base.Backup();
                    this.primitive.HL_Flags = value;
                }

                GC.KeepAlive(this);
            }
        }
        #endregion

        #region IShadingAlphaType メンバ

        /// <summary>
        /// 透過性タイプ。
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                ShadingSettings.AlphaTypes alphaType = this.primitive.ShadingAlphaType;
                GC.KeepAlive(this);
                return alphaType;
            }
            set
            {
                // The alpha type is compared on the primitive itself; Backup runs only when the
                // value actually changes.
                if (this.primitive.ShadingAlphaType != value)
                {
                    base.Backup();
                    this.primitive.ShadingAlphaType = value;
                }

                GC.KeepAlive(this);
            }
        }
        #endregion
    }
}
