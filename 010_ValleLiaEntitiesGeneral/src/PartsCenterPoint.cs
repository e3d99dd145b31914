/*
 * Keeps one point primitive and presents it as a part's center point in the drawing database.
 * Every property setter returns early when the value is unchanged; otherwise it calls Backup
 * before writing to the primitive, and Move, Rotate, Scale and Reverse call Backup first as well.
 * Parameter access through GetParameter and SetParameter normalizes names with
 * StringConvert.GetParameterName and maps them onto the same primitive fields that Read, Write and
 * Copy carry. Drawing adds the point mark plus an XYZ axis at its location, both recolored when
 * check mode is on.
 */
using System;
using System.Collections.Specialized;
using System.Linq;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Primitives;

using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// BasePoint and Location read and write the same primitive location, so position, bounding
    /// box, tracker, search point and clip test all come from that one value.
    /// </summary>
    [Serializable]
    public class PartsCenterPoint : CommonEntity, IMove, IScale, IReverse, IRotate, ICreatePrimitiveList 
    {
        /// <summary>
        /// Holds all state the setters edit and is the only field that is serialized; the three
        /// axis fields are NonSerialized and are assigned only in CreateArrow.
        /// </summary>
        private Primitives.Point primitive;
        [NonSerialized] private Primitives.LineArrowed axisX;
        [NonSerialized] private Primitives.LineArrowed axisY;
        [NonSerialized] private Primitives.LineArrowed axisZ;

        //============================================================================================
        public PartsCenterPoint()
        {
            // The constructor always creates the primitive, so Copy, Read and the property getters
            // can use it without a null check; SmallCircle is only the default mark and Read or
            // Copy may replace it.
            this.primitive = new Primitives.Point();
            this.primitive.Type = PointMark.Type.SmallCircle;
        }

        //============================================================================================
        //パブリックプロパティ
        public override Math.Point BasePoint
        {
            get { return primitive.Location; }
            set
            {
                // An assignment of the current value returns here, so it records no backup and
                // changes nothing.
                if (this.BasePoint == value)
                    return;

                this.Backup();
                primitive.Location = value;
            }
        }

        /// <summary>
        /// Same storage as BasePoint, but not an override; it compares against the primitive's
        /// location directly before backing up.
        /// </summary>
        public Math.Point Location
        {
            get { return primitive.Location; }
            set
            {
                if (primitive.Location == value)
                    return;

                this.Backup();
                primitive.Location = value;
            }
        }

        public PointMark.Type Type
        {
            get { return primitive.Type; }
            set
            {
                if (primitive.Type == value)
                    return;

                this.Backup();
                primitive.Type = value;
            }
        }

        /// <summary>
        /// The pen properties are overridden to forward to the primitive, so the drawn mark and the
        /// parameter values always agree; each uses the same early-return and Backup pattern.
        /// </summary>
        public override short PenColor
        {
            get { return primitive.PenColor; }
            set
            {
                if (primitive.PenColor == value)
                    return;

                this.Backup();
                primitive.PenColor = value;
            }
        }

        public override short PenWidth
        {
            get { return primitive.PenWidth; }
            set
            {
                if (primitive.PenWidth == value)
                    return;

                this.Backup();
                primitive.PenWidth = value;
            }
        }

        public override short PenPattern
        {
            get { return primitive.PenPattern; }
            set
            {
                if (primitive.PenPattern == value)
                    return;

                this.Backup();
                primitive.PenPattern = value;
            }
        }

        //============================================================================================
        //メソッド
        protected new SearchPoints GetSearchPoints(Viewport viewport)
        {
            // Declared with new, so it hides rather than overrides the base method and is reached
            // only through a reference of this type; it tags the point as CenterPoint, whereas
            // CreateSearchPoints uses PartsCenterPoint.
            SearchPoints searchPoints = new SearchPoints();

            Math.Point p = this.BasePoint;

            searchPoints.AddPoint(SearchPointType.CenterPoint.ToString(), p, viewport);

            return searchPoints;
        }

        protected void CreateArrow()
        {
            // Builds three arrowed lines with pen width 1, pattern 1 and an arrow mark of length
            // 1.0 and width 0.5; only their pen colors differ.
            axisX = new Primitives.LineArrowed();
            axisY = new Primitives.LineArrowed();
            axisZ = new Primitives.LineArrowed();

            axisX.PenColor = (short)6;
            axisY.PenColor = (short)4;
            axisZ.PenColor = (short)5;

            axisX.PenWidth = 1;
            axisY.PenWidth = 1;
            axisZ.PenWidth = 1;

            axisX.PenPattern = (short)1;
            axisY.PenPattern = (short)1;
            axisZ.PenPattern = (short)1;

            EdgeMark.Size markSize = new EdgeMark.Size();
            markSize.Length = 1.0f;
            markSize.Width = 0.5f;

            axisX.MarkSize = markSize;
            axisY.MarkSize = markSize;
            axisZ.MarkSize = markSize;

            axisX.MarkTypeE = EdgeMark.Type.Arrow;
            axisY.MarkTypeE = EdgeMark.Type.Arrow;
            axisZ.MarkTypeE = EdgeMark.Type.Arrow;
        }

        //============================================================================================
        //オーバーライドメソッド
        public override string EntityType
        {
            // Fixed type string returned for every instance of this entity.
            get { return "General.PartsCenterPoint.PartsCenterPoint"; }
        }

        public override string ToolTipMessage
        {
            get
            {
                string msg = "";

                // The tooltip is empty unless Application.Debug is set, in which case it shows the
                // base point text.
                if (Application.Debug == true)
                {
                    Math.Point basePoint = this.BasePoint;

                    msg = string.Format("基準点( {0} )", basePoint.ToString());
                }

                return msg;
            }
        }

        public override DbEntity Clone()
        {
            // The fresh instance's constructor creates its own primitive, and Copy then overwrites
            // its values from this one, so the clone does not start out sharing the source's
            // primitive object.
            PartsCenterPoint entity = new PartsCenterPoint();
            entity.Copy(this);

            return entity;
        }

        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            // When the source is some other entity type, only the base state is copied and this
            // primitive keeps its current values.
            PartsCenterPoint sourcePrimitive = sourceEntity as PartsCenterPoint;

            if (sourcePrimitive != null)
            {
                primitive.Copy(sourcePrimitive.primitive);
            }
        }

        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            // Read must mirror Write: base data first, then the primitive with the same second
            // argument, or stored values would be read back into the wrong fields.
            this.primitive.Read(reader, "");
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            primitive.Write(writer, "");
        }

        public override bool GetParameter(string name, ref string value)
        {
            // Names the base class handles win over the branches below.
            if (base.GetParameter(name, ref value) == true)
                return true;

            string alName = StringConvert.GetParameterName(name);

            if (alName == "PenColor")
            {
                value = this.PenColor.ToString();
                return true;
            }
            if (alName == "PenWidth")
            {
                value = this.PenWidth.ToString();
                return true;
            }
            if (alName == "PenPattern")
            {
                value = this.PenPattern.ToString();
                return true;
            }

            if (alName == "PointType")
            {
                // Casting to int and back leaves the value unchanged, so the result is the enum
                // name, for example SmallCircle gives "SmallCircle".
                int pointType = (int)this.Type;

                value = ((PointMark.Type)pointType).ToString();
                return true;
            }

            // Both names return the same unrounded BasePoint text.
            if (alName == "BasePoint" || alName == "BasePointNoRound")
            {
                Math.Point point = this.BasePoint;
              
                value = point.ToString();
                return true;
            }
            // A third name for the same location; SetParameter accepts it the same way.
            if (alName == "CenterPoint")
            {
                Math.Point point = this.BasePoint;

                value = point.ToString();
                return true;
            }

            return false;
        }

        public override bool SetParameter(string name, string value)
        {
            // Base names are tried first here too, so a base-handled name never reaches these
            // branches.
            if (base.SetParameter(name, value) == true)
                return true;

            // As in GetParameter, names are compared after StringConvert.GetParameterName, so a
            // name with a bracketed suffix, such as "BasePoint(0)", is matched by these branches.
            string alName = StringConvert.GetParameterName(name);

            if (alName == "PenColor")
            {
                // The text is parsed as an unsigned 16-bit value and then cast to short, so inputs
                // above 32767 wrap, for example 40000 becomes -25536; PenWidth and PenPattern do
                // the same.
                this.PenColor = (short)StringConvert.ToUInt16(value);
                return true;
            }
            if (alName == "PenWidth")
            {
                this.PenWidth = (short)StringConvert.ToUInt16(value);
                return true;
            }
            if (alName == "PenPattern")
            {
                this.PenPattern = (short)StringConvert.ToUInt16(value);
                return true;
            }

            if (alName == "PointType")
            {
                // The point type is set from its enum name, going through the Type setter so
                // Backup and the unchanged check apply.
                this.Type = StringConvert.ToEnum<PointMark.Type>(value);
                return true;
            }

            if (alName == "BasePoint" || alName == "BasePointNoRound")
            {
                // Assigning through BasePoint rather than the primitive keeps the unchanged check
                // and Backup.
                Math.Point point = Math.Point.Parse(value);

                this.BasePoint = point;
                return true;
            }
            if (alName == "CenterPoint")
            {
                Math.Point point = Math.Point.Parse(value);

                this.BasePoint = point;
                return true;
            }

            return false;
        }

        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Only CenterPoint is offered for linking among the geometry names, although
            // SetParameter also accepts BasePoint and BasePointNoRound.
            StringCollection names = base.GetParameterNamesOfParameterLink();

            names.Add("Design.PenColor");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");

            names.Add("Shape.PointType");
            names.Add("Geometry.CenterPoint");
            return names;
        }

        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection propertyIDList = base.GetPropertyIDs(arg);

            //プロパティIDを分類コード付での定義してください。
            propertyIDList.Add("Design.PenColor");
            propertyIDList.Add("Design.PenWidth");
            propertyIDList.Add("Design.PenPattern");

            propertyIDList.Add("Shape.PointType");

            // BasePointNoRound is listed only with an office license plus the named debug flag, or
            // with the parts option; Geometry.BasePoint is always appended after it.
            if ((Application.Info.OfficeLicense == true && Application.get_Debug("[部材]タブの表示") == true) ||
                Application.Info.PartsOption == true)
            {
                propertyIDList.Add("Geometry.BasePointNoRound");
            }
            // プロパティIDを分類コード付での定義してください・ここまで。

            propertyIDList.Add("Geometry.BasePoint");

            return propertyIDList;
        }

        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            DbEntity.PropertyState result = base.GetPropertyState(propertyID);

            // The overrides apply only when the base class reports None, and every property this
            // class lists then becomes ReadOnly; SetParameter is not affected by this state and
            // still changes the values.
            if (result == PropertyState.None)
            {
                //WriteProtect はじめ
                if (propertyID == "Design.PenColor")
                {
                    result = PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    result = PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    result = PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.PointType")
                {
                    result = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    result = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.BasePointNoRound")
                {
                    result = PropertyState.ReadOnly;
                }
                //WriteProtect おわり
            }

            return result;
        }

        public override ValleLia.Drawing.DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // A null basic draw entity means nothing is drawn, and the null is passed on to the
            // caller.
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);

            if (drawEntity == null)
                return null;

            System.Drawing.Color checkColor = new System.Drawing.Color();

            if (this.CheckMode == true)
            {
                checkColor = this.GetDisplayCheckColor();
            }

            if (this.CheckMode == true)
            {
                // In check mode a clone is recolored and drawn, so the stored primitive's pen
                // color is left unchanged.
                Primitive clone = primitive.Clone();
                clone.SetPenColor(checkColor);
                clone.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }
            else
            {
                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }

            {
                // The axis is drawn at the location along the unit X, Y and Z vectors with length
                // 5.0 and no labels; it is recolored only in check mode and is built fresh on each
                // call.
                XYZAxis sizeArrow = new XYZAxis();
                Math.Point loc = this.Location;

                sizeArrow.BasePoint = loc;
                sizeArrow.XVector = ValleLia.Math.Point.XVector; 
                sizeArrow.YVector = ValleLia.Math.Point.YVector;
                sizeArrow.ZVector = ValleLia.Math.Point.ZVector;
                sizeArrow.Length = 5.0f;
                sizeArrow.HideCharacter = true;

                if(this.CheckMode == true)
                    sizeArrow.SetPenColor(checkColor);
                sizeArrow.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }
            return drawEntity;
        }

        //============================================================================================
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();
            
            Math.Point searchPoint=this.BasePoint;

            // The single snap point is the base point, tagged PartsCenterPoint.
            searchPoints.AddPoint(SearchPointType.PartsCenterPoint.ToString(), searchPoint, drawingSurface);

            return searchPoints;
        }

        //============================================================================================
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();

            // One move tracker placed at the primitive's location is the only tracker offered.
            Tracker mover = this.CreateMoveTracker(drawingSurface, this.primitive.Location);
            trackers.Add(mover);

            return trackers;
        }

        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // Returns null, so this entity supplies no hidden-line entity for any gap.
            return null;
        }

        //============================================================================================
        //バウンディングボックスを返す
        public override Box GetBoundingBox()
        {
            // The box comes from the point primitive alone; the axis added in CreateDrawEntity is
            // not included.
            Box bbox = this.primitive.GetBoundingBox();

            return bbox;
        }

        //============================================================================================
        //クリップボックス(ビューポートから求めたBox)と交差しているかどうか
        //
        //1点でも交差していればtrueで返す。
        //============================================================================================
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Only the single location point is tested against the clip box.
            bool hitJudgment = clipBox.Intersects(this.primitive.Location);
            
            return  hitJudgment;
        }
        public virtual void Move(MoveArg arg)
        {
            // Translation is applied straight to the primitive by the move vector.
            this.Backup();
            this.primitive.Move(arg.MoveVector);
        }

        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();

            // Rotation about a base point is done as translate to origin, rotate, translate back;
            // for example, base (1,0,0) and location (3,0,0) become (2,0,0) relative before
            // rotating and are shifted back by (1,0,0) afterwards.
            Math.Point p = -arg.BasePoint;

            this.primitive.Move(p);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
        }

        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();

            // Same translate, transform, translate-back order as Rotate, so scaling is about
            // arg.BasePoint rather than the origin.
            Math.Point p = -arg.BasePoint;
            this.primitive.Move(p);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
        }

        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();

            // Mirroring per axis uses the same order, so each reversed axis flips about the base
            // point's coordinate.
            Math.Point p = -arg.BasePoint;

            this.primitive.Move(p);
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);
        }

        //============================================================================================
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList primitiveList = new PrimitiveList();

            // The list holds a clone of the point, so changes to the list do not reach this
            // entity; the axis is not part of the list.
            primitiveList.Add(this.primitive.Clone());

            return primitiveList;
        }


    }

}
