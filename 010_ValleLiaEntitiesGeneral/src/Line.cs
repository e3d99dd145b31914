/*
 * Implements a straight line segment entity whose geometry, pen attributes, highlight flags and
 * shading alpha type are held in one private primitive, so most properties read from it and write
 * through it. Property setters and the move, rotate, scale and reverse operations call Backup()
 * before they change the primitive. The pen, point and length setters skip Backup() when the new
 * value equals the current one. Other code reaches the same state by name through GetParameter and
 * SetParameter, and the link-retargeting, snapping and range-cut code use the same names. Drawing,
 * hidden-line and shading output are delegated to the primitive, and check mode draws a recoloured
 * clone instead. Cutting by a selection range builds new Line pieces and moves link references
 * onto whichever piece holds the linked point.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Drawing;
using DbEntity = ValleLia.Databases.DbEntity;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    [Serializable]
    public partial class Line : CommonEntity,
        IMove, IRotate, IScale, IReverse,
        ICreatePrimitiveList,
        IMeasure, IModifyNearPoint, IDeleteRange,
        IPrimitiveHL_Flags,
        IShadingAlphaType,
        IStretch
    {
        /// <summary>
        /// Holds the segment's shape (S, E) and its display attributes. It is created in the
        /// constructor, and Copy copies values into it rather than replacing it, so each entity
        /// keeps its own instance.
        /// </summary>
        private ValleLia.Primitives.Line primitive;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Line() : base()
        {
            // Created here so that every member can use the primitive without a null check.
            primitive = new ValleLia.Primitives.Line();
        }

        /// <summary>
        /// 用紙モデルか
        /// </summary>
        public virtual bool PaperModel
        {
            // The getter does not keep a flag of its own; it returns the inverse of the base
            // IsModel. The setter changes the geometry, LayoutID and ViewportName instead of
            // assigning a flag.
            get { return !IsModel; }
            set
            {
                if (PaperModel == value) return;

                // Runs before either conversion, so undo sees the old coordinates. When the
                // surface or viewport below is null, Backup() has still run but nothing else
                // changes.
                Backup();

                if (value == true) {
                    //仮想座標系⇒用紙モデル
                    IDrawingSurface drawingSurface = OwnerDrawingSurface;
                    if (drawingSurface != null) {
                        // To reach paper space, the shape is first multiplied by the surface
                        // matrix, then scaled, then moved by the offset. For example, with an
                        // identity matrix, a scale of 2 and an offset of (10,0), the point (1,1)
                        // becomes (2,2) and then (12,2).
                        Matrix trans = drawingSurface.TransformMatrix;
                        primitive.Shape *= trans;
                        primitive.Shape *= drawingSurface.TransformScale;
                        Math.Point offset = drawingSurface.TransformOffset;
                        primitive.Shape.Move(offset);
                    }
                    // LayoutID is set even when there is no drawing surface, in which case the
                    // coordinates are left untouched.
                    LayoutID = CurrentLayoutID;
                } else {
                    //用紙モデル⇒仮想座標系
                    Viewport viewport = CurrentViewport;
                    if (viewport != null) {
                        // Reverses the paper conversion in the opposite order: remove the offset,
                        // apply the reverse matrix, then divide by the viewport scale. With the
                        // numbers above, (12,2) becomes (2,2) and then (1,1). LayoutID 0 together
                        // with the viewport name ties the line back to the viewport.
                        Math.Point offset = -viewport.TransformOffset;
                        primitive.Shape.Move(offset);
                        Matrix trans = viewport.TransformReverseMatrix;
                        primitive.Shape *= trans;
                        primitive.Shape *= (1.0 / viewport.Scale);
                        LayoutID = (uint)0;
                        ViewportName = viewport.Name;
                    }
                }
            }
        }

        /// <summary>
        /// 単位方向ベクトル
        /// </summary>
        public virtual Math.Point Vector
        {
            // The value is copied out before GC.KeepAlive(this). That call keeps this entity
            // reachable until the primitive read has finished, and the same pattern appears
            // throughout the class.
            get { 
                Math.Point val = primitive.Shape.Vector;
                GC.KeepAlive(this);
                return val;
            }
        }

        public override bool UsedBaseFloor
        {
            // True exactly when the line is in model space, which is the opposite of PaperModel.
            get { return IsModel; }
        }

        /// <summary>
        /// ペン色
        /// </summary>
        public override short PenColor
        {
            get { return primitive.PenColor; }
            set
            {
                // Only a real change records undo state, so assigning the current colour again
                // leaves no undo step. PenWidth, PenPattern and CGColor below follow the same
                // rule.
                if (primitive.PenColor != value) {
                    Backup();
                    primitive.PenColor = value;
                }
            }
        }
        /// <summary>
        /// ペン幅
        /// </summary>
        public override short PenWidth
        {
            get { return primitive.PenWidth; }
            set
            {
                if (primitive.PenWidth != value) {
                    Backup();
                    primitive.PenWidth = value;
                }
            }
        }
        /// <summary>
        /// ペン線種
        /// </summary>
        public override short PenPattern
        {
            get { return primitive.PenPattern; }
            set
            {
                if (primitive.PenPattern != value) {
                    Backup();
                    primitive.PenPattern = value;
                }
            }
        }
        /// <summary>
        /// ARGB色
        /// </summary>
        public override uint CGColor
        {
            get { return primitive.CGColor; }
            set
            {
                if (primitive.CGColor != value) {
                    Backup();
                    primitive.CGColor = value;
                }
            }
        }

        /// <summary>
        /// 線分の長さ
        /// </summary>
        public virtual double Length
        {
            get {
                double val = primitive.Shape.Length();
                GC.KeepAlive(this);
                return val; 
            }
            set
            {
                // The comparison with the current length is exact. How Extends reaches the new
                // length, and which end it moves, is decided by the shape.
                if (Length != value) {
                    Backup();
                    primitive.Shape.Extends(value);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 始点
        /// </summary>
        public virtual Math.Point StartPoint
        {
            get { return primitive.Shape.S; }
            set
            {
                // Exact Point equality decides whether anything changes. A point that differs by
                // any amount triggers Backup and the assignment.
                if (primitive.Shape.S == value) {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                primitive.Shape.S = value;
            }
        }

        /// <summary>
        /// 終点
        /// </summary>
        public virtual Math.Point EndPoint
        {
            get { return primitive.Shape.E; }
            set
            {
                if (primitive.Shape.E == value) {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                primitive.Shape.E = value;
            }
        }

        /// <summary>
        /// Names the compiled indexer OnLinePoint. The parameter goes to Lerp unchanged and is not
        /// clamped here. GetParameter resolves "OnLine[t]" through this indexer.
        /// </summary>
        [IndexerName("OnLinePoint")]
        public virtual Math.Point this[double interpolater]
        {
            get { 
                Math.Point val = primitive.Shape.Lerp(interpolater);
                GC.KeepAlive(this);
                return val; 
            }
        }

        /// <summary>
        /// 中点
        /// </summary>
        public virtual Math.Point MiddlePoint
        {
            get
            {
                Math.Point val = primitive.Shape.Middle;
                GC.KeepAlive(this);
                return val;
            }
        }

        /// <summary>
        /// 基準点(中点設定)
        /// </summary>
        public override Math.Point BasePoint
        {
            // BasePoint is the midpoint. Setting it moves the whole primitive by the difference,
            // so length and direction stay the same. For example, moving the midpoint from (5,0)
            // to (5,3) shifts both ends by (0,3).
            get { return MiddlePoint; }
            set
            {
                if (BasePoint == value) {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                Math.Point v = value - BasePoint;
                primitive.Move(v);
                GC.KeepAlive(this);
            }
        }

        #region ISelectRange

        /// <summary>
        /// After a cut, retargets every link of this entity that points at one of its parameters.
        /// For each linked key, it reads this line's point under that key, then searches the given
        /// pieces for a parameter whose point lies within 0.0001. The first such parameter is
        /// handed to ChangeLinkedItem together with that piece's ID.
        /// </summary>
        protected void DeleteRangeChangeLinkedItem(List<Line> entities)
        {
            Line entity;

            // Shared by all the lookups and reset to null before this entity's own read. A failed
            // read on a piece is skipped with continue, so a stale value is never parsed.
            string value = null;

            List<uint> ids = new List<uint>();
            StringCollection keys = new StringCollection();
            // Fills ids and keys as parallel lists. The loop reads keys by the same index, so keys
            // must have at least as many entries as ids.
            base.GetLinkedItemParameters(ids, keys);
            int idCount = ids.Count;
            for (int i = 0; i < idCount; i++) {
                string key = keys[i];
                if (!string.IsNullOrEmpty(key)) {
                    value = null;
                    if (GetParameter(key, ref value)) {
                        Math.Point point = Math.Point.Parse(value);
                        int entitiesCount = entities.Count;
                        for (int j = 0; j < entitiesCount; j++) {
                            entity = entities[j];
                            // Rebuilt for each piece because the OnLine candidates depend on that
                            // piece's length.
                            StringCollection keysCollection = new StringCollection();
                            keysCollection.Add("StartPoint");
                            keysCollection.Add("MiddlePoint");
                            keysCollection.Add("EndPoint");
                            if (StringConvert.GetParameterName(key) == "OnLine") {
                                // Two candidate parameters are derived from the linked parameter
                                // t. Unless the piece is parallel with a different length, they
                                // are t and 1 - t, which also covers a piece running the other
                                // way.
                                double newInterpolator = StringConvert.GetParameterBracketToDouble(key, 0);
                                double oldInterpolator = 1.0 - newInterpolator;
                                Math.Point point1 = entity.Vector;
                                Math.Point point2 = Vector;
                                // For a parallel piece of different length, the first candidate is
                                // the distance L·t divided by the piece length. The second
                                // measures the same distance from a start shifted by L minus the
                                // piece length. For example, with L = 10, t = 0.7 and a piece of
                                // length 4, value1 is 7, the new candidate is 1.75, value2 is 1
                                // and the old candidate is 0.25.
                                if (point2.IsParallel(point1)) {
                                    if (!Calc.IsNearValue(Length, entity.Length, 0.0001)) {
                                        double value1 = Length * newInterpolator;
                                        newInterpolator = value1 / entity.Length;
                                        double value2 = value1 - (Length - entity.Length);
                                        oldInterpolator = value2 / entity.Length;
                                    }
                                }
                                keysCollection.Add("OnLine" + "[" + newInterpolator + "]");
                                keysCollection.Add("OnLine" + "[" + oldInterpolator + "]");
                            }
                            // Keys are tried in the order StartPoint, MiddlePoint, EndPoint, then
                            // the two OnLine candidates. A candidate that lands on a different
                            // point simply fails the distance test.
                            foreach (string entityKey in keysCollection) {
                                if (entity.GetParameter(entityKey, ref value) == false) {
                                    continue;
                                }
                                Math.Point v = Math.Point.Parse(value);
                                // break leaves only the key loop. Later pieces are still checked,
                                // and any of them that also matches calls ChangeLinkedItem again
                                // for the same key.
                                if (point.IsNear(v, 0.0001)) {
                                    ChangeLinkedItem(key, entity.ID, entityKey);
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
        /// Splits this line against a selection rectangle. It returns true when the line intersects
        /// the range and either nothing is kept or the line was actually cut and new pieces were
        /// made. It returns false when there is no intersection or every sub-segment is kept.
        /// </summary>
        protected bool DeleteRangeCutEntity(Math.Rectangle range, bool inside)
        {
            List<ValleLia.Math.Line> newGeometryList;
            int i;

            PointArray points = new PointArray();
            // Consecutive entries of points are treated as the ends of sub-segments. Each
            // sub-segment is kept or dropped as a whole.
            if (range.Intersect3D(primitive.Shape, points) == Math.Rectangle.ContainsRes.intersect) {
                // Works in the range's plane coordinates. Edges 0 and 2 serve as opposite corners
                // of the rectangle in that plane.
                Matrix matrix1 = Matrix.ToPlane(range.Normal, range.Vector);
                Math.Point point1 = range.get_Edge(0) * matrix1;
                Math.Point point2 = range.get_Edge(2) * matrix1;
                //切断線を得る
                newGeometryList = new List<ValleLia.Math.Line>();
                bool aboleConstructor = false;
                for (i = 1; i < points.Count; i++) {
                    Math.Point s = points[i - 1];
                    Math.Point e = points[i];
                    Math.Point middle = (s + e) * 0.5;
                    // Only the midpoint of each sub-segment is tested, after being projected onto
                    // the range plane. insideFlag requires edge 2 < p < edge 0 strictly in both X
                    // and Y, so edge 0 must carry the larger X and Y.
                    Math.Point p = Plane.Project(range.Center, range.Normal, middle) * matrix1;
                    double left = point1.X;
                    double right = p.X;
                    bool insideFlag = left > right && point1.Y > p.Y && point2.X < right && point2.Y < p.Y;
                    // A piece is kept when its midpoint lies on the side that is not being
                    // deleted. With inside = true, pieces inside the range are dropped and the
                    // outer pieces are kept.
                    if ((!inside) == insideFlag) {
                        //線の作成
                        ValleLia.Math.Line item = new ValleLia.Math.Line(s, e);
                        newGeometryList.Add(item);
                    } else {
                        aboleConstructor = true;
                    }
                }
                // Every sub-segment fell on the deleted side. True is returned without creating
                // any piece.
                if (newGeometryList.Count == 0) {
                    GC.KeepAlive(this);
                    return true;
                }
                // Pieces are created only when at least one sub-segment was dropped. If every
                // sub-segment was kept, the method falls through to false.
                if (newGeometryList.Count > 0 && aboleConstructor == true) {//切断が行われたとき
                    List<Line> anotherEntities = new List<Line>();
                    for (i = 0; i < newGeometryList.Count; i++) {
                        //切れた後の図形
                        Line item = (Line)CreateEntity(typeof(Line));
                        item.Copy(this);
                        item.StartPoint = newGeometryList[i].S;
                        item.EndPoint = newGeometryList[i].E;
                        anotherEntities.Add(item);
                    }
                    //リンクアイテムのIDを変更する(線の関係)
                    DeleteRangeChangeLinkedItem(anotherEntities);
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// 線分の長さがゼロか
        /// </summary>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        public virtual bool IsZeroLength(double epsilon)
        {
            bool val = primitive.Shape.IsZeroLength(epsilon);
            GC.KeepAlive(this);
            return val;
        }
        /// <summary>
        /// 線分の長さがゼロか
        /// </summary>
        /// <returns></returns>
        public virtual bool IsZeroLength()
        {
            // The default tolerance is 0.001. Stretch uses the stricter 0.01 when it decides
            // whether to delete a line.
            return IsZeroLength(0.001);
        }

        /// <summary>
        /// エンティティの種類
        /// </summary>
        public override string EntityType
        {
            get { return "General.Line.Line"; }
        }

        public override DbEntity Clone()
        {
            // Always builds a plain Line. A subclass that does not override Clone gets a Line
            // back, carrying only what Copy transfers.
            Line entity = new Line();
            entity.Copy(this);
            return entity;
        }

        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // Base state is copied first. The primitive is copied only when the source is a Line
            // or one of its subclasses; for any other source only the base state changes.
            Line entity = sourceEntity as Line;
            if (entity != null) {
                primitive.Copy(entity.primitive);
            }
            GC.KeepAlive(this);
        }

        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            // Reads with the same empty prefix and the same base-then-primitive order as Write.
            // Changing either side alone breaks stored data.
            StoredPrimitive.Read(reader, "");
            GC.KeepAlive(this);
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            StoredPrimitive.Write(writer, "");
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The primitive Read and Write keep under the empty prefix; a subclass holding its own
        /// primitive gives that one, so its keys are stored once.
        /// </summary>
        protected virtual ValleLia.Primitives.Line StoredPrimitive
        {
            get { return primitive; }
        }

        public override bool GetParameter(string name, ref string value)
        {
            // Base names are checked first, so a base parameter with the same name wins over the
            // cases below.
            if (base.GetParameter(name, ref value)) {
                return true;
            }
            // The switch uses the name without its bracket part, so "OnLine[0.25]" reaches the
            // OnLine case. SetParameter matches full names instead, so Vector, MiddlePoint and
            // OnLine can be read here but not written.
            string subKey = StringConvert.GetParameterName(name);
            switch (subKey) {
                #region
                case "Vector": {
                        Math.Point v = Vector;
                        value = v.ToString();
                    }
                    return true;
                case "PaperModel": {
                        bool val = PaperModel;
                        value = val.ToString();
                    }
                    return true;
                case "PenColor": {
                        short val = PenColor;
                        value = val.ToString();
                    }
                    return true;
                case "PenWidth": {
                        short val = PenWidth;
                        value = val.ToString();
                    }
                    return true;
                case "PenPattern": {
                        short val = PenPattern;
                        value = val.ToString();
                    }
                    return true;
                case "CGColor": {
                        uint val = CGColor;
                        value = val.ToString();
                    }
                    return true;
                case "Length": {
                        // Only Length is rounded, with Calc.RoundEntity. All the other values are
                        // formatted unrounded.
                        double r = Calc.RoundEntity(Length);
                        value = r.ToString();
                    }
                    return true;
                case "StartPoint": {
                        Math.Point v = StartPoint;
                        value = v.ToString();
                    }
                    return true;
                case "MiddlePoint": {
                        Math.Point v = MiddlePoint;
                        value = v.ToString();
                    }
                    return true;
                case "EndPoint": {
                        Math.Point v = EndPoint;
                        value = v.ToString();
                    }
                    return true;
                case "OnLine": {
                        // The bracket value is the Lerp parameter. For example, "OnLine[0.5]"
                        // returns the point the indexer gives for 0.5.
                        double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
                        Math.Point point = this[interpolater];
                        value = point.ToString();
                    }
                    return true;
                case "BasePoint": {
                        Math.Point p = BasePoint;
                        value = p.ToString();
                    }
                    return true;
                // An alias for BasePoint, which is the midpoint.
                case "CenterPoint": {
                        Math.Point p = BasePoint;
                        value = p.ToString();
                    }
                    return true;
                #endregion
                default:
                    break;
            }
            // An unknown name returns false and leaves value as the caller passed it.
            GC.KeepAlive(this);
            return false;
        }

        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value)) {
                return true;
            }
            switch (name) {
                #region
                case "PaperModel": {
                        this.PaperModel = StringConvert.ToBoolean(value);
                    }
                    return true;
                case "PenColor": {
                        // The text is parsed as an unsigned 16-bit value and then cast to short.
                        // In the default unchecked context, 65535 becomes -1.
                        this.PenColor = (short)StringConvert.ToUInt16(value);
                    }
                    return true;
                case "PenWidth": {
                        this.PenWidth = (short)StringConvert.ToUInt16(value);
                    }
                    return true;
                case "PenPattern": {
                        this.PenPattern = (short)StringConvert.ToUInt16(value);
                    }
                    return true;
                case "CGColor": {
                        // The new colour is assigned through the CGColor property, so the change
                        // check and Backup there apply.
                        this.CGColor = (UInt32)StringConvert.ToUInt32(value);
                    }
                    return true;
                case "Length": {
                        // Goes through the Length setter, which extends the shape only when the
                        // value differs.
                        this.Length = StringConvert.ToDouble(value);
                    }
                    return true;
                case "BasePoint": {
                        // Moves the whole line so that its midpoint lands on the parsed point.
                        // CenterPoint below does the same.
                        Math.Point p = Math.Point.Parse(value);
                        this.BasePoint = p;
                    }
                    return true;
                case "CenterPoint": {
                        Math.Point p = Math.Point.Parse(value);
                        this.BasePoint = p;
                    }
                    return true;
                case "StartPoint": {
                        Math.Point p = Math.Point.Parse(value);
                        this.StartPoint = p;
                    }
                    return true;
                case "EndPoint": {
                        Math.Point p = Math.Point.Parse(value);
                        this.EndPoint = p;
                    }
                    return true;
                #endregion
                default:
                    break;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Reports an error only when start and end coincide exactly (distance &lt;= 0). A line of
        /// tiny nonzero length passes this check.
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
        {
            bool val = true;

            Math.Point point1 = EndPoint;
            Math.Point point2 = StartPoint;
            double length = point2.Distance(point1);
            if (length <= 0.0) {
                val = false;
                if (errs != null) {
                    errs.Add("始点と終点に同じ座標は指定できません");
                }
            }
            GC.KeepAlive(this);
            return val;
        }

        /// <summary>
        /// Adds this class's linkable parameters to the base list. Its geometry is exposed as
        /// CenterPoint, not as separate ends.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            StringCollection stringCollection = base.GetParameterNamesOfParameterLink();
            stringCollection.Add("Common.PaperModel");
            stringCollection.Add("Design.PenColor");
            stringCollection.Add("Design.PenWidth");
            stringCollection.Add("Design.PenPattern");
            stringCollection.Add("Design.CGColor");
            stringCollection.Add("Shape.Length");
            stringCollection.Add("Geometry.CenterPoint");
            GC.KeepAlive(this);
            return stringCollection;
        }

        /// <summary>
        /// Property IDs shown for the entity. Each one is given a state in GetPropertyState below.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection stringCollection = base.GetPropertyIDs(arg);
            stringCollection.Add("Common.PaperModel");
            stringCollection.Add("Design.PenColor");
            stringCollection.Add("Design.PenWidth");
            stringCollection.Add("Design.PenPattern");
            stringCollection.Add("Design.CGColor");
            stringCollection.Add("Shape.Length");
            stringCollection.Add("Geometry.BasePoint");
            stringCollection.Add("Geometry.StartPoint");
            stringCollection.Add("Geometry.EndPoint");
            stringCollection.Add("Geometry.Vector");
            GC.KeepAlive(this);
            return stringCollection;
        }

        /// <summary>
        /// A state set by the base is kept. This class decides only IDs the base reports as None.
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            DbEntity.PropertyState status = base.GetPropertyState(propertyID);
            if (status == DbEntity.PropertyState.None) {
                switch (propertyID) {
                    case "Common.PaperModel":
                        status = PropertyState.Normal;
                        break;
                    case "Design.PenColor":
                        status = PropertyState.Normal;
                        break;
                    case "Design.PenWidth":
                        status = PropertyState.Normal;
                        break;
                    case "Design.PenPattern":
                        status = PropertyState.Normal;
                        break;
                    case "Design.CGColor":
                        status = PropertyState.Normal;
                        break;
                    case "Shape.Length":
                        status = PropertyState.Normal;
                        break;
                    case "Geometry.BasePoint":
                        status = PropertyState.Normal;
                        break;
                    case "Geometry.StartPoint":
                        status = PropertyState.Normal;
                        break;
                    case "Geometry.EndPoint":
                        status = PropertyState.Normal;
                        break;
                    // Vector is derived from the end points, and SetParameter has no case for it,
                    // so it is shown read-only.
                    case "Geometry.Vector":
                        status = PropertyState.ReadOnly;
                        break;
                    default:
                        break;
                }
            }
            GC.KeepAlive(this);
            return status;
        }

        public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            RectangleF rect = primitive.GetDrawRange(drawingSurface);
            GC.KeepAlive(this);
            return rect;
        }

        /// <summary>
        /// In check mode a clone is recoloured, so the stored pen colour never changes just because
        /// of the display.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            //仮想座標系⇒図面表示文脈
            DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null) {
                return null;
            }
            if (CheckMode) {
                Primitive primitive2 = primitive.Clone();
                Color penColor = GetDisplayCheckColor();
                primitive2.SetPenColor(penColor);
                primitive2.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            } else {
                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }
            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// Snap points are registered under the same names GetParameter answers, so a snapped name
        /// can be read back as a parameter.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();
            Math.Point p = MiddlePoint;
            searchPoints.AddPoint("MiddlePoint", p, drawingSurface);
            Math.Point point1 = StartPoint;
            searchPoints.AddPoint("StartPoint", point1, drawingSurface);
            Math.Point point2 = EndPoint;
            searchPoints.AddPoint("EndPoint", point2, drawingSurface);
            Math.Point point3 = point2;
            Math.Point point4 = point1;
            // The snap line runs from StartPoint to EndPoint; point3 and point4 are plain copies
            // of those ends.
            ValleLia.Math.Line line = new ValleLia.Math.Line(point4, point3);
            searchPoints.AddOnLine("OnLine", line, drawingSurface);
            GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// End trackers carry outward directions: -Vector at the start and +Vector at the end. The
        /// rotate tracker sits at the midpoint with the angle of the perpendicular, and the move
        /// tracker sits at the midpoint.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();
            Tracker tracker;
            Math.Point point = Vector * -1.0;
            Math.Point p = StartPoint;
            Math.Point basePoint = StartPoint;
            tracker = CreateModifyNearPointTracker(drawingSurface, "StartPoint", basePoint, p, point);
            trackers.Add(tracker);
            Math.Point v = Vector;
            Math.Point point2 = EndPoint;
            Math.Point point3 = EndPoint;
            tracker = CreateModifyNearPointTracker(drawingSurface, "EndPoint", point3, point2, v);
            trackers.Add(tracker);
            Math.Point vector = primitive.Shape.Vector;
            Math.Point point4 = vector.Vertical();
            Math.Point point5 = BasePoint;
            tracker = CreateRotateTracker(drawingSurface, point5, point4.AngleXY());
            trackers.Add(tracker);
            Math.Point point6 = BasePoint;
            tracker = CreateMoveTracker(drawingSurface, point6);
            trackers.Add(tracker);
            GC.KeepAlive(this);
            return trackers;
        }

        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            //仮想座標系⇒隠線表示文脈
            HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, 0f);
            if (hiddenEntity == null) {
                return null;
            }
            primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            GC.KeepAlive(this);
            return hiddenEntity;
        }

        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // Lines are skipped entirely when the shading settings disable them. Settings must be
            // a ShadingCreateSettings, or the cast throws InvalidCastException.
            if (((ShadingCreateSettings)shadingDocument.Settings).CreateLine == false) {
                return null;
            }
            //仮想座標系⇒シェーディング表示文脈
            ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null) {
                return null;
            }
            // Check mode recolours a clone's CG colour here, not its pen colour as in
            // CreateDrawEntity.
            if (CheckMode) {
                Primitive primitive2 = primitive.Clone();
                Color color = GetDisplayCheckColor();
                primitive2.SetCGColor(color);
                primitive2.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            } else {
                primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }
            GC.KeepAlive(this);
            return shadingEntity;
        }

        public override Box GetBoundingBox()
        {
            var val = primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return val;
        }

        /// <summary>
        /// ビューポートのクリップボックスの領域内か
        /// </summary>
        /// <param name="clipBox"></param>
        /// <returns></returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            var val = clipBox.Intersects(primitive.Shape);
            GC.KeepAlive(this);
            return val;
        }

        /// <summary>
        /// Two lines overlap when both are Line entities in the same viewport and their ends match
        /// in either order, within IsNear's default tolerance. For example, (0,0)-(5,0) matches
        /// (5,0)-(0,0).
        /// </summary>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            Line entity = dbEntity as Line;
            if (entity == null) {
                return false;
            }
            if (ViewportName != entity.ViewportName) {
                GC.KeepAlive(this);
                return false;
            }

            Math.Point p11 = this.StartPoint;
            Math.Point p12 = this.EndPoint;
            // External entities are compared after adding their ExternalBasePoint, so both lines
            // are measured in the same frame.
            if (this.IsExternal)
            {
                p11 += this.ExternalBasePoint;
                p12 += this.ExternalBasePoint;
            }
            Math.Point p21 = entity.StartPoint;
            Math.Point p22 = entity.EndPoint;
            if (entity.IsExternal)
            {
                p21 += entity.ExternalBasePoint;
                p22 += entity.ExternalBasePoint;
            }

            if ((p11.IsNear(p21) == true && p12.IsNear(p22) == true)
                || (p11.IsNear(p22) == true && p12.IsNear(p21) == true))
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        #region IMove

        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Move(MoveArg arg)
        {
            Backup();
            primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }

        #endregion

        #region IRotate

        /// <summary>
        /// 回転
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Rotate(RotateArg arg)
        {
            // Rotates about arg.BasePoint by moving it to the origin, rotating, and moving back.
            // Scale and Reverse below use the same three steps.
            Backup();
            Math.Point v1 = -arg.BasePoint;
            primitive.Move(v1);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        #endregion

        #region IScale

        /// <summary>
        /// 放縮
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            Math.Point v1 = -arg.BasePoint;
            primitive.Move(v1);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        #endregion

        #region IReverse

        /// <summary>
        /// 反転
        /// </summary>
        /// <param name="arg"></param>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            Math.Point v1 = -arg.BasePoint;
            primitive.Move(v1);
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        #endregion

        #region IMeasure

        /// <summary>
        /// Handles only a base and move point pair made of StartPoint and EndPoint. The moving end
        /// is shifted so that the length becomes Length × AfterRate while the base end stays fixed.
        /// For example, length 10 with AfterRate 1.5 moves the end 5 further out.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            if (arg.BasePointName == arg.MovePointName) {
                GC.KeepAlive(this);
                //移動なし
                return false;
            }
            // Runs before the pair check, so an unsupported pair still records a backup even
            // though it returns false.
            Backup();
            // Captured before any end moves, so the 0.01 nudge below uses the original direction.
            Math.Point v = Vector;
            if ((arg.BasePointName == "StartPoint" && arg.MovePointName == "EndPoint")
                || (arg.BasePointName == "EndPoint" && arg.MovePointName == "StartPoint")) {
                if (arg.MovePointName == "StartPoint") {
                    Math.Point v1 = -Vector;
                    Math.Point a = v1 * (Length * (arg.AfterRate - 1.0));
                    Math.Point sp = StartPoint + a;
                    StartPoint = sp;
                } else {
                    Math.Point v1 = Vector;
                    Math.Point a = v1 * (Length * (arg.AfterRate - 1.0));
                    Math.Point ep = EndPoint + a;
                    EndPoint = ep;
                }
                // A result of 0.01 or less is pushed back out along the original direction. For
                // example, AfterRate 0 puts the end on the start, giving length 0, and the end is
                // then moved 0.01 along v.
                if (0.01 >= Length) {
                    Math.Point a = v * 0.01;
                    Math.Point ep = EndPoint + a;
                    EndPoint = ep;
                }
                GC.KeepAlive(this);
                //移動処理を行う
                return true;
            }
            return false;
        }

        #endregion

        #region ICreatePrimitiveList

        public virtual PrimitiveList CreatePrimitiveList()
        {
            //仮想座標系
            PrimitiveList primitiveList = new PrimitiveList();
            // Returns a clone, so changes made by the caller do not reach this entity's primitive.
            primitiveList.Add(primitive.Clone());
            GC.KeepAlive(this);
            return primitiveList;
        }

        #endregion
        #region IModifyNearPoint

        /// <summary>
        /// 近くの一端を変更する
        /// </summary>
        /// <param name="arg"></param>
        public virtual void ModifyNearPoint(ModifyNearPointArg arg)
        {
            // Backup runs even when the angle comes out near 90 and nothing is changed.
            Backup();
            Math.Point point1 = EndPoint;
            // Unit direction from the end toward the start. An OldVector within 90 degrees of it
            // selects the start point, a wider angle selects the end, and an angle near 90 changes
            // nothing.
            Math.Point point2 = StartPoint - point1;
            Math.Point point3 = point2.UnitVector();
            double angle = Math.Point.Angle(arg.OldVector, point3);
            angle = System.Math.Abs(Angle.Revise(angle));
            // In on-line mode the chosen end moves along the line: the start by -Vector·Value and
            // the end by +Vector·Value. Otherwise arg.Vector is added to the chosen end freely.
            if (arg.ModifyOnLineMode) {
                if (!Calc.IsNearValue(angle, 90.0)) {
                    if (angle < 90.0) {
                        Math.Point v = Vector * -1.0 * arg.Value;
                        Math.Point sp = StartPoint + v;
                        StartPoint = sp;
                    } else {
                        Math.Point v = Vector * arg.Value;
                        Math.Point ep = EndPoint + v;
                        EndPoint = ep;
                    }
                }
            } else {
                if (!Calc.IsNearValue(angle, 90.0)) {
                    if (angle < 90.0) {
                        Math.Point v = StartPoint + arg.Vector;
                        StartPoint = v;
                    } else {
                        Math.Point v = EndPoint + arg.Vector;
                        EndPoint = v;
                    }
                }
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region IStretch

        public virtual void Stretch(StretchArg arg)
        {
            //直線
            ValleLia.Math.Line outLine = primitive.Shape;
            // Only when StretchShape reports a change is a backup taken and the result written
            // back to the primitive.
            if (arg.SelectRange.StretchShape(ref outLine, arg.MoveVector)) {
                Backup();
                primitive.Shape = outLine;
                // A stretched line shorter than the 0.01 tolerance deletes itself.
                if (IsZeroLength(0.01)) {
                    //デリートリストへ
                    Delete();
                }
            }
        }

        #endregion

        #region IPrimitiveHL_Flags

        public virtual ushort PrimitiveHL_Flags
        {
            get { 
                ushort val = primitive.HL_Flags;
                GC.KeepAlive(this);
                return val; 
            }
            set
            {
                // Reads the current flags through the getter and records Backup only on a real
                // change.
                if (PrimitiveHL_Flags != value) {
                    Backup();
                    primitive.HL_Flags = value;
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region IShadingAlphaType

        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get {
                var val = primitive.ShadingAlphaType;
                GC.KeepAlive(this);
                return val; 
            }
            set
            {
                // As with the pen attributes, an unchanged alpha type leaves no undo step.
                if (primitive.ShadingAlphaType != value) {
                    Backup();
                    primitive.ShadingAlphaType = value;
                }
                GC.KeepAlive(this);
            }
        }

        #endregion

    }
}
