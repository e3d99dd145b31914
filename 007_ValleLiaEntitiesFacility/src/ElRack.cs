/*
 * Models a straight electrical run (rack, duct, raceway or busduct) between two end items,
 * items[1] as the start and items[2] as the end, and derives its geometry, heights, lengths and
 * aggregate records from them. Points along the run come from interpolating between the two end
 * points, shifted by half the rack height along the start item's Normal or by half the width along
 * its YVector. Top, bottom and center heights come from an end item's Z plus a signed half-size
 * offset, and the floor variants pass those through the base floor conversion. Busduct settings
 * and the both-sides flag live in fields whose setters call base.Backup only when the value
 * differs. Width and height setters write both end sizes and then reapply the bottom height read
 * beforehand. Aggregation picks a group key and caption from EntityType and returns one length
 * record, or one record per zone with a non-zero sum.
 */
namespace ValleLia.Entities.Facility {
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    
    
    [Serializable()]
    public partial class ElRack : ElRackParts, IModifyOnAxis, IRoute, IMeasureWHNotation, IDordeNoExport {
        
        /// <summary>
        /// Stored value behind BusductSideCoverVector; changes made through the property are
        /// preceded by base.Backup.
        /// </summary>
        private BusductSideCoverVectors busductSideCoverVector;

        /// <summary>
        /// The side-cover directions by where the cover stands against the section: parallel
        /// covers the short side, perpendicular the long side.
        /// </summary>
        public static class BusductSideCoverVectorFlag
        {
            public const BusductSideCoverVectors Parallel = BusductSideCoverVectors.ShortLength;
            public const BusductSideCoverVectors Perpendicular = BusductSideCoverVectors.LongLength;
        }
        
        /// <summary>
        /// Stored side cover width, where zero means unset: the BusductSideCoverWidth getter then
        /// falls back to parts system data and finally to 25.
        /// </summary>
        private double busductSideCoverWidth;
        
        /// <summary>
        /// Stored duct case width, where zero means unset: the BusductDuctCaseWidth getter then
        /// derives a value from the flange width system data or uses 50.
        /// </summary>
        private double busductDuctCaseWidth;
        
        /// <summary>
        /// When true, aggregation uses the straight busduct caption with an edge flange instead of
        /// the plain straight caption.
        /// </summary>
        private bool busductIsTerminalFlange;
        
        /// <summary>
        /// Hide area lists keyed by uint, exposed through HideAreas; the field stays null until a
        /// caller assigns it.
        /// </summary>
        private Dictionary<uint, HideAreaList> hideAreas = null;
        
        /// <summary>
        /// When true, aggregation uses the both-sides rack caption, and EnablePropertyRackCoverType
        /// turns off the cover type property.
        /// </summary>
        private bool isBothSides;
        
        public ElRack() {
        }
        
        /// <summary>
        /// Point on the segment between the raw start and end item points, controlled by
        /// interpolater; unlike the OnLine indexer, it ignores busduct insert points.
        /// </summary>
        private Point get_OnLinePoint(double interpolater) {
            Point point = this.items[2].Point;
            Point result = Line.Lerp(this.items[1].Point, point, interpolater);
            GC.KeepAlive(this);
            return result;
        }
        
        /// <summary>
        /// Same interpolation as get_OnLinePoint, but both ends are first moved half the rack
        /// height along the start item's Normal, so the line runs along the top face centre: with
        /// RackHeight 200, each end moves 100. The end item's own Normal is not consulted.
        /// </summary>
        private Point get_OnLineTopCenter(double interpolater) {
            Point point;
            Point point2;
            Point point3 = (this.items[1].Normal * this.RackHeight) * 0.5;
            point2 = this.items[2].Point+point3;
            point = this.items[1].Normal * this.RackHeight * 0.5;
            Point result = Line.Lerp(this.items[1].Point+point, point2, interpolater);
            GC.KeepAlive(this);
            return result;
        }
        
        /// <summary>
        /// Mirror of get_OnLineTopCenter: both ends move half the rack height against the start
        /// item's Normal, tracing the bottom face centre.
        /// </summary>
        private Point get_OnLineBottomCenter(double interpolater) {
            Point point;
            Point point2;
            Point point3 = (this.items[1].Normal * this.RackHeight) * 0.5;
            point2 = this.items[2].Point-point3;
            point = this.items[1].Normal * this.RackHeight * 0.5;
            Point result = Line.Lerp(this.items[1].Point-point, point2, interpolater);
            GC.KeepAlive(this);
            return result;
        }
        
        /// <summary>
        /// Both ends move half the rack width along the start item's YVector, giving the centre
        /// line of that side: with RackWidth 300, each end shifts 150.
        /// </summary>
        private Point get_OnLineRightCenter(double interpolater) {
            Point point;
            Point point2;
            Point point3 = (this.items[1].YVector * this.RackWidth) * 0.5;
            point2 = this.items[2].Point+point3;
            point = this.items[1].YVector * this.RackWidth * 0.5;
            Point result = Line.Lerp(this.items[1].Point+point, point2, interpolater);
            GC.KeepAlive(this);
            return result;
        }
        
