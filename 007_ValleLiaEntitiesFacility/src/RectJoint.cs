/*
 * Models a rectangular joint fitting that sits between chained items, and derives its top and
 * bottom heights from the cross-section of one connected item. The height setters move the entity
 * vertically by shifting BasePoint. The floor-relative variants convert through the floor level of
 * BaseFloorName. GetParameter and SetParameter expose these heights, the parts size and duct W/H
 * under string keys, and several keys route through the base class first. The same data feeds
 * export rows (GetDordeNoData, GetCEQFormat) and one aggregate record per entity. The remaining
 * overrides adjust drawing, alignment points, trackers, property read-only states, shape
 * comparison and reversal. Methods that change position call Backup before the change.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Serializable facility entity. The height logic reads slots 1, 2 and 3 of items. When slot 3
    /// is filled it takes the place of slot 2, and slot 1 must be filled for any item-based height
    /// to be computed.
    /// </summary>
    [Serializable]
    public class RectJoint : FacilityEntity, IDordeNoExport
    {

        #region DordeNoInterface

        /// <summary>
        /// Parameterless constructor that Clone uses; Clone then fills the new instance through
        /// Copy.
        /// </summary>
        public RectJoint() : base()
        {
        }

        /// <summary>
        /// When the entity is external, ExternalBasePoint is added to BasePoint. For example,
        /// BasePoint (100,0,0) with ExternalBasePoint (1000,0,0) gives (1100,0,0); otherwise
        /// BasePoint is returned as is.
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                Point basePoint;
                if( IsExternal )
                {
                    Point externalPoint = ExternalBasePoint;
                    basePoint = BasePoint + externalPoint;
                }                
                else
                {
                    basePoint = BasePoint;
                }
                return basePoint;
            }
        }
        /// <summary>
        /// エクスポートするデータ
        /// </summary>
        /// <param name="type">エクスポートタイプ</param>
        /// <param name="exportCurrentLayout">出力レイアウト</param>
        /// <param name="exportCurrentViewport">出力するビューポート</param>
        /// <returns>エクスポートするパラメータ文字列のargs</returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type,
                                                  Layout exportCurrentLayout,	Viewport exportCurrentViewport)
        {
            // Only the Export type produces data; every other type gets null, so callers must
            // handle a null array.
            if (type != IDordeNoExport.DordeNoExportType.Export)
            {
                return null;
            }
            // The array has ten slots, and only indexes 0, 1, 3 and 4 are assigned here.
            string[] args = new string[10];
            args[0] = GUID;
            args[1] = Appellation;
            // Slot 3 holds the purpose name, or an empty string when GetPurpose returns null, so
            // that slot is never null.
            Purpose downPurpose = GetPurpose();
            if (downPurpose != null)
            {
                args[3] = downPurpose.Name;
            }
            else
            {
                args[3] = "";
            }
            args[4] = BaseFloorName;
            return args;
        }

        #endregion

        #region  height

        /// <summary>
        /// 配管・ダクトの天端寸法
        /// </summary>
        public double TopHeight 
        {
            get
            {
                // Starts from the Z of BasePoint. This value is returned unchanged when slot 1 is
                // empty or when the chosen item runs vertically.
                Point point;
                point = BasePoint;
                double topHeight = point.Z;
                ChainedItem itemBehind = items[1];
                if( itemBehind != null )
                {
                    // Chooses the item to compare with slot 1. Slot 3 always wins over slot 2.
                    // Otherwise slot 2 is dropped when it is parallel to slot 1, because it has
                    // the same direction and adds nothing.
                    ChainedItem itemAhead = items[2];
                    ChainedItem infinityItem = items[3];
                    if( infinityItem != null )
                    {
                        itemAhead = infinityItem;
                    }
                    else
                    if( itemAhead != null && itemBehind.Vector.IsParallel(itemAhead.Vector))
                    {
                        itemAhead = null;
                    }
                    ChainedItem item = itemBehind;
                    // Keeps the more horizontal item, meaning the one whose vector has the smaller
                    // absolute Z. For example, a slot 1 Z of 0 against a comparison Z of 1 keeps
                    // slot 1. A tie picks the comparison item.
                    if( itemAhead != null )
                    {
                        double behindAbsVZ = System.Math.Abs(itemBehind.Vector.Z);
                        if( behindAbsVZ < System.Math.Abs(itemAhead.Vector.Z))
                        {
                            item = itemBehind;
                        }
                        else
                        {
                            item = itemAhead;
                        }
                    }
                    // A run parallel to Z has no horizontal top face, so the BasePoint Z is
                    // returned.
                    Point zVector = Point.ZVector;
                    if( item.Vector.IsParallel(zVector))
                    {
                        GC.KeepAlive(this);
                        return topHeight;
                    }
                    Point yVector = item.YVector;

                    // Decides which cross-section axis is closer to vertical. If Normal has the
                    // larger absolute Z, the vertical extent is HOutside measured along Normal;
                    // otherwise it is WOutside measured along YVector.
                    double absNZ = System.Math.Abs(item.Normal.Z);
                    if( System.Math.Abs(yVector.Z) < absNZ )
                    {
                        // Half of HOutside is applied with a sign that makes the offset point
                        // upward. For example, Normal (0,0,1), HOutside 200 and item Z 3000 give
                        // 3000 + 100 = 3100. Normal (0,0,-1) gives the same result.
                        double lengthMod = ( item.Normal.Z < 0D ) ? ( -0.5D ) : ( 0.5D );
                        Point pt = item.Normal * item.Size.HOutside * lengthMod;
                        Point pointZ = item.Point + pt;
                        topHeight = pointZ.Z;
                    }
                    else
                    {
                        yVector = item.YVector;
                        // The same upward half offset is applied along YVector. For example,
                        // YVector (0,0,-1), WOutside 300 and item Z 3000 give a factor of -0.5, an
                        // offset of (0,0,150), and a top of 3150.
                        double lengthMod = ( yVector.Z < 0D ) ? ( -0.5D ) : ( 0.5D );
                        Point dimZTop = item.YVector * item.Size.WOutside * lengthMod;
                        Point pointZ = item.Point + dimZTop;
                        topHeight = pointZ.Z;
                    }
                }
                GC.KeepAlive(this);
                return topHeight;
            }
            set
            {
                // Moves the whole entity by the Z difference between the computed top and the
                // requested value. For example, a current top of 3100 and a value of 3000 lower
                // BasePoint by 100. An equal value skips Backup and leaves the entity unchanged.
                double current = TopHeight;
                if( current != value )
                {
                    Backup();
                    Point delta = new Point(0,0, value - current);
                    Point basepoint = BasePoint + delta;
                    BasePoint = basepoint;
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 電気の配線の底．
        /// </summary>
        public double BottomHeight
        {
            get
            {
                Point point;
                point = BasePoint;
                double bottomHeight = point.Z;
                ChainedItem itemBehind = items[1];
                if( itemBehind != null )
                {
                    ChainedItem itemAhead = items[2];
                    ChainedItem infinityItem = items[3];
                    if( infinityItem != null )
                    {
                        itemAhead = infinityItem;
                    }
                    else
                    if( itemAhead != null && itemBehind.Vector.IsParallel(itemAhead.Vector))
                    {
                        itemAhead = null;
                    }
                    ChainedItem item = itemBehind;
                    if( itemAhead != null )
                    {
                        double behindAbsVZ = System.Math.Abs(itemBehind.Vector.Z);
                        if( behindAbsVZ < System.Math.Abs(itemAhead.Vector.Z))
                        {
                            item = itemBehind;
                        }
                        else
                        {
                            item = itemAhead;
                        }
                    }
                    Point zVector = Point.ZVector;
                    if( item.Vector.IsParallel(zVector))
                    {
                        GC.KeepAlive(this);
                        return bottomHeight;
                    }
                    Point yVector = item.YVector;

                    double absNZ = System.Math.Abs(item.Normal.Z);
                    if( System.Math.Abs(yVector.Z) < absNZ )
                    {
                        // Same item choice as TopHeight, but the sign is flipped so the half size
                        // points downward. For example, Normal (0,0,1), HOutside 200 and item Z
                        // 3000 give 2900.
                        double lengthMod = ( item.Normal.Z < 0D ) ? ( 0.5D ) : ( -0.5D );
                        Point pt = item.Normal * item.Size.HOutside * lengthMod;
                        Point pointZ = item.Point + pt;
                        bottomHeight = pointZ.Z;
                    }
                    else
                    {
                        yVector = item.YVector;
                        // The downward half of WOutside along YVector. For example, YVector
                        // (0,0,1), WOutside 300 and item Z 3000 give 2850.
                        double lengthMod = ( yVector.Z < 0D ) ? ( 0.5D ) : ( -0.5D );
                        Point dimZTop = item.YVector * item.Size.WOutside * lengthMod;
                        Point pointZ = item.Point + dimZTop;
                        bottomHeight = pointZ.Z;
                    }
                }
                GC.KeepAlive(this);
                return bottomHeight;
            }
            set
            {
                // Shifts BasePoint vertically by the gap between the computed bottom and the
                // requested bottom; nothing happens when they are equal.
                double current = BottomHeight;
                if( current != value )
                {
                    Backup();
                    Point delta = new Point(0, 0, value - current);
                    Point basepoint = BasePoint + delta;
                    BasePoint = basepoint;
                }
                GC.KeepAlive(this);
            }
        }
        public double FloorTopHeight
        {
            get
            {
                // Converts the absolute top through GetReviceHeightFromFloor for the entity's base
                // floor.
                return GetReviceHeightFromFloor(TopHeight, BaseFloorName);
            }
            set
            {
                // The value is treated as relative to the floor. The floor level of BaseFloorName
                // is added to it (allFloor stays 0 if the lookup leaves it untouched), and the sum
                // is written to TopHeight. For example, floor level 4000 and value 2500 set the
                // top to 6500.
                if( FloorTopHeight != value )
                {
                    Backup();
                    double allFloor = 0;
                    FloorHeightSetting.GetFloorLevel(BaseFloorName, ref allFloor);
                    TopHeight = allFloor + value;
                }
            }
        }
        public double FloorBottomHeight
        {
            get
            {
                // Converts the absolute bottom through GetReviceHeightFromFloor for the entity's
                // base floor.
                return GetReviceHeightFromFloor(BottomHeight, BaseFloorName);
            }
            set
            {
                // Adds the floor level of BaseFloorName to the relative value and sets
                // BottomHeight. For example, floor 4000 and value 300 give an absolute bottom of
                // 4300.
                if( FloorBottomHeight != value )
                {
                    Backup();
                    double allFloor = 0;
                    FloorHeightSetting.GetFloorLevel(BaseFloorName, ref allFloor);
                    BottomHeight = allFloor + value;
                }
            }
        }

        #endregion


        #region getAggregateElectricMaterial
        /// <summary>
        /// カテゴリと品目から，集計の「電気材料」に変換する．
        /// </summary>
        public string GetAggregateElectricMaterial()
        {
            // Splits the entity category on '.' and needs at least two segments, otherwise it
            // returns null. The second segment and the entity name are each looked up in the
            // "AggregateMaterial" value list, and the raw text is used when the lookup gives
            // nothing. For example, category "A.B" and name "N" with no mappings give "B/N".
            EntityInfo entityInfo = Application.EntityInfos[EntityType] as EntityInfo;
            string[] category = entityInfo.Category.Split(new char[] { '.' });
            string electric = null;
            if( category.Length >= 2 )
            {
                string valueListName = "AggregateMaterial";
                ValueList aggregate = Application.ValueLists[valueListName] as ValueList;
                string maker = aggregate.get_ValueOfName(category[1]) as string;
                if( string.IsNullOrEmpty(maker) )
                {
                    maker = category[1];
                }
                string hinmoku = aggregate.get_ValueOfName(entityInfo.Name) as string;
                if( string.IsNullOrEmpty(hinmoku) )
                {
                    hinmoku = entityInfo.Name;
                }
                electric = maker + "/" + hinmoku;
            }
            GC.KeepAlive(this);
            return electric;
        }

        #endregion


        #region getSize

        /// <summary>
        /// Returns the W of chained item 1 as text, but only for a rect-duct size. In every other
        /// case it returns an empty string, which GetParameter treats as failure.
        /// </summary>
        private string GetSizeW()
        {
            ChainedItem chainedItem = GetChainedItem((short)1);
            if( chainedItem != null )
            {
                Size size = chainedItem.Size;
                if( size != null && size.IsRectDuctType())
                {
                    double w = chainedItem.Size.W;
                    string str = w.ToString();
                    GC.KeepAlive(this);
                    return str;
                }
            }
            GC.KeepAlive(this);
            return "";
        }
        /// <summary>
        /// H counterpart of GetSizeW. It has the same rect-duct-only rule and returns an empty
        /// string otherwise.
        /// </summary>
        private string GetSizeH()
        {
            ChainedItem chainedItem = GetChainedItem((short)1);
            if( chainedItem != null )
            {
                Size size = chainedItem.Size;
                if( size != null && size.IsRectDuctType()) 
                {
                    double h = chainedItem.Size.H;
                    string str = h.ToString();
                    GC.KeepAlive(this);
                    return str;
                }
            }
            GC.KeepAlive(this);
            return "";
        }

        #endregion getSize

        /// <summary>
        /// The formatted size is simply the parts item name; GetParameter returns it for both
        /// "FormatedSize" and "OldFormatedSize".
        /// </summary>
        public virtual string FormatedSize
        {
            get
            {
                return PartsItemName;
	        }
        }


        public override Size Size
        {
            get
            {
                // Returns the Size of a new ChainedItem copied from slot 1, rather than reading
                // slot 1 directly. It returns null when slot 1 is empty.
                ChainedItem first = items[1];
                if( first != null )
                {
                    ChainedItem chainedItem = new ChainedItem();

                    chainedItem.Copy(first);
                    Size size = chainedItem.Size;
                    GC.KeepAlive(this);
                    return size;
                }
                GC.KeepAlive(this);
                return null;
            }
        }

        private void SetAfterContainerParameter(string name)
        {
            // Only a change to "ElBusductSize" flags the container node for Remake. SetParameter
            // calls this after it has swapped the parts ID.
            if( name == "ElBusductSize" )
            {
                ContainerNode containerNode = GetContainerNode();
                if( containerNode != null )
                {
                    containerNode.Flag = ContainerNode.WorkFlag.Remake;
                }
            }
            GC.KeepAlive(this);
        }

        public override bool IsQuestionParts()
        {
            // A question display parts ID always counts as question parts.
            if( PartsID.IsQuestionDispPartsID())
            {
                GC.KeepAlive(this);
                return true;
            }
            // Counts as real parts only when a parts item exists and has parts or non-empty
            // property data. A missing parts item also makes this return true.
            PartsItem partsItem = GetPartsItem();
            if( partsItem != null )
            {
                if( partsItem.Parts.Count != 0 || !partsItem.IsEmptyPropertyDatas() )
                {
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }


        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // Falls back to the question placeholder both for question parts and when the base
            // drawing yields null.
            if( IsQuestionParts() )
            {
                return GetQuestionPrimitives(drawingSurface);
            }
            Primitives.Primitives primitives = base.GetPrimitives(drawingSurface);
            if( primitives == null )
            {
                return GetQuestionPrimitives(drawingSurface);
            }
            return primitives;
        }

        public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
        {
            // Vertical correction applies only when the viewport looks along Z, as in a plan view.
            // Otherwise the base items are returned untouched.
            SpotCreateAlignmentItem[] items = base.GetAlignmentItems(viewport, alignmentKey, alignmentHeight);
            if( items != null )
            {
                Point zVector = Point.ZVector;
                Point viewNormal = viewport.Normal;

                if( zVector.IsParallel(viewNormal) )
                {
                    double deltaZ;
                    // Top shifts the points to the top face and Center leaves them at BasePoint
                    // height. Bottom, and any other value, shifts them to the bottom face. For
                    // example, BasePoint Z 3000 with a bottom of 2900 gives a deltaZ of -100.
                    switch( alignmentHeight )
                    {
                    case SpotCreateAlignmentHeights.Bottom:
                        Point basePoint = BasePoint;
                        deltaZ = BottomHeight - basePoint.Z;
                        break;
                    case SpotCreateAlignmentHeights.Top:
                        Point basePoint1 = BasePoint;
                        deltaZ = TopHeight - basePoint1.Z;
                        break;
                    default:
                        {
                            if( alignmentHeight == SpotCreateAlignmentHeights.Center )
                            {
                                deltaZ = 0D;
                            }
                            else
                            {
                                Point basePoint2 = BasePoint;
                                deltaZ = BottomHeight - basePoint2.Z;
                            }
                            break;
                        }
                    }
                    // Applies the same vertical offset to every returned alignment item.
                    for( int i = 0; i < items.Length; i++ )
                    {
                        SpotCreateAlignmentItem t = items[i];
                        Point offset = Point.ZVector * deltaZ;
                        t.Point += offset;
                    }
                }
            }
            GC.KeepAlive(this);
            return items;
        }

        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            ContainerNode.WorkFlag workFlag;
            // A busduct size change asks for RemakeSize, a narrower flag than the Remake set in
            // SetAfterContainerParameter; all other names defer to the base class.
            if( name == "ElBusductSize" )
            {
                workFlag = ContainerNode.WorkFlag.RemakeSize;
            }
            else
            {
                workFlag = base.GetContainerNodeWorkFlag(name);
            }
            return workFlag;
        }

        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // Three guards return null before any row is built: the base row is null, the joint is
            // a busduct box, or a value parameter is set.
            string[] strArrays = GetCEQFormatBase(ceqFile);
            if( strArrays == null )
            {
                return null;
            }
            if (IsRectJointBusductBox())
            {
                return null;
            }
            if( ValueParameter != null && ValueParameter.Parameter != null )
            {
                return null;
            }
            // The first letter of PartsShapeType selects the S, L or T layout below.
            string pt = PartsShapeType;
            CEQExportChain[] chains = GetCEQExportChains(ceqFile);
            // Both chain 1 and chain 2 need items. A T shape also needs chain 3, while non-T
            // shapes need only the first two.
            if( chains[1].Item != null && chains[2].Item != null )
            {
                if( !pt.StartsWith("T") || chains[3].Item != null )
                {
                    strArrays[4] = "C1";

                    // [5] 仕様 「10：可とう管 2:直管　4:T型」
                    if( pt.StartsWith("S") )
                    {
                        // For an S shape, when the end-to-end offset has almost no component along
                        // chain 2's vector, chain 2's point is pushed 50 along that vector. For
                        // example, two identical points end up 50 apart.
                        Point subPt = chains[2].Item.Point - chains[1].Item.Point;
                        if( Calc.IsNearZero(subPt.ComponentsOfVector(chains[2].Item.Vector)) )
                        {
                            Point vec = chains[2].Item.Vector * 50D;
                            chains[2].Item.Point += vec;
                        }
                        strArrays[5] = "10";
                    }
                    else if( pt.StartsWith("L") )
                    {
                        strArrays[5] = "2";
                    }
                    else if( pt.StartsWith("T") )
                    {
                        strArrays[5] = "4";
                    }

                    // [6] [7] W H
                    string W = "W=" + chains[1].Item.Size.W;
                    strArrays[6] = W;
                    string H = "H=" + chains[1].Item.Size.H;
                    strArrays[7] = H;

                    // Slots 8 to 25 are fixed filler values; slot 24 is empty and the rest are
                    // "0".
                    strArrays[8] = "0";
                    strArrays[9] = "0";
                    strArrays[10] = "0";
                    strArrays[11] = "0";
                    strArrays[11] = "0";
                    strArrays[12] = "0";
                    strArrays[13] = "0";
                    strArrays[14] = "0";
                    strArrays[15] = "0";
                    strArrays[16] = "0";
                    strArrays[17] = "0";
                    strArrays[18] = "0";
                    strArrays[19] = "0";
                    strArrays[20] = "0";
                    strArrays[21] = "0";
                    strArrays[22] = "0";
                    strArrays[23] = "0";
                    strArrays[24] = "";
                    strArrays[25] = "0";
                    // S and L write the same layout: chain 1 point, chains 1 and 2, then the
                    // entity Vector and YVector. A type starting with none of S, L or T leaves
                    // slots 5 and 26–32 as GetCEQFormatBase returned them.
                    if( pt.StartsWith("S") )
                    {
                        strArrays[26] = this.GetCEQPoint(ceqFile, chains[1].Item.Point);
                        strArrays[27] = this.GetCEQFormatChains(ceqFile, chains[1]);
                        strArrays[28] = this.GetCEQFormatChains(ceqFile, chains[2]);
                        strArrays[29] = "0";
                        strArrays[30] = "0";
                        Point vector = Vector;
                        strArrays[31] = vector.ToCEQString();
                        Point yVector = YVector;
                        strArrays[32] = yVector.ToCEQString();
                    }
                    else if( pt.StartsWith("L") )
                    {
                        strArrays[26] = this.GetCEQPoint(ceqFile, chains[1].Item.Point);
                        strArrays[27] = this.GetCEQFormatChains(ceqFile, chains[1]);
                        strArrays[28] = this.GetCEQFormatChains(ceqFile, chains[2]);
                        strArrays[29] = "0";
                        strArrays[30] = "0";
                        Point vector = Vector;
                        strArrays[31] = vector.ToCEQString();
                        Point yVector = YVector;
                        strArrays[32] = yVector.ToCEQString();
                    }
                    else if( pt.StartsWith("T") )
                    {
                        // A T shape also writes chain 3 into slot 29.
                        strArrays[26] = this.GetCEQPoint(ceqFile, chains[1].Item.Point);
                        strArrays[27] = this.GetCEQFormatChains(ceqFile, chains[1]);
                        strArrays[28] = this.GetCEQFormatChains(ceqFile, chains[2]);
                        strArrays[29] = this.GetCEQFormatChains(ceqFile, chains[3]);
                        strArrays[30] = "0";
                        Point vector = Vector;
                        strArrays[31] = vector.ToCEQString();
                        Point yVector = YVector;
                        strArrays[32] = yVector.ToCEQString();
                    }
                    strArrays[33] = GetCEQELWorkCode();
                    strArrays[34] = "0";
                    strArrays[35] = "0";
                    // The content of slot 36 depends on the file version: below 7 it gets "0",
                    // otherwise an empty string.
                    if( ceqFile.FileVersion < 7D)
                    {
                        strArrays[36] = "0";
                    }
                    else
                    {
                        strArrays[36] = ""; ;
                    }
                    GC.KeepAlive(this);
                    return strArrays;
                }
            }
            // Reached when chain 1 or 2 is missing, or when a T shape lacks chain 3; no row is
            // produced.
            GC.KeepAlive(this);
            return null;
        }

        public override SelectBarType SelectBarType
        {
            get
            {
                // This entity always uses the context bar for selection.
                return SelectBarType.ContextBar;
            }
        }

        public override bool EnableAggregate
        {
            get
            {
                // Always takes part in aggregation.
                return true;
            }
        }

        public override StringCollection GetAggregateKeys()
        {
            // "WiringMaterial" is placed ahead of the base keys, so it comes first in the returned
            // collection.
            StringCollection aggregateKeys = new StringCollection();
            aggregateKeys.Add("WiringMaterial");
            aggregateKeys.AddRange(base.GetAggregateKeys());
            GC.KeepAlive(this);
            return aggregateKeys;
        }

        public override string AggregateSize
        {
            get
            {
                // Appends "×<X>L" to the parts item name when "パラメータＸ" can be read, after rounding
                // X to zero digits. For example, name "N" with X 123.6 gives "N×124L". Without the
                // parameter, only the name is returned.
                string str = PartsItemName;

                string value = null;
                value = null;
                if(GetParameter("パラメータＸ", ref value) )
                {
                    double x = StringConvert.ToDouble(value);
                    double valueX = Calc.Round(x, 0);
                    string aggregate = str + "×" + valueX.ToString() + "L";  // 集計の時だけ「L」をつける
                    str = aggregate;
                }
                GC.KeepAlive(this);
                return str;
            }
        }

        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // Returns null when an aggregate file is given and lacks the "ElBusduct" group. A null
            // file skips this check.
            string group = "ElBusduct";
            if( aggregateFile != null && !aggregateFile.ContainsGroupKey(group) )
            {
                GC.KeepAlive(this);
                return null;
            }
            string ahinmoku;
            string asize;
            int i;
            List<AggregateData> sets = new List<AggregateData>();

            // 何点分あるか
            int itemCount = -1;
            // itemCount stays -1 when "拾い集計_点数" is empty, which keeps the single-value path.
            string countValue = GetPropertyValue("拾い集計_点数");
            if( !string.IsNullOrEmpty(countValue) )
            {
                itemCount = StringConvert.ToInt32(countValue);
            }

            // Exactly one AggregateDataElectric record is produced, and its layer name is empty
            // when LayerID matches no layer.
            AggregateDataElectric cable = new AggregateDataElectric();
            sets.Add(cable);
            cable.AssortGroup = GetAggregateGroupName("Electric", group);
            Layer layer = FindLayer(LayerID);
            string layerName = "";
            if( layer != null )
            {
                layerName = layer.Name;
            }
            cable.Layer = layerName;
            cable.GroupKey = group;

            string wiringMaterial = GetPropertyValue("拾い集計_材料");
            cable.WiringMaterial = wiringMaterial;
            string hinmoku = GetPropertyValue("拾い集計_品目");
            cable.ItemCategory = hinmoku;
            string electricMaterial = GetAggregateElectricMaterial();
            cable.ElectricMaterial = electricMaterial;
            string size = AggregateSize;
            cable.SizeElectric = size;
            cable.Floor = BaseFloorAggregate;

            SetAggregateCustomPropertyZoneData(arg, cable);

            // 複合集計の場合
            if( itemCount > 1 )
            {
                asize = "";
                ahinmoku = asize;
                size = asize;
                i = 0;
                do
                {
                    // A comma is added before each new index only once text has accumulated. So a
                    // leading empty entry leaves no stray comma, but an empty entry after a filled
                    // one still adds a separator.
                    if( !string.IsNullOrEmpty(ahinmoku) )
                    {
                        ahinmoku = ahinmoku + ",";
                    }
                    hinmoku = GetPropertyValue("拾い集計_品目_" + i);
                    if( !string.IsNullOrEmpty(hinmoku) )
                    {
                        ahinmoku = ahinmoku + hinmoku;
                    }
                    if( !string.IsNullOrEmpty(size) )
                    {
                        size = size + ",";
                    }
                    asize = GetPropertyValue("拾い集計_サイズ_" + i);
                    if( !string.IsNullOrEmpty(asize) )
                    {
                        size = size + asize;
                    }
                    i = i + 1;
                }
                while( i < itemCount );
                cable.ItemCategory = ahinmoku;
                cable.SizeElectric = size;
            }
            // Each record counts as one unit.
            cable.Value = 1;
            GC.KeepAlive(this);
            return sets.ToArray();
        }

        /// <summary>
        /// 複製のＰｒｏｐｅｒｔｙを書く
        /// </summary>
        public override DbEntity Clone()
        {
            // Builds a fresh RectJoint and copies this entity into it, so the clone has the same
            // runtime type.
            RectJoint dbEntity = new RectJoint();
            dbEntity.Copy(this);
            GC.KeepAlive(this);
            return dbEntity;
        }

        public override bool GetParameter(string name, ref string value)
        {
            bool success;
            // Bottom-height names return the floor-relative bottom rounded by Calc.RoundEntity.
            // The insulation variants give the same value here.
            if( name == "Height" || name == "BottomHeight"
                || name == "BottomHeightWithInsulation" )
            {
                double floor = Calc.RoundEntity(FloorBottomHeight);
                value = floor.ToString();
                GC.KeepAlive(this);
                return true;
            }
            else if( name == "Height_Meter" || name == "BottomHeight_Meter"
                || name == "BottomHeightWithInsulation_Meter" )
            {
                // The _Meter variants scale by 0.001; for example, a bottom of 2500 becomes 2.5.
                double floor = Calc.RoundEntity(FloorBottomHeight) * 0.001d;
                value = floor.ToString();
                GC.KeepAlive(this);
                return true;
            }
            else if( name == "TopHeight" || name == "TopHeightWithInsulation" )
            {
                double floor = Calc.RoundEntity(FloorTopHeight);
                value = floor.ToString();
                GC.KeepAlive(this);
                return true;
            }
            else if( name == "TopHeight_Meter" || name == "TopHeightWithInsulation_Meter" )
            {
                double floor = Calc.RoundEntity(FloorTopHeight) * 0.001d;
                value = floor.ToString();
                GC.KeepAlive(this);
                return true;
            }
            else if( name == "CenterHeight" )
            {
                // CenterHeight asks the base class for "Height", which bypasses this override's
                // bottom-height answer. If the base fails, no later branch matches and the method
                // returns false.
                if( base.GetParameter("Height", ref value) )
                {
                    return true;
                }
            }
            else if( base.GetParameter(name, ref value) )
            {
                return true;
            }
            success = false;
            if( name == "ElBusductSize" )
            {
                value = PartsItemName;
                success = true;
            }
            else if( name == "OldFormatedSize" )
            {
                value = FormatedSize;
                success = true;
            }
            else if( name == "FormatedSize" )
            {
                value = FormatedSize;
                success = true;
            }
            else if( name == "Duct_W" || name == "ElRackW" )
            {
                // Duct width succeeds only for rect-duct sizes, because GetSizeW returns an empty
                // string otherwise. The empty value is still written to value.
                string sizeW = GetSizeW();
                value = sizeW;
                if( !string.IsNullOrEmpty(sizeW) )
                {
                    success = true;
                }
            }
            else if( name == "Duct_H" || name == "ElRackH" )
            {
                string sizeH = GetSizeH();
                value = sizeH;
                if( !string.IsNullOrEmpty(sizeH) )
                {
                    success = true;
                }
            }
            GC.KeepAlive(this);
            return success;
        }
        public override bool SetParameter(string name, string value)
        {
            PartsID partsID;

            string strX = null;
            // Raises "偏心距離" or "パラメータＸ" to the "偏心距離の最小値" property when the request is below it.
            // For example, minimum 50 and value "30" become "50". The clamped text is what reaches
            // base.SetParameter.
            if( name == "偏心距離" || name == "パラメータＸ" )
            {
                strX = null;
                if( TryGetPropertyValue("偏心距離の最小値", ref strX) )
                {
                    double minX = StringConvert.ToDouble(strX);
                    if( minX > StringConvert.ToDouble(value) )
                    {
                        double t = minX;
                        value = t.ToString();
                    }
                }
            }

            // Height names set floor-relative heights, so the floor level is added before the
            // entity moves.
            if( name == "Height" || name == "BottomHeight"
                || name == "BottomHeightWithInsulation" )
            {
                FloorBottomHeight = StringConvert.ToDouble(value);
                GC.KeepAlive(this);
                return true;
            }
            else if( name == "TopHeight" || name == "TopHeightWithInsulation" )
            {
                FloorTopHeight = StringConvert.ToDouble(value);
                GC.KeepAlive(this);
                return true;
            }
            else if( name == "CenterHeight" )
            {
                // CenterHeight is forwarded to the base as "Height". On failure it falls through
                // to the checks below, none of which match, so the result is false.
                if( base.SetParameter("Height", value) )
                {
                    return true;
                }
            }
            else if( base.SetParameter(name, value) )
            {
                return true;
            }
            bool success = false;
            // A size change by name is possible only outside a container. The new item ID is
            // looked up in the parts folder, and the parts ID changes only when that lookup
            // returns a non-empty ID.
            if( name == "ElBusductSize" && ContainerID == 0 )
            {
                PartsFolder partsFolder = GetPartsFolder();
                if( partsFolder != null )
                {
                    partsID = new PartsID(PartsID);
                    if( partsID != null && !partsID.IsEmpty() )
                    {
                        string partsID1 = partsFolder.FindItemID(value);
                        partsID.ItemID = partsID1;
                        if( !string.IsNullOrEmpty(partsID1) )
                        {
                            // After the parts ID changes, the container node is flagged through
                            // SetAfterContainerParameter.
                            PartsID = partsID;
                            SetAfterContainerParameter(name);
                            success = true;
                        }
                    }
                }
            }
            return success;
        }

        public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Adds the three Route IDs that GetPropertyState marks read-only, then merges in the
            // external parts property IDs.
            System.Collections.Specialized.StringCollection propIDs = base.GetPropertyIDs(arg);
            propIDs.Add("Route.ElBusductSize");
            propIDs.Add("Route.TopHeight");
            propIDs.Add("Route.BottomHeight");
            GC.KeepAlive(this);
            return base.UnionExternalPartsPropertyIDs(propIDs);
        }
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // Normal state becomes ReadOnly for the size, top-height and bottom-height Route IDs;
            // other Normal IDs are returned unchanged. States other than Normal or ReadOnly pass
            // straight through.
            DbEntity.PropertyState state = base.GetPropertyState(propertyID);
            if( state == DbEntity.PropertyState.Normal )
            {
                if( propertyID == "Route.ElBusductSize" )
                {
                    state = DbEntity.PropertyState.ReadOnly;
                }
                else if( propertyID == "Route.TopHeight" )
                {
                    state = DbEntity.PropertyState.ReadOnly;
                }
                else
                {
                    if( propertyID == "Route.BottomHeight" )
                    {
                        state = DbEntity.PropertyState.ReadOnly;
                    }
                    else
                    {
                        return state;
                    }
                }
            }
            else if( state != DbEntity.PropertyState.ReadOnly )
            {
                return state;
            }
            // Any ReadOnly ID starting with "Parts." is resolved by the external parts state, with
            // ReadOnly as the default.
            if( propertyID.StartsWith("Parts.") )
            {
                state = base.GetExternalPartsPropertyState(propertyID, DbEntity.PropertyState.ReadOnly);
            }
            return state;
        }
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // The base may return null, so an empty Trackers is created so that callers always get
            // a collection.
            Trackers trackers = base.CreateTrackers(drawingSurface);
            if( trackers == null )
            {
                trackers = new Trackers();
            }
            ChainedItem chainedItem = get_ChainedItem(1);
            ChainedItem chainedItem1 = this.get_ChainedItem(2);
            // The offset pipe tracker is added only with exactly two chained items whose lengths
            // sum to almost zero, for example 100 and -100.
            if( chainedItem != null && chainedItem1 != null && base.ChainedItems.Count == 2 && ValleLia.Math.Calc.IsNearZero(chainedItem1.Length + chainedItem.Length) )
            {
                this.OffsetPipeCreateTracker(trackers, 0, drawingSurface);
            }
            return trackers;
        }
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            // With null or empty params nothing is clamped and the base is not called.
            if( @params != null && @params.Count != 0 )
            {
                string strX = null;
                // Clamps "パラメータＸ" up to "偏心距離の最小値" before the base applies the parameters, using
                // the same rule as SetParameter.
                if( base.TryGetPropertyValue("偏心距離の最小値", ref strX) && @params.ContainsKey("パラメータＸ") )
                {
                    string strVal = @params.get_Item("パラメータＸ");
                    double minX = StringConvert.ToDouble(strX);
                    if( minX > StringConvert.ToDouble(strVal) )
                    {
                        double t = minX;
                        @params.set_Item("パラメータＸ", t.ToString());
                    }
                }
                base.SetSpotPartsParameters(@params, isSetSize);
                return;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// near形状が同じか
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            // Only another RectJoint that also passes the base check can match.
            RectJoint recJoint = entity as RectJoint;
            if(recJoint == null )
            {
                return false;
            }
            if (!base.IsNearShape(entity))
            {
                return false;
            }
            ChainedItems i = ChainedItems;
            ChainedItems t = recJoint.ChainedItems;
            // Alignment info from both entities is compared with any external offset added, so
            // external and local entities are compared at the same placement.
            PartsAlignmentInfo ip = PartsAlignmentInfo;
            if( IsExternal)
            {
                Point p = ExternalBasePoint;
                ip.Point += p;
            }
            PartsAlignmentInfo tp = recJoint.PartsAlignmentInfo;
            if( recJoint.IsExternal )
            {
                Point p = recJoint.ExternalBasePoint;
                tp.Point += p;
            }
            // Near-equal alignment is enough to match; if the alignment points are not near each
            // other, the shapes never match.
            if( ip.IsNearEqual(tp) )
            {
                GC.KeepAlive(this);
                return true;
            }
            if( !ip.Point.IsNear(tp.Point))
            {
                GC.KeepAlive(this);
                return false;
            }
            // For external entities the chained items are cloned before Move, so the offset is
            // applied to the copy used for the comparison.
            if (IsExternal)
            {
                i = i.Clone();
                Point p = ExternalBasePoint;
                i.Move(p);
            }
            if( recJoint.IsExternal )
            {
                t = t.Clone();
                Point p = recJoint.ExternalBasePoint;
                t.Move(p);
            }
            // Final test: the joint chained items must have a near shape.
            if( !i.IsNearShapeJointChainedItems(t))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {

            // Same test as IsNearShape, except that the base check is the overlap variant, which
            // takes the drawing surface.
            RectJoint recJoint = dbEntity as RectJoint;
            if (recJoint == null)
            {
                return false;
            }
            if (!base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface))
            {
                return false;
            }
            ChainedItems i = ChainedItems;
            ChainedItems t = recJoint.ChainedItems;
            PartsAlignmentInfo ip = PartsAlignmentInfo;
            if (IsExternal)
            {
                Point p = ExternalBasePoint;
                ip.Point += p;
            }
            PartsAlignmentInfo tp = recJoint.PartsAlignmentInfo;
            if (recJoint.IsExternal)
            {
                Point p = recJoint.ExternalBasePoint;
                tp.Point += p;
            }
            // Near-equal alignment matches at once; alignment points that are far apart rule out a
            // match.
            if (ip.IsNearEqual(tp))
            {
                GC.KeepAlive(this);
                return true;
            }
            if (!ip.Point.IsNear(tp.Point))
            {
                GC.KeepAlive(this);
                return false;
            }
            // External entities compare cloned, offset chained items, and the final decision rests
            // on IsNearShapeJointChainedItems.
            if (IsExternal)
            {
                i = i.Clone();
                Point p = ExternalBasePoint;
                i.Move(p);
            }
            if (recJoint.IsExternal)
            {
                t = t.Clone();
                Point p = recJoint.ExternalBasePoint;
                t.Move(p);
            }
            if (!i.IsNearShapeJointChainedItems(t))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }


        /// <summary>
        /// 反転する
        /// </summary>
        /// <param name="arg"></param>
        public override void Reverse(ReverseArg arg)
        {
            // Entities inside a container leave reversal to the base implementation.
            if( ContainerID != 0 )
            {
                base.Reverse(arg);
                return;
            }
            Backup();
            // The alignment info is mirrored per axis flag while BasePoint is expressed relative
            // to arg.BasePoint. The two BasePoint shifts cancel for BasePoint itself, and Backup
            // runs before either of them.
            Point basePt = BasePoint - arg.BasePoint;
            BasePoint = basePt;
            PartsAlignmentInfo info = PartsAlignmentInfo;
            info.ReverseByXY(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            PartsAlignmentInfo = info;

            Point oPt = BasePoint + arg.BasePoint;
            BasePoint = oPt;
            GC.KeepAlive(this);
        }
    }
}
