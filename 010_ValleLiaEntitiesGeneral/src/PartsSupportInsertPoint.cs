/*
 * Represents an insertion point drawn as an XYZ axis, carrying an origin, three direction vectors,
 * an architecture type and an insert name. The origin and vectors are stored in one XYZAxis
 * primitive, while the type and name are plain fields. Setters skip unchanged values and otherwise
 * call Backup first. Move, Rotate, Scale and Reverse call Backup on every call and transform the
 * axis about the argument's base point. Named parameters are tried on the base class first. Write
 * and Read handle base data, the axis, ArchitectureType and InsertName in the same order.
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
    [Serializable]
    public class PartsSupportInsertPoint : CommonEntity
         ,IMove  //移動
         , IRotate //回転
         , IScale  //倍率変更
         , IReverse //鏡面反転
         ,ICreatePrimitiveList
    {
        /// <summary>
        /// Stored, copied and serialized as a plain value, and parsed from text by SetParameter. A
        /// new entity holds Auto because it is the first member, with value 0.
        /// </summary>
        public enum ArchitectureTypes
        {
            Auto,
            Beam,
            Floor,
            Wall
        }

        public PartsSupportInsertPoint()
        {
            // The axis primitive is created once with arm length 10 and is only modified
            // afterwards, never reassigned.
            XYZAxis t_point = new XYZAxis();
            this.primitiveAxis = t_point;
            t_point.Length = ((float)10);
        }

        //基準点
        public override Math.Point BasePoint
        {
            get
            {
                return this.primitiveAxis.BasePoint;
            }
            set
            {
                // Unchanged values return before Backup. The same pattern holds for each axis
                // vector, ArchitectureType and InsertName.
                if (this.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                base.Backup();
                this.primitiveAxis.BasePoint = value;
            }
        }

        /// <summary>
        /// Each vector is written to the axis primitive as given, one at a time and independently
        /// of the other two.
        /// </summary>
        public Math.Point XVector
        {
            get
            {
                return this.primitiveAxis.XVector;
            }
            set
            {
                if (this.XVector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                base.Backup();
                this.primitiveAxis.XVector = value;
            }
        }

        public Math.Point YVector
        {
            get
            {
                return this.primitiveAxis.YVector;
            }
            set
            {
                if (this.YVector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                base.Backup();
                this.primitiveAxis.YVector = value;
            }
        }

        public Math.Point ZVector
        {
            get
            {
                return this.primitiveAxis.ZVector;
            }
            set
            {
                if (this.ZVector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                base.Backup();
                this.primitiveAxis.ZVector = value;
            }
        }

        public ArchitectureTypes ArchitectureType
        {
            get
            {
                return this.architectureType;
            }
            set
            {
                if (this.ArchitectureType == value)
                    return;
                this.Backup();
                this.architectureType = value;
            }
        }

        public string InsertName
        {
            get
            {
                return this.insertName;
            }
            set
            {
                // Strings are compared by value, so setting equal text skips Backup. The initial
                // value is null, not empty.
                if (this.insertName == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                base.Backup();
                this.insertName = value;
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
            get { return "General.PartsSupportInsertPoint.PartsSupportInsertPoint"; }
        }

        public override DbEntity Clone()
        {
            PartsSupportInsertPoint result = new PartsSupportInsertPoint();
            result.Copy(this);
            return result;
        }

        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // A source of another type copies only the base part. Otherwise the axis, type and
            // name are assigned to the fields directly, so no Backup runs.
            PartsSupportInsertPoint t_source = sourceEntity as PartsSupportInsertPoint;
            if (t_source != null)
            {
                this.primitiveAxis.Copy(t_source.primitiveAxis);
                this.architectureType = t_source.architectureType;
                this.insertName = t_source.insertName;
            }
        }

        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            // The axis is read under an empty prefix, then ArchitectureType and InsertName by key,
            // in the same order Write uses.
            this.primitiveAxis.Read(reader, "");
            reader.ReadEnum<ArchitectureTypes>("ArchitectureType", ref this.architectureType);
            reader.ReadString("InsertName", ref this.insertName);
            GC.KeepAlive(this);
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            this.primitiveAxis.Write(writer, "");
            writer.WriteEnum<ArchitectureTypes>("ArchitectureType", this.architectureType);
            writer.WriteString("InsertName", this.insertName);

            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
                return true;
            // Matching is done on the reduced parameter name, as in SetParameter.
            string t_parameterName = StringConvert.GetParameterName(name);
            // PenColor, PenWidth and PenPattern are not overridden in this class, so these names
            // read the inherited pen properties rather than the axis primitive. The name String
            // maps to InsertName and can yield null.
            if (t_parameterName == "PenColor")
                value = this.PenColor.ToString();
            else if (t_parameterName == "PenWidth")
                value = this.PenWidth.ToString();
            else if (t_parameterName == "PenPattern")
                value = this.PenPattern.ToString();
            else if (t_parameterName == "String")
                value = this.InsertName;
            else if (t_parameterName == "InsertArchitectureType")
                value = ((ArchitectureTypes)(int)this.ArchitectureType).ToString();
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
            // Pen text is parsed as unsigned 16-bit and cast to short, so 65535 becomes -1. String
            // stores the value unchanged, and InsertArchitectureType is converted by
            // StringConvert.ToEnum.
            if (name == "PenColor")
                this.PenColor = (short)StringConvert.ToUInt16(value);
            else if (name == "PenWidth")
                this.PenWidth = (short)StringConvert.ToUInt16(value);
            else if (name == "PenPattern")
                this.PenPattern = (short)StringConvert.ToUInt16(value);
            else if (name == "String")
                this.InsertName = value;
            else if (name == "InsertArchitectureType")
                this.ArchitectureType = StringConvert.ToEnum<ArchitectureTypes>(value);
            else if (name == "BasePoint"
                || name == "BasePointNoRound")
            {
                // BasePoint, BasePointNoRound and CenterPoint all set the axis origin through the
                // BasePoint setter, which skips Backup for an equal point.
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
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        public override System.Collections.Specialized.StringCollection GetParameterNamesOfParameterLink()
        {
            // Text.String and Shape.InsertArchitectureType expose InsertName and ArchitectureType
            // for links. Among the point names, only CenterPoint is offered.
            System.Collections.Specialized.StringCollection result = base.GetParameterNamesOfParameterLink();
            result.Add("Design.PenColor");
            result.Add("Design.PenWidth");
            result.Add("Design.PenPattern");
            result.Add("Text.String");
            result.Add("Shape.InsertArchitectureType");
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
            result.Add("Text.String");
            result.Add("Shape.InsertArchitectureType");

            // && binds tighter than ||, so BasePointNoRound is listed when PartsOption is on by
            // itself, or when OfficeLicense and the named debug flag are both set.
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
            DbEntity.PropertyState result = base.GetPropertyState(propertyID);
            // Only a ReadOnly state from the base becomes Normal, and only for this entity's own
            // IDs. Other states pass through unchanged.
            if (result == DbEntity.PropertyState.ReadOnly)
            {
                if (propertyID == "Design.PenColor")
                    result = DbEntity.PropertyState.Normal;
                else if (propertyID == "Design.PenWidth")
                    result = DbEntity.PropertyState.Normal;
                else if (propertyID == "Design.PenPattern")
                    result = DbEntity.PropertyState.Normal;
                else if (propertyID == "Text.String")
                    result = DbEntity.PropertyState.Normal;
                else if (propertyID == "Shape.InsertArchitectureType")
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
            if (result == null)
                return null;
            // In check mode the check color is set on the Clone() result, not on the stored axis
            // field, so drawing leaves the entity's stored values unchanged.
            if (this.CheckMode)
            {
                Primitive t_clone = this.primitiveAxis.Clone();
                System.Drawing.Color t_displayCheckColor = this.GetDisplayCheckColor();
                t_clone.SetPenColor(t_displayCheckColor);
                t_clone.AddDrawItemsToDrawEntity(result, drawingSurface);
            }
            else
            {
                this.primitiveAxis.AddDrawItemsToDrawEntity(result, drawingSurface);
            }
            GC.KeepAlive(this);
            return result;
        }

        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // One snap point named CenterPoint sits at the axis origin; the arms add none.
            SearchPoints t_result = new SearchPoints();
            Math.Point t_point = this.BasePoint;
            t_result.AddPoint("CenterPoint", t_point, drawingSurface);
            GC.KeepAlive(this);
            return t_result;

        }

        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers t_result = new Trackers();
            // Builds two trackers: a move tracker at the axis origin, then a rotate tracker at the
            // same origin whose angle GetRotateTrackerAngle derives from the Z and X vectors.
            Math.Point t_point = this.BasePoint;
            Tracker t_moveTracker = this.CreateMoveTracker(drawingSurface, t_point);
            t_result.Add(t_moveTracker);
            Math.Point t_xVector = this.XVector;
            Math.Point t_zVector = this.ZVector;
            XYZAxis t_primitiveAxis = this.primitiveAxis;
            Tracker t_tracker2 = this.CreateRotateTracker(drawingSurface, t_primitiveAxis.BasePoint, this.GetRotateTrackerAngle(t_zVector, t_xVector, null));
            t_result.Add(t_tracker2);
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
            // The box comes from the whole axis primitive, so it includes the arms.
            ValleLia.Math.Box result = this.primitiveAxis.GetBoundingBox();
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Only the origin is tested against the clip box, not the bounding box that includes
            // the arms.
            bool intersects = clipBox.Intersects(this.BasePoint);
            GC.KeepAlive(this);
            return intersects;
        }


        //移動
        public virtual void Move(MoveArg arg)
        {
            // Backup runs on every call, even for a zero move vector.
            this.Backup();
            this.primitiveAxis.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }

        //回転
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();
            // Rotates about arg.BasePoint: the axis is shifted so that point sits at the origin,
            // rotated, then shifted back. With BasePoint (5,5,0), an origin at (6,5,0) becomes
            // (1,0,0) before the rotation.
            Math.Point t_move = -arg.BasePoint;
            this.primitiveAxis.Move(t_move);
            this.primitiveAxis.Rotate(arg.RotateMatrix);
            this.primitiveAxis.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        //拡大、縮小(IScale)
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            // With BasePoint (5,0,0), an origin at (7,0,0) and a scale of 2 along X, the origin
            // goes to (2,0,0), then (4,0,0), then (9,0,0).
            Math.Point t_move = -arg.BasePoint;
            this.primitiveAxis.Move(t_move);
            this.primitiveAxis.Scale(arg.Scale);
            this.primitiveAxis.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        //鏡面反転(IReverse)
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();
            // Mirrors through planes passing through arg.BasePoint, using the same move-to-origin
            // and move-back steps.
            Math.Point t_move = -arg.BasePoint;
            this.primitiveAxis.Move(t_move);
            this.primitiveAxis.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitiveAxis.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        //プリミティブリストを作成
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList t_list = new PrimitiveList();
            // The list holds the Clone() result rather than the primitiveAxis field itself.
            t_list.Add(primitiveAxis.Clone());
            GC.KeepAlive(this);
            return t_list;
        }

        /// <summary>
        /// Holds the origin and the three vectors. It is created in the constructor and never
        /// reassigned, so members use it without a null check.
        /// </summary>
        private XYZAxis primitiveAxis;
        /// <summary>
        /// Stored outside the primitive, and written after it by Write.
        /// </summary>
        private ArchitectureTypes architectureType;
        private string insertName;
    }
}