        /// <summary>
        /// Mirror of get_OnLineRightCenter: both ends move half the rack width against the start
        /// item's YVector.
        /// </summary>
        private Point get_OnLineLeftCenter(double interpolater) {
            Point point;
            Point point2;
            Point point3 = (this.items[1].YVector * this.RackWidth) * 0.5;
            point2 = this.items[2].Point-point3;
            point = this.items[1].YVector * this.RackWidth * 0.5;
            Point result = Line.Lerp(this.items[1].Point-point, point2, interpolater);
            GC.KeepAlive(this);
            return result;
        }
        
        // The handle code names the same on-line points in method form.
        private Point GetOnLinePoint(double interpolater) {
            return this.get_OnLinePoint(interpolater);
        }
        
        private Point GetOnLineTopCenter(double interpolater) {
            return this.get_OnLineTopCenter(interpolater);
        }
        
        private Point GetOnLineBottomCenter(double interpolater) {
            return this.get_OnLineBottomCenter(interpolater);
        }
        
        private Point GetOnLineRightCenter(double interpolater) {
            return this.get_OnLineRightCenter(interpolater);
        }
        
        private Point GetOnLineLeftCenter(double interpolater) {
            return this.get_OnLineLeftCenter(interpolater);
        }
        
        /// <summary>
        /// ラック側面のサイズ変更ボタン（その辺に置き、辺の向きに回す）。
        /// </summary>
        private Trackers CreateRectRouteSizeChangeTrackers(IDrawingSurface drawingSurface, Point point, double angle) {
            return this.CreateRouteSizeChangeTrackers(drawingSurface, point, angle);
        }
        
        /// <summary>
        /// Bottom height of the chosen end item, re-expressed against BaseFloorName through
        /// GetReviceHeightFromFloor; the top and center variants below follow the same pattern with
        /// their own absolute heights.
        /// </summary>
        private double get_FloorBottomHeight(int index) {
            return base.GetReviceHeightFromFloor(this.get_BottomHeight(index), this.BaseFloorName);
        }
        
        private double get_FloorTopHeight(int index) {
            return base.GetReviceHeightFromFloor(this.get_TopHeight(index), this.BaseFloorName);
        }
        
        private double get_FloorCenterHeight(int index) {
            return base.GetReviceHeightFromFloor(this.get_CenterHeight(index), this.BaseFloorName);
        }
        
        /// <summary>
        /// An assignment equal to the current value is ignored, so a no-op set takes no backup.
        /// </summary>
        public BusductSideCoverVectors BusductSideCoverVector {
            get {
                return this.busductSideCoverVector;
            }
            set {
                if ((this.BusductSideCoverVector!=value)) {
                    base.Backup();
                    this.busductSideCoverVector = value;
                }
            }
        }
        
        /// <summary>
        /// Girder inversion on bends is offered only while the entity is shown as a rack.
        /// </summary>
        public override bool CanElRackBendInvertGirderPosition {
            get {
                return (this.ShowType==ElRackParts.ShowTypes.Rack);
            }
        }
        
        /// <summary>
        /// Fallback chain when the stored field is zero: the "フランジ厚み" parts system data is parsed,
        /// and if that also yields 0, the width is 25. A non-zero stored value is returned as is.
        /// </summary>
        public double BusductSideCoverWidth {
            get {
                double result = this.busductSideCoverWidth;
                if ((result==0)) {
                    result = StringConvert.ToDouble(base.get_PartsSystemData("フランジ厚み"));
                    if ((result==0)) {
                        result = 25;
                    }
                }
                GC.KeepAlive(this);
                return result;
            }
            set {
                // The comparison goes through the getter, which substitutes defaults. With the
                // field still 0 and the default resolving to 25, assigning 25 does nothing and the
                // field stays 0.
                if ((this.BusductSideCoverWidth!=value)) {
                    base.Backup();
                    this.busductSideCoverWidth = value;
                }
            }
        }
        
        /// <summary>
        /// When the stored field is zero, "フランジ幅" is read from parts system data. If that also
        /// gives 0, the width is 50; otherwise the case width is the smaller section side minus two
        /// flanges.
        /// </summary>
        public double BusductDuctCaseWidth {
            get {
                double result = this.busductDuctCaseWidth;
                if ((result==0)) {
                    result = StringConvert.ToDouble(base.get_PartsSystemData("フランジ幅"));
                    if ((result==0)) {
                        result = 50;
                    }
                    else {
                        // Worked example: rack 300 wide and 200 high with a flange value of 20
                        // gives min(300, 200) - 40 = 160.
                        result = Math.Min(this.RackWidth, this.RackHeight)-(result*2);
                    }
                }
                GC.KeepAlive(this);
                return result;
            }
            set {
                // As with BusductSideCoverWidth, the comparison uses the derived getter value, so
                // assigning the current default leaves the zero field untouched.
                if ((this.BusductDuctCaseWidth!=value)) {
                    base.Backup();
                    this.busductDuctCaseWidth = value;
                }
            }
        }
        
