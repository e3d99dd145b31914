/*
 * Models a bent maintenance-space solid from seven stored values: an opening angle, a thickness, a
 * radius, a base point, a start vector, a normal and a reverse flag. Every corner point, guide
 * line and arc is derived from these on demand through GetVector, GetNormal and GetEndVector, and
 * the reverse flag is applied only when these are read. GetPrimitive turns the state into a
 * cylinder when the angle is within 0.1 of 360 and into a bent box otherwise; that one primitive
 * feeds drawing, shading, the bounding box and shape comparison. Values are exposed by name
 * through GetParameter and SetParameter, which the snap points, trackers and MeasureMove rely on.
 * When linked to another entity, AddLinkForMaintenanceSpace records this entity's pose in that
 * entity's local frame, and NotifyLinkage later rebuilds the pose from those strings.
 */
using System;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Primitives;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Each geometry-changing setter, transform and edit handler calls Backup before it writes a
    /// field. Copy, Read and the assignments inside NotifyLinkage write the fields directly
    /// instead.
    /// </summary>
    [Serializable]
    public class MaintenanceSpaceCubeBend : MaintenanceSpaceBase, IMove, IRotate, IScale, IReverse, IMeasure,
        ICreatePrimitiveList, IModifyOnAxis, IModifyAngle, IModifyRadiusOfCircle
    {
        /// <summary>
        /// Opening angle. GetArc uses it as the sweep angle, GetEndVector uses it as the rotation
        /// angle, and the CubeBend primitive receives it as Theta. A value within 0.1 of 360
        /// switches the shape to a full cylinder.
        /// </summary>
        private double theta;
        /// <summary>
        /// Extent from the lower face to the upper face, measured along the stored normal.
        /// </summary>
        private double thickness;
        /// <summary>
        /// Distance from the base point to the start and end edge points. It is also the cylinder
        /// radius and the section width of the bent box.
        /// </summary>
        private double radius;
        /// <summary>
        /// Centre of the lower side and pivot of the arc. Every derived point is offset from here.
        /// </summary>
        private Math.Point basePoint;
        /// <summary>
        /// Start direction as stored. GetVector negates it when isReverse is set, so readers that
        /// need the effective direction must go through GetVector.
        /// </summary>
        private Math.Point vector;
        /// <summary>
        /// Axis of the bend as stored. The upper points offset along this raw value, while the arc
        /// and the end-vector rotation use GetNormal, which negates it when isReverse is set.
        /// </summary>
        private Math.Point normal;
        /// <summary>
        /// The stored vector and normal are never flipped in place. Only GetVector and GetNormal
        /// apply this flag when they are read.
        /// </summary>
        private bool isReverse;

        /// <summary>
        /// コンストラクタです
        /// </summary>
        public MaintenanceSpaceCubeBend()
        {
        }

        #region props
        /// <summary>
        /// 開き角を取得／設定します
        /// </summary>
        public double Theta
        {
            get { return theta; }
            set
            {
                // Rounding happens before the comparison. An input that rounds to the stored value
                // therefore causes neither Backup nor a write.
                value = Calc.RoundEntity(value);
                if (theta != value)
                {
                    Backup();
                    theta = value;
                }
            }
        }
        /// <summary>
        /// 厚みを取得／設定します
        /// </summary>
        public double Thickness
        {
            get { return thickness; }
            set
            {
                // Same round-then-compare rule as Theta. Assigning an equal rounded thickness
                // leaves the entity untouched.
                value = Calc.RoundEntity(value);
                if (thickness != value)
                {
                    Backup();
                    thickness = value;
                }
            }
        }
        /// <summary>
        /// 半径を取得／設定します
        /// </summary>
        public double Radius
        {
            get { return radius; }
            set
            {
                // Same round-then-compare rule. Note that MeasureMove and ModifyRadiusOfCircle
                // assign through this setter, so their results are rounded too.
                value = Calc.RoundEntity(value);
                if (radius != value)
                {
                    Backup();
                    radius = value;
                }
            }
        }
        /// <summary>
        /// Entityの基点を取得／設定します
        /// </summary>
        public override Math.Point BasePoint
        {
            get { return basePoint; }
            set
            {
                // Uses the IsNear tolerance rather than exact equality, so a move smaller than
                // that tolerance is dropped with no Backup.
                if (basePoint.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                basePoint = value;
            }
        }
        /// <summary>
        /// 配管の始点から終点のベクトルを取得／設定します
        /// </summary>
        public Math.Point Vector
        {
            get { return vector; }
            set
            {
                // Vector and Normal compare with == and are not rounded. Any difference at all
                // triggers Backup and a write.
                if (vector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                vector = value;
            }
        }
        /// <summary>
        /// 配管の右方向を示すベクトル取得
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                // Built from the raw vector and normal, so isReverse does not affect it.
                // GetCubeBendBase uses this value as the normal of the start cross-section.
                Math.Point ret = -Math.Point.Cross(vector, normal);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 配管の法線ベクトルを取得／設定します
        /// </summary>
        public Math.Point Normal
        {
            get { return normal; }
            set
            {
                if (normal == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                normal = value;
            }
        }
        /// <summary>
        /// フロアから基点までの高さを取得／設定します
        /// </summary>
        public double RelativeHeight
        {
            get
            {
                double dist;
                Math.Point bp = this.BasePoint;
                // Converts the absolute Z of the base point into a height relative to
                // BaseFloorName through the floor settings. The getter of IntervalFromBottom
                // computes the same value.
                dist = this.FloorHeightSetting.GetReviceHeightFromFloor(bp.Z, this.BaseFloorName);
                GC.KeepAlive(this);
                return dist;
            }
            set
            {
                // floorZ starts at 0 and is filled through ref by GetFloorLevel. The new Z is that
                // floor level plus the requested height.
                double floorZ = 0;
                this.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref floorZ);
                Math.Point bp = this.BasePoint;
                // X and Y are kept and only Z changes. The assignment goes through the BasePoint
                // setter, so the IsNear check and Backup apply.
                this.BasePoint = new Math.Point(BasePoint.X, bp.Y, floorZ + value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// フロアから天端までの高さを取得／設定します
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                double ret;
                Math.Point bp = this.BasePoint;
                // Top is taken as base Z plus thickness, which matches the real top face only when
                // the normal points straight up.
                ret = FloorHeightSetting.GetReviceHeightFromFloor(this.Thickness + bp.Z, this.BaseFloorName);
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // Backup runs on every assignment here, even when the value is unchanged.
                value = Calc.RoundEntity(value);
                this.Backup();
                // The current top height is read before the move, and the base shifts along the
                // normal by the difference. For example, with a current top of 1000 and a
                // requested 1200, basePoint moves by normal*200. Thickness is left unchanged, so
                // the whole solid moves.
                Math.Point v = this.normal * (value - this.IntervalFromTop);
                basePoint += v;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// フロアから底引きまでの高さを取得／設定します
        /// </summary>
        public double IntervalFromBottom
        {
            get
            {
                double ret;
                Math.Point bp = this.BasePoint;
                ret = this.FloorHeightSetting.GetReviceHeightFromFloor(bp.Z, this.BaseFloorName);
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // Rounds to two decimals with Calc.Round instead of RoundEntity, which the other
                // setters use.
                value = Calc.Round(value, 2);
                this.Backup();
                // Same shift rule as IntervalFromTop, but the difference is measured against the
                // bottom height. Thickness is unchanged.
                Math.Point v = this.normal * (value - this.IntervalFromBottom);
                basePoint += v;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 配管の向き(IsReverse)を取得／設定します
        /// </summary>
        public bool IsReverse
        {
            get { return isReverse; }
            set
            {
                // Toggling the flag changes GetVector and GetNormal, and through them every
                // derived point, arc and primitive.
                if (isReverse != value)
                {
                    Backup();
                    isReverse = value;
                }
            }
        }
        /// <summary>
        /// 配管の底側中心座標を取得します
        /// </summary>
        public Math.Point CenterPointOfLower
        {
            get { return this.basePoint; }
        }
        /// <summary>
        /// 配管の底側右下座標を取得します
        /// </summary>
        public Math.Point RightBottomPointOfLower
        {
            get
            {
                // Start edge point on the lower face, at radius along the effective start vector.
                // With base (0,0,0), vector (1,0,0) and radius 500, this gives (500,0,0); with
                // isReverse set it gives (-500,0,0).
                Math.Point v = this.GetVector() * this.radius;
                Math.Point ret = this.basePoint + v;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 配管の底側右上座標を取得します
        /// </summary>
        public Math.Point RightTopPointOfLower
        {
            get
            {
                // End edge point. It uses the start vector rotated by theta about GetNormal, at
                // the same radius.
                Math.Point v = this.GetEndVector() * this.radius;
                Math.Point ret = this.basePoint + v;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 配管の天井側中心座標を取得します
        /// </summary>
        public Math.Point CenterPointOfUpper
        {
            get
            {
                // Offset by the raw normal. With isReverse set, the upper face still lies on the
                // stored-normal side, while the arc normal is flipped.
                Math.Point v = this.normal * this.thickness;
                Math.Point ret = this.CenterPointOfLower + v;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 配管の天井側右下座標を取得します
        /// </summary>
        public Math.Point RightBottomPointOfUpper
        {
            get
            {
                // Each upper point is its lower counterpart moved by normal*thickness.
                Math.Point v = this.normal * this.thickness;
                Math.Point ret = this.RightBottomPointOfLower + v;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 配管の天井側右上座標を取得します
        /// </summary>
        public Math.Point RightTopPointOfUpper
        {
            get
            {
                Math.Point v = this.normal * this.thickness;
                Math.Point ret = this.RightTopPointOfLower + v;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 配管の底上側中心座標を取得します
        /// </summary>
        public Math.Point BottomPointOfPassLower
        {
            get
            {
                // Halfway between the lower centre and the start edge point. With radius 500 the
                // offset is 250 along the effective start vector.
                Math.Point v = this.GetVector() * this.radius * 0.5;
                Math.Point ret = this.CenterPointOfLower + v;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 配管の上側上中心座標を取得します
        /// </summary>
        public Math.Point TopPointOfPassLower
        {
            get
            {
                // Halfway along the end direction. CreateTrackers places the angle grip here.
                Math.Point v = this.GetEndVector() * this.radius * 0.5;
                Math.Point ret = this.CenterPointOfLower + v;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 配管の底側上中心座標を取得します
        /// </summary>
        public Math.Point BottomPointOfPassUpper
        {
            get
            {
                Math.Point v = this.normal * this.thickness;
                Math.Point ret = this.BottomPointOfPassLower + v;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 配管の上側上中心座標を取得します
        /// </summary>
        public Math.Point TopPointOfPassUpper
        {
            get
            {
                Math.Point v = this.normal * this.thickness;
                Math.Point ret = this.TopPointOfPassLower + v;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 底側の配管を直線的に考え、そのがわをを向く線分を取得します
        /// </summary>
        public Math.Line OnLineBottomOfLower
        {
            get
            {
                // Radial segment from the lower centre to the start edge. GetParameter
                // interpolates along it with a bracketed parameter.
                Math.Line ret = new Math.Line(this.CenterPointOfLower, this.RightBottomPointOfLower);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 底側の配管を曲線的に考え、そのがわをを向く円弧を取得します
        /// </summary>
        public Math.Arc OnLineOfLower
        {
            get
            {
                // Returns a new arc built by GetArc on each read.
                return GetArc();
            }
        }
        /// <summary>
        /// 底側の配管を直線的に考え、底上をを向く線分を取得します
        /// </summary>
        public Math.Line OnLineTopOfLower
        {
            get
            {
                Math.Line ret = new Math.Line(this.CenterPointOfLower, this.RightTopPointOfLower);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 天井側の配管を直線的に考え、そのがわをを向く線分を取得します
        /// </summary>
        public Math.Line OnLineBottomOfUpper
        {
            get
            {
                Math.Line ret = new Math.Line(this.CenterPointOfUpper, this.RightBottomPointOfUpper);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 天井側の配管を曲線的に考え、そのがわをを向く円弧を取得します
        /// </summary>
        public Math.Arc OnLineOfUpper
        {
            get
            {
                // GetArc builds a new Arc on each call, so raising its centre here changes only
                // the arc this property returns.
                Math.Arc a = GetArc();
                a.Center += normal * this.Thickness;
                GC.KeepAlive(this);
                return a;
            }
        }
        /// <summary>
        /// 天井側の配管を直線的に考え、天上をを向く線分を取得します
        /// </summary>
        public Math.Line OnLineTopOfUpper
        {
            get
            {
                Math.Line ret = new Math.Line(this.CenterPointOfUpper, this.RightTopPointOfUpper);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 天井、底側の配管を直線的に考え、それらの中心点線分を取得します
        /// </summary>
        public Math.Line OnLineCenter
        {
            get
            {
                // Segment along the stored normal from the lower centre to the upper centre, of
                // length thickness.
                Math.Line ret = new Math.Line(this.CenterPointOfLower, this.CenterPointOfUpper);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 天井、底側の配管を直線的に考え、天底側の中の線分を取得します
        /// </summary>
        public Math.Line OnLineBottom
        {
            get
            {
                // Vertical edge at the start side, joining the lower and upper start points.
                Math.Line ret = new Math.Line(this.RightBottomPointOfLower, this.RightBottomPointOfUpper);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 天井、底側の配管を直線的に考え、天上内側の線分を取得します
        /// </summary>
        public Math.Line OnLineTop
        {
            get
            {
                // Vertical edge at the end side, joining the lower and upper end points.
                Math.Line ret = new Math.Line(this.RightTopPointOfLower, this.RightTopPointOfUpper);
                GC.KeepAlive(this);
                return ret;
            }
        }
        #endregion

        #region MaintenanceSpaceBaseの実装
        /// <summary>
        /// Entityのタイプを取得します
        /// </summary>
        public override string EntityType
        {
            // Fixed type identifier for this entity class.
            get { return "General.MaintenanceSpaceCubeBend.MaintenanceSpaceCubeBend"; }
        }
        /// <summary>
        /// Entityの詳細を取得します
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                string ret = "";
                // In plan mode the tooltip stays empty. Otherwise it is the base floor text
                // followed by the signed bottom height.
                if (!Application.PlanMode)
                {
                    string key = "Route.BaseFloorName";
                    PropertyInfo pi = Application.PropertyInfos[key];
                    ret = this.GetPropertyText(pi);
                    key = "Route.BottomHeight";
                    pi = Application.PropertyInfos[key];
                    string dst = "";
                    string src = "mm";
                    // The "mm" suffix is removed so the text can be parsed. A zero or positive
                    // height gets an explicit "+": text "300mm" becomes "+300", while "-150mm"
                    // already carries its sign and becomes "-150".
                    string d = this.GetPropertyText(pi).Replace(src, dst);
                    if (StringConvert.ToDouble(d) >= 0)
                    {
                        ret += "+" + d;
                    }
                    else
                    {
                        ret += d;
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
        }
        #endregion

        #region DbEntityの実装
        /// <summary>
        /// エンティティをコピーします
        /// </summary>
        /// <returns>コピーしたエンティティ</returns>
        public override DbEntity Clone()
        {
            // A new instance is filled through Copy, so Clone and Copy always carry the same set
            // of fields.
            MaintenanceSpaceCubeBend machine = new MaintenanceSpaceCubeBend();
            machine.Copy(this);
            return machine;
        }
        /// <summary>
        /// entityをこのエンティティにコピーします
        /// </summary>
        /// <param name="sourceEntity">コピー元のエンティティ</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base state is copied first. The bend fields are copied only when the source is also
            // a MaintenanceSpaceCubeBend; any other source transfers base state alone.
            base.Copy(sourceEntity);
            MaintenanceSpaceCubeBend src = sourceEntity as MaintenanceSpaceCubeBend;
            // Fields are assigned directly, bypassing the setters, so no rounding, comparison or
            // Backup takes place.
            if (src != null)
            {
                this.theta = src.theta;
                this.thickness = src.thickness;
                this.radius = src.radius;
                basePoint = src.basePoint;
                vector = src.vector;
                normal = src.normal;
                isReverse = src.isReverse;
            }
        }
        /// <summary>
        /// フィールドに値を読み込みます
        /// </summary>
        /// <param name="reader">DictionaryReaderオブジェクト</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            // The keys here must match the keys in Write exactly, or a saved value will not be
            // read back. Each ReadXxx takes the field by ref.
            reader.ReadDouble("Theta", ref this.theta);
            reader.ReadDouble("Thickness", ref this.thickness);
            reader.ReadDouble("Radius", ref this.radius);
            reader.ReadPoint("BasePoint", ref this.basePoint);
            reader.ReadPoint("Vector", ref this.vector);
            reader.ReadPoint("Normal", ref this.normal);
            reader.ReadBoolean("IsReverse", ref this.isReverse);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// テーブルに値を書き込みます
        /// </summary>
        /// <param name="writer">DictionaryWriterオブジェクト</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            // Writes the same seven keys that Read expects, after the base class has written its
            // own.
            writer.WriteDouble("Theta", this.theta);
            writer.WriteDouble("Thickness", this.thickness);
            writer.WriteDouble("Radius", this.radius);
            writer.WritePoint("BasePoint", this.basePoint);
            writer.WritePoint("Vector", this.vector);
            writer.WritePoint("Normal", this.normal);
            writer.WriteBoolean("IsReverse", this.isReverse);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 指定した文字列から値を取得します
        /// </summary>
        /// <param name="name">文字列</param>
        /// <param name="value">値（出力）</param>
        /// <returns>成功したら true</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class is asked first, so a name it recognises is never answered by the
            // branches below.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            // Names may carry a bracketed number. param is the name as returned by
            // StringConvert.GetParameterName, and the number is read separately at the start of
            // the final else block.
            string param = StringConvert.GetParameterName(name);
            if (param == "Normal")
            {
                Math.Point v = this.Normal;
                value = v.ToString();
            }
            else if (param == "Vector")
            {
                Math.Point v = this.Vector;
                value = v.ToString();
            }
            else if (param == "YVector")
            {
                Math.Point v = this.YVector;
                value = v.ToString();
            }
            else if (param == "Height")
            {
                // The "Height" value is returned unrounded, while TopHeight, BottomHeight and the
                // size values pass through RoundEntity.
                double v = this.RelativeHeight;
                value = v.ToString();
            }
            else if (param == "TopHeight")
            {
                // Rounding is applied only to the returned text; the stored state is untouched.
                double v = Calc.RoundEntity(this.IntervalFromTop);
                value = v.ToString();
            }
            else if (param == "BottomHeight")
            {
                double v = Calc.RoundEntity(this.IntervalFromBottom);
                value = v.ToString();
            }
            else if (param == "Thickness_Machine")
            {
                double v = Calc.RoundEntity(this.Thickness);
                value = v.ToString();
            }
            else if (param == "Radius")
            {
                double v = Calc.RoundEntity(this.Radius);
                value = v.ToString();
            }
            else if (param == "Theta")
            {
                double v = Calc.RoundEntity(this.Theta);
                value = v.ToString();
            }
            else if (param == "BasePoint")
            {
                Math.Point v = this.BasePoint;
                value = v.ToString();
            }
            else if (param == "PartsReverse")
            {
                // Formatted with bool.ToString, and SetParameter reads it back with
                // StringConvert.ToBoolean.
                bool v = this.IsReverse;
                value = v.ToString();
            }
            else
            {
                // The bracketed number defaults to 0 when absent. Only the OnLine… entries use it;
                // the point entries ignore it.
                double t = StringConvert.GetParameterBracketToDouble(name, 0);
                if (param == "CenterPointOfLower")
                {
                    // Each point entry returns Point.ToString, which MeasureMove and callers parse
                    // back with Math.Point.Parse.
                    Math.Point v = this.CenterPointOfLower;
                    value = v.ToString();
                }
                else if (param == "RightBottomPointOfLower")
                {
                    Math.Point v = this.RightBottomPointOfLower;
                    value = v.ToString();
                }
                else if (param == "RightTopPointOfLower")
                {
                    Math.Point v = this.RightTopPointOfLower;
                    value = v.ToString();
                }
                else if (param == "CenterPointOfUpper")
                {
                    Math.Point v = this.CenterPointOfUpper;
                    value = v.ToString();
                }
                else if (param == "RightBottomPointOfUpper")
                {
                    Math.Point v = this.RightBottomPointOfUpper;
                    value = v.ToString();
                }
                else if (param == "RightTopPointOfUpper")
                {
                    Math.Point v = this.RightTopPointOfUpper;
                    value = v.ToString();
                }
                else if (param == "BottomPointOfPassLower")
                {
                    Math.Point v = this.BottomPointOfPassLower;
                    value = v.ToString();
                }
                else if (param == "TopPointOfPassLower")
                {
                    Math.Point v = this.TopPointOfPassLower;
                    value = v.ToString();
                }
                else if (param == "BottomPointOfPassUpper")
                {
                    Math.Point v = this.BottomPointOfPassUpper;
                    value = v.ToString();
                }
                else if (param == "TopPointOfPassUpper")
                {
                    Math.Point v = this.TopPointOfPassUpper;
                    value = v.ToString();
                }
                else if (param == "OnLineBottomOfLower")
                {
                    Math.Line l = this.OnLineBottomOfLower;
                    // Linear interpolation along the segment, so a bracket value of 0.5 returns
                    // the midpoint between its two ends.
                    Math.Point p = l.Lerp(t);
                    value = p.ToString();
                }
                else if (param == "OnLineOfLower")
                {
                    Math.Arc a = this.OnLineOfLower;
                    // For the arc entries the bracket value goes to GetPointInCircumference
                    // instead of Lerp.
                    Math.Point p = a.GetPointInCircumference(t);
                    value = p.ToString();
                }
                else if (param == "OnLineTopOfLower")
                {
                    Math.Line l = this.OnLineTopOfLower;
                    Math.Point p = l.Lerp(t);
                    value = p.ToString();
                }
                else if (param == "OnLineBottomOfUpper")
                {
                    Math.Line l = this.OnLineBottomOfUpper;
                    Math.Point p = l.Lerp(t);
                    value = p.ToString();
                }
                else if (param == "OnLineOfUpper")
                {
                    Math.Arc a = this.OnLineOfUpper;
                    Math.Point p = a.GetPointInCircumference(t);
                    value = p.ToString();
                }
                else if (param == "OnLineTopOfUpper")
                {
                    Math.Line l = this.OnLineTopOfUpper;
                    Math.Point p = l.Lerp(t);
                    value = p.ToString();
                }
                else if (param == "OnLineCenter")
                {
                    Math.Line l = this.OnLineCenter;
                    Math.Point p = l.Lerp(t);
                    value = p.ToString();
                }
                else if (param == "OnLineBottom")
                {
                    Math.Line l = this.OnLineBottom;
                    Math.Point p = l.Lerp(t);
                    value = p.ToString();
                }
                else if (param == "OnLineTop")
                {
                    Math.Line l = this.OnLineTop;
                    Math.Point p = l.Lerp(t);
                    value = p.ToString();
                }
                else
                {
                    // Returns false for a name neither the base class nor this class knows. value
                    // is left as it was.
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 指定した文字列に値を設定します
        /// </summary>
        /// <param name="name">文字列</param>
        /// <param name="value">値</param>
        /// <returns>成功したら true</returns>
        public override bool SetParameter(string name, string value)
        {
            // Unlike GetParameter, names here are compared exactly as passed, without
            // GetParameterName.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            if (name == "Height")
            {
                // Every branch assigns through the public property, so rounding, equality checks
                // and Backup apply as in direct use.
                this.RelativeHeight = StringConvert.ToDouble(value);
            }
            else if (name == "TopHeight")
            {
                this.IntervalFromTop = StringConvert.ToDouble(value);
            }
            else if (name == "BottomHeight")
            {
                this.IntervalFromBottom = StringConvert.ToDouble(value);
            }
            else if (name == "Thickness_Machine")
            {
                this.Thickness = StringConvert.ToDouble(value);
            }
            else if (name == "Radius")
            {
                this.Radius = StringConvert.ToDouble(value);
            }
            else if (name == "Theta")
            {
                this.Theta = StringConvert.ToDouble(value);
            }
            else if (name == "BasePoint")
            {
                // Point values must be in the form Math.Point.Parse accepts, which is the form
                // GetParameter produces with ToString.
                Math.Point s = Math.Point.Parse(value);
                this.BasePoint = s;
            }
            else if (name == "PartsReverse")
            {
                this.IsReverse = StringConvert.ToBoolean(value);
            }
            else if (name == "Normal")
            {
                Math.Point s = Math.Point.Parse(value);
                Normal = s;
            }
            else if (name == "Vector")
            {
                Math.Point s = Math.Point.Parse(value);
                Vector = s;
            }
            else
            {
                // Returns false for an unknown name, leaving state unchanged.
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// プロパティのリストを取得する
        /// </summary>
        /// <param name="arg">GetPropertyIDsArg</param>
        /// <returns>プロパティのリスト</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // IDs take a group prefix; the part after the dot is the name SetParameter and
            // GetParameter use.
            StringCollection ret = base.GetPropertyIDs(arg);
            ret.Add("Route.Height");
            ret.Add("Route.TopHeight");
            ret.Add("Route.BottomHeight");
            ret.Add("Route.Thickness_Machine");
            ret.Add("Route.Radius");
            ret.Add("Route.Theta");
            ret.Add("Geometry.BasePoint");
            ret.Add("Geometry.Normal");
            ret.Add("Geometry.Vector");
            ret.Add("Geometry.PartsReverse");
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// プロパティの状態を取得する
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <returns>プロパティの状態</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState ret = base.GetPropertyState(propertyID);
            // The state is adjusted only when the base class reports Normal. A state the base
            // already restricts is passed through unchanged.
            if (ret == PropertyState.Normal)
            {
                if (propertyID == "Route.Height")
                {
                    ret = PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.TopHeight")
                {
                    ret = PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.BottomHeight")
                {
                    ret = PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.Thickness_Machine")
                {
                    ret = PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.Radius")
                {
                    ret = PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.Theta")
                {
                    ret = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    ret = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.Normal")
                {
                    // Normal and Vector get None rather than ReadOnly, while every other listed
                    // property is ReadOnly.
                    ret = PropertyState.None;
                }
                else if (propertyID == "Geometry.Vector")
                {
                    ret = PropertyState.None;
                }
                else if (propertyID == "Geometry.PartsReverse")
                {
                    ret = PropertyState.ReadOnly;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// パラメータをチェックをする
        /// </summary>
        /// <param name="errs">エラーメッセージ</param>
        /// <returns>成功したら true</returns>
        public override bool CheckParameters(StringCollection errs)
        {
            // All three checks run, so errs can receive up to three messages. errs may be null, in
            // which case only the boolean result is produced.
            bool ret = true;
            if (Radius <= 0)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
                }
            }
            // The lower bound is 0.01, so a thickness of 0.005 is rejected just as 0 is.
            if (Thickness < 0.01)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("厚みに0以下の数値は指定できません");
                }
            }
            if (Theta <= 0)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("開き角度に0以下の数値は指定できません");
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// ビューポート上に描くIDrawEntityを作成します
        /// </summary>
        /// <param name="drawingSurface">描く面</param>
        /// <returns>IDrawEntity</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // When the base class produces no draw entity, nothing is drawn and null is returned.
            DrawEntity e = CreateBasicDrawEntity(drawingSurface);
            if (e == null)
            {
                return null;
            }
            Primitive pr = GetPrimitive();
            // In drawing-comparison mode an unpainted primitive is switched to Fill; an existing
            // paint setting is kept.
            if (this.DrawingsComparison)
            {
                if (pr.Paint == PaintFlags.None)
                {
                    pr.Paint = PaintFlags.Fill;
                }
            }
            if (this.CheckMode)
            {
                // In check mode the pen colour is chosen from the base point position via
                // GetDisplayCheckColor.
                Math.Point p = this.BasePoint;
                var col = GetDisplayCheckColor(p);
                pr.SetPenColor(col);
            }
            pr.AddDrawItemsToDrawEntity(e, drawingSurface);
            Math.Point bp = this.BasePoint;
            // The search anchor is the base point mapped into surface coordinates with the
            // transform matrix and then the scale. With no surface, the raw point is converted.
            if (drawingSurface != null)
            {
                Matrix mx = drawingSurface.TransformMatrix;
                bp *= mx;
                bp *= drawingSurface.TransformScale;
            }
            System.Drawing.PointF spt = (System.Drawing.PointF)bp;
            e.AddSearchRange(spt);
            GC.KeepAlive(this);
            return e;
        }
        /// <summary>
        /// サーチ可能な点のリストを作成します
        /// </summary>
        /// <param name="drawingSurface">描く面</param>
        /// <returns>SearchPointリストクラス</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Each snap name equals a GetParameter name. A snapped name can therefore be turned
            // back into a point by GetParameter, which MeasureMove relies on.
            SearchPoints ret = new SearchPoints();
            string name;
            Math.Point p;
            name = "CenterPointOfLower";
            p = this.CenterPointOfLower;
            ret.AddPoint(name, p, drawingSurface);
            name = "RightBottomPointOfLower";
            p = this.RightBottomPointOfLower;
            ret.AddPoint(name, p, drawingSurface);
            name = "RightTopPointOfLower";
            p = this.RightTopPointOfLower;
            ret.AddPoint(name, p, drawingSurface);
            name = "CenterPointOfUpper";
            p = this.CenterPointOfUpper;
            ret.AddPoint(name, p, drawingSurface);
            name = "RightBottomPointOfUpper";
            p = this.RightBottomPointOfUpper;
            ret.AddPoint(name, p, drawingSurface);
            name = "RightTopPointOfUpper";
            p = this.RightTopPointOfUpper;
            ret.AddPoint(name, p, drawingSurface);
            name = "BottomPointOfPassLower";
            p = this.BottomPointOfPassLower;
            ret.AddPoint(name, p, drawingSurface);
            name = "TopPointOfPassLower";
            p = this.TopPointOfPassLower;
            ret.AddPoint(name, p, drawingSurface);
            name = "BottomPointOfPassUpper";
            p = this.BottomPointOfPassUpper;
            ret.AddPoint(name, p, drawingSurface);
            name = "TopPointOfPassUpper";
            p = this.TopPointOfPassUpper;
            ret.AddPoint(name, p, drawingSurface);
            name = "OnLineBottomOfLower";
            // Lines and arcs are registered with AddOnLine, so snapping can land anywhere along
            // them, not only at fixed points.
            Math.Line l = this.OnLineBottomOfLower;
            ret.AddOnLine(name, l, drawingSurface);
            name = "OnLineOfLower";
            Math.Arc a = this.OnLineOfLower;
            ret.AddOnLine(name, a, drawingSurface);
            name = "OnLineTopOfLower";
            l = this.OnLineTopOfLower;
            ret.AddOnLine(name, l, drawingSurface);
            name = "OnLineBottomOfUpper";
            l = this.OnLineBottomOfUpper;
            ret.AddOnLine(name, l, drawingSurface);
            name = "OnLineOfUpper";
            a = this.OnLineOfUpper;
            ret.AddOnLine(name, a, drawingSurface);
            name = "OnLineTopOfUpper";
            l = this.OnLineTopOfUpper;
            ret.AddOnLine(name, l, drawingSurface);
            name = "OnLineCenter";
            l = this.OnLineCenter;
            ret.AddOnLine(name, l, drawingSurface);
            name = "OnLineBottom";
            l = this.OnLineBottom;
            ret.AddOnLine(name, l, drawingSurface);
            name = "OnLineTop";
            l = this.OnLineTop;
            ret.AddOnLine(name, l, drawingSurface);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// トラッカーのリストを作成する
        /// </summary>
        /// <param name="drawingSurface">描く面</param>
        /// <returns>Trackerクラスのリスト</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers ret = new Trackers();
            Tracker t;
            Math.Point p;
            // The upper-centre grip moves along the stored normal. The lower-centre grip, added
            // next, moves along the negated normal. ModifyOnAxis handles both by name.
            t = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", this.CenterPointOfUpper, this.CenterPointOfUpper, this.Normal, false);
            ret.Add(t);
            p = this.Normal * -1;
            t = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", this.CenterPointOfLower, this.CenterPointOfLower, p, false);
            ret.Add(t);
            // drawingSurface is dereferenced here without a null check, unlike in
            // CreateDrawEntity.
            Matrix mx = drawingSurface.TransformMatrix;
            Math.Point n = GetNormal() * mx;
            // This branch runs only for the full-cylinder case (theta within 0.1 of 360) when the
            // view-space normal has no Z part. The radius grip then sits at a direction from
            // n.Vertical(), mapped back through the reverse matrix, instead of on the start
            // vector.
            if (Calc.IsNearValue(this.theta, 360.0, 0.1) && Calc.IsNearZero(n.Z))
            {
                Matrix mrx = drawingSurface.TransformReverseMatrix;
                Math.Point v = n.Vertical() * mrx;
                Math.Point bv = v * this.Radius;
                Math.Point bp = this.BasePoint+bv;
                Math.Point dir = this.GetNormal();
                Math.Point h = this.BasePoint;
                string code = "RightBottomPointOfLower";
                t = base.CreateModifyRadiusOfCircleTracker(drawingSurface, code, bp, h, dir, v, this.Radius);
            }
            else
            {
                // Otherwise the radius grip sits at RightBottomPointOfLower and works along the
                // effective start vector. Both branches use the name that ModifyRadiusOfCircle
                // accepts.
                Math.Point vc = this.GetVector();
                Math.Point hh = this.GetNormal();
                Math.Point bp = this.BasePoint;
                Math.Point p0 = this.RightBottomPointOfLower;
                string code = "RightBottomPointOfLower";
                t = base.CreateModifyRadiusOfCircleTracker(drawingSurface, code, p0, bp, hh, vc, this.Radius);
            }
            ret.Add(t);
            Tracker tc;
            Math.Point vh = this.GetEndVector();
            Math.Point nh = this.GetNormal();
            Math.Point cc = this.CenterPointOfLower;
            Math.Point p1 = this.TopPointOfPassLower;
            // The angle grip sits at TopPointOfPassLower, around the lower centre and the
            // effective normal. Its name is the only one ModifyAngle acts on.
            tc = base.CreateModifyAngleTracker(drawingSurface, "TopPointOfPassLower", p1, cc, nh, vh, 0);
            ret.Add(tc);
            Math.Point nr = this.Normal;
            Math.Point br = this.BasePoint;
            // The rotate grip sits at the base point, with its angle derived from the stored
            // normal and vector.
            Tracker tr = base.CreateRotateTracker(drawingSurface, br, GetRotateTrackerAngle(nr, this.vector, null));
            ret.Add(tr);
            Math.Point mp = this.BasePoint;
            Tracker tm = base.CreateMoveTracker(drawingSurface, mp);
            ret.Add(tm);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 陰線消去エンティティを作成します
        /// </summary>
        /// <param name="shadingDocument">ShadingDocumentクラス</param>
        /// <returns>ShadingEntity</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // When the base class produces no shading entity, null is returned.
            ShadingEntity ret = this.CreateBasicShadingEntity(shadingDocument);
            if (ret == null)
            {
                return null;
            }
            Primitive pr = GetPrimitive();
            // Both branches add the same shading items; check mode only recolours the primitive
            // first.
            if (this.CheckMode)
            {
                Math.Point p = this.BasePoint;
                var col = GetDisplayCheckColor(p);
                pr.SetCGColor(col);
                pr.AddShadingItemsToShadingEntity(ret, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                pr.AddShadingItemsToShadingEntity(ret, (ShadingCreateSettings)shadingDocument.Settings);
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 外接枠を取得する
        /// </summary>
        /// <returns>外接枠</returns>
        public override Box GetBoundingBox()
        {
            // The box comes from the current primitive, so it follows the cylinder or bent-box
            // choice made by GetPrimitive.
            Box ret = this.GetPrimitive().GetBoundingBox();
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 基点がビューポートのクリップボックスと交差する
        /// </summary>
        /// <param name="viewport">Viewport</param>
        /// <returns>成功したら true</returns>
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            // Only the base point is tested against the clip box, not the primitive's extent.
            bool ret = viewport.ClipBox.Intersects(this.basePoint);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 指定したエンティティの形状が近似しているかどうかを調べます
        /// </summary>
        /// <param name="entity">調べるエンティティ</param>
        /// <returns>形状が近似していたら true を返します</returns>
        public override bool IsNearShape(Entity entity)
        {
            MaintenanceSpaceCubeBend m = entity as MaintenanceSpaceCubeBend;
            if (m == null)
            {
                return false;
            }
            // External entities are compared at their shifted positions: each side adds its own
            // ExternalBasePoint when IsExternal is set.
            Math.Point bp = this.BasePoint;
            Math.Point b = m.BasePoint;
            if (this.IsExternal)
            {
                bp += this.ExternalBasePoint;
            }
            if (m.IsExternal)
            {
                b += m.ExternalBasePoint;
            }
            if (!bp.IsNear(b))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Direction and size fields are compared one by one before the costlier primitive
            // comparison, and the first mismatch returns false.
            Math.Point a = m.Vector;
            Math.Point a2 = this.Vector;
            if (!a2.IsNear(a))
            {
                GC.KeepAlive(this);
                return false;
            }
            Math.Point n = m.Normal;
            Math.Point n2 = this.Normal;
            if (!n2.IsNear(n))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!Calc.IsNearValue(this.Thickness, m.Thickness))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!Calc.IsNearValue(this.Radius, m.Radius))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!Calc.IsNearValue(this.Theta, m.Theta))
            {
                GC.KeepAlive(this);
                return false;
            }
            // isReverse is not compared directly. Its effect shows up here through the primitives
            // that GetVector and GetNormal shape.
            Primitive primitive = this.GetPrimitive();
            Primitive p = m.GetPrimitive();
            if (this.IsExternal)
            {
                // The primitive is cloned before Move, so the offset applies to a copy only.
                primitive = primitive.Clone();
                Math.Point v = this.ExternalBasePoint;
                primitive.Move(v);
            }
            if (m.IsExternal)
            {
                p = p.Clone();
                Math.Point v2 = m.ExternalBasePoint;
                p.Move(v2);
            }
            // Primitives must agree within 0.001 for the shapes to count as near.
            if (!primitive.IsNear(p, 0.001))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 干渉チェックの法線情報を返す
        /// </summary>
        /// <returns>干渉チェックの法線情報</returns>
        public override Math.Point GetInterferenceNormal()
        {
            return this.Normal;
        }
        /// <summary>
        /// 干渉チェックの方向情報を返す
        /// </summary>
        /// <returns>干渉チェックの方向情報</returns>
        public override Math.Point GetInterferenceVector()
        {
            return this.Vector;
        }
        /// <summary>
        /// 他のエンティティからリンクされたときに連係処理を通知する
        /// </summary>
        /// <param name="linkageName">リンク名</param>
        /// <param name="senderEntity">エンティティ</param>
        /// <param name="parameter1">エンティティ独自の文字列</param>
        /// <param name="parameter2">エンティティ独自の文字列</param>
        /// <returns>成功したら true</returns>
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            // Only the maintenance-space link is handled; any other link name returns false
            // untouched.
            if (linkageName != MaintenanceSpaceLinkageName)
            {
                GC.KeepAlive(this);
                return false;
            }
            Entity machine = senderEntity as Entity;
            if (machine == null)
            {
                return false;
            }
            // One Backup covers the direct field writes below. The final IsReverse assignment goes
            // through its setter and can add one more.
            Backup();
            // parameter1 is "local|difference" as built by AddLinkForMaintenanceSpace. linkage1[0]
            // is this entity's base in the linked entity's frame, and linkage1[1] is the stored
            // reverse difference.
            string[] linkage1 = parameter1.Split('|');
            Math.Point pt = Math.Point.Parse(linkage1[0]);
            string val = string.Empty;
            Math.Point v;
            // Each axis of the linked entity is read by name, with X, Y and Z unit vectors as
            // defaults. These are the same defaults GetLinkageItemParameter1 uses, so both sides
            // build the same frame.
            if (machine.GetParameter("Vector", ref val))
            {
                v = Math.Point.Parse(val);
            }
            else
            {
                v = Math.Point.XVector;
            }
            // The unreversed vector is kept for FromPlane, matching the unreversed vector that
            // GetLinkageItemParameter2 passed to ToPlane.
            Math.Point baseVector = v;
            string rev = null;
            if (!machine.GetParameter("PartsReverse", ref rev))
            {
                rev = "False";
            }
            bool revDifference = StringConvert.ToBoolean(linkage1[1]);
            bool revThis = StringConvert.ToBoolean(rev);
            // The stored difference XOR the linked entity's current reverse flag. With an
            // unchanged linked flag this gives back this entity's own flag from link time;
            // toggling the linked entity's flag toggles this entity's flag too.
            bool rev3 = revDifference ^ revThis;
            if (rev3)
            {
                v.Reverse();
            }
            val = string.Empty;
            Math.Point y;
            if (machine.GetParameter("YVector", ref val))
            {
                y = Math.Point.Parse(val);
            }
            else
            {
                y = Math.Point.YVector;
            }
            Math.Point n;
            if (machine.GetParameter("Normal", ref val))
            {
                n = Math.Point.Parse(val);
            }
            else
            {
                n = Math.Point.ZVector;
            }
            Math.Point p5;
            // Rebuilds the world base point from the local coordinates on the same axes
            // GetLinkageItemParameter1 used. With the linked base at (1000,0,0), axes X, Y and Z,
            // and local (200,50,0), this gives (1200,50,0).
            p5 = v * pt.X;
            p5 += machine.BasePoint;
            p5 += y * pt.Y;
            p5 += n * pt.Z;
            Math.Point px;
            Math.Point pv;
            // parameter2 is "normal|vector" expressed in the linked entity's plane frame, as
            // written by GetLinkageItemParameter2.
            string[] str1 = parameter2.Split(new char[]
            {
                '|'
            });
            if (str1 != null && str1[0] != null && str1[1] != null)
            {
                px = Math.Point.Parse(str1[0]);
                pv = Math.Point.Parse(str1[1]);
            }
            else
            {
                px = Math.Point.ZVector;
                pv = Math.Point.XVector;
            }
            Math.Point pn = new Math.Point();
            val = string.Empty;
            if (machine.GetParameter("Normal", ref val))
            {
                pn = Math.Point.Parse(val);
            }
            else
            {
                pn = Math.Point.ZVector;
            }
            // FromPlane with the linked entity's normal and base vector maps the stored local
            // directions back to world space, inverting the ToPlane used when the link was made.
            Matrix mt = Matrix.FromPlane(pn, baseVector);
            px *= mt;
            pv *= mt;
            // Fields are written directly, so the setters' equality checks and per-property Backup
            // calls do not apply.
            this.basePoint = p5;
            this.normal = px;
            this.vector = pv;
            IsReverse = rev3;
            return true;
        }
        /// <summary>
        /// リンクが削除されたときに連係処理を通知する
        /// </summary>
        /// <param name="linkageName">リンク名</param>
        /// <param name="senderEntity">エンティティ</param>
        /// <param name="parameter1">エンティティ独自の文字列</param>
        /// <param name="parameter2">エンティティ独自の文字列</param>
        /// <returns>成功したら true</returns>
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (linkageName != MaintenanceSpaceLinkageName)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Removing the maintenance-space link deletes this entity; any other link name is
            // ignored.
            Backup();
            this.Delete();
            return true;
        }
        /// <summary>
        /// すべてのエンティティに対して連係処理がおわったら通知する
        /// </summary>
        public override void AfterNotifyLinkedEntity()
        {
            Entity entity;
            // After linked entities have been updated, the link is rebuilt from the current pose,
            // so the stored parameters describe the new placement.
            LinkageItem linkageItem = GetLinkageItem(MaintenanceSpaceLinkageName);
            if (linkageItem != null)
            {
                entity = FindEntity(linkageItem.ID) as Entity;
                if (entity != null)
                {
                    AddLinkForMaintenanceSpace(entity);
                }
            }
        }
        /// <summary>
        /// リンク時に使用するパラメータの名前を取得する
        /// </summary>
        /// <returns>パラメータリスト</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Design, route and geometry parameter IDs are appended to the base list for parameter
            // linking.
            StringCollection ret = base.GetParameterNamesOfParameterLink();
            ret.Add("Design.PenColor");
            ret.Add("Design.PenWidth");
            ret.Add("Design.PenPattern");
            ret.Add("Design.HatchStyleType");
            ret.Add("Design.HatchPitch");
            ret.Add("Design.HatchWidth");
            ret.Add("Design.Paint");
            ret.Add("Design.CGColor");
            ret.Add("Route.BaseFloorName");
            ret.Add("Route.Height");
            ret.Add("Route.TopHeight");
            ret.Add("Route.BottomHeight");
            ret.Add("Route.Thickness_Machine");
            ret.Add("Route.Radius");
            ret.Add("Route.Theta");
            ret.Add("Geometry.CenterPointOfLower");
            ret.Add("Geometry.CenterPointOfUpper");
            ret.Add("Geometry.FocusPoint");
            ret.Add("Geometry.CenterPoint");
            ret.Add("Geometry.DeflectionPoint");
            GC.KeepAlive(this);
            return ret;
        }
        #endregion

        #region IMoveの実装
        /// <summary>
        /// エンティティを移動する
        /// </summary>
        /// <param name="arg">MoveArg</param>
        public virtual void Move(MoveArg arg)
        {
            this.Backup();
            // Only the base point moves; vector, normal and sizes stay unchanged.
            this.basePoint += arg.MoveVector;
            GC.KeepAlive(this);
        }
        #endregion

        #region IRotateの実装
        /// <summary>
        /// エンティティを回転する
        /// </summary>
        /// <param name="arg">RotateArg</param>
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();
            // The base point is rotated about arg.BasePoint by shifting to the origin, rotating
            // and shifting back. For a 90° turn about Z around (100,0,0), base (200,0,0) becomes
            // (100,100,0).
            this.basePoint -= arg.BasePoint;
            this.basePoint *= arg.RotateMatrix;
            // Direction vectors get the rotation only, with no translation.
            this.normal *= arg.RotateMatrix;
            this.vector *= arg.RotateMatrix;
            this.basePoint += arg.BasePoint;
            GC.KeepAlive(this);
        }
        #endregion

        #region IScaleの実装
        /// <summary>
        /// エンティティを拡大縮小する
        /// </summary>
        /// <param name="arg">ScaleArg</param>
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            // Without PartsScale this only calls Backup and changes nothing.
            if (arg.PartsScale)
            {
                // With PartsScale the base point scales about arg.BasePoint, and radius and
                // thickness scale by the same factor, while theta is kept. At factor 2 about the
                // origin, base (100,0,0), radius 500 and thickness 300 become (200,0,0), 1000 and
                // 600.
                this.basePoint -= arg.BasePoint;
                this.basePoint *= arg.Scale;
                this.basePoint += arg.BasePoint;
                this.thickness = arg.Scale * this.thickness;
                this.radius = arg.Scale * this.radius;
            }
        }
        #endregion

        #region IReverseの実装
        /// <summary>
        /// エンティティを反転する
        /// </summary>
        /// <param name="arg">ReverseArg</param>
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();
            // The base point is mirrored about arg.BasePoint by shifting to the origin, reversing
            // axes and shifting back.
            this.basePoint -= arg.BasePoint;
            this.basePoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            // Only with PartsReverse are the flag toggled and the vector mirrored. In that call
            // the X and Y flags are passed in swapped order.
            if (arg.PartsReverse)
            {
                bool rev = !this.IsReverse;
                this.isReverse = rev;
                this.vector.Reverse(arg.ReverseY, arg.ReverseX, arg.ReverseZ);
            }
            this.basePoint += arg.BasePoint;
            GC.KeepAlive(this);
        }
        #endregion

        #region IMeasureの実装
        /// <summary>
        /// 計測する点の移動を行う
        /// </summary>
        /// <param name="arg">MeasureArg</param>
        /// <returns>成功したら true</returns>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            double meas = 0;
            string val = null;
            // A measure needs two different point names.
            if (arg.BasePointName == arg.MovePointName)
            {
                GC.KeepAlive(this);
                return false;
            }
            val = null;
            // Both names must be known to GetParameter and yield point text. A name such as Theta
            // resolves to a number, which is then passed to Point.Parse.
            if (!this.GetParameter(arg.BasePointName, ref val))
            {
                GC.KeepAlive(this);
                return false;
            }
            Math.Point bp = Math.Point.Parse(val);
            if (!this.GetParameter(arg.MovePointName, ref val))
            {
                GC.KeepAlive(this);
                return false;
            }
            Math.Point mp = Math.Point.Parse(val);
            // Backup runs here once both points are resolved, even if no branch below applies and
            // false is returned.
            this.Backup();
            // The radial case is checked first. Any pair with one Center label and one Right or
            // OnLineOf label adjusts the arc, even if it also pairs OfLower with OfUpper.
            if ((arg.BasePointLabel.StartsWith("Center") || arg.MovePointLabel.StartsWith("Center")) &&
                (arg.BasePointLabel.StartsWith("Right") || arg.MovePointLabel.StartsWith("Right") ||
                arg.BasePointLabel.StartsWith("OnLineOf") || arg.MovePointLabel.StartsWith("OnLineOf")))
            {
                Math.Arc arc = this.GetArc();
                if (!arg.MeasureMoveArc(ref arc, bp, mp))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // The radius is rounded by its setter. The centre goes through the BasePoint
                // setter, so a shift within IsNear tolerance is dropped.
                this.Radius = arc.Radius;
                this.BasePoint = arc.Center;
                return true;
            }
            // The depth case applies when one label ends in OfLower and the other in OfUpper, in
            // either order.
            if ((arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfUpper")) || (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower")))
            {
                // The rectangle describes the section at the base point: width radius, height
                // thickness, orientation from the stored normal and vector.
                Math.Rectangle rect = new Math.Rectangle();
                rect.Center = this.basePoint;
                rect.Normal = this.normal;
                rect.Vector = this.vector;
                rect.Width = this.radius;
                rect.Height = this.thickness;
                if (!arg.MeasureMoveDepth(rect, ref meas, bp, mp, false))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // When the moved point is on the lower side, the base shifts against the normal by
                // the growth so the upper face stays put. Thickness 300 measured to 400 moves the
                // base by -normal*100. Otherwise the lower face stays and only the thickness
                // changes.
                if (arg.MovePointLabel.EndsWith("OfLower"))
                {
                    Math.Point v = -this.normal * (meas - this.Thickness);
                    this.basePoint += v;
                    this.Thickness = meas;
                }
                else
                {
                    this.Thickness = meas;
                }
                return true;
            }
            // Any other label pair returns false; the earlier Backup is not undone.
            return false;
        }
        #endregion

        #region ICreatePrimitiveListの実装
        /// <summary>
        /// プリミティブのリストを作成する
        /// </summary>
        /// <returns>PrimitiveList</returns>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList ret = new PrimitiveList();
            // The list holds the one primitive from GetPrimitive.
            ret.Add(this.GetPrimitive());
            GC.KeepAlive(this);
            return ret;
        }
        #endregion

        #region IModifyOnAxisの実装
        /// <summary>
        /// 軸上の移動を行う
        /// </summary>
        /// <param name="arg">ModifyOnAxisArg</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Backup runs for any grip name, including names that match neither branch.
            this.Backup();
            double val;
            if (arg.Name == "CenterPointOfUpper")
            {
                // With basePointIsCenter the value is doubled and the base is not moved, so both
                // faces change together.
                if (arg.basePointIsCenter)
                {
                    this.thickness = Calc.GetAboveMinimumValue(false, this.thickness, arg.Value*2);
                }
                else
                {
                    val = arg.Value;
                    // Dragging the upper grip changes the thickness and leaves the base, and so
                    // the lower face, fixed.
                    this.thickness = Calc.GetAboveMinimumValue(false, this.Thickness, val);
                }
            }
            else if (arg.Name == "CenterPointOfLower")
            {
                if (arg.basePointIsCenter)
                {
                    this.thickness = Calc.GetAboveMinimumValue(false, this.thickness, arg.Value*2);
                }
                else
                {
                    val = arg.Value;
                    double v = Calc.GetAboveMinimumValue(false, this.Thickness, val);
                    // Dragging the lower grip moves the base against the normal by the change, so
                    // the upper face stays at the same place. For 300 → 350 the base moves by
                    // -normal*50, and the upper centre stays at old base + normal*300.
                    Math.Point p = -this.normal * (v - this.Thickness);
                    this.basePoint += p;
                    this.thickness = v;
                }
            }
        }
        #endregion

        #region IModifyAngleの実装
        /// <summary>
        /// 角度の変更を行う
        /// </summary>
        /// <param name="arg">ModifyAngleArg</param>
        public virtual void ModifyAngle(ModifyAngleArg arg)
        {
            this.Backup();
            // Backup runs first; the Theta setter below may add more.
            if (arg.Name == "TopPointOfPassLower")
            {
                double abs;
                double angle = arg.Angle;
                // The angle change goes through the setter, so it is rounded and compared before
                // being stored.
                this.Theta = this.Theta + angle;
                if (System.Math.Abs(this.Theta) > 360)
                {
                    // Whole turns are removed by integer division. 380 gives (int)380/360*360 =
                    // 360, leaving 20; 725 leaves 5. Exactly 360 is kept, so a full turn stays a
                    // cylinder.
                    abs = (int)System.Math.Abs(this.Theta) / 360 * 360;
                    this.Theta = this.Theta - abs;
                }
                // A zero or negative result is lifted by one turn, so -30 becomes 330.
                if (this.Theta <= 0)
                {
                    this.Theta = this.Theta + 360;
                }
            }
        }
        #endregion

        #region IModifyRadiusOfCircleの実装
        /// <summary>
        /// 円周上の移動を行う
        /// </summary>
        /// <param name="arg">ModifyRadiusOfCircleArg</param>
        public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
        {
            // Backup runs even when the grip name does not match and nothing changes.
            this.Backup();
            if(arg.Name != "RightBottomPointOfLower")
            {
                GC.KeepAlive(this);
                return;
            }
            Math.Point v;
            // The requested radius is rounded before use. dist below is the change from the
            // current radius.
            double setValue = Calc.RoundEntity(arg.Radius);
            if (arg.IsBaseOppositePoint)
            {
                // For a grip based on the opposite point, the base moves by arg.Vector*dist, less
                // GetNormal scaled by Math.Point.Valvavan of the normal and that offset. Going
                // from 500 to 600 gives dist 100.
                double dist = setValue - this.Radius;
                v = arg.Vector * dist;
                Math.Point h = this.GetNormal();
                Math.Point vh = h * Math.Point.Valvavan(h, v);
                v -= vh;
                Math.Point bp = this.BasePoint + v;
                this.BasePoint = bp;
            }
            // The radius is written through its setter after any base move.
            this.Radius = setValue;
        }
        #endregion

        #region プライベート関数
        /// <summary>
        /// Full-turn shape: the lower disc sits at the base point with the effective start vector
        /// and the raw normal, and depth equals thickness. Design attributes are copied so drawing
        /// and shading use the entity's style.
        /// </summary>
        private Primitives.Cylinder GetCylinderBase()
        {
            Primitives.Cylinder cy = new Primitives.Cylinder();
            cy.Depth = thickness;
            cy.ShapeOfLower.Center = basePoint;
            Math.Point v = GetVector();
            cy.ShapeOfLower.Vector = v;
            cy.ShapeOfLower.Normal = normal;
            cy.ShapeOfLower.Radius = radius;
            cy.Paint = this.Paint;
            cy.PenColor = this.PenColor;
            cy.PenWidth = this.PenWidth;
            cy.PenPattern = this.PenPattern;
            cy.HatchStyle = this.HatchStyle;
            cy.HatchPitch = this.HatchPitch;
            cy.HatchWidth = this.HatchWidth;
            cy.CGColor = this.CGColor;
            return cy;
        }
        /// <summary>
        /// Bent-box shape. The start cross-section is centred half a thickness along the normal and
        /// half a radius along the effective start vector. With base at the origin, vector X,
        /// normal Z, radius 500 and thickness 300, its centre is (250,0,150). The section is radius
        /// wide and thickness high, its normal is YVector, and the deflection is half the radius.
        /// </summary>
        private Primitives.CubeBend GetCubeBendBase()
        {
            Primitives.CubeBend de = new Primitives.CubeBend();
            de.Theta = theta;
            de.Deflection = radius * 0.5;
            Math.Point sv = GetVector() * (radius * 0.5);
            Math.Point th = normal * (thickness * 0.5);
            Math.Point bp = basePoint + th + sv;
            de.ShapeOfLower.Center = bp;
            Math.Point v = GetVector();
            de.ShapeOfLower.Vector = v;
            Math.Point n = YVector;
            de.ShapeOfLower.Normal = n;
            de.ShapeOfLower.Height = thickness;
            de.ShapeOfLower.Width = radius;
            de.Paint = this.Paint;
            de.PenColor = this.PenColor;
            de.PenWidth = this.PenWidth;
            de.PenPattern = this.PenPattern;
            de.HatchStyle = this.HatchStyle;
            de.HatchPitch = this.HatchPitch;
            de.HatchWidth = this.HatchWidth;
            de.CGColor = this.CGColor;
            return de;
        }
        private Primitive GetPrimitive()
        {
            // The 0.1 tolerance selects the cylinder: theta 359.95 gives a cylinder, while 359.8
            // gives a bent box.
            if (Calc.IsNearValue(theta, 360.0, 0.1))
            {
                GC.KeepAlive(this);
                return GetCylinderBase();
            }
            return GetCubeBendBase();
        }

        /// <summary>
        /// Effective start direction: the stored vector, negated when isReverse is set.
        /// </summary>
        private Math.Point GetVector()
        {
            if (isReverse)
            {
                Math.Point v = -vector;
                GC.KeepAlive(this);
                return v;
            }
            GC.KeepAlive(this);
            return vector;
        }

        /// <summary>
        /// Rotates the effective start direction by theta about the effective normal, so the end
        /// direction also follows isReverse.
        /// </summary>
        private Math.Point GetEndVector()
        {
            Matrix my = Matrix.RotationV(GetNormal(), theta);
            Math.Point vc = GetVector() * my;
            GC.KeepAlive(this);
            return vc;
        }

        /// <summary>
        /// Effective axis: the stored normal, negated when isReverse is set.
        /// </summary>
        private Math.Point GetNormal()
        {
            if (isReverse)
            {
                Math.Point v = -normal;
                GC.KeepAlive(this);
                return v;
            }
            GC.KeepAlive(this);
            return normal;
        }
        /// <summary>
        /// Arc from angle 0 over theta degrees around the effective normal. The effective start
        /// vector fixes where angle 0 lies, and the radius is the entity radius.
        /// </summary>
        private Math.Arc GetArc()
        {
            Math.Arc a = new Math.Arc();
            a.Center = this.BasePoint;
            Math.Point nr = this.GetNormal();
            a.Normal = nr;
            Math.Point vc = this.GetVector();
            a.Vector = vc;
            a.Radius = this.Radius;
            a.StartAngle = 0;
            a.SweepAngle = this.Theta;
            return a;
        }
        /// <summary>
        /// Computes this base point's coordinates in the linked entity's frame. The frame uses its
        /// vector (flipped when the difference XOR its reverse flag is true), its YVector and its
        /// normal, with Math.Point.Valvavan applied to each axis. NotifyLinkage rebuilds the base
        /// from these three numbers along the same axes.
        /// </summary>
        private string GetLinkageItemParameter1(Entity machine, bool inversionDifference)
        {
            string tk = null;
            Math.Point v = new Math.Point();
            if (machine.GetParameter("Vector", ref tk))
            {
                v = Math.Point.Parse(tk);
            }
            else
            {
                v = Math.Point.XVector;
            }
            string rev = null;
            if (!machine.GetParameter("PartsReverse", ref rev))
            {
                rev = "False";
            }
            bool revThis = StringConvert.ToBoolean(rev);
            bool rev3 =inversionDifference ^ revThis;
            if (rev3)
            {
                v.Reverse();
            }
            Math.Point y = new Math.Point();
            if (machine.GetParameter("YVector", ref tk))
            {
                y = Math.Point.Parse(tk);
            }
            else
            {
                y = Math.Point.YVector;
            }
            Math.Point n = new Math.Point();
            if (machine.GetParameter("Normal", ref tk))
            {
                n = Math.Point.Parse(tk);
            }
            else
            {
                n = Math.Point.ZVector;
            }
            Math.Point a = this.BasePoint - machine.BasePoint;
            double dx = Math.Point.Valvavan(a, v);
            double dy = Math.Point.Valvavan(a, y);
            double dz = Math.Point.Valvavan(a, n);
            Math.Point local = new Math.Point(dx, dy, dz);
            string str = local.ToString();
            GC.KeepAlive(this);
            return str;
        }
        /// <summary>
        /// Expresses this entity's stored normal and vector in the linked entity's plane frame via
        /// Matrix.ToPlane, joined by '|'. NotifyLinkage splits on '|' and maps back with
        /// Matrix.FromPlane.
        /// </summary>
        private string GetLinkageItemParameter2(Entity machine)
        {
            string tk = null;
            Math.Point n = new Math.Point();
            tk = string.Empty;
            if (machine.GetParameter("Normal", ref tk))
            {
                n = Math.Point.Parse(tk);
            }
            else
            {
                n = Math.Point.ZVector;
            }
            Math.Point v = new Math.Point();
            tk = string.Empty;
            if (machine.GetParameter("Vector", ref tk))
            {
                v = Math.Point.Parse(tk);
            }
            else
            {
                v = Math.Point.XVector;
            }
            // The unreversed linked vector is used here; NotifyLinkage uses the same unreversed
            // vector on the way back.
            Matrix mt = Matrix.ToPlane(n, v);
            Math.Point nn = this.Normal * mt;
            Math.Point vn = this.Vector * mt;
            string str = nn.ToString() + '|' + vn.ToString();
            GC.KeepAlive(this);
            return str;
        }
        private string GetLinkageItemParameter3(Entity machine)
        {
            string tk = null;
            if (!machine.GetParameter("PartsReverse", ref tk))
            {
                tk = "False";
            }
            // True when this entity's reverse flag differs from the linked entity's flag (a
            // missing flag counts as False). NotifyLinkage XORs this with the linked entity's
            // current flag.
            bool b = (this.isReverse != StringConvert.ToBoolean(tk));
            string str = b.ToString();
            GC.KeepAlive(this);
            return str;
        }
        /// <summary>
        /// Builds all three link strings from the current pose. The reverse difference is computed
        /// first because parameter1 needs it, and it is also appended to parameter1 after '|',
        /// where NotifyLinkage reads it as linkage1[1].
        /// </summary>
        public override void AddLinkForMaintenanceSpace(Entity entity)
        {
            string rev = GetLinkageItemParameter3(entity);
            string parameter1 = GetLinkageItemParameter1(entity, StringConvert.ToBoolean(rev));
            string parameter2 = GetLinkageItemParameter2(entity);
            string key = MaintenanceSpaceLinkageName;
            this.AddLinkageItem(key, entity, parameter1 + "|" + rev, parameter2);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
