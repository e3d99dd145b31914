/*
 * Represents a single marked point whose position, mark shape and pen settings all live in one
 * Point primitive, plus an order number that picks the mark shape. Each property setter returns
 * early on an unchanged value and otherwise calls Backup before writing. Move, Rotate, Scale and
 * Reverse call Backup unconditionally and transform the primitive about the argument's base point.
 * Named parameters go to the base class first and fall back to this class's names only when the
 * base declines. Write stores base data, the primitive and OrderIndex in that order, and Read
 * consumes them in the same order.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Apart from orderIndex, every value this entity exposes is read from or written to the one
    /// Point primitive held in the primitive field.
    /// </summary>
    [Serializable]
    public class PartsSearchPoint : CommonEntity
         ,IMove  //移動
         ,IScale  //倍率変更
         ,IReverse //鏡面反転
         ,IRotate //回転
         ,ICreatePrimitiveList
    {

        public PartsSearchPoint()
        {
            // A new entity starts with a Circle mark while orderIndex is 0. The OrderIndex setter
            // returns early when the value is unchanged, so assigning 0 later leaves the Circle in
            // place instead of switching to Square.
            ValleLia.Primitives.Point t_point = new ValleLia.Primitives.Point();
            this.primitive = t_point;
            t_point.Type = PointMark.Type.Circle;
        }

        //基準点
        public override Math.Point BasePoint
        {
            get
            {
                return this.primitive.Location;
            }
            set
            {
                // Setting an equal point returns before Backup, so an unchanged assignment from
                // SetParameter records nothing.
                if (this.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                base.Backup();
                this.primitive.Location = value;
            }
        }

        /// <summary>
        /// Reads and writes the same primitive.Location as BasePoint, so the two properties always
        /// agree.
        /// </summary>
        public Math.Point Location
        {
            get
            {
                return this.primitive.Location;
            }
            set
            {
                if (this.primitive.Location == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                base.Backup();
                this.primitive.Location = value;
            }
        }

        /// <summary>
        /// Type can be set apart from OrderIndex, and whichever of the two is assigned last decides
        /// the mark, because the OrderIndex setter overwrites primitive.Type.
        /// </summary>
        public PointMark.Type Type
        {
            get
            {
                return this.primitive.Type;
            }
            set
            {
                if (this.primitive.Type == value)
                    return;
                this.Backup();
                this.primitive.Type = value;
            }
        }

        public int OrderIndex
        {
            get
            {
                return this.orderIndex;
            }
            set
            {
                if (this.OrderIndex == value)
                    return;
                this.Backup();
                this.orderIndex = value;
                // Maps the order to a mark: 1 gives X, and any other positive value such as 2 or 7
                // gives Circle. 0 and negatives such as -3 give Square. The type is written
                // straight to the primitive, not through the Type setter, so only the one Backup
                // above runs.
                if (1 == value)
                    this.primitive.Type = PointMark.Type.X;
                else if (0 < value)
                    this.primitive.Type = PointMark.Type.Circle;
                else
                    this.primitive.Type = PointMark.Type.Square;
            }
        }


        /// <summary>
        /// Pen values are kept on the primitive rather than in inherited storage, so drawing the
        /// primitive uses them directly.
        /// </summary>
        public override short PenColor
        {
            get
            {
                return this.primitive.PenColor;
            }
            set
            {
                if (this.primitive.PenColor == value)
                    return;
                this.Backup();
                this.primitive.PenColor = value;
            }
        }

        public override short PenWidth
        {
            get
            {
                return this.primitive.PenWidth;
            }
            set
            {
                if (this.primitive.PenWidth == value)
                    return;
                this.Backup();
                this.primitive.PenWidth = value;
            }
        }

        public override short PenPattern
        {
            get
            {
                return this.primitive.PenPattern;
            }
            set
            {
                if (this.primitive.PenPattern == value)
                    return;
                this.Backup();
                this.primitive.PenPattern = value;
            }
        }

        /// <summary>
        /// Gives the same single CenterPoint snap point as CreateSearchPoints, but for a Viewport
        /// instead of a drawing surface.
        /// </summary>
        protected SearchPoints GetSearchPoints(Viewport viewport)
        {
            SearchPoints t_result = new SearchPoints();
            Math.Point t_point = this.BasePoint;
            t_result.AddPoint("CenterPoint", t_point, viewport);
            GC.KeepAlive(this);
            return t_result;

        }


        public override string EntityType
        {
            get { return "General.PartsSearchPoint.PartsSearchPoint"; }
        }

        public override string ToolTipMessage
        {
            // The text stays empty unless Application.Debug is set, in which case it shows the
            // base point.
            get
            {
                string t_result = "";
                if (Application.Debug == true)
                {
                    Math.Point basePoint = this.BasePoint;
                    t_result = string.Format("基準点( {0} )", basePoint.ToString());
                }
                GC.KeepAlive(this);
                return t_result;
            }
        }

        public override DbEntity Clone()
        {
            // A default construction followed by Copy, so anything Copy leaves out keeps the
            // constructor's defaults.
            PartsSearchPoint result = new PartsSearchPoint();
            result.Copy(this);
            return result;
        }

        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // If the source is another entity type, only the base part is copied, and this
            // entity's primitive and orderIndex stay as they were.
            PartsSearchPoint t_source = sourceEntity as PartsSearchPoint;
            if (t_source != null)
            {
                // The field is assigned directly, bypassing the OrderIndex setter, so no Backup
                // runs and the mark type comes from the copied primitive instead of being derived
                // from the index.
                this.orderIndex = t_source.OrderIndex;
                this.primitive.Copy(t_source.primitive);
            }
            GC.KeepAlive(this);
        }

        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            this.primitive.Read(reader, "");

            // orderIndex is read straight into the field, so the mark type stays as the primitive
            // stored it rather than being recomputed from the index.
            reader.ReadInt32("OrderIndex", ref this.orderIndex);
            GC.KeepAlive(this);
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            this.primitive.Write(writer, "");

            writer.WriteInt32("OrderIndex", this.orderIndex);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
                return true;
            // Matching is done on the name reduced by GetParameterName, as in SetParameter.
            string t_parameterName = StringConvert.GetParameterName(name);
            // BasePoint, BasePointNoRound and CenterPoint all report the same point text, and
            // PointType is returned as the enum member name.
            if (t_parameterName == "PenColor")
                value = this.PenColor.ToString();
            else if (t_parameterName == "PenWidth")
                value =  this.PenWidth.ToString();
            else if (t_parameterName == "PenPattern")
                value = this.PenPattern.ToString();
            else if (t_parameterName == "PointType")
                value = ((PointMark.Type)(int)this.Type).ToString();
            else if (t_parameterName == "OrderIndex")
                value = this.OrderIndex.ToString();
            else if (t_parameterName == "BasePoint"
                || t_parameterName == "BasePointNoRound")
            {
                Math.Point basePoint = this.BasePoint;
                value = basePoint.ToString();
            }
            else if (t_parameterName == "CenterPoint")
            {
                Math.Point centerPoint = this.BasePoint;
                value = centerPoint.ToString();
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
                return true;
            name = StringConvert.GetParameterName(name);
            // Pen text is parsed as unsigned 16-bit and cast to short, so values above 32767 wrap:
            // 65535 becomes -1. OrderIndex goes through its setter, so the text "1" also switches
            // the mark to X.
            if (name == "PenColor")
                this.PenColor = (short)StringConvert.ToUInt16(value);
            else if (name == "PenWidth")
                this.PenWidth = (short)StringConvert.ToUInt16(value);
            else if (name == "PenPattern")
                this.PenPattern = (short)StringConvert.ToUInt16(value);
            else if (name == "PointType")
                this.Type = StringConvert.ToEnum<PointMark.Type>(value);
            else if (name == "OrderIndex")
                this.OrderIndex = StringConvert.ToInt32(value);
            else if (name == "BasePoint"
                || name == "BasePointNoRound")
            {
                // All three point names move the entity through the BasePoint setter, which skips
                // Backup when the parsed point equals the current one.
                Math.Point basePoint = Math.Point.Parse(value);
                this.BasePoint = basePoint;
            }
            else if (name == "CenterPoint")
            {
                Math.Point centerPoint = Math.Point.Parse(value);
                this.BasePoint = centerPoint;
            }
            else
            {
                // False means neither the base class nor this class recognized the name.
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        public override System.Collections.Specialized.StringCollection GetParameterNamesOfParameterLink()
        {
            // Only Geometry.CenterPoint is offered for parameter links, although GetParameter and
            // SetParameter also accept BasePoint and BasePointNoRound.
            System.Collections.Specialized.StringCollection result = base.GetParameterNamesOfParameterLink();
            result.Add("Design.PenColor");
            result.Add("Design.PenWidth");
            result.Add("Design.PenPattern");
            result.Add("Shape.PointType");
            result.Add("Shape.OrderIndex");
            result.Add("Geometry.CenterPoint");
            GC.KeepAlive(this);
            return result;
        }

        public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            System.Collections.Specialized.StringCollection result = base.GetPropertyIDs(arg);
            result.Add("Design.PenColor");
            result.Add("Design.PenWidth");
            result.Add("Design.PenPattern");
            result.Add("Shape.PointType");
            result.Add("Shape.OrderIndex");

            // && binds tighter than ||, so BasePointNoRound is listed when PartsOption is on by
            // itself, or when OfficeLicense is on and the named debug flag is set.
            // Geometry.BasePoint is listed in every case.
            if (Application.Info.OfficeLicense && Application.get_Debug("[部材]タブの表示") || Application.Info.PartsOption)
            {
                result.Add("Geometry.BasePointNoRound");
            }
            result.Add("Geometry.BasePoint");
            GC.KeepAlive(this);
            return result;
        }

        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // Only a ReadOnly state from the base is changed, and only for this entity's own
            // property IDs, which become Normal. Every other state is returned exactly as the base
            // gave it, including states for these IDs.
            DbEntity.PropertyState result = base.GetPropertyState(propertyID);
            if (result == DbEntity.PropertyState.ReadOnly)
            {
                if (propertyID == "Design.PenColor")
                    result = DbEntity.PropertyState.Normal;
                else if (propertyID == "Design.PenWidth")
                    result = DbEntity.PropertyState.Normal;
                else if (propertyID == "Design.PenPattern")
                    result = DbEntity.PropertyState.Normal;
                else if (propertyID == "Shape.PointType")
                    result = DbEntity.PropertyState.Normal;
                else if (propertyID == "Shape.OrderIndex")
                    result = DbEntity.PropertyState.Normal;
                else if (propertyID == "Geometry.BasePoint")
                    result = DbEntity.PropertyState.Normal;
                else
                    result = (propertyID == "Geometry.BasePointNoRound") ? DbEntity.PropertyState.Normal : result;
            }
            GC.KeepAlive(this);
            return result;
        }

        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity result = base.CreateBasicDrawEntity(drawingSurface);
            // A null from CreateBasicDrawEntity is passed on without adding the primitive.
            if (result == null)
            {
                return null;
            }
            // In check mode the check color is set on the Clone() result, not on the stored
            // primitive field, so drawing leaves the entity's own PenColor unchanged.
            if (this.CheckMode)
            {
                Primitive t_clone = this.primitive.Clone();
                System.Drawing.Color t_displayCheckColor = this.GetDisplayCheckColor();
                t_clone.SetPenColor(t_displayCheckColor);
                t_clone.AddDrawItemsToDrawEntity(result, drawingSurface);
            }
            else
            {
                this.primitive.AddDrawItemsToDrawEntity(result, drawingSurface);
            }
            GC.KeepAlive(this);
            return result;
        }

        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // One snap point named CenterPoint sits at the base point; the primitive adds no
            // further points here.
            SearchPoints t_result = new SearchPoints();
            Math.Point t_point = this.BasePoint;
            t_result.AddPoint("CenterPoint", t_point, drawingSurface);
            GC.KeepAlive(this);
            return t_result;

        }

        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Only a move tracker at the location is offered, with no rotate tracker.
            Trackers t_result = new Trackers();
            Tracker t_tracker = this.CreateMoveTracker(drawingSurface, this.primitive.Location);
            t_result.Add(t_tracker);
            GC.KeepAlive(this);
            return t_result;
        }

        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // No hidden-line entity is produced; callers always get null.
            return null;
        }

        //外接線を抽出
        public override ValleLia.Math.Box GetBoundingBox()
        {
            ValleLia.Math.Box result = this.primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Only the location point is tested, so the mark counts as visible exactly when its
            // center lies in the clip box, even if part of the drawn mark would overlap it.
            bool t_result = clipBox.Intersects(this.primitive.Location);
            GC.KeepAlive(this);
            return t_result;
        }


        //移動
        public virtual void Move(MoveArg arg)
        {
            // Backup runs on every call, even for a zero move vector, unlike the property setters.
            this.Backup();
            this.primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }

        //回転
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();
            // Rotates about arg.BasePoint by moving it to the origin, rotating, and moving back.
            // With BasePoint (10,0,0), location (11,0,0) and a matrix mapping (1,0,0) to (0,1,0),
            // the point goes to (1,0,0), then (0,1,0), then (10,1,0).
            Math.Point t_move = -arg.BasePoint;
            this.primitive.Move(t_move);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        //拡大、縮小(IScale)
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            // Uses the same origin shift as Rotate. With BasePoint (10,0,0), location (12,0,0) and
            // a scale of 3 along X, the point goes to (2,0,0), then (6,0,0), then (16,0,0), and
            // the base point itself stays fixed.
            Math.Point t_move = -arg.BasePoint;
            this.primitive.Move(t_move);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        //鏡面反転(IReverse)
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();
            // Mirrors through planes passing through arg.BasePoint, using the same move-to-origin
            // and move-back steps.
            Math.Point t_move = -arg.BasePoint;
            this.primitive.Move(t_move);
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        //プリミティブリストを作成
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList t_primitiveList = new PrimitiveList();
            // The list holds the Clone() result rather than the primitive field itself.
            t_primitiveList.Add(primitive.Clone());
            GC.KeepAlive(this);
            return t_primitiveList;
        }

        /// <summary>
        /// Created in the constructor and only modified afterwards, never reassigned, so members
        /// use it without a null check.
        /// </summary>
        private ValleLia.Primitives.Point primitive;
        /// <summary>
        /// The display order that selects the mark type; it defaults to 0.
        /// </summary>
        private int orderIndex;
    }
}