        public bool BusductIsTerminalFlange {
            get {
                return this.busductIsTerminalFlange;
            }
            set {
                // The comparison uses the raw field, so every real change is backed up before it
                // is stored.
                if ((this.busductIsTerminalFlange!=value)) {
                    base.Backup();
                    this.busductIsTerminalFlange = value;
                }
            }
        }
        
        public bool IsBothSides {
            get {
                return this.isBothSides;
            }
            set {
                if ((this.isBothSides!=value)) {
                    base.Backup();
                    this.isBothSides = value;
                }
            }
        }
        
        /// <summary>
        /// Straight distance between the start and end item points. For busducts, each end whose
        /// InsertTypeName is "オス" adds its InsertLength.
        /// </summary>
        public double RackLength {
            get {
                double length;
                ChainedItem item = this.items[1];
                ChainedItem item2 = this.items[2];
                if (((item!=null)
                            && (item2!=null))) {
                    length = item.Point.Distance(item2.Point);
                    if (this.IsElBusduct()) {
                        // When IsZeroRackLengthByInsertTypeName reports true, the length is 0
                        // whatever the distance, and no insert lengths are added.
                        if (this.IsZeroRackLengthByInsertTypeName()) {
                            return 0;
                        }
                        // Example: ends 1000 apart with a 50 insert at the start only gives 1050;
                        // with 50 at both ends it gives 1100.
                        if ((item.InsertTypeName=="オス")) {
                            length = item.InsertLength+length;
                        }
                        if ((item2.InsertTypeName=="オス")) {
                            length = item2.InsertLength+length;
                        }
                    }
                    GC.KeepAlive(this);
                    return length;
                }
                // When either end item is missing, the length is 0.
                return 0;
            }
        }
        
        /// <summary>
        /// Returns BaseFloorName when it is set. Otherwise it asks GetReviceHeight for the floor
        /// containing a reference Z: the first chained item's centre when more than one chained
        /// item exists, else BasePoint.
        /// </summary>
        public string BaseFloorName1 {
            get {
                double Height = 0;
                string retValue = null;
                if (string.IsNullOrEmpty(this.BaseFloorName)) {
                    if (((this.ChainedItems!=null)
                                && (this.ChainedItems.Count>1))) {
                        Point CenterPoint = this.get_ChainedItem(1).CenterPoint;
                        // Only the floor name written through the first ref argument is used; the
                        // height written into Height is discarded.
                        this.GetReviceHeight(CenterPoint.Z, ref retValue, ref Height);
                    }
                    else {
                        Point BasePoint = this.BasePoint;
                        this.GetReviceHeight(BasePoint.Z, ref retValue, ref Height);
                    }
                }
                else {
                    retValue = this.BaseFloorName;
                }
                return retValue;
            }
        }
        
        /// <summary>
        /// Always the same value as BaseFloorName1.
        /// </summary>
        public string BaseFloorName2 {
            get {
                return this.BaseFloorName1;
            }
        }
        
        /// <summary>
        /// Centre-line length used by aggregation in centre-length mode. It takes the line length
        /// of the container node's movement when there is one, otherwise the distance between the
        /// centre points of chained items 2 and 1.
        /// </summary>
        public double LengthCenterLines {
            get {
                ContainerNode CNode = this.GetContainerNode();
                if ((CNode!=null)) {
                    Line line = CNode.Movement.GetLine();
                    double result = line.Length();
                    GC.KeepAlive(this);
                    return result;
                }
                else {
                    Point StartPoint = this.get_ChainedItem(2).CenterPoint;
                    Point EndPoint = this.get_ChainedItem(1).CenterPoint;
                    double length = EndPoint.Distance(StartPoint);
                    GC.KeepAlive(this);
                    return length;
                }
            }
        }
        
        /// <summary>
        /// Absolute top Z at the end item selected by index. It returns BasePoint.Z unless both end
        /// items exist and the item's size is a rectangular duct type.
        /// </summary>
        public double get_TopHeight(int index) {
            ChainedItem item;
            ChainedItem item2;
            Point YVector;
            Point Normal;
            double retValue = this.BasePoint.Z;
            ChainedItem item3 = this.items[1];
            item2 = this.items[2];
            item = this.items[((short)(index))];
            if ((((item3!=null)
                        && (item2!=null))
                        && item.Size.IsRectDuctType())) {
                retValue = item.Point.Z;
                Point zVector = Point.ZVector;
                // A run parallel to Z keeps the item point's Z unchanged, since no half-size
                // offset is applied in that case.
                if ((item.Vector.IsParallel(zVector)!=true)) {
                    YVector = this.YVector;
                    Normal = this.Normal;
                    // Whichever of the rack's Normal and YVector has the larger Z component
                    // decides the offset: half the height along Normal, or half the width along
                    // YVector.
                    if ((Math.Abs(YVector.Z)<Math.Abs(Normal.Z))) {
                        double d;
                        Normal = this.Normal;
                        // The sign of d follows Normal.Z so the offset points up. With item Z 3000
                        // and RackHeight 200, Normal (0,0,1) gives d = 0.5 and 3100, and Normal
                        // (0,0,-1) gives d = -0.5, offset (0,0,100), and again 3100.
                        if ((Normal.Z<0)) {
                            d = -0.5;
                        }
                        else {
                            d = 0.5;
                        }
                        Point factor = (this.Normal*this.RackHeight)*d;
                        Point temp = item.Point+factor;
                        retValue = temp.Z;
                    }
                    else {
                        // Width branch: d follows YVector.Z the same way. With RackWidth 300 and
                        // YVector (0,0,1), the top is item Z + 150.
                        double d;
                        YVector = this.YVector;
                        if ((YVector.Z<0)) {
                            d = -0.5;
                        }
                        else {
                            d = 0.5;
                        }
                        Point factor = (this.YVector*this.RackWidth)*d;
                        Point temp = item.Point+factor;
                        retValue = temp.Z;
                    }
                }
            }
            GC.KeepAlive(this);
            return retValue;
        }
        
