//<file_header file="ElRackParts.cs">
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;
using Point = ValleLia.Math.Point;
//</file_header>
namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Base entity for electrical rack-style route parts such as cable racks, bus ducts, ducts and
    /// raceways. Their width and height live in numbered chained items, and shape settings are read
    /// as strings from the part's system data. The size setters write to the chained items,
    /// re-project them onto the base point through ReSetChainedItem, and then restore the bottom
    /// height. SetParameter pushes size edits to adjacent route parts through SetNextRouteSize.
    /// Height properties convert between absolute Z and floor-relative values. Subclasses supply
    /// the chained-item count, the size swap flag and the SetChainedItem hook, which all size logic
    /// here depends on.
    /// </summary>
    [Serializable()]
    public class ElRackParts : FacilityEntity
    {
        /// <summary>
        /// Drawing kinds selected by matching the "表示タイプ" system data string against these member
        /// names in the ShowType getter; renaming a member changes which stored strings it matches.
        /// </summary>
        public enum ShowTypes
        {
            /// <summary>未定義</summary>
            None,
            /// <summary>ケーブルラック</summary>
            Rack,
            /// <summary>クランプ</summary>
            Clamp,
            /// <summary>バスダクト</summary>
            Busduct,
            /// <summary>ラスアウェイ</summary>
            Laceway,
            /// <summary>ダンパー付きダクト</summary>
            Duct,
            /// <summary>箱型</summary>
            Box,
            /// <summary>非表示</summary>
            NoDraw,
            /// <summary>バスダクト（直管 65）</summary>
            Busduct65,
            /// <summary>バスダクト（直管 80）</summary>
            Busduct80,
            /// <summary>ダクト（直管 45～165）</summary>
            Ducct45_165,
        }
        /// <summary>
        /// Cover style kept per instance, copied by Copy and persisted under the "RackCoverType"
        /// key.
        /// </summary>
        public enum RackCoverTypes
        {
            None,       //特になし
            Plane,      //段落ちカバー
            Roof,       //屋根付きカバー
            /// <summary>
            /// NoCover shares None's underlying value, so the two are equal and ToString on either
            /// gives the same name.
            /// </summary>
            NoCover = None,   //カバーなし
        }
        /// <summary>
        /// 下側部材表示有り（段落とし）か、無し（蓋）か
        /// </summary>
        private RackCoverTypes rackCoverType = new RackCoverTypes();
        /// <summary>コンストラクタ</summary>
        public ElRackParts() { }
        #region プロパティ
        /// <summary>
        /// Width of the start-side elements, read from chained item 1's Size.Value1; 0.0 when that
        /// item or its size is absent.
        /// </summary>
        public virtual double RackWidth1
        {
            get {
                var item = get_ChainedItem(1);
                var size = item?.Size;
                return size == null ? 0.0 : size.Value1;
            }
            set
            {
                // Equal, near-zero and negative widths are ignored without a backup, so a zero
                // width can never be stored through this setter.
                if (RackWidth1 == value || Calc.IsNearZero(value) || value < 0) return;
                // The bottom height is captured before resizing and restored by SetBottomHeight at
                // the end, so the part's underside stays put while its size changes.
                var height = BottomHeight;
                Backup();
                //視点 始点(Index:1) 終点(Index:2) 中継(Index:3...)
                var cnt = GetElRackChainedCount();    //流管数
                for (var i = 1; i <= cnt; i++)
                {
                    ChainedItem item = get_ChainedItem((short)i);
                    if (item == null) continue;
                    // For i from 1 to cnt this holds only for items 1 and 2; for example, with cnt
                    // 3 item 3 is left for RackWidth2.
                    if (cnt == 2 || i <= 2)
                        item.Size.Value1 = value;
                }
                ReSetChainedItem();
                SetBottomHeight(height);
            }
        }
        /// <summary>
        /// Width of the far end, read from the chained item at index GetElRackChainedCount(); with
        /// two items this is item 2, which RackWidth1 also writes.
        /// </summary>
        public virtual double RackWidth2
        {
            get {
                var item = get_ChainedItem((short)GetElRackChainedCount());
                var size = item?.Size;
                return size == null ? 0.0 : size.Value1;
            }
            set
            {
                if (RackWidth2 == value || Calc.IsNearZero(value) || value < 0) return;
                var height = BottomHeight;
                Backup();
                //視点 始点(Index:1) 終点(Index:2) 中継(Index:3...)
                var cnt = GetElRackChainedCount();    //流管数
                for (var i = 1; i <= cnt; i++)
                {
                    ChainedItem item = get_ChainedItem((short)i);
                    if (item == null) continue;
                    // Only items 3 and above change, so for a part with two or fewer chained items
                    // this setter only backs up and re-projects.
                    if (cnt != 2 && i > 2)
                        item.Size.Value1 = value;
                }
                ReSetChainedItem();
                SetBottomHeight(height);
            }
        }
        /// <summary>
        /// Getting returns the start-side width; setting writes both sides, first items 1 and 2,
        /// then items 3 and above.
        /// </summary>
        public double RackWidth
        {
            get {
                return RackWidth1;
            }
            set {
                RackWidth1 = value;
                RackWidth2 = value;
            }
        }
        /// <summary>
        /// Height counterpart of RackWidth1, using Size.Value2 of chained items 1 and 2, with the
        /// same guards and bottom-height restore.
        /// </summary>
        public virtual double RackHeight1
        {
            get {
                var item = get_ChainedItem(1);
                var size = item?.Size;
                return size == null ? 0.0 : size.Value2;
            }
            set
            {
                if (RackHeight1 == value || Calc.IsNearZero(value) || value < 0) return;
                var height = BottomHeight;
                Backup();
                //視点 始点(Index:1) 終点(Index:2) 中継(Index:3...)
                var cnt = GetElRackChainedCount();    //流管数
                for (var i = 1; i <= cnt; i++)
                {
                    ChainedItem item = get_ChainedItem((short)i);
                    if (item == null) continue;
                    if (cnt == 2 || i <= 2)
                        item.Size.Value2 = value;
                }
                ReSetChainedItem();
                SetBottomHeight(height);
            }
        }
        /// <summary>
        /// Height counterpart of RackWidth2, reading Value2 of the last chained item and writing
        /// only items 3 and above.
        /// </summary>
        public virtual double RackHeight2
        {
            get {
                var item = get_ChainedItem((short)GetElRackChainedCount());
                var size = item?.Size;
                return size == null ? 0.0 : size.Value2;
            }
            set
            {
                if (RackHeight2 == value || Calc.IsNearZero(value) || value < 0) return;
                var height = BottomHeight;
                Backup();
                //視点 始点(Index:1) 終点(Index:2) 中継(Index:3...)
                var cnt = GetElRackChainedCount();    //流管数
                for (var i = 1; i <= cnt; i++)
                {
                    ChainedItem item = get_ChainedItem((short)i);
                    if (item == null) continue;
                    if (cnt != 2 && i > 2)
                        item.Size.Value2 = value;
                }
                ReSetChainedItem();
                SetBottomHeight(height);
            }
        }
        /// <summary>
        /// Reads chained item 1's Value2 directly, which gives the same result as RackHeight1;
        /// setting writes both height sides.
        /// </summary>
        public double RackHeight
        {
            get {
                var item = get_ChainedItem(1);
                var size = item?.Size;
                return size == null ? 0.0 : size.Value2;
            }
            set {
                RackHeight1 = value;
                RackHeight2 = value;
            }
        }
        /// <summary>
        /// Straight-section length kept as text in parts system data under "直部長さ" and parsed with
        /// StringConvert on every read.
        /// </summary>
        public double RackStraightLength
        {
            get {
                var length = StringConvert.ToDouble(get_PartsSystemData("直部長さ"));
                return length;
            }
            set
            {
                // A changed value is written back as text, and the chained items are re-projected
                // and resized through the SetChainedItem hook.
                if (RackStraightLength == value) return;
                Backup();
                set_PartsSystemData("直部長さ", value.ToString());
                ReSetChainedItem();
            }
        }
        /// <summary>
        /// Bend radius stored as text under "半径"; changing it follows the same backup, store and
        /// ReSetChainedItem path as the straight length.
        /// </summary>
        public double RackRadius
        {
            get {
                var radius = StringConvert.ToDouble(get_PartsSystemData("半径"));
                return radius;
            }
            set
            {
                if (RackRadius == value) return;
                Backup();
                set_PartsSystemData("半径", value.ToString());
                ReSetChainedItem();
            }
        }
        /// <summary>
        /// The beam dimension properties below are read-only views of parts system data parsed on
        /// each access; nothing in this class writes them.
        /// </summary>
        public double BeamWidth
        {
            get {
                var width = StringConvert.ToDouble(get_PartsSystemData("親桁幅"));
                return width;
            }
        }
        public double ChildBeamWidth
        {
            get {
                var width = StringConvert.ToDouble(get_PartsSystemData("子桁幅"));
                return width;
            }
        }
        public double ChildBeamHeight
        {
            get {
                var height = StringConvert.ToDouble(get_PartsSystemData("子桁高さ"));
                return height;
            }
        }
        public int ChildBeamSpace
        {
            get {
                var height = StringConvert.ToInt32(get_PartsSystemData("子桁ピッチ"));
                return height;
            }
        }
        public int ChildBeamCount
        {
            get {
                var count = StringConvert.ToInt32(get_PartsSystemData("子桁数"));
                return count;
            }
        }
        /// <summary>
        /// Maps the stored display-type string to ShowTypes by exact, case-sensitive comparison
        /// with each member name; a missing or unmatched string yields None.
        /// </summary>
        public ShowTypes ShowType
        {
            get {
                var show = ShowTypes.None;
                string name = get_PartsSystemData("表示タイプ");
                if (name == ShowTypes.Rack.ToString())
                    show = ShowTypes.Rack;
                else if (name == ShowTypes.Clamp.ToString())
                    show = ShowTypes.Clamp;
                else if (name == ShowTypes.Busduct.ToString())
                    show = ShowTypes.Busduct;
                else if (name == ShowTypes.Laceway.ToString())
                    show = ShowTypes.Laceway;
                else if (name == ShowTypes.Duct.ToString())
                    show = ShowTypes.Duct;
                else if (name == ShowTypes.Box.ToString())
                    show = ShowTypes.Box;
                else if (name == ShowTypes.NoDraw.ToString())
                    show = ShowTypes.NoDraw;
                else if (name == ShowTypes.Busduct65.ToString())
                    show = ShowTypes.Busduct65;
                else if (name == ShowTypes.Busduct80.ToString())
                    show = ShowTypes.Busduct80;
                else if (name == ShowTypes.Ducct45_165.ToString())
                    show = ShowTypes.Ducct45_165;
                return show;
            }
        }

        /// <summary>下側部材表示適用</summary>
        public virtual RackCoverTypes RackCoverType
        {
            get{
                return this.rackCoverType;
            }
            set{
                if (value != this.rackCoverType)
                {
                    Backup();
                    this.rackCoverType = value;
                }
            }
        }

        /// <summary>
        /// 天井側高さ
        /// </summary>
        public virtual double TopHeight
        {
            get{
                var basePt = BasePoint;
                return basePt.Z;
            }
            set {
                var topHeight = TopHeight;
                if (topHeight != value) {
                    Backup();
                    // The setter moves the base point vertically by the difference, e.g. current
                    // 2500 and new 2700 gives an offset of (0, 0, 200).
                    var dz = new Point(0, 0, value - topHeight);
                    BasePoint = BasePoint + dz;
                }
            }
        }
        /// <summary>
        /// 床側高さ
        /// </summary>
        public virtual double BottomHeight
        {
            get{
                var basePt = BasePoint;
                return basePt.Z;
            }
            set {
                var bottomHeight = BottomHeight;
                if (bottomHeight != value) {
                    Backup();
                    var dz = new Point(0, 0, value - bottomHeight);
                    BasePoint = BasePoint + dz;
                }
            }
        }
        /// <summary>
        /// 中心側高さ
        /// </summary>
        public virtual double CenterHeight
        {
            get {
                var basePt = BasePoint;
                return basePt.Z;
            }
            set {
                var centerHeight = CenterHeight;
                if (centerHeight != value) {
                    Backup();
                    var dz = new Point(0, 0, value - centerHeight);
                    BasePoint = BasePoint + dz;
                }
            }
        }
        /// <summary>
        /// 天井側高さ（FL前提）
        /// </summary>
        public double FloorTopHeight
        {
            get { return GetReviceHeightFromFloor(TopHeight, BaseFloorName); }
            set
            {
                if (FloorTopHeight != value) {
                    Backup();
                    double height = 0.0;
                    FloorHeightSetting.GetFloorLevel(BaseFloorName, ref height);
                    // For example, a floor level of 3000 and a value of 2400 sets an absolute top
                    // height of 5400.
                    TopHeight = height + value;
                }
            }
        }
        /// <summary>
        /// 床側高さ（FL前提）
        /// </summary>
        public double FloorBottomHeight
        {
            get { return GetReviceHeightFromFloor(BottomHeight, BaseFloorName); }
            set
            {
                if (FloorBottomHeight != value) {
                    Backup();
                    double height = 0.0;
                    FloorHeightSetting.GetFloorLevel(BaseFloorName, ref height);
                    BottomHeight = height + value;
                }
            }
        }
        /// <summary>
        /// 中心側高さ（FL前提）
        /// </summary>
        public double FloorCenterHeight
        {
            get { return GetReviceHeightFromFloor(CenterHeight, BaseFloorName); }
            set
            {
                if (FloorCenterHeight != value) {
                    Backup();
                    double height = 0.0;
                    FloorHeightSetting.GetFloorLevel(BaseFloorName, ref height);
                    CenterHeight = height + value;
                }
            }
        }
        /// <summary>
        /// 保温の有効
        /// </summary>
        public override bool EnablePropertyInsulation {
            get { return false; }
        }
        /// <summary>
        /// 用途の有効
        /// </summary>
        public override bool EnablePropertyPurpose {
            get { return true; }
        }
        /// <summary>
        /// 流方向表示の有効
        /// </summary>
        public override bool EnablePropertyFlowDisp {
            get { return false; }
        }
        /// <summary>
        /// 下側部材表示種類の有効
        /// </summary>
        public virtual bool EnablePropertyRackCoverType {
            get { return false; }
        }
        /// <summary>ラック・曲がり部の位置始終反転</summary>
        public bool ElRackBendInvertGirderPosition
        {
            get{
                // While CanElRackBendInvertGirderPosition is false the getter reports false and
                // the setter ignores assignments, so a stored value takes effect only in
                // subclasses that enable it.
                if (!this.CanElRackBendInvertGirderPosition) {
                    return false;
                }
                if (GetPropertyValue("ElRackBendInvertGirderPosition", "FALSE") != "FALSE")
                {
                    return true;
                }
                return false;
            }
            set{
                if (this.CanElRackBendInvertGirderPosition == false)
                {
                    return;
                }
                if (this.ElRackBendInvertGirderPosition != value)
                {
                    Backup();
                    if (value == true)
                    {
                        SetPropertyValue("ElRackBendInvertGirderPosition", "TRUE");
                    }
                    else
                    {
                        SetPropertyValue("ElRackBendInvertGirderPosition", "FALSE");
                    }
                }
            }
        }
        /// <summary>
        /// False in this class; subclasses override it to enable the invert-girder-position
        /// setting.
        /// </summary>
        public virtual bool CanElRackBendInvertGirderPosition
        {
            get { return false; }
        }
        #endregion
        /// <summary>
        /// Racks put "WiringMaterial" ahead of the base keys; other kinds return the base keys
        /// unchanged.
        /// </summary>
        public override ValleLia.Tools.StringCollection GetAggregateKeys()
        {
            var keys = new ValleLia.Tools.StringCollection();
            if (IsElRack())
            {
                keys.Add("WiringMaterial");
            }
            keys.AddRange(base.GetAggregateKeys());
            return keys;
        }
        /// <summary>サイズ文字列</summary>
        public string FormatedSize
        {
            get
            {
                var rtnVal = "";
                var name = "";
                var entityName = "";

                if (IsElRack())
                {
                    entityName = "ElRack";
                }
                else if (IsElBusduct())
                {
                    entityName = "ElBusduct";
                }
                else if (IsElDuct())
                {
                    entityName = "ElDuct";
                }
                else if (IsElLaceway())
                {
                    entityName = "ElLaceway";
                }
                if (string.IsNullOrEmpty(entityName))
                {
                    return null;
                }
                // Fixed-size bus ducts skip the format and use the parts item name instead.
                if (IsElFixSizeBusduct())
                {
                    return base.PartsItemName;
                }
                var sizeFormat = "";
                var def = string.Concat("StaticSettings.Facility.SizeFormat", entityName);

                // The format comes from the settings key "StaticSettings.Facility.SizeFormat" plus
                // the kind name, with an empty default that yields an empty result.
                name = Application.Settings.GetString(def, sizeFormat);
                
                // Each {#Link#}...{#/Link#} span is replaced with a property's text and literal
                // text around it is kept, e.g. "W{#Link#}k:t:ElRack:ElRackW{#/Link#}" becomes "W"
                // followed by the ElRackW text from the ElRack property info.
                var link = name.IndexOf("{#Link#}");
                if (link >= 0)
                {
                    while (true)
                    {
                        rtnVal += name.Substring(0, link);
                        //tagの中　リンク種類:リンクタグ:対象クラス:対象パラメータ
                        var tag = name.Substring(link, name.IndexOf("{#/Link#}") - link);
                        var link_params = tag.Split(':');
                        var pName = link_params[3];
                        var idName = link_params[2];
                        rtnVal += GetPropertyText(Application.PropertyInfos[idName], pName);
                        // Processing continues with the text after the closing marker, and the
                        // loop ends once no opening marker remains; the trailing text is appended
                        // after the loop.
                        name = name.Substring(name.IndexOf("{#/Link#}") + "{#/Link#}".Length);
                        link = name.IndexOf("{#Link#}");
                        if (link < 0) break;
                    }
                }
                rtnVal += name;
                return rtnVal;
            }
        }
        /// <summary>クローン</summary>
        /// <returns></returns>
        public override DbEntity Clone()
        {
            // Creates a plain ElRackParts and copies this entity's state into it through Copy.
            ElRackParts entity = new ElRackParts();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// After the base copy, the cover type is taken over only when the source is an
        /// ElRackParts; other sources leave it unchanged.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            ElRackParts source = sourceEntity as ElRackParts;
            if (source != null)
            {
                this.rackCoverType = source.rackCoverType;
            }
        }

        /// <summary>登録データ読み込み</summary>
        public override void Read(DictionaryReader reader)
        {
            // Reads the base data first and then "RackCoverType", matching the order used by
            // Write.
            base.Read(reader);
            reader.ReadEnum("RackCoverType", ref rackCoverType);
        }
        /// <summary>登録データ書き込み</summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            writer.WriteEnum("RackCoverType", rackCoverType);
        }
        /// <summary>
        /// Hook that rebuilds chained-item sizes from the current settings; ReSetChainedItem calls
        /// it after re-projecting the items, and this class leaves it empty.
        /// </summary>
        virtual public void SetChainedItem(ChainedItems chains) { }
        /// <summary>属性取得</summary>
        /// <param name="name">属性名</param>
        /// <param name="value">属性値</param>
        /// <returns></returns>
        public override bool GetParameter(string name, ref string value)
        {
            // Height names return floor-relative values rounded by Calc.RoundEntity; the _Meter
            // variants multiply that rounded value by 0.001.
            if ("Height" == name || "BottomHeight" == name || "BottomHeightWithInsulation" == name){
                value = Calc.RoundEntity(FloorBottomHeight).ToString();
                return true;
            } else if ("Height_Meter" == name || "BottomHeight_Meter" == name || "BottomHeightWithInsulation_Meter" == name){
                value = (Calc.RoundEntity(FloorBottomHeight) * 0.001).ToString();
                return true;
            } else if ("TopHeight" == name || "TopHeightWithInsulation" == name){
                value = Calc.RoundEntity(FloorTopHeight).ToString();
                return true;
            } else if ("TopHeight_Meter" == name || "TopHeightWithInsulation_Meter" == name){
                value = (Calc.RoundEntity(FloorTopHeight) * 0.001).ToString();
                return true;
            } else if ("CenterHeight" == name) {
                value = Calc.RoundEntity(FloorCenterHeight).ToString();
                return true;
            } else if ("OldFormatedSize" == name) {
                value = FormatedSize;
                return true;
            } else if ("FormatedSize" == name) {
                value = FormatedSize;
                return true;
            } else if (name == "RackCoverType") {
                value = this.RackCoverType.ToString();
                return true;
            } else if (base.GetParameter(name, ref value)) {
                return true;
            } else if (name == "ElBusductSize") {
                var fixDuctList = new List<BusductSizeInfo>();
                var sub = GetPartsSubSet();
                if (sub != null) {
                    fixDuctList = sub.GetBusductSizeList();
                }
                // The entry's width is compared with RackWidth to pick an orientation: if the
                // first entry's width differs, width and height are swapped before matching; with
                // no match value stays unchanged and true is still returned, and with several
                // matches the last wins.
                if (fixDuctList.Count > 0) {
                    var tmpWidth = RackWidth;
                    var tmpHeight = RackHeight;
                    if (fixDuctList[0].Width != RackWidth) {
                        tmpWidth = RackHeight;
                        tmpHeight = RackWidth;
                    }
                    foreach (var item in fixDuctList) {
                        if (tmpWidth == item.Width && tmpHeight == item.Height) {
                            value = item.Name;
                        }
                    }
                    return true;
                }
                return false;
            } else{
                // Size parameter names default to ElRackW/ElRackH and are replaced by the size
                // list's property names for the "サイズ種類" system data; both forms, plus the Duct_
                // aliases for the main pair, are accepted.
                var widthName = "ElRackW";
                var heightName = "ElRackH";
                var sizeType = "サイズ種類";

                var sizeLists = Application.SizeTable.get_SizeLists(get_PartsSystemData(sizeType));
                if (sizeLists != null) {
                    widthName = sizeLists.PropertyName1;
                    heightName = sizeLists.PropertyName2;
                }
                if (name == "ElRackW" || name == widthName || name == "Duct_W" ) {
                    // When IsSizeSwap is true each width name reports the stored height and each
                    // height name the stored width, so callers see the dimensions in the swapped
                    // orientation.
                    if (this.IsSizeSwap()) {
                        value = RackHeight.ToString();
                    } else {
                        value = RackWidth.ToString();
                    }
                } else if (name == "ElRackW1" || name == widthName + 1) {
                    if (this.IsSizeSwap()) {
                        value = RackHeight1.ToString();
                    } else {
                        value = RackWidth1.ToString();
                    }
                } else if (name == "ElRackW2" || name == widthName + 2) {
                    if (this.IsSizeSwap()) {
                        value = RackHeight2.ToString();
                    } else {
                        value = RackWidth2.ToString();
                    }
                } else if (name == "ElRackH" || name == heightName || name == "Duct_H") {
                    if (this.IsSizeSwap()) {
                        value = RackWidth.ToString();
                    } else {
                        value = RackHeight.ToString();
                    }
                } else if (name == "ElRackH1" || name == heightName + 1) {
                    if (this.IsSizeSwap()) {
                        value = RackWidth1.ToString();
                    } else {
                        value = RackHeight1.ToString();
                    }
                } else if (name == "ElRackH2" || name == heightName + 2) {
                    if (this.IsSizeSwap()) {
                        value = RackWidth2.ToString();
                    } else {
                        value = RackHeight2.ToString();
                    }
                } else {
                    return false;
                }
                return true;
            }
        }
        /// <summary>属性設定</summary>
        /// <param name="name">属性名</param>
        /// <param name="value">属性値</param>
        /// <returns></returns>
        public override bool SetParameter(string name, string value)
        {
            // Incoming heights are floor-relative and go through the Floor* setters, which add the
            // floor level.
            if ("Height" == name || "BottomHeight" == name || "BottomHeightWithInsulation" == name) {
                FloorBottomHeight = StringConvert.ToDouble(value);
                return true;
            } else if ("TopHeight" == name || "TopHeightWithInsulation" == name) {
                FloorTopHeight = StringConvert.ToDouble(value);
                return true;
            } else if ("CenterHeight" == name) {
                FloorCenterHeight = StringConvert.ToDouble(value);
                return true;
            } else if (name == "半径") {
                RackRadius = StringConvert.ToDouble(value);
            } else if (name == "直部長さ") {
                RackStraightLength = StringConvert.ToDouble(value);
            } else if (name == "RackCoverType") {
                RackCoverType = StringConvert.ToEnum<RackCoverTypes>(value);
            } else if (base.SetParameter(name, value)) {
                return true;
            } else {
                var widthName = "ElRackW";
                var heightName = "ElRackH";
                var sizeType = "サイズ種類";
                var sizeLists = Application.SizeTable.get_SizeLists(get_PartsSystemData(sizeType));
                if (sizeLists != null) {
                    widthName = sizeLists.PropertyName1;
                    heightName = sizeLists.PropertyName2;
                }
                // Any width or height name, custom or default, is handled here; the size is
                // written through the matching Rack* setter and then pushed to neighbours.
                if (name == widthName || name == widthName + 1 || name == widthName + 2 || name == heightName || name == heightName + 1 || name == heightName + 2 || name == "ElRackW" || name == "ElRackW1" || name == "ElRackW2" || name == "ElRackH" || name == "ElRackH1" || name == "ElRackH2") {
                    var fixDuctList = new List<BusductSizeInfo>();
                    var subSet = GetPartsSubSet();
                    // A fixed-size list is loaded only when the parts subset is a fixed-size bus
                    // duct; otherwise the list stays empty and values are applied directly.
                    if (subSet != null && subSet.IsElFixSizeBusduct()) {
                        fixDuctList = GetPartsSubSet().GetBusductSizeList();
                    }
                    // Under a swap, width names write the stored height properties and height
                    // names write the stored width properties, mirroring GetParameter.
                    if (this.IsSizeSwap()) {
                        if (name == widthName || name == "ElRackW") {
                            if (fixDuctList != null && fixDuctList.Count > 0) {
                                // With a fixed-size list, the value is passed through
                                // Size.GetBusductHeightSize, and the main dimension is only
                                // written when the list's first width differs from the compared
                                // dimension.
                                if (fixDuctList[0].Width != RackHeight) {
                                    RackHeight = Size.GetBusductHeightSize(fixDuctList, StringConvert.ToDouble(value));
                                }
                            } else {
                                RackHeight = StringConvert.ToDouble(value);
                            }
                        } else if (name == widthName + 1 || name == "ElRackW1") {
                            RackHeight1 = StringConvert.ToDouble(value);
                        } else if (name == widthName + 2 || name == "ElRackW2") {
                            RackHeight2 = StringConvert.ToDouble(value);
                        } else if (name == heightName || name == "ElRackH") {
                            if (fixDuctList != null && fixDuctList.Count > 0) {
                                if (fixDuctList[0].Width != RackWidth) {
                                    RackWidth = Size.GetBusductHeightSize(fixDuctList, StringConvert.ToDouble(value));
                                }
                            } else {
                                RackWidth = StringConvert.ToDouble(value);
                            }
                        } else if (name == heightName + 1 || name == "ElRackH1") {
                            RackWidth1 = StringConvert.ToDouble(value);
                        } else if (name == heightName + 2 || name == "ElRackH2") {
                            RackWidth2 = StringConvert.ToDouble(value);
                        }
                    } else {
                        if (name == widthName || name == "ElRackW") {
                            if (fixDuctList != null && fixDuctList.Count > 0) {
                                if (fixDuctList[0].Width != RackWidth) {
                                    RackWidth = Size.GetBusductHeightSize(fixDuctList, StringConvert.ToDouble(value));
                                }
                            } else {
                                RackWidth = StringConvert.ToDouble(value);
                            }
                        } else if (name == widthName + 1 || name == "ElRackW1") {
                            RackWidth1 = StringConvert.ToDouble(value);
                        } else if (name == widthName + 2 || name == "ElRackW2") {
                            RackWidth2 = StringConvert.ToDouble(value);
                        } else if (name == heightName || name == "ElRackH") {
                            if (fixDuctList != null && fixDuctList.Count > 0) {
                                if (fixDuctList[0].Width != RackHeight) {
                                    RackHeight = Size.GetBusductHeightSize(fixDuctList, StringConvert.ToDouble(value));
                                }
                            } else {
                                RackHeight = StringConvert.ToDouble(value);
                            }
                        } else if (name == heightName + 1 || name == "ElRackH1") {
                            RackHeight1 = StringConvert.ToDouble(value);
                        } else if (name == heightName + 2 || name == "ElRackH2") {
                            RackHeight2 = StringConvert.ToDouble(value);
                        }
                    }
                    // Neighbouring route parts are updated only after the new size is stored, so
                    // they read the final values through GetParameter.
                    SetNextRouteSize();
                    return true;
                } else if (name == "ElBusductSize") {
                    // Looks up the entry by name and applies its height to RackHeight when the
                    // current width equals the entry's width, otherwise to RackWidth; an unknown
                    // name or a missing subset changes nothing but still returns true.
                    var part = GetPartsSubSet();
                    if (part == null) {
                        return true;
                    }
                    var ductList = part.GetBusductSizeList();
                    foreach (var item in ductList) {
                        if (item.Name == value) {
                            if (RackWidth == item.Width) {
                                RackHeight = item.Height;
                            } else {
                                RackWidth = item.Height;
                            }
                            break;
                        }
                    }
                    return true;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Adds the editable size IDs under the "Route." prefix; exact ElPipeBend instances get no
        /// size IDs from this class.
        /// </summary>
        public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            var IDs = base.GetPropertyIDs(arg);

            if (this.GetType() != typeof(ElPipeBend))
            {
                var widthName = "ElRackW";
                var heightName = "ElRackH";
                var sizeType = "サイズ種類";
                var sizeLists = Application.SizeTable.get_SizeLists(get_PartsSystemData(sizeType));
                if (sizeLists != null)
                {
                    widthName = sizeLists.PropertyName1;
                    heightName = sizeLists.PropertyName2;
                }
                // Parts with more than two chained items show one shared dimension plus two
                // side-specific ones, chosen by IsSizeSwap.
                if (GetElRackChainedCount() > 2)
                {
                    if (IsSizeSwap())
                    {
                        IDs.Add("Route." + widthName);
                        IDs.Add("Route." + heightName + 1);
                        IDs.Add("Route." + heightName + 2);
                    }
                    else
                    {
                        IDs.Add("Route." + heightName);
                        IDs.Add("Route." + widthName + 1);
                        IDs.Add("Route." + widthName + 2);
                    }
                }
                else if (this.GetType() == typeof(ElRackStraight) && ShowType != ShowTypes.Box && ShowType != ShowTypes.NoDraw)
                {
                    IDs.Add("Route." + heightName + 1);
                    IDs.Add("Route." + heightName + 2);
                    IDs.Add("Route." + widthName + 1);
                    IDs.Add("Route." + widthName + 2);
                }
                else
                {
                    IDs.Add("Route." + widthName);
                    IDs.Add("Route." + heightName);
                }
            }
            // The later IDs depend on the fixed-size bus duct kind, the cover-type switch and
            // whether this is a route, in that order before the external parts IDs are merged.
            if (IsElFixSizeBusduct())
            {
                IDs.Add("Route." + "ElBusductSize");
            }
            if (this.EnablePropertyRackCoverType)
            {
                IDs.Add("Route." + "RackCoverType");
            }
            if (!IsRoute())
            {
                IDs.Add("Route.TopHeight");
                IDs.Add("Route.BottomHeight");
            }
            return UnionExternalPartsPropertyIDs(IDs);
        }
        public override PropertyState GetPropertyState(string propertyID)
        {
            // Size IDs become Normal only if the base left them at None, whereas the bus duct
            // size, cover type and height IDs are set to Normal whatever the base returned.
            var state = base.GetPropertyState(propertyID);
            if (state == PropertyState.None && this.GetType() != typeof(ElPipeBend))
            {
                var widthName = "ElRackW"; var heightName = "ElRackH";
                var sizeType = "サイズ種類";
                var sizeLists = Application.SizeTable.get_SizeLists(get_PartsSystemData(sizeType));
                if (sizeLists != null)
                {
                    widthName = sizeLists.PropertyName1;
                    heightName = sizeLists.PropertyName2;
                }
                if (propertyID == "Route." + widthName)
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route." + heightName)
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route." + (widthName + 1))
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route." + (heightName + 1))
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route." + (widthName + 2))
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == ("Route." + (heightName + 2)))
                {
                    state = PropertyState.Normal;
                }
            }
            if (this.IsElFixSizeBusduct())
            {
                if (propertyID == "Route." + "ElBusductSize")
                {
                    state = PropertyState.Normal;
                }
            }
            if (this.EnablePropertyRackCoverType)
            {
                if (propertyID == "Route." + "RackCoverType")
                {
                    state = PropertyState.Normal;
                }
            }
            // Height IDs additionally require that this is not a pipe, a condition GetPropertyIDs
            // does not check.
            if (!this.IsRoute() && !this.IsElPipe())
            {
                if (propertyID == "Route.TopHeight")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.BottomHeight")
                {
                    state = PropertyState.Normal;
                }
            }
            if (state == PropertyState.Normal)
            {
                // Only "Parts." IDs that ended up Normal are re-evaluated by the external parts
                // state; the "Route." IDs set above keep Normal.
                if (propertyID.StartsWith("Parts."))
                {
                    state = GetExternalPartsPropertyState(propertyID, PropertyState.Normal);
                }
            }
            return state;
        }
        public override string GetExpSelGroup()
        {
            var groupName = PartsID.FolderFullID;
            return groupName;
        }
        /// <summary>
        /// Builds the selection key from the part's full ID followed by each chained item's sizes
        /// separated by backslashes, e.g. two rect items of 300 by 100 add \300\100\300\100.
        /// </summary>
        public override string GetExpSelItem()
        {
            var itemName = PartsID.FullID;
            foreach (ChainedItem item in ChainedItems.Dictionary.Values)
            {
                if (item == null) continue;
                if (item.Size.IsRectDuctType())
                {
                    itemName += "\\" + item.Size.Value1;
                    itemName += "\\" + item.Size.Value2;
                }
                else
                {
                    itemName += "\\" + item.Size.Value1;
                }
            }
            return itemName;
        }
        /// <summary>
        /// Returns the Size of a new ChainedItem filled by Copy from item 1, or null when item 1 is
        /// absent.
        /// </summary>
        public override Size Size
        {
            get
            {
                var item = items[1];
                if (item != null)
                {
                    var copyItem = new ChainedItem();
                    copyItem.Copy(item);
                    return copyItem.Size;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Copies the given size into every chained index from 1 to GetElRackChainedCount(),
        /// creating missing items with their No set; with a count of 0 only the backup runs. It
        /// always returns true and does not call ReSetChainedItem.
        /// </summary>
        public override bool Set(Size size)
        {
            Backup();
            for (var i = 1; i <= GetElRackChainedCount(); i++)
            {
                var no = (short)i;
                var item = items[no];
                if (item == null)
                {
                    item = new ChainedItem();
                    item.No = no;
                    item.Size.Copy(size);
                    items.Update(item);
                }
                else
                {
                    item.Size.Copy(size);
                }
            }
            return true;
        }

        /// <summary>
        /// Exports the widths, the combined height and any radius, branch shape and straight length
        /// present in system data for a later SetSpotPartsParameters.
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            var parameters = new SettingsProvider();
            string value = null;

            string key;
            key = "W";
            parameters.set_String(key, RackWidth.ToString());
            key = "W1";
            parameters.set_String(key, RackWidth1.ToString());
            key = "W2";
            parameters.set_String(key, RackWidth2.ToString());
            key = "H";
            parameters.set_String(key, RackHeight.ToString());

            value = null;
            // The same value variable is reused across lookups; each key is written only when
            // GetPartsSystemData reports that it was found.
            if (GetPartsSystemData("半径", ref value))
            {
                parameters.set_String("半径", value);
            }
            if (GetPartsSystemData("分岐形状", ref value))
            {
                parameters.set_String("分岐形状", value);
            }
            if (GetPartsSystemData("直部長さ", ref value))
            {
                parameters.set_String("直部長さ", value);
            }
            return parameters;
        }

        /// <summary>
        /// Only keys present in the provider are applied, each through SetParameter; the GetString
        /// defaults come into play only if a present key has no readable value.
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {

            if (@params.ContainsKey("半径"))
            {
                var name = "半径";
                SetParameter(name, @params.GetString("半径", "300.0"));
            }
            if (@params.ContainsKey("分岐形状"))
            {
                var name = "分岐形状";
                SetParameter(name, @params.GetString("分岐形状", "RR"));
            }
            if (@params.ContainsKey("直部長さ"))
            {
                var name = "直部長さ";
                SetParameter(name, @params.GetString("直部長さ", "150.0"));
            }
            if (@params.ContainsKey("RackCoverType"))
            {
                var name = "RackCoverType";
                SetParameter(name, @params.GetString("RackCoverType", RackCoverTypes.None.ToString()));
            }
        }
        public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
        {
            var alignments = base.GetAlignmentItems(viewport, alignmentKey, alignmentHeight);
            if (alignments != null)
            {
                var nVec = viewport.Normal;
                // Alignment points are shifted only in views looking along Z; any other view
                // returns the base items unchanged.
                if (Point.ZVector.IsParallel(nVec))
                {
                    switch (alignmentHeight)
                    {
                        case SpotCreateAlignmentHeights.TopHeight:
                            var pnt = BasePoint;
                            // TopHeight here equals BasePoint.Z, so dz is 0 unless a subclass
                            // overrides TopHeight; the same holds for the bottom case.
                            var dz = TopHeight - pnt.Z;
                            for (var i = 0; i < alignments.Length; i++)
                            {
                                var item = alignments[i];
                                var vec = Point.ZVector * dz;
                                item.Point += vec;
                            }
                            break;
                        // BottomHeight is also the fallback for any unlisted alignment height,
                        // since default shares this case.
                        case SpotCreateAlignmentHeights.BottomHeight:
                        default:
                            var point = BasePoint;
                            var height = BottomHeight - point.Z;
                            for (var i = 0; i < alignments.Length; i++)
                            {
                                var item = alignments[i];
                                var vec = Point.ZVector * height;
                                item.Point += vec;
                            }
                            break;
                        // Center alignment always adds a zero offset and leaves the points
                        // unchanged.
                        case SpotCreateAlignmentHeights.CenterHeight:
                            var dz2 = 0.0;
                            for (var i = 0; i < alignments.Length; i++)
                            {
                                var item = alignments[i];
                                var vec = Point.ZVector * dz2;
                                item.Point += vec;
                            }
                            break;
                    }
                }
            }
            return alignments;
        }
        /// <summary>Get側高さを追従させる高さを取得</summary>
        /// <param name="heightBase">基準箇所</param>
        /// <param name="height">追従する高さ</param>
        /// <returns></returns>
        public override double GetBaseHeight(int heightBase, double height)
        {
            if (IsElPipe())
            {
                return height;
            }
            var sign = 0.0;
            var insulationThickness = 0.0;
            // sign selects the outer (+1) or inner (-1) edge, and the HeatCover kinds add the
            // insulation thickness; unlisted kinds keep sign 0 and measure from the item points
            // themselves.
            switch ((EntityBasePointKind)heightBase)
            {
                //Get側高さ
                case EntityBasePointKind.BottomHeight:
                    sign = -1;
                    break;
                //接続口サイズから算出した外側
                case EntityBasePointKind.BottomEndOutSize:
                    sign = 1;
                    break;
                //接続口サイズから算出した内側
                case EntityBasePointKind.BottomEndInSize:
                    sign = -1;
                    break;
                case EntityBasePointKind.BottomEndOutSizeHeatCover:
                    sign = 1;
                    insulationThickness = InsulationThickness;
                    break;
                case EntityBasePointKind.BottomEndInSizeHeatCover:
                    sign = -1;
                    insulationThickness = InsulationThickness;
                    break;
                default:
                    break;
            }
            //配管以外
            if (this.ChainedItems != null && this.ChainedItems.Count > 0)
            {
                var isBottomFlag = false;
                var isBottomEndFlag = false;
                var isBottomEnd2Flag = false;
                var basePt = BasePoint;
                var bottomEndHeight = basePt.Z;
                var bottomHeight = 0.0;
                var topHeight = basePt.Z;
                var bottomEnd2Height = 0.0;
                // Items are sorted into three groups: vertical items keep their highest and lowest
                // Z, horizontal items give an edge Z offset along LUVector, and sloped items do
                // the same in a separate slot.
                foreach (ChainedItem item in this.ChainedItems.Dictionary.Values)
                {
                    // Vertical items have a near-zero XY length; the first one sets both the max
                    // and min, and later ones widen that range.
                    if (Calc.IsNearZero(item.Vector.LengthXY()))
                    {
                        //平行ではない時
                        if (isBottomEnd2Flag)
                        {
                            var h = item.Point.Z;
                            if (bottomEnd2Height < h)
                            {
                                bottomEnd2Height = h;
                            }
                            if (!isBottomEnd2Flag || bottomHeight > h)
                            {
                                bottomHeight = h;
                            }
                        }
                        else
                        {
                            var h = item.Point.Z;
                            bottomEnd2Height = h;
                            bottomHeight = h;
                        }
                        isBottomEnd2Flag = true;
                    }
                    else if (Calc.IsNearZero(item.Vector.Z))
                    {
                        // The offset is half the outside size plus insulation, times sign, negated
                        // when LUVector points down so that a positive sign always moves upward;
                        // e.g. size 200 and sign -1 with LUVector up gives -100.
                        var value = (item.LUOutsideSize * 0.5 + insulationThickness) * sign;
                        if (item.LUVector.Z < 0)
                        {
                            value = -value;
                        }
                        var vec = item.LUVector * value;
                        var point2 = item.Point + vec;
                        // For sign +1 the highest edge is kept, for -1 the lowest; with sign 0
                        // neither branch runs and topHeight stays at the base Z.
                        if (sign > 0)
                        {
                            if (!isBottomEndFlag || topHeight < point2.Z)
                            {
                                topHeight = point2.Z;
                            }
                        }
                        if (sign < 0)
                        {
                            if (!isBottomEndFlag || topHeight > point2.Z)
                            {
                                topHeight = point2.Z;
                            }
                        }
                        isBottomEndFlag = true;
                    }
                    else
                    {
                        var value = (item.LUOutsideSize * 0.5 + insulationThickness) * sign;
                        if (item.LUVector.Z < 0)
                        {
                            value = -value;
                        }
                        var vec = item.LUVector * value;
                        var point3 = item.Point + vec;
                        if (sign > 0)
                        {
                            if (!isBottomFlag || bottomEndHeight < point3.Z)
                            {
                                bottomEndHeight = point3.Z;
                            }
                        }
                        if (sign < 0)
                        {
                            if (!isBottomFlag || bottomEndHeight > point3.Z)
                            {
                                bottomEndHeight = point3.Z;
                            }
                        }
                        isBottomFlag = true;
                    }
                }
                // Horizontal items take priority over sloped and then vertical ones; e.g. base Z
                // 3000, edge Z 2900 and a target of 2500 return 3000 + (2500 - 2900) = 2600.
                if (isBottomEndFlag)
                {
                    var basePt2 = BasePoint;
                    return basePt2.Z + (height - topHeight);
                }
                else if (isBottomFlag)
                {
                    var basePt3 = BasePoint;
                    return basePt3.Z + (height - bottomEndHeight);
                }
                else if (isBottomEnd2Flag)
                {
                    // For vertical-only parts, the outer edge uses the highest point, the inner
                    // edge the lowest, and sign 0 uses their midpoint.
                    if (sign > 0)
                    {
                        var basePt4 = BasePoint;
                        return basePt4.Z + (height - bottomEnd2Height);
                    }
                    if (sign < 0)
                    {
                        var basePt5 = BasePoint;
                        return basePt5.Z + (height - bottomHeight);
                    }
                    var basePt6 = BasePoint;
                    return basePt6.Z + (height - (bottomHeight + bottomEnd2Height) * 0.5);
                }
                else
                {
                    return height;
                }
            }
            return height;
        }
        /// <summary>整合性管理フラグを返す</summary>
        /// <param name="name">属性名</param>
        /// <returns></returns>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            // Changes to any width or height name, including the numbered forms and
            // "ElBusductSize", flag the container node for a size rebuild; all other names defer
            // to the base.
            var widthName = "ElRackW"; var heightName = "ElRackH";
            var sizeType = "サイズ種類";
            var sizeLists = Application.SizeTable.get_SizeLists(get_PartsSystemData(sizeType));
            if (sizeLists != null)
            {
                widthName = sizeLists.PropertyName1;
                heightName = sizeLists.PropertyName2;
            }
            if (name == widthName || name == (widthName + "1") || name == (widthName + "2") || name == heightName ||
                name == (heightName + "1") || name == (heightName + "2") || name == "ElBusductSize")
            {
                return ContainerNode.WorkFlag.RemakeSize;
            }
            else
            {
                return base.GetContainerNodeWorkFlag(name);
            }
        }
        /// <summary>対象平面を中心に反転</summary>
        /// <param name="arg">反転引数</param>
        public override void Reverse(ReverseArg arg)
        {
            //コンテナ内
            if (this.ContainerID != 0)
            {
                base.Reverse(arg);
            }
            else
            {
                Backup();
                var newBasePt = BasePoint - arg.BasePoint;
                BasePoint = newBasePt;
                var alignmentInfo = PartsAlignmentInfo;
                // The BusductBox entity type reverses on all three axes; every other type uses
                // ReverseByXY.
                if (EntityType == "Facility.ElRackStraight.BusductBox")
                {
                    alignmentInfo.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                else
                {
                    alignmentInfo.ReverseByXY(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                PartsAlignmentInfo = alignmentInfo;
                var basePt = BasePoint + arg.BasePoint;
                BasePoint = basePt;
            }
        }
        /// <summary>底部位置調整</summary>
        /// <param name="height">調整する高さ1</param>
        protected void SetBottomHeight(double height)
        {
            // Does nothing when the bottom is already at height; the container is backed up first
            // so that its undo state covers the move.
            var bottomHeight = BottomHeight;
            if (bottomHeight != height)
            {
                var container = FindEntity(ContainerID) as Container;
                if (container != null)
                {
                    container.Backup();
                }
                var node = GetContainerNode();
                // Without a container node the height is set directly; with one, the node and the
                // base point are moved together so they stay in step.
                if (node == null)
                {
                    BottomHeight = height;
                }
                else
                {
                    height -= bottomHeight;
                    if (height != 0)
                    {
                        // The move follows whichever of Vector, YVector or Normal has the largest
                        // vertical component, flipped to point upward.
                        var zDir = this.Vector;
                        if (System.Math.Abs(zDir.Z) < System.Math.Abs(YVector.Z))
                        {
                            zDir = YVector;
                        }
                        if (System.Math.Abs(zDir.Z) < System.Math.Abs(Normal.Z))
                        {
                            zDir = Normal;
                        }
                        if (zDir.Z < 0)
                        {
                            zDir *= -1;
                        }
                        var angleZ = Point.ZVector.Angle(zDir);
                        // Dividing by the cosine of the angle to Z makes the vertical rise equal
                        // the requested change, e.g. 100 along an axis 60 degrees from Z becomes a
                        // move of 200.
                        height /= System.Math.Cos(Angle.ToRadian(angleZ));
                        var vector = zDir * height;
                        node.Movement.Move(vector);
                        var position = BasePoint + vector;
                        BasePoint = position;
                    }
                }
            }
        }
        /// <summary>ラック化項目リスト数</summary>
        /// <returns></returns>
        public virtual int GetElRackChainedCount()
        {
            // Number of chained items that this class's loops and size properties use; 0 here, so
            // those loops do nothing until a subclass overrides it.
            return (0);
        }
        /// <summary>
        /// When a subclass returns true, parameter names for width and height are served from the
        /// opposite stored dimension.
        /// </summary>
        public virtual bool IsSizeSwap()
        {
            return false;
        }
        /// <summary>流管前提の項目を作成</summary>
        /// <returns></returns>
        protected ChainedItem MakeChainedItem(ChainedItems chains,short no)
        {
            ChainedItem rtnItem = null;
            string value = null;
            var srcItem = chains[no];
            rtnItem = new ChainedItem();
            rtnItem.Copy(srcItem);
            var alignmentInfo = this.PartsAlignmentInfo;
            //ラック・ベンドは法線が向きの方向に改変する
            if (Point.IsParallel(alignmentInfo.Normal, rtnItem.Normal) != true)
            {
                var normal = rtnItem.YVector;
                rtnItem.Normal = normal;
                if (rtnItem.Size.Type == SizeType.RectDuct)
                {
                    var tmp = rtnItem.Size.Value1;
                    rtnItem.Size.Value1 = rtnItem.Size.Value2;
                    rtnItem.Size.Value2 = tmp;
                }
            }
            {
                value = null;
                var i = no-1;
                var name = ConnectName1;
                // Each connection name is looked up with the port's ChainNumbers suffix first and
                // then without a suffix; an empty result keeps the value copied from the source
                // item.
                if (!this.GetPartsSystemData(name + ChainNumbers[i], ref value))
                {
                    value = this.get_PartsSystemData(ConnectName1);
                }
                if (string.IsNullOrEmpty(value) == false)
                {
                    rtnItem.ConnectTypeName = value;
                }
            }
            {
                value = null;
                var i = no - 1;
                var name = ConnectName2;
                if (!this.GetPartsSystemData(name + ChainNumbers[i], ref value))
                {
                    value = this.get_PartsSystemData(ConnectName2);
                }
                if (string.IsNullOrEmpty(value) == false)
                {
                    rtnItem.InsertTypeName = value;
                }
            }
            {
                value = null;
                var i = no - 1;
                var name = ConnectName3;
                if (!this.GetPartsSystemData(name + ChainNumbers[i], ref value))
                {
                    value = this.get_PartsSystemData(ConnectName3);
                }
                if (string.IsNullOrEmpty(value) == false)
                {
                    rtnItem.PipeTypeName = value;
                }
            }
            rtnItem.No = no;
            return (rtnItem);
        }
        /// <summary>
        /// Projects the base point onto each chained item, stores it as the item's point with zero
        /// length, and then calls SetChainedItem to rebuild sizes; it does nothing when there are
        /// no items.
        /// </summary>
        protected void ReSetChainedItem()
        {
            if (this.ChainedItems != null && this.ChainedItems.Count > 0)
            {
                foreach (ChainedItem item in this.ChainedItems.Dictionary.Values)
                {
                    var basePt = this.BasePoint;
                    var point = item.Project(basePt);
                    item.Point = point;
                    item.Length = 0f;
                }
                // サイズをアップデートする
                this.SetChainedItem(this.ChainedItems);
            }
        }
        /// <summary>隣接する部品に対してサイズの変更通知</summary>
        protected void SetNextRouteSize()
        {
            Container container = null;
            string value = null;
            string tmpValue = null;
            container = this.GetContainer();
            var node = this.GetContainerNode(ref container);
            // Propagation runs only for a part in a container that is not itself a route; each
            // port's adjacent route node is visited in turn.
            if (container != null && node != null && this.IsRoute() == false)
            {
                for (var i = 1; i <= GetElRackChainedCount(); i++)
                {
                    var nextNode = node.GetRouteNodeOfPortNoSide((short)i);
                    if (nextNode == null)
                        continue;
                    if (nextNode.Movement.IsRoute() == false)
                        continue;
                    // A wedge node skips the route node it is wedged into, so that parent keeps
                    // its size.
                    if(node.IsWedgeNode() == true){
                        if(nextNode.IsWedgeParentRouteNode(node)==true){
                            continue;
                        }
                    }
                    var nextEntity = FindEntity(nextNode.ID);
                    if (nextEntity != null)
                    {
                        value = tmpValue = "";
                        // Port 1 takes the start-side size, as does port 2 unless this is exactly
                        // an ElRackStraight not shown as Box; ports 3 and above and that
                        // straight's port 2 take the far-side size.
                        if (i != 1 && (i != 2 || (this.GetType() == typeof(ElRackStraight) && ShowType != ShowTypes.Box)))
                        {
                            //Element2
                            if (GetParameter("ElRackW2", ref value))
                            {
                                if (nextEntity.GetParameter("ElRackW", ref tmpValue))
                                {
                                    // The neighbour is written only when the values differ beyond
                                    // Calc.IsNearValue's tolerance, so matching sizes trigger no
                                    // SetParameter.
                                    if (Calc.IsNearValue(StringConvert.ToDouble(value), StringConvert.ToDouble(tmpValue)) == false)
                                    {
                                        nextEntity.SetParameter("ElRackW", value);
                                    }
                                }
                            }
                            if (this.GetParameter("ElRackH2", ref value))
                            {
                                if (nextEntity.GetParameter("ElRackH", ref tmpValue))
                                {
                                    if (Calc.IsNearValue(StringConvert.ToDouble(value), StringConvert.ToDouble(tmpValue)) == false)
                                    {
                                        nextEntity.SetParameter("ElRackH", value);
                                    }
                                }
                            }
                        }
                        else
                        {
                            //Element1
                            if (this.GetParameter("ElRackW1", ref value))
                            {
                                if (nextEntity.GetParameter("ElRackW", ref tmpValue))
                                {
                                    if (Calc.IsNearValue(StringConvert.ToDouble(value), StringConvert.ToDouble(tmpValue)) == false)
                                    {
                                        nextEntity.SetParameter("ElRackW", value);
                                    }
                                }
                            }
                            if (this.GetParameter("ElRackH1", ref value))
                            {
                                if (nextEntity.GetParameter("ElRackH", ref tmpValue))
                                {
                                    if (Calc.IsNearValue(StringConvert.ToDouble(value), StringConvert.ToDouble(tmpValue)) == false)
                                    {
                                        nextEntity.SetParameter("ElRackH", value);
                                    }
                                }
                            }
                        }
                    }
                    // The container is notified for every visited route neighbour, including one
                    // whose entity lookup failed.
                    container.ElRackPartsNextRouteSizeChangeContainer(nextNode);
                }
                container.Backup();
                // The node's work flag is cleared once all neighbours are processed.
                node.Flag = ContainerNode.WorkFlag.None;
            }
        }
        /// <summary>上昇下降形状の取得</summary>
        /// <param name="chains"></param>
        /// <param name="portNo1"></param>
        /// <param name="portNo2"></param>
        /// <returns></returns>
        protected string CEQ_GetUpDownType(CEQExportChain[] chains,int portNo1,int portNo2)
        {
            if(Calc.IsNearZero(chains[portNo1].Item.Vector.Z) && Calc.IsNearZero(chains[portNo2].Item.Vector.Z)){
                return "";
            }
            if (chains[portNo1].Item.Vector.Z > 0.0 || chains[portNo2].Item.Vector.Z > 0.0)
            {
                return "U";
            }
            return "D";
        }

        #region ElRack共通

        /// <summary>ラック・曲がり部の位置始終を反転</summary>
        /// <param name="defNormal">デフォルト</param>
        /// <returns></returns>
        protected bool InvertGirderPositionElRack(bool defNormal)
        {
            var normal = defNormal;
            if (this.ElRackBendInvertGirderPosition == true)
            {
                normal = !defNormal;
            }
            return normal;
        }
        /// <summary>部品情報を取得しているなら同じかの確認</summary>
        /// <param name="itemChecks"></param>
        /// <returns></returns>
        virtual public bool IsQuestionParts(params ChainedItem[] itemChecks)
        {
            var partsItem = GetPartsItem();
            if (partsItem == null || (partsItem.Parts.Count == 0 && partsItem.IsEmptyPropertyDatas()))
            {
                return (true);
            }
            foreach (var item in itemChecks)
            {
                if (item == null) return (true);
                if (item.Normal.IsEmpty()) return (true);
                if (item.YVector.IsEmpty()) return (true);
                if (!IsElPipe())
                {
                    if (!Normal.IsParallel(item.Normal))
                    {
                        var chainNorm = item.YVector;
                        if (!Normal.IsParallel(chainNorm))
                        {
                            return (true);
                        }
                    }
                }
            }
            var isQuestion = false;
            var widthParams = new List<bool>();
            //横断面
            foreach (var item in itemChecks)
            {
                if (item.ConnectEnd == true)
                {
                    continue;
                }
                var size = item.Size;
                if (Calc.IsNearValue(item.Size.Value1, size.Value2))
                {
                    continue;
                }
                widthParams.Add(item.Size.Value1 < item.Size.Value2);
            }
            for (var i = 1; i < widthParams.Count; i++)
            {
                if (widthParams[0] != widthParams[i])
                {
                    isQuestion = true;
                    break;
                }
            }
            return (isQuestion);
        }
        /// <summary>
        /// Checks chained items 1 to N for counts of 2, 3 or 4; any other count defers to the base.
        /// </summary>
        public override bool IsQuestionParts()
        {
            var cnt = GetElRackChainedCount();
            switch (cnt)
            {
                case 2:
                    return (IsQuestionParts(
                        ChainedItems[1],
                        ChainedItems[2]
                        ));
                case 3:
                    return (IsQuestionParts(
                        ChainedItems[1],
                        ChainedItems[2],
                        ChainedItems[3]
                        ));
                case 4:
                    return (IsQuestionParts(
                        ChainedItems[1],
                        ChainedItems[2],
                        ChainedItems[3],
                        ChainedItems[4]
                        ));
            }
            return (base.IsQuestionParts());
        }
        /// <summary>属性エクスポート(部品専用)</summary>
        /// <returns></returns>
        public SettingsProvider GetElRackPartsParameters()
        {
            return this.GetPartsDatas();
        }

        #region 表示サイズに対しての調整
        /// <summary>
        /// At any non-default display level, a cube with two zero dimensions is drawn as a Line
        /// between two edges of its left or lower face; cubes that are not flat in this way, and
        /// the default level, keep the cube.
        /// </summary>
        public Primitive ConvertDisplayLevelPrimitiveForBeam(FacilityEntity.DisplayLevelFlag displayLevel, Cube cube)
        {
            if (displayLevel != default(FacilityEntity.DisplayLevelFlag))
            {
                var shape = new ValleLia.Primitives.Line();
                if (Calc.IsNearValue(cube.ShapeOfLower.Width, 0) && Calc.IsNearValue(cube.ShapeOfLower.Height, 0))
                {
                    shape.Shape.S = cube.ShapeOfLeft.get_Edge(1);
                    shape.Shape.E = cube.ShapeOfLeft.get_Edge(2);
                }
                else if (Calc.IsNearValue(cube.ShapeOfLower.Height, 0) && Calc.IsNearValue(cube.Depth, 0))
                {
                    shape.Shape.S = cube.ShapeOfLower.get_Edge(0);
                    shape.Shape.E = cube.ShapeOfLower.get_Edge(1);
                }
                else if (Calc.IsNearValue(cube.Depth, 0) && Calc.IsNearValue(cube.ShapeOfLower.Width, 0))
                {
                    shape.Shape.S = cube.ShapeOfLower.get_Edge(1);
                    shape.Shape.E = cube.ShapeOfLower.get_Edge(2);
                }
                else
                {
                    return cube;
                }
                return shape;
            }
            return cube;
        }
        /// <summary>
        /// Only Cube primitives are converted; any other primitive is returned as given.
        /// </summary>
        public Primitive ConvertDisplayLevelPrimitiveForBeam(FacilityEntity.DisplayLevelFlag displayLevel, Primitive prim)
        {
            var cube = prim as Cube;
            if (cube != null)
            {
                return (ConvertDisplayLevelPrimitiveForBeam(displayLevel, cube));
            }
            return (prim);
        }
        #endregion
        #endregion

        /// <summary>
        /// Builds "category/name" from the second dot-separated segment of the entity category and
        /// the entity name, each mapped through the "AggregateMaterial" value list with the raw
        /// text as fallback; e.g. an unmapped "Facility.Rack" and "Straight" give "Rack/Straight".
        /// It returns null for a single-segment category.
        /// </summary>
        public string GetAggregateElectricMaterial()
        {
            var entityInfo = Application.EntityInfos[EntityType];
            var category = entityInfo.Category.Split('.');
            string category1 = null;
            if (category.Length >= 2)
            {
                var valueName = "AggregateMaterial";
                var valueList = Application.ValueLists[valueName];
                category1 = valueList.get_ValueOfName(category[1]);
                if (string.IsNullOrEmpty(category1))
                {
                    category1 = category[1];
                }
                var name = valueList.get_ValueOfName(entityInfo.Name);
                if (string.IsNullOrEmpty(name))
                {
                    name = entityInfo.Name;
                }
                return category1 + "/" + name;
            }
            return null;
        }

        /// <summary>
        /// 仕様見直したので改めて見直す
        /// </summary>
        virtual public void ReviseRackCoverType()
        {
            // Clears the cover type through the property setter when the cover option is disabled,
            // which adds a backup only if the value was not already None.
            if (this.EnablePropertyRackCoverType == false)
            {
                this.RackCoverType = RackCoverTypes.None;
            }
        }
        /// <summary>梁底部禁止領域を取得する</summary>
        /// <param name="baseLine">基点などの指定</param>
        /// <returns>禁止領域とならないものはEmptyが返ってきます</returns>
        virtual public ValleLia.Math.Line GetWedgeArea(ValleLia.Math.Line baseLine)
        {
            // A line with both ends empty means no forbidden area; subclasses return a real area.
            return new ValleLia.Math.Line(Point.Empty, Point.Empty);
        }
    }
}
//<file_footer file="ElRackParts.cs">
#pragma warning restore 1591
//</file_footer>