        /// <summary>
        /// Top height measured at the start item.
        /// </summary>
        public override double TopHeight {
            get {
                double tmp = this.get_TopHeight(1);
                return tmp;
            }
        }
        
        /// <summary>
        /// Mirror of get_TopHeight with d negated, so the half offset points down. With item Z
        /// 3000, RackHeight 200 and Normal (0,0,1), the result is 2900; the same fallbacks to
        /// BasePoint.Z and to the plain item Z apply.
        /// </summary>
        public double get_BottomHeight(int index) {
            ChainedItem item;
            ChainedItem item2;
            Point YVector;
            Point Normal;
            double retValue = this.BasePoint.Z;
            ChainedItem item3 = this.items[1];
            item2 = this.items[2];
            item = this.items[((short)(index))];
            if ((((item3!=null)
                        && (item2!=null))
                        && item.Size.IsRectDuctType())) {
                retValue = item.Point.Z;
                Point zVector = Point.ZVector;
                if ((item.Vector.IsParallel(zVector)!=true)) {
                    YVector = this.YVector;
                    Normal = this.Normal;
                    if ((Math.Abs(YVector.Z)<Math.Abs(Normal.Z))) {
                        double d;
                        Normal = this.Normal;
                        if ((Normal.Z<0)) {
                            d = 0.5;
                        }
                        else {
                            d = -0.5;
                        }
                        Point factor = (this.Normal*this.RackHeight)*d;
                        Point temp = item.Point+factor;
                        retValue = temp.Z;
                    }
                    else {
                        double d;
                        YVector = this.YVector;
                        if ((YVector.Z<0)) {
                            d = 0.5;
                        }
                        else {
                            d = -0.5;
                        }
                        Point factor = (this.YVector*this.RackWidth)*d;
                        Point temp = item.Point+factor;
                        retValue = temp.Z;
                    }
                }
            }
            GC.KeepAlive(this);
            return retValue;
        }
        
        public override double BottomHeight {
            get {
                double tmp = this.get_BottomHeight(1);
                return tmp;
            }
        }
        
        /// <summary>
        /// Item point Z for a rectangular duct type with both ends present, else BasePoint.Z; no
        /// half-size offset is applied.
        /// </summary>
        public double get_CenterHeight(int index) {
            ChainedItem item;
            ChainedItem item3;
            double retValue = this.BasePoint.Z;
            ChainedItem item2 = this.items[1];
            item3 = this.items[2];
            item = this.items[((short)(index))];
            if (((item2!=null)
                        && (item3!=null))) {
                if (item.Size.IsRectDuctType()) {
                    retValue = item.Point.Z;
                }
            }
            GC.KeepAlive(this);
            return retValue;
        }
        
        public override double CenterHeight {
            get {
                double tmp = this.get_CenterHeight(1);
                return tmp;
            }
        }
        
        /// <summary>
        /// Rejects values equal to the current one or near zero. Otherwise it writes Size.Value1 on
        /// both end items that exist, after a backup.
        /// </summary>
        public override double RackWidth1 {
            set {
                if (((this.RackWidth1!=value)
                            && (ValleLia.Math.Calc.IsNearZero(value)!=true))) {
                    // A negative value falls into the empty branch, so nothing changes and no
                    // backup is taken.
                    if ((value<0)) {
                    }
                    else {
                        base.Backup();
                        ChainedItem item2;
                        // Read before the sizes change and passed to SetBottomHeight afterwards,
                        // so the bottom height from before the resize is reapplied once both ends
                        // carry the new size.
                        double BottomHeight = this.BottomHeight;
                        ChainedItem item = this.get_ChainedItem(1);
                        if ((item!=null)) {
                            item.Size.Value1 = value;
                        }
                        item2 = this.get_ChainedItem(2);
                        if ((item2!=null)) {
                            item2.Size.Value1 = value;
                        }
                        this.SetBottomHeight(BottomHeight);
                    }
                }
                else{GC.KeepAlive(this);}
            }
        }
        
        /// <summary>
        /// Same checks and steps as RackWidth1, including writing Size.Value1 on both end items and
        /// reapplying the earlier bottom height.
        /// </summary>
        public override double RackWidth2 {
            set {
                if (((this.RackWidth2!=value)
                            && (ValleLia.Math.Calc.IsNearZero(value)!=true))) {
                    if ((value<0)) {
                    }
                    else {
                        base.Backup();
                        ChainedItem item2;
                        double BottomHeight = this.BottomHeight;
                        ChainedItem item = this.get_ChainedItem(1);
                        if ((item!=null)) {
                            item.Size.Value1 = value;
                        }
                        item2 = this.get_ChainedItem(2);
                        if ((item2!=null)) {
                            item2.Size.Value1 = value;
                        }
                        this.SetBottomHeight(BottomHeight);
                    }
                }
                else{GC.KeepAlive(this);}
            }
        }
        
        /// <summary>
        /// Same flow as RackWidth1, but writes Size.Value2 on both end items before reapplying the
        /// bottom height.
        /// </summary>
        public override double RackHeight1 {
            set {
                if (((this.RackHeight1!=value)
                            && (ValleLia.Math.Calc.IsNearZero(value)!=true))) {
                    if ((value<0)) {
                    }
                    else {
                        base.Backup();
                        ChainedItem item2;
                        double BottomHeight = this.BottomHeight;
                        ChainedItem item = this.get_ChainedItem(1);
                        if ((item!=null)) {
                            item.Size.Value2 = value;
                        }
                        item2 = this.get_ChainedItem(2);
                        if ((item2!=null)) {
                            item2.Size.Value2 = value;
                        }
                        this.SetBottomHeight(BottomHeight);
                    }
                }
                else{GC.KeepAlive(this);}
            }
        }
        
        /// <summary>
        /// Same flow as RackHeight1, writing Size.Value2 on both end items and reapplying the
        /// bottom height captured first.
        /// </summary>
        public override double RackHeight2 {
            set {
                if (((this.RackHeight2!=value)
                            && (ValleLia.Math.Calc.IsNearZero(value)!=true))) {
                    if ((value<0)) {
                    }
                    else {
                        base.Backup();
                        ChainedItem item2;
                        double BottomHeight = this.BottomHeight;
                        ChainedItem item = this.get_ChainedItem(1);
                        if ((item!=null)) {
                            item.Size.Value2 = value;
                        }
                        item2 = this.get_ChainedItem(2);
                        if ((item2!=null)) {
                            item2.Size.Value2 = value;
                        }
                        this.SetBottomHeight(BottomHeight);
                    }
                }
                else{GC.KeepAlive(this);}
            }
        }
        
        /// <summary>
        /// Start item point. For a busduct whose start insert type is "オス", the start item's
        /// InsertPoint is used instead, so the run begins at the insert's tip.
        /// </summary>
        public virtual Point StartPoint {
            get {
                Point retValue = this.items[1].Point;
                if (this.IsElBusduct()) {
                    string temp = "オス";
                    if ((this.items[1].InsertTypeName==temp)) {
                        retValue = this.items[1].InsertPoint;
                    }
                }
                GC.KeepAlive(this);
                return retValue;
            }
        }
        
        /// <summary>
        /// End item point, or the end item's InsertPoint when the run is a busduct and that end's
        /// insert type is "オス".
        /// </summary>
        public virtual Point EndPoint {
            get {
                Point retValue = this.items[2].Point;
                if (this.IsElBusduct()) {
                    string temp = "オス";
                    if ((this.items[2].InsertTypeName==temp)) {
                        retValue = this.items[2].InsertPoint;
                    }
                }
                GC.KeepAlive(this);
                return retValue;
            }
        }

        /// <summary>
        /// IndexerName makes the indexer appear as OnLine to other .NET languages. It interpolates
        /// between StartPoint and EndPoint, so busduct insert points shift the result, unlike
        /// get_OnLinePoint.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLine")]
        public Point this[double interpolater] {
            get {
                Point EndPoint = this.EndPoint;
                Point retValue = Line.Lerp(this.StartPoint, EndPoint, interpolater);
                GC.KeepAlive(this);
                return retValue;
            }
        }
        
        /// <summary>
        /// The start item's InsertPoint, read without checking busduct type or insert type name,
        /// unlike StartPoint.
        /// </summary>
        public Point InsertStartPoint {
            get {
                Point retValue = this.items[1].InsertPoint;
                GC.KeepAlive(this);
                return retValue;
            }
        }
        
        /// <summary>
        /// The end item's InsertPoint, read without the busduct and "オス" checks that EndPoint
        /// applies.
        /// </summary>
        public Point InsertEndPoint {
            get {
                Point retValue = this.items[2].InsertPoint;
                GC.KeepAlive(this);
                return retValue;
            }
        }
        
        /// <summary>
        /// One corner of the start section: point + Normal*Value2/2 + YVector*Value1/2. With Value1
        /// 300 and Value2 100, that is 50 along Normal and 150 along YVector. UpperPoint1 to
        /// UpperPoint4 walk the rectangle in order.
        /// </summary>
        public virtual Point UpperPoint1 {
            get {
                Point Normal;
                Point YVector = (this.items[1].YVector*this.Size.Value1)*0.5;
                Normal = this.items[1].Normal;
                Point retValue = ((this.items[1].Point+(Normal*this.Size.Value2)*0.5)+YVector);
                GC.KeepAlive(this);
                return retValue;
            }
        }
        
        /// <summary>
        /// Shares UpperPoint1's Normal side but takes the opposite YVector side.
        /// </summary>
        public virtual Point UpperPoint2 {
            get {
                Point Normal;
                Point YVector = (this.items[1].YVector*this.Size.Value1)*0.5;
                Normal = this.items[1].Normal;
                Point retValue = ((this.items[1].Point+(Normal*this.Size.Value2)*0.5)-YVector);
                GC.KeepAlive(this);
                return retValue;
            }
        }
        
        /// <summary>
        /// Diagonally opposite UpperPoint1: both half offsets are subtracted.
        /// </summary>
        public virtual Point UpperPoint3 {
            get {
                Point Normal;
                Point YVector = (this.items[1].YVector*this.Size.Value1)*0.5;
                Normal = this.items[1].Normal;
                Point retValue = ((this.items[1].Point-(Normal*this.Size.Value2)*0.5)-YVector);
                GC.KeepAlive(this);
                return retValue;
            }
        }
        
        /// <summary>
        /// Negative Normal side, positive YVector side, which closes the loop back toward
        /// UpperPoint1.
        /// </summary>
        public virtual Point UpperPoint4 {
            get {
                Point Normal;
                Point YVector = (this.items[1].YVector*this.Size.Value1)*0.5;
                Normal = this.items[1].Normal;
                Point retValue = ((this.items[1].Point-(Normal*this.Size.Value2)*0.5)+YVector);
                GC.KeepAlive(this);
                return retValue;
            }
        }
        
        /// <summary>
        /// Viewport clipping cuts this entity as a line.
        /// </summary>
        public override ValleLia.Drawing.ViewportClip.CutTypes ClipCutType {
            get {
                return ValleLia.Drawing.ViewportClip.CutTypes.Line;
            }
        }
        
        /// <summary>
        /// For an external entity, base.ExternalBasePoint is added to BasePoint; otherwise
        /// BasePoint is returned alone.
        /// </summary>
        public virtual Point DordeNoBasePoint {
            get {
                Point retValue;
                if (this.IsExternal) {
                    Point ElFormExternalBasePoint = base.ExternalBasePoint;
                    retValue = this.BasePoint+ElFormExternalBasePoint;
                }
                else {
                    retValue = this.BasePoint;
                }
                return retValue;
            }
        }
        
        /// <summary>
        /// Answers only the FilteringData export type; every other type returns null.
        /// </summary>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport) {
            if ((type!=IDordeNoExport.DordeNoExportType.FilteringData)) {
                return null;
            }
            // Ten slots, of which 0 (GUID), 1 (Appellation), 3 (purpose name, or empty text when
            // there is none) and 4 (BaseFloorName) are filled; the rest remain null.
            string[] retValue = new string[10];
            retValue[0] = this.GUID;
            retValue[1] = this.Appellation;
            Purpose purp = this.GetPurpose();
            if ((purp!=null)) {
                retValue[3] = purp.Name;
            }
            else {
                retValue[3] = "";
            }
            retValue[4] = this.BaseFloorName;
            return retValue;
        }
        
        public override bool EnableAggregate {
            get {
                return true;
            }
        }
        
        /// <summary>
        /// The cover type property is offered only for the rack show type when the rack is not
        /// both-sided.
        /// </summary>
        public override bool EnablePropertyRackCoverType {
            get {
                bool retValue;
                if (((this.ShowType==ElRackParts.ShowTypes.Rack)
                            && (this.IsBothSides!=true))) {
                    retValue=true;
                }
                else {
                    retValue=false;
                }
                return retValue;
            }
        }
        
        /// <summary>
        /// Fixed-size busducts put "WiringMaterial" ahead of the base keys; the base keys follow in
        /// their own order.
        /// </summary>
        public override ValleLia.Tools.StringCollection GetAggregateKeys() {
            ValleLia.Tools.StringCollection retValue = new ValleLia.Tools.StringCollection();
            if (this.IsElFixSizeBusduct()) {
                retValue.Add("WiringMaterial");
            }
            retValue.AddRange(base.GetAggregateKeys());
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Returns the Size of a fresh ChainedItem filled by Copy from the start item, or null when
        /// there is no start item. The end item's size is not consulted.
        /// </summary>
        public override ValleLia.Entities.FacilityItems.Size Size{
            get {
                ChainedItem item2;
                Size retValue = null;
                ChainedItem item = this.items[1];
                if ((item!=null)) {
                    item2 = new ChainedItem();
                    item2.Copy(item);
                    retValue = item2.Size;
                    GC.KeepAlive(this);
                    return retValue;
                }
                else {
                    GC.KeepAlive(this);
                    return retValue;
                }
            }
        }
        
        public override Dictionary<uint, HideAreaList> HideAreas {
            get {
                return this.hideAreas;
            }
            set {
                this.hideAreas = value;
            }
        }
        
        /// <summary>
        /// Zone check mode disables the check colour. Floor check mode disables it for shafts. Any
        /// other case enables it.
        /// </summary>
        public override bool EnableSetCheckModeColor {
            get {
                bool retValue;
                if (this.CheckModeSetting.IsZoneCheckMode()) {
                    retValue=false;
                    GC.KeepAlive(this);
                    return retValue;
                }
                else {
                    if (((this.CheckModeSetting.IsFloorCheckMode()==true)
                                && (this.IsShaft!=false))) {
                        retValue=false;
                        return retValue;
                    }
                    retValue=true;
                    return retValue;
                }
            }
        }
        
        public virtual bool IsEnableWHNotation {
            get {
                return true;
            }
        }

        /// <summary>
        /// With custom sizes enabled for this part, a default weight for the folder and the largest
        /// size is passed as the last argument of the application weight lookup, and the entity's
        /// own cable weight is added. Otherwise the "単位重量" property value is passed with size -1
        /// under the full part ID, and no cable weight is added.
        /// </summary>
        public override double UnitWeight{
            get {
                if (ValleLia.Tools.WeightSettings.EnabledCustomSize(this.PartsID.FullID)) {
                    double baseSizeWeight = CustomSizeDefaultWeightSettings.GetElectricWeight(this.PartsID.FolderFullID, this.Size.MaxSize, 0);
                    double customSizeWeight = ValleLia.Application.WeightSettings.GetElectricWeight(this.PartsID.FolderFullID, this.Size.MaxSize, baseSizeWeight);
                    GC.KeepAlive(this);
                    return (this.GetMyCablesWeight()+customSizeWeight);
                }
                else {
                    double tempvar = StringConvert.ToDouble(this.GetPropertyValue("単位重量"));
                    double result = ValleLia.Application.WeightSettings.GetElectricWeight(this.PartsID.FullID, -1, tempvar);
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }
        
        /// <summary>
        /// Builds length records for aggregation. Group key and caption come from EntityType,
        /// output is filtered by the aggregate file's group keys, and records are produced only in
        /// centre-length mode or for display primitives; the value is either one total or split by
        /// zone.
        /// </summary>
        public override ValleLia.Tools.AggregateData[] GetAggregateData(ValleLia.Tools.AggregateArg arg, ValleLia.Tools.AggregateFile aggregateFile, ValleLia.Tools.AggregateZones zones) {
            ValleLia.Tools.AggregateDataElectric _d;
            string groupKey = null;
            System.Collections.IEnumerator _e;
            ValleLia.Tools.AggregateZone zone;
            string tmp;
            int x;
            ValleLia.Tools.AggregateDataElectric data;
            Layer layer;
            string sizeElectric;
            string caption = null;
            // Racks get a both-sides caption, or a straight caption with a suffix for a Plane or
            // Roof cover type. Any other cover type adds no suffix.
            if (this.EntityType == "Facility.ElRack.Rack") {
                groupKey = "ElRack";
                if (this.IsBothSides) {
                    caption = base.GetPartsIDLanguageTranslateText("Facility.ElRack.StraightRackBothSides");
                }
                else {
                    caption = base.GetPartsIDLanguageTranslateText("Facility.ElRack.StraightRack");
                    ElRackParts.RackCoverTypes RT0 = this.RackCoverType;
                    if (RT0 == ElRackParts.RackCoverTypes.Plane) {
                        caption = caption+base.GetPartsIDLanguageTranslateText("Facility.ElRackParts.RackCoverTypePlane");
                    }
                    else {
                        if (RT0 == ElRackParts.RackCoverTypes.Roof) {
                            caption = caption+base.GetPartsIDLanguageTranslateText("Facility.ElRackParts.RackCoverTypeRoof");
                        }
                    }
                }
            }
            else {
                if (this.EntityType == "Facility.ElRack.Duct") {
                    groupKey = "ElDuct";
                    // Vertical duct routes are captioned as up ducts, and other duct routes as
                    // straight ducts.
                    if (this.IsVerticalRoute()) {
                        caption = base.GetPartsIDLanguageTranslateText("Facility.ElRack.UpDuct");
                    }
                    else {
                        caption = base.GetPartsIDLanguageTranslateText("Facility.ElRack.StraightDuct");
                    }
                }
                else {
                    if (this.EntityType == "Facility.ElRack.Laceway") {
                        groupKey = "ElLaceway";
                        caption = base.GetPartsIDLanguageTranslateText("Facility.ElRack.StraightRaceWay");
                    }
                    else {
                        if (this.EntityType == "Facility.ElRack.Busduct") {
                            groupKey = "ElBusduct";
                            if (this.busductIsTerminalFlange) {
                                caption = base.GetPartsIDLanguageTranslateText("Facility.ElRack.StraightBusductWithEdgeFlange");
                            }
                            else {
                                caption = base.GetPartsIDLanguageTranslateText("Facility.ElRack.Straight");
                            }
                        }
                    }
                }
            }
            // With an aggregate file present, a group key it does not contain yields null. This
            // includes an unrecognised EntityType, where groupKey stays null.
            if (((aggregateFile!=null)
                        && (aggregateFile.ContainsGroupKey(groupKey)!=true))) {
                GC.KeepAlive(this);
                return null;
            }
            // When neither centre-length mode nor IsDisplayPrimitive holds, nothing is produced
            // and the method falls through to return null.
            if (((arg.IsLengthCenterElectric==true)
                        || (this.IsDisplayPrimitive()==true))) {
                System.Collections.Generic.List<ValleLia.Tools.AggregateData> retValue = new List<ValleLia.Tools.AggregateData>();
                _d = new ValleLia.Tools.AggregateDataElectric();
                _d.AssortGroup = this.GetAggregateGroupName("Electric", groupKey);
                layer = this.FindLayer(this.LayerID);
                tmp = "";
                if ((layer!=null)) {
                    tmp = layer.Name;
                }
                _d.Layer = tmp;
                _d.GroupKey = groupKey;
                // Fixed-size busducts and racks take WiringMaterial from the "材料名" property; other
                // kinds leave it unset.
                if (this.IsElFixSizeBusduct()) {
                    _d.WiringMaterial = this.GetPropertyValue("材料名");
                }
                else if (this.IsElRack()) {
                    _d.WiringMaterial = this.GetPropertyValue("材料名");
                }
                _d.ItemCategory = caption;
                _d.ElectricMaterial = this.GetAggregateElectricMaterial();
                if (this.IsElFixSizeBusduct()) {
                    _d.SizeElectric = this.PartsItemName;
                }
                else {
                    // Size text for non-fixed kinds is built from the ElRackW and ElRackH
                    // parameters: W "300" and H "100" give "300W×100H".
                    String W = null;
                    String H = null;
                    this.GetParameter("ElRackW", ref W);
                    this.GetParameter("ElRackH", ref H);
                    String Mat = "H";
                    sizeElectric = W+"W×"+H+Mat;
                    _d.SizeElectric = sizeElectric;
                }
                _d.Floor = this.BaseFloorAggregate;
                base.SetAggregateCustomPropertyZoneData(arg, _d);
                // With zones present, the template record _d is never added itself. Each zone with
                // a non-zero Sum gets its own copy, carrying that zone's properties and value.
                if (((zones!=null)
                            && (zones.Count>0))) {
                    // Called before the loop so that each zone's Sum is read only after this
                    // division step has run with the current length mode and external setting.
                    this.GetAggregateElRackDivideData(zones, arg.IsLengthCenterElectric, arg.IsContainExternal);
                    _e = zones.GetEnumerator();
                    try {
                        while (_e.MoveNext()) {
                            zone = ((ValleLia.Tools.AggregateZone)(_e.Current));
                            if ((ValleLia.Math.Calc.IsNearZero(zone.Sum)!=true)) {
                                data = new ValleLia.Tools.AggregateDataElectric();
                                data.Copy(_d);
                                x = 0;
                                // zone[x] yields the x-th property key and zone[key] its value;
                                // each pair is copied onto the record.
                                while ((x<zone.Count)) {
                                    tmp = zone[x];
                                    String val = zone[tmp];
                                    data.set_ZoneProperty(tmp, val);
                                    x = (x+1);
                                }
                                data.Value = zone.Sum;
                                retValue.Add(data);
                            }
                        }
                    }
                    finally {
                        System.IDisposable disposable = _e as System.IDisposable;
                        if ((disposable!=null)) {
                            disposable.Dispose();
                        }
                    }
                }
                else if (arg.IsLengthCenterElectric) {
                    _d.Value = this.LengthCenterLines;
                    retValue.Add(_d);
                }
                else {
                    _d.Value = this.RackLength;
                    retValue.Add(_d);
                }
                AggregateData[] aggregateDataE = retValue.ToArray();

                GC.KeepAlive(this);
                return aggregateDataE;
            }
            return null;
        }
        
        /// <summary>
        /// A new ElRack receives this entity's state through Copy.
        /// </summary>
        public override ValleLia.Databases.DbEntity Clone() {
            ElRack result = new ElRack();
            result.Copy(this);
            return result;
        }
        
        /// <summary>
        /// Zero-length runs are not drawn as primitives. A non-zero run is drawn when it is not an
        /// inversion route, or when it is one but neither end is marked ConnectEnd. Example: an
        /// inversion route with a connected start end returns false.
        /// </summary>
        public override bool IsDisplayPrimitive(bool spaceCheck) {
            ChainedItem item = this.items[1];
            ChainedItem item2 = this.items[2];
            if (((item!=null)
                        && (item2!=null))) {
                double length = item.Point.Distance(item2.Point);
                if ((ValleLia.Math.Calc.IsNearZero(length)!=true)) {
                    if ((this.IsInversionRoute()!=true)) {
                        return true;
                    }
                    if (((item.ConnectEnd!=true)
                                && (item2.ConnectEnd!=true))) {
                        return true;
                    }
                }
                return false;
            }
            // When either end item is missing, the entity still counts as a display primitive.
            GC.KeepAlive(this);
            return true;
        }
    }
}
