/*
 * Models an insert or anchor-bolt part placed on a building drawing. It keeps pen and render
 * colours, kind, size, stacked count, symbol size, scale mode, floor name and viewport visibility,
 * and turns them into drawing primitives, shading solids, aggregate rows and string parameters.
 * Most setters compare with the current value, call Backup and only then write the field, while
 * Copy, Read and Write move the raw fields directly. Symbol size, standard scale and the part
 * alignment scale are linked: the symbol size is four times the alignment scale, and changing the
 * standard scale rescales the symbol. Visibility rests on showViewportName, where null means shown
 * everywhere, a fixed marker string means the common top plane, and any other name ties the insert
 * to that viewport; position can follow a linked support through an offset that
 * AfterNotifyLinkedEntity stores and NotifyLinkage reapplies.
 */
using System;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Shading;
using PropertyInfo = ValleLia.Tools.PropertyInfo;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// インサートのクラス
    /// </summary>
    [Serializable]
    public class Insert : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IRouteInfomation, IBaseFloorName, IPrivateViewport, IInsert, ISharedViewport
    {
        #region メンバ変数

        /// <summary>
        /// インサートに呼応された支持
        /// </summary>
        public const string InsertLinkToSupportName = "InsertLinkToSupport";

        /// <summary>
        /// 表示するビューポート名
        /// </summary>
        private string showViewportName;

        /// <summary>
        /// 共有するビューポート名の配列
        /// </summary>
        private string[] sharedViewportNames;

        /// <summary>
        /// 線の色
        /// </summary>
        private short penColor;

        /// <summary>
        /// 線の太さ
        /// </summary>
        private short penWidth;

        /// <summary>
        /// 線の模様
        /// </summary>
        private short penPattern;

        /// <summary>
        /// CGの色
        /// </summary>
        private uint cgColor;

        /// <summary>
        /// アンカーボルト
        /// </summary>
        private bool isAnchorBolt;

        /// <summary>
        /// インサートの種類
        /// </summary>
        private IInsert.InsertTypes insertType;

        /// <summary>
        /// アンカーボルトの種類
        /// </summary>
        private IInsert.AnchorBoltTypes anchorBoltType;

        /// <summary>
        /// インサートのサイズ
        /// </summary>
        private IInsert.InsertSizes insertSize;

        /// <summary>
        /// 同じ位置に重なるインサートの数
        /// </summary>
        private int insertCount;

        /// <summary>
        /// 記号の大きさ
        /// </summary>
        private double symbolSize;

        /// <summary>
        /// 標準尺度
        /// </summary>
        private double standardScale;

        /// <summary>
        /// 階床名
        /// </summary>
        private string baseFloorName;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Insert()
            : base()
        {
        }

        #endregion

        #region パブリックプロパティ

        /// <summary>
        /// ツールチップメッセージ
        /// </summary>
        public override string ToolTipMessage
        {
            // Builds a two-line tip. The first line joins the type name, size and stacked count
            // with "×", as in a type name followed by "M10×2". The second line is the floor
            // property text with the signed height appended directly after it, with no separator.
            get
            {
                // 大きさ
                string text = this.TypeName + " " + this.InsertSize.ToString() + "×" + this.InsertCount.ToString();

                // 階床
                PropertyInfo property = Application.PropertyInfos["Route.BaseFloorName"];

                // The floor and height texts come from the shared property descriptions through
                // GetPropertyText, so their formatting and units are decided there and not in this
                // class.
                text += "\n" + this.GetPropertyText(property);

                // 高さ
                property = Application.PropertyInfos["Route.Height_NoCommand"];

                string height = this.GetPropertyText(property);
                string delete = "mm";
                string insertText = "";

                // The "mm" unit is stripped so the height text can be parsed as a number. For
                // example "-150mm" becomes "-150" and "300mm" becomes "300".
                height = height.Replace(delete, insertText);

                // A non-negative height gets an explicit "+" so the tip reads as a signed offset
                // from the floor, for example "+300" or "+0". Negative values already carry their
                // "-" and are appended unchanged.
                if (StringConvert.ToDouble(height) >= 0.0)
                {
                    text += "+" + height;
                }
                else
                {
                    text += height;
                }

                GC.KeepAlive(this);
                return text;
            }
        }

        /// <summary>
        /// 表示するビューポート名
        /// </summary>
        public string ShowViewportName
        {
            // A null field is reported as an empty string, so callers can use the result without a
            // null check. IsPrivateViewport, IsDraw and GetPrimitives read the field directly to
            // tell "no viewport" apart from a named one.
            get
            {
                if (this.showViewportName == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }

                return this.showViewportName;
            }

            set
            {
                // An empty name is turned into null, so "" and null both mean visible in every
                // viewport. The comparison below therefore treats them as the same value and skips
                // the Backup.
                if (string.IsNullOrEmpty(value) == true)
                {
                    value = null;
                }

                if (this.showViewportName == value)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Backup runs before the field changes so the previous state can be restored. When
                // the value is unchanged the setter returns first, so no undo step is recorded.
                this.Backup();

                this.showViewportName = value;
            }
        }

        /// <summary>
        /// 線の色
        /// </summary>
        public override short PenColor
        {
            get
            {
                return this.penColor;
            }

            set
            {
                // Like the other pen and colour setters, an unchanged value returns early without
                // calling Backup. Only a real change records the old state and then stores the new
                // value.
                if (this.penColor == value)
                {
                    return;
                }

                this.Backup();

                this.penColor = value;
            }
        }

        /// <summary>
        /// 線の太さ
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return this.penWidth;
            }

            set
            {
                if (this.penWidth == value)
                {
                    return;
                }

                this.Backup();

                this.penWidth = value;
            }
        }

        /// <summary>
        /// 線の模様
        /// </summary>
        public override short PenPattern
        {
            get
            {
                return this.penPattern;
            }

            set
            {
                if (this.penPattern == value)
                {
                    return;
                }

                this.Backup();

                this.penPattern = value;
            }
        }

        /// <summary>
        /// CGの色
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return this.cgColor;
            }

            set
            {
                if (this.cgColor == value)
                {
                    return;
                }

                this.Backup();

                this.cgColor = value;
            }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height
        {
            get
            {
                // The height is relative to a floor. The floor height setting converts the
                // absolute Z of the base point using the floor chosen by BaseFloorName, and that
                // name may itself be derived from the same Z.
                double height = base.FloorHeightSetting.GetReviceHeightFromFloor(this.BasePoint.Z, this.BaseFloorName);

                GC.KeepAlive(this);
                return height;
            }

            set
            {
                // The requested height is rounded with the entity rounding rule before it is used,
                // so the stored Z follows that precision.
                value = Calc.RoundEntity(value);

                this.Backup();

                Point basePoint = this.BasePoint;
                // Z moves by the difference between the requested and the current relative height,
                // while X and Y stay the same. For example, with Z 3000 and a current Height of
                // 500, setting 800 gives Z = 800 - 500 + 3000 = 3300.
                Point point = new Point(this.BasePoint.X, this.BasePoint.Y, value - this.Height + basePoint.Z);

                this.BasePoint = point;

                GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// 階床名
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                // When no floor name is stored, the name is looked up from the base point's Z on
                // every read and is not cached. Moving the insert vertically can therefore change
                // the reported floor.
                if (this.baseFloorName == null)
                {
                    string name = null;
                    double d = 0;

                    name = "";

                    Point point = this.BasePoint;
                    base.FloorHeightSetting.GetReviceHeight(point.Z, ref name, ref d);

                    GC.KeepAlive(this);
                    return name;
                }

                return this.baseFloorName;
            }

            set
            {
                // The early return needs both an equal value and a stored field. Assigning the
                // currently derived name to an empty field still writes it, which pins the floor
                // so later changes of Z no longer change it.
                if (BaseFloorName == value && baseFloorName != null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                this.Backup();

                this.baseFloorName = value;
            }
        }

        /// <summary>
        /// アンカーボルト
        /// </summary>
        public virtual bool IsAnchorBolt
        {
            get
            {
                return this.isAnchorBolt;
            }

            set
            {
                // Toggling the anchor-bolt flag leaves both insertType and anchorBoltType as they
                // are. It only decides which of the two TypeName, GetPropertyIDs and the symbol
                // lookups use.
                if (this.IsAnchorBolt == value)
                {
                    return;
                }

                this.Backup();

                this.isAnchorBolt = value;
            }
        }

        /// <summary>
        /// インサートの種類
        /// </summary>
        public virtual IInsert.InsertTypes InsertType
        {
            get
            {
                return this.insertType;
            }

            set
            {
                // The insert type cannot change while the part is an anchor bolt, and the new
                // value is dropped without notice. A caller that changes both must set
                // IsAnchorBolt to false first.
                if (IsAnchorBolt == true)
                {
                    return;
                }
                if (InsertType == value)
                {
                    return;
                }

                this.Backup();

                this.insertType = value;
            }
        }

        /// <summary>
        /// アンカーボルトの種類
        /// </summary>
        public virtual IInsert.AnchorBoltTypes AnchorBoltType
        {
            get
            {
                return this.anchorBoltType;
            }

            set
            {
                // This mirrors InsertType: the anchor-bolt type can change only while IsAnchorBolt
                // is true, so set the flag before assigning the type.
                if (IsAnchorBolt == false)
                {
                    return;
                }
                if (AnchorBoltType == value)
                {
                    return;
                }

                this.Backup();

                this.anchorBoltType = value;
            }
        }

        /// <summary>
        /// インサートの大きさ
        /// </summary>
        public virtual IInsert.InsertSizes InsertSize
        {
            get
            {
                // External parts whose item ID is exactly M10, M12 or M16 report the size given by
                // that ID instead of the stored field. Any other external ID, and every
                // non-external part, uses insertSize.
                if (this.IsExternal == true)
                {
                    string itemID = "M10";
                    if (this.PartsItemID == itemID)
                    {
                        GC.KeepAlive(this);
                        return IInsert.InsertSizes.M10;
                    }

                    itemID = "M12";
                    if (this.PartsItemID == itemID)
                    {
                        GC.KeepAlive(this);
                        return IInsert.InsertSizes.M12;
                    }

                    itemID = "M16";
                    if (this.PartsItemID == itemID)
                    {
                        GC.KeepAlive(this);
                        return IInsert.InsertSizes.M16;
                    }
                }

                return this.insertSize;
            }

            set
            {
                // The comparison uses the getter, so on such an external part, assigning the size
                // derived from the ID does nothing. Other values only change the stored field,
                // which the getter keeps overriding.
                if (InsertSize == value)
                {
                    return;
                }

                this.Backup();

                this.insertSize = value;
            }
        }

        /// <summary>
        /// 配置ルールの優先度
        /// </summary>
        public override int SearchPointRank
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// 記号の大きさ
        /// </summary>
        public double SymbolSize
        {
            get
            {
                // Zero means the size is not set yet. It is then derived as four times the
                // alignment scale, rounded to three decimals, and stored, so a scale of 0.5 gives
                // 2.0. After the first read the field is non-zero and Write saves it.
                if (this.symbolSize == 0)
                {
                    PartsAlignmentInfo alignment = base.PartsAlignmentInfo;
                    symbolSize = Calc.Round(alignment.Scale * 4.0, 3);
                }

                GC.KeepAlive(this);
                return symbolSize;
            }

            set
            {
                if (SymbolSize == value)
                {
                    return;
                }

                this.Backup();
                this.symbolSize = value;

                PartsAlignmentInfo alignment = base.PartsAlignmentInfo;
                // The alignment scale is kept in step with the symbol size by the same factor of
                // four, so a size of 3.0 stores a scale of 0.75. The changed alignment is written
                // back through the base property.
                alignment.Scale = this.symbolSize / 4.0;
                base.PartsAlignmentInfo = alignment;
            }
        }

        /// <summary>
        /// インサートの記号
        /// </summary>
        public string Symbol
        {
            get
            {
                // External parts with the item IDs M10, M12 and M16 map to Cross4, Cross1 and
                // Cross5, the same names GetDefaultSymbolName gives Cross inserts of those sizes.
                // All other parts return their item ID as the symbol.
                if (this.IsExternal == true)
                {
                    string itemID = "M10";
                    if (this.PartsItemID == itemID)
                    {
                        GC.KeepAlive(this);
                        return "Cross4";
                    }

                    itemID = "M12";
                    if (this.PartsItemID == itemID)
                    {
                        GC.KeepAlive(this);
                        return "Cross1";
                    }

                    itemID = "M16";
                    if (this.PartsItemID == itemID)
                    {
                        GC.KeepAlive(this);
                        return "Cross5";
                    }
                }

                return this.PartsItemID;
            }

            set
            {
                if (Symbol == value)
                {
                    GC.KeepAlive(this);
                    return;
                }

                this.Backup();

                // The symbol is stored as the ItemID of the parts identifier. The identifier is
                // read, its ItemID is replaced, and it is assigned back whole, so the symbol and
                // the parts item ID stay one value.
                PartsID partsID = PartsID;
                partsID.ItemID = value;

                PartsID = partsID;
            }
        }

        /// <summary>
        /// 同じ位置に重なるインサートの数
        /// </summary>
        public int InsertCount
        {
            get
            {
                // A zero or negative count is corrected to 1 on read and written back to the
                // field. Aggregation, the tooltip and GetParameter therefore never report fewer
                // than one insert.
                if (this.insertCount <= 0)
                {
                    this.insertCount = 1;
                }

                return this.insertCount;
            }

            set
            {
                // The guard reads the getter, so on a field that is still zero, assigning 1
                // compares equal after the getter has already stored 1, and no Backup is made.
                if (InsertCount == value)
                {
                    return;
                }

                this.Backup();

                this.insertCount = value;
            }
        }

        /// <summary>
        /// 標準尺度が用紙モードであるか
        /// </summary>
        public bool ScaleModePaper
        {
            get
            {
                // A standard scale of exactly zero marks paper mode. Any other value, including a
                // negative one, counts as model mode.
                if (StandardScale == 0)
                {
                    return true;
                }

                return false;
            }

            set
            {
                if (ScaleModePaper == value)
                {
                    return;
                }

                // This Backup is followed by another one inside the StandardScale setter when the
                // scale actually changes.
                base.Backup();

                Viewport viewport = this.CurrentViewport;
                if (value == true)
                {
                    this.StandardScale = 0;
                }
                else
                {
                    if (viewport != null)
                    {
                        // Leaving paper mode uses the inverse of the current viewport's transform
                        // scale, so a transform scale of 0.01 gives a standard scale of 100.
                        // Without a viewport the scale falls back to 1.
                        this.StandardScale = 1 / viewport.TransformScale;
                    }
                    else
                    {
                        this.StandardScale = 1;
                    }
                }
            }
        }

        /// <summary>
        /// 標準尺度
        /// </summary>
        public double StandardScale
        {
            get
            {
                return this.standardScale;
            }

            set
            {
                if (StandardScale == value)
                {
                    return;
                }

                this.Backup();

                Viewport viewport = this.CurrentViewport;
                // The symbol size is rescaled only when the old scale is non-zero and a viewport
                // exists. Coming from paper mode, where the old scale is 0, the symbol size is
                // left unchanged.
                if (StandardScale != 0 && viewport != null)
                {
                    double calc = 0;
                    if (value == 0)
                    {
                        // Going to paper mode multiplies the symbol size by the transform scale
                        // times the old scale, so 0.01 × 100 = 1 keeps the size. Between model
                        // scales the factor is old divided by new, so going from 100 to 50 doubles
                        // a size of 2 to 4.
                        calc = viewport.TransformScale * this.StandardScale;
                    }
                    else
                    {
                        calc = this.StandardScale / value;
                    }
                    // The new size is assigned through SymbolSize, so the alignment scale is
                    // updated as well. This happens before the new standard scale is stored,
                    // because the factor above needs the old scale.
                    SymbolSize = SymbolSize * calc;
                }

                this.standardScale = value;
            }
        }

        #endregion

        #region IPrivateViewport メンバ

        /// <summary>
        /// 共通下端面であるか
        /// </summary>
        public bool IsCommonTopPlaneViewport
        {
            get
            {
                // The name is compared with the marker that SetModelMode and ReplacedEntityID use
                // for the common top plane. A null field compares false.
                bool commonTopPlane = this.showViewportName == "#####_CommonTopPlane_$$$$$";

                GC.KeepAlive(this);
                return commonTopPlane;
            }
        }

        /// <summary>
        /// 占有ビューポートであるか
        /// </summary>
        public bool IsPrivateViewport
        {
            get
            {
                // Any non-null name counts as private, including the common top plane marker.
                // EnabledSharedViewportNames and IsDraw check the marker separately when they need
                // to tell the two apart.
                bool privateViewport = (showViewportName != null);

                GC.KeepAlive(this);
                return privateViewport;
            }
        }

        #endregion

        #region ISharedViewport メンバ

        /// <summary>
        /// 共有ビューポート名の編集が可能か
        /// </summary>
        public virtual bool EnabledSharedViewportNames
        {
            get
            {
                // Shared names can be edited only for an insert tied to one named viewport. They
                // cannot be edited when the insert is visible everywhere or belongs to the common
                // top plane.
                if (this.IsCommonTopPlaneViewport == false && this.IsPrivateViewport == true)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 共有ビューポート名の配列
        /// </summary>
        public virtual string[] SharedViewportNames
        {
            get
            {
                // 配列をコピーして返す
                string[] list = this.sharedViewportNames;

                // A stored null is returned as an empty array. A non-null array is cloned, so
                // changes made to the returned array do not reach the field.
                if (list == null)
                {
                    string[] none = Array.Empty<string>();

                    GC.KeepAlive(this);
                    return none;
                }

                string[] result = (string[])list.Clone();

                GC.KeepAlive(this);
                return result;
            }

            set
            {
                // Arrays that IsEqualStringArray judges equal skip the Backup. Otherwise the
                // incoming array is cloned, so later changes by the caller do not alter the stored
                // names.
                if (StringConvert.IsEqualStringArray(this.sharedViewportNames, value) == true)
                {
                    GC.KeepAlive(this);
                    return;
                }

                this.Backup();

                if (value == null)
                {
                    this.sharedViewportNames = null;
                }
                else
                {
                    // 配列をコピーして使用する
                    this.sharedViewportNames = (string[])value.Clone();
                }

                GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// 共有ビューポート名のテキスト
        /// </summary>
        public virtual string SharedViewportNamesText
        {
            get
            {
                // The text is empty when the names cannot be edited. Otherwise the names are
                // joined with commas, so {"A","B"} becomes "A,B", which SetParameter splits back;
                // "なし" is shown when editing is allowed but no names are stored.
                if (this.EnabledSharedViewportNames == false)
                {
                    return "";
                }

                string[] names = this.sharedViewportNames;
                if (names != null && names.Length != 0)
                {
                    string text = string.Join(",", names);

                    GC.KeepAlive(this);
                    return text;
                }
                return "なし";
            }
        }

        #endregion

        #region IInsert メンバ

        /// <summary>
        /// インサート名
        /// </summary>
        public string InsertName
        {
            get
            {
                // The display name depends only on the anchor-bolt flag; the type and size are
                // added separately by TypeName and the size properties.
                if (this.IsAnchorBolt == true)
                {
                    return "アンカーボルト";
                }

                return "インサート";
            }
        }

        /// <summary>
        /// インサートの種類名
        /// </summary>
        public string TypeName
        {
            get
            {
                // 種類名
                string typeName = "";

                // The display name is found by matching the enum's ToString against each item
                // value in the application value list for the current kind. The loop does not stop
                // at a match, so the last match wins, and a missing list or no match gives "".
                if (IsAnchorBolt == true)
                {
                    // アンカーボルトの種類リストを取得
                    ValueList valueList = Application.ValueLists["AnchorBoltType"];
                    if (valueList != null)
                    {
                        foreach (ValueListItem listItem in valueList)
                        {
                            if (listItem.Value == AnchorBoltType.ToString())
                            {
                                typeName = listItem.Name;
                            }
                        }
                    }
                }
                else
                {
                    // インサートの種類リストを取得
                    ValueList valueList = Application.ValueLists["InsertType"];
                    if (valueList != null)
                    {
                        foreach (ValueListItem listItem in valueList)
                        {
                            if (listItem.Value == InsertType.ToString())
                            {
                                typeName = listItem.Name;
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
                return typeName;
            }
        }

        /// <summary>
        /// 図形情報の集合を取得する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>図形情報の集合</returns>
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // On a print surface, an insert tied to any viewport, including the common top plane
            // marker, produces no primitives at all. This matches IsDraw, which draws only
            // unrestricted inserts when printing.
            if (drawingSurface.Type == DrawingSurfaceType.Print)
            {
                if (string.IsNullOrEmpty(this.showViewportName) == false)
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }

            // 部材の取得
            PartsItem partsItem = this.GetPartsItem();
            // Without a parts item there is nothing to draw, so null is returned before any scale
            // is computed.
            if (partsItem == null)
            {
                return null;
            }

            // 部材の図形情報を求める
            PartsAlignmentInfo alignment = this.PartsAlignmentInfo;

            // In paper mode the alignment scale is divided by the surface transform scale, so 0.5
            // / 0.02 = 25. In model mode it is multiplied by the standard scale instead, so 0.5 ×
            // 100 = 50.
            if (this.StandardScale == 0 && drawingSurface.TransformScale != 0)
            {
                alignment.Scale = alignment.Scale / drawingSurface.TransformScale;
            }
            else if (this.StandardScale != 0)
            {
                alignment.Scale = this.StandardScale * alignment.Scale;
            }

            if (drawingSurface.Type == DrawingSurfaceType.Shading)
            {
                // Paper-mode shading then also divides by the shading settings scale when that
                // scale is set and non-zero. Model-mode shading keeps the scale computed above.
                if (this.StandardScale == 0 && Application.ShadingSettings != null &&
                    Application.ShadingSettings.Scale != 0)
                {
                    alignment.Scale = alignment.Scale / Application.ShadingSettings.Scale;
                }
            }
            else if (drawingSurface.Type == DrawingSurfaceType.Print)
            {
                // Paper-mode printing also divides by the base viewport's scale. Without a base
                // viewport, or with a scale of 0, the value computed above is kept.
                double scale = 0.0;
                if (drawingSurface.BaseViewport != null)
                {
                    scale = drawingSurface.BaseViewport.Scale;
                }

                if (this.StandardScale == 0 && scale != 0)
                {
                    alignment.Scale = alignment.Scale / scale;
                }
            }

            // The parts item builds its shapes from the adjusted alignment and this entity's value
            // parameters. The alignment was changed only locally here, and the stored alignment is
            // not touched.
            Primitives.Primitives primitives = partsItem.GetPrimitives(alignment, this.ValueParameter, drawingSurface);

            // primitive を調整する
            foreach (Primitive item in primitives.Values)
            {
                // Primitives that take their paint from the parent get this entity's paint, and
                // the others are marked to always paint. Every primitive then gets this insert's
                // pen colour, pattern, width and render colour.
                if (item.Paint == Primitive.PaintKind.FromParent)
                {
                    item.Paint = this.Paint;
                }
                else
                {
                    item.AlwaysPaint = true;
                }

                item.SetPenColor(this.PenColor);
                item.SetPenPattern(this.PenPattern);
                item.SetPenWidth(this.PenWidth);
                item.SetCGColor(this.CGColor);
            }

            // When the parts item yields no shapes, null is returned, and the rubber-band helpers
            // below are not added.
            if (primitives != null && primitives.Count != 0)
            {
                // During rubber-band creation a helper shape is added. If the view looks along the
                // insert normal, a facing label is added; otherwise an outline cylinder along the
                // placement direction is added.
                if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Rubberband)
                {
                    // 平行な場合は文字を作成
                    Matrix matrix2 = drawingSurface.TransformReverseMatrix;

                    // The screen Z axis is taken into model space to get the view direction and
                    // compared with the model normal. The normal is also taken into view space,
                    // and the sign of its Z later tells whether it faces the viewer.
                    Point vectorFacingFront = Point.ZVector * matrix2;

                    Matrix matrix = drawingSurface.TransformMatrix;

                    Point nFaceNormal = this.Normal * matrix;

                    Point normal = this.Normal;

                    if (vectorFacingFront.IsParallel(normal) == true)
                    {
                        // 文字のフォントの設定
                        Primitives.Text text;

                        // The label height is half of symbol size × standard scale, so a size of 2
                        // at scale 100 gives 100. In paper mode the standard scale is 0, so no
                        // label is made.
                        double textHeight = SymbolSize * this.StandardScale * 0.5;

                        if (textHeight > 0)
                        {
                            // Ｚ方向を含まないので文字を作成
                            text = new Primitives.Text();
                            text.PenColor = 1003;
                            Matrix matrix3 = drawingSurface.TransformReverseMatrix;

                            Point point2 = Point.ZVector * matrix3;

                            text.Normal = point2;
                            Matrix matrix4 = drawingSurface.TransformReverseMatrix;

                            Point point3 = Point.XVector * matrix4;

                            text.Vector = point3;

                            // The label is placed one symbol length, size × standard scale, along
                            // the text's Y direction from the base point, which is 200 units for a
                            // size of 2 and a scale of 100.
                            Point point4 = text.YVector * this.SymbolSize * this.StandardScale;
                            Point point = this.BasePoint + point4;

                            text.Point = point;
                            text.TypeOfText = Primitives.Text.DrawingType.Viewport;
                            text.Decoration = Primitives.Text.DecorationType.None;

                            ValleLia.Drawing.Text.Setting setting = new ValleLia.Drawing.Text.Setting();
                            setting.FamilyName = "ＭＳ ゴシック";
                            setting.Fitting = ValleLia.Drawing.Text.Alignment.Center;
                            setting.Position = ValleLia.Drawing.Text.Alignment.LeftTop;
                            setting.Scaling = false;
                            setting.Size = textHeight;
                            // When the view normal passes IsNearXY and has a positive Z, the label
                            // says "上向き" or "下向き". Otherwise it says "手前" or "奥". In both cases
                            // the choice follows the sign of the normal's Z in view coordinates.
                            if (text.Normal.IsNearXY() == true && text.Normal.Z > 0.0)
                            {
                                if (nFaceNormal.Z > 0.0)
                                {
                                    setting.String = "上向き";
                                }
                                else
                                {
                                    setting.String = "下向き";
                                }
                            }
                            else
                            {
                                if (nFaceNormal.Z > 0.0)
                                {
                                    setting.String = "手前";
                                }
                                else
                                {
                                    setting.String = "奥";
                                }
                            }
                            setting.Magnification = 1.0;
                            text.Setting = setting;
                            text.HideShowPart = true;
                            primitives.Add("SubText", text);
                        }
                    }
                    else
                    {
                        // 配置方向に伸びる輪郭線
                        Cylinder cylinder = new Cylinder();
                        cylinder.PenColor = 1003;

                        Point point = this.BasePoint;

                        cylinder.ShapeOfLower.Center = point;

                        Point point2 = this.Normal;

                        cylinder.ShapeOfLower.Normal = point2;

                        Point point3 = this.Vector;

                        cylinder.ShapeOfLower.Vector = point3;

                        // The cylinder depth is symbol size × standard scale, and its radius is a
                        // quarter of that, so a size of 2 at scale 100 gives depth 200 and radius
                        // 50. In paper mode both are zero.
                        double size = SymbolSize * this.StandardScale;

                        cylinder.ShapeOfLower.Radius = SymbolSize * this.StandardScale * 0.5 * 0.5;

                        cylinder.Depth = size;

                        primitives.Add("RubberCylinder", cylinder);
                    }
                }

                GC.KeepAlive(this);
                return primitives;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 標準の記号文字列
        /// </summary>
        /// <param name="isAnchor">アンカーボルトであるか</param>
        /// <param name="typeOfInsert">インサートの種類</param>
        /// <param name="typeOfAnchorBolt">アンカーボルトの種類</param>
        /// <param name="sizeOfInsert">インサートの大きさ</param>
        /// <returns>記号文字列</returns>
        public static string GetDefaultSymbolName(bool isAnchor, IInsert.InsertTypes typeOfInsert, IInsert.AnchorBoltTypes typeOfAnchorBolt,
            IInsert.InsertSizes sizeOfInsert)
        {
            // The name is a family name taken from the anchor shape or insert type, followed by a
            // digit for the size: M12 gives 1, M8 gives 2, M10 gives 4, M16 gives 5, and any other
            // size gives 3. For example, a Rectangle anchor at M16 gives "Rectangle5" and a
            // Triangle insert at M8 gives "Triangle2".
            if (isAnchor)
            {
                if (typeOfAnchorBolt == IInsert.AnchorBoltTypes.Circle)
                {
                    if (sizeOfInsert == IInsert.InsertSizes.M8)
                    {
                        return "Circle2";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M10)
                    {
                        return "Circle4";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M12)
                    {
                        return "Circle1";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M16)
                    {
                        return "Circle5";
                    }
                    else
                    {
                        return "Circle3";
                    }
                }
                else if (typeOfAnchorBolt == IInsert.AnchorBoltTypes.Rectangle)
                {
                    if (sizeOfInsert == IInsert.InsertSizes.M8)
                    {
                        return "Rectangle2";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M10)
                    {
                        return "Rectangle4";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M12)
                    {
                        return "Rectangle1";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M16)
                    {
                        return "Rectangle5";
                    }
                    else
                    {
                        return "Rectangle3";
                    }
                }
                else if (typeOfAnchorBolt == IInsert.AnchorBoltTypes.InvertedTriangle)
                {
                    if (sizeOfInsert == IInsert.InsertSizes.M8)
                    {
                        return "InvertedTriangle2";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M10)
                    {
                        return "InvertedTriangle4";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M12)
                    {
                        return "InvertedTriangle1";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M16)
                    {
                        return "InvertedTriangle5";
                    }
                    else
                    {
                        return "InvertedTriangle3";
                    }
                }
                {
                    // Anchor-bolt types other than Circle, Rectangle and InvertedTriangle reach
                    // this unlabelled block and get Rhombus names with the same size digits.
                    if (sizeOfInsert == IInsert.InsertSizes.M8)
                    {
                        return "Rhombus2";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M10)
                    {
                        return "Rhombus4";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M12)
                    {
                        return "Rhombus1";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M16)
                    {
                        return "Rhombus5";
                    }
                    else
                    {
                        return "Rhombus3";
                    }
                }
            }
            else
            {
                if (typeOfInsert == IInsert.InsertTypes.Cross)
                {
                    if (sizeOfInsert == IInsert.InsertSizes.M8)
                    {
                        return "Cross2";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M10)
                    {
                        return "Cross4";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M12)
                    {
                        return "Cross1";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M16)
                    {
                        return "Cross5";
                    }
                    else
                    {
                        return "Cross3";
                    }
                }
                else if (typeOfInsert == IInsert.InsertTypes.Triangle)
                {
                    if (sizeOfInsert == IInsert.InsertSizes.M8)
                    {
                        return "Triangle2";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M10)
                    {
                        return "Triangle4";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M12)
                    {
                        return "Triangle1";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M16)
                    {
                        return "Triangle5";
                    }
                    else
                    {
                        return "Triangle3";
                    }
                }
                {
                    // Insert types other than Cross and Triangle reach this block and get
                    // DiagonalCross names, so every input combination yields a non-empty name.
                    if (sizeOfInsert == IInsert.InsertSizes.M8)
                    {
                        return "DiagonalCross2";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M10)
                    {
                        return "DiagonalCross4";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M12)
                    {
                        return "DiagonalCross1";
                    }
                    else if (sizeOfInsert == IInsert.InsertSizes.M16)
                    {
                        return "DiagonalCross5";
                    }
                    else
                    {
                        return "DiagonalCross3";
                    }
                }
            }
        }

        /// <summary>
        /// アプリケーションパラメータから記号文字列を取得する
        /// </summary>
        /// <param name="key">アプリケーションパラメータのキー</param>
        /// <param name="isAnchor">アンカーボルトであるか</param>
        /// <param name="typeOfInsert">インサートの種類</param>
        /// <param name="typeOfAnchorBolt">アンカーボルトの種類</param>
        /// <param name="sizeOfInsert">インサートの大きさ</param>
        /// <returns>記号文字列</returns>
        public static string AcquireSymbolParameter(string key, bool isAnchor, IInsert.InsertTypes typeOfInsert,
            IInsert.AnchorBoltTypes typeOfAnchorBolt, IInsert.InsertSizes sizeOfInsert)
        {
            // The key has the form key.Insert.<insert type>.<size> or key.AnchorBolt.<anchor
            // type>.<size>, so a prefix P with a Circle anchor at M8 gives
            // "P.AnchorBolt.Circle.M8". The type of the other kind is ignored.
            string subKey = "Insert";
            string itemType = typeOfInsert.ToString();
            string size = sizeOfInsert.ToString();
            if (isAnchor)
            {
                subKey = "AnchorBolt";
                itemType = typeOfAnchorBolt.ToString();
            }

            string delete = ".";
            key = key + delete + subKey + delete + itemType + delete + size;

            // アプリケーションパラメータから取得する
            string symbol = Application.Parameters.GetString(key, string.Empty);
            // A missing or empty parameter falls back to the default table. The result is
            // therefore never empty, and a stored symbol always takes precedence.
            if (string.IsNullOrEmpty(symbol) == false)
            {
                return symbol;
            }

            return GetDefaultSymbolName(isAnchor, typeOfInsert, typeOfAnchorBolt, sizeOfInsert);
        }

        /// <summary>
        /// アプリケーションパラメータを記号文字列で更新する
        /// </summary>
        /// <param name="key">アプリケーションパラメータのキー</param>
        /// <param name="symbolString">記号の文字列</param>
        /// <param name="isAnchor">アンカーボルトであるか</param>
        /// <param name="typeOfInsert">インサートの種類</param>
        /// <param name="typeOfAnchorBolt">アンカーボルトの種類</param>
        /// <param name="sizeOfInsert">インサートの大きさ</param>
        public static void UpdateSymbolParameter(string key, string symbolString, bool isAnchor, IInsert.InsertTypes typeOfInsert,
            IInsert.AnchorBoltTypes typeOfAnchorBolt, IInsert.InsertSizes sizeOfInsert)
        {
            // The key is built exactly as in AcquireSymbolParameter, so a value stored here is
            // what that method returns later. A null or empty prefix writes nothing.
            if (string.IsNullOrEmpty(key) == false)
            {
                string subKey = "Insert";
                string itemType = typeOfInsert.ToString();
                string size = sizeOfInsert.ToString();
                if (isAnchor)
                {
                    subKey = "AnchorBolt";
                    itemType = typeOfAnchorBolt.ToString();
                }

                string delete = ".";
                key = key + delete + subKey + delete + itemType + delete + size;
                Application.Parameters.set_String(key, symbolString);
            }
        }

        /// <summary>
        /// アプリケーションパラメータの記号を更新する
        /// </summary>
        public void UpdateSymbolParameter()
        {
            // The current symbol is recorded under the create-panel key for this insert's kind,
            // type and size. It is skipped when the symbol is empty, so a blank value never
            // replaces a stored or default symbol.
            if (string.IsNullOrEmpty(Symbol) == true)
            {
                GC.KeepAlive(this);
                return;
            }

            UpdateSymbolParameter("CmdPanel.Architecture.InsertCreatePanel.Symbol", Symbol, IsAnchorBolt, InsertType,
                AnchorBoltType, InsertSize);

            GC.KeepAlive(this);
        }

        /// <summary>
        ///  モードを設定する
        /// </summary>
        /// <param name="modelMode">現示禁止からモデルを見る場合のモード</param>
        /// <param name="viewport">ビューポート(null可)</param>
        public void SetModelMode(ModelMode modelMode, Viewport viewport)
        {
            // AllShow clears the viewport, so the insert is shown everywhere. ShowCommonTopPlane
            // stores the marker when there is no viewport or the viewport is a common top plane,
            // and otherwise the viewport's name. Any other mode ties the insert to the given
            // viewport, or clears it when none is given.
            if (modelMode == ModelMode.AllShow)
            {
                this.ShowViewportName = null;
            }
            else if (modelMode == ModelMode.ShowCommonTopPlane)
            {
                if (viewport == null)
                {
                    ShowViewportName = "#####_CommonTopPlane_$$$$$";
                }
                else
                {
                    if (viewport.CommonTopPlane == true)
                    {
                        ShowViewportName = "#####_CommonTopPlane_$$$$$";
                    }
                    else
                    {
                        ShowViewportName = viewport.Name;
                    }
                }
            }
            else
            {
                if (viewport != null)
                {
                    ShowViewportName = viewport.Name;
                }
                else
                {
                    ShowViewportName = null;
                }
            }
        }

        /// <summary>
        /// ビューポート名を取得する
        /// </summary>
        /// <returns>ビューポート名</returns>
        public virtual string GetViewportName()
        {
            return this.ShowViewportName;
        }

        /// <summary>
        /// ビューポート名を設定する
        /// </summary>
        /// <param name="name">ビューポート名</param>
        public virtual void SetViewportName(string name)
        {
            this.ShowViewportName = name;
        }

        #endregion

        #region IRouteInfomation メンバ

        /// <summary>
        /// 配管方向に延ばすときの基点を取得する
        /// </summary>
        /// <param name="connectCenter">中心に接続するか</param>
        /// <returns>配管方向に延ばすときの基点</returns>
        public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            // The base point is returned whatever connectCenter is.
            return this.BasePoint;
        }

        #endregion

        #region 派生エンティティメンバ

        /// <summary>
        /// 型名
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Architecture.Insert.Insert";
            }
        }

        /// <summary>
        /// 集計を行うか
        /// </summary>
        public override bool EnableAggregate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// ゾーンプロパティを使用するか
        /// </summary>
        public override bool EnableZoneProperty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 集計情報要素を取得する
        /// </summary>
        /// <param name="arg">集計指示引数</param>
        /// <param name="aggregateFile">集計ファイル(null可)</param>
        /// <returns>集計情報要素</returns>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // With no aggregate file a row is always produced. A file that lacks the "Insert"
            // group gets null, so this insert is left out of that aggregation.
            if (aggregateFile != null && aggregateFile.ContainsGroupKey("Insert") == false)
            {
                GC.KeepAlive(this);
                return null;
            }

            AggregateData[] data = new AggregateData[1];

            AggregateDataSleeve dataSleeve = new AggregateDataSleeve();

            data[0] = dataSleeve;

            dataSleeve.GroupKey = "Insert";
            // The group name is resolved from "SleeveOrInsert" with "Insert" as the second
            // argument, and the row carries layer, floor, kind with type name, and size.
            dataSleeve.AssortGroup = this.GetAggregateGroupName("SleeveOrInsert", "Insert");

            Layer layer = this.FindLayer(this.LayerID);
            string layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }

            dataSleeve.Layer = layerName;
            dataSleeve.Floor = this.BaseFloorName;
            dataSleeve.Item = this.InsertName + "(" + this.TypeName + ")";
            dataSleeve.Size = this.InsertSize.ToString();
            SetAggregateCustomPropertyZoneData(arg, dataSleeve);

            // The quantity is InsertCount, so inserts stacked at one spot count as several; a
            // stored 0 is counted as 1 through the getter.
            dataSleeve.Value = InsertCount;

            GC.KeepAlive(this);
            return data;
        }

        #endregion

        #region ICloneable メンバ

        /// <summary>
        /// クローンを作成する
        /// </summary>
        /// <returns>作成された複製図形</returns>
        public override DbEntity Clone()
        {
            Insert n = new Insert();
            // The clone is filled through Copy, so it gets the base data and every insert field,
            // with no Backup on the new object.
            n.Copy(this);

            return n;
        }

        #endregion

        #region 派生オブジェクトメンバ

        /// <summary>
        /// 登録情報をコピーする
        /// </summary>
        /// <param name="sourceEntity">コピー元 DbEntity</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // After the base data, the raw fields are copied without setters or Backup. Unresolved
            // values such as an insertCount or symbolSize of 0, or a null floor name, are carried
            // over and resolved later by the getters.
            base.Copy(sourceEntity);

            Insert sou = sourceEntity as Insert;
            if (sou != null)
            {
                this.showViewportName = sou.showViewportName;

                this.penColor = sou.penColor;
                this.penWidth = sou.penWidth;
                this.penPattern = sou.penPattern;
                this.cgColor = sou.cgColor;

                this.isAnchorBolt = sou.isAnchorBolt;
                this.insertType = sou.insertType;
                this.anchorBoltType = sou.anchorBoltType;
                this.insertSize = sou.insertSize;
                this.insertCount = sou.insertCount;
                this.symbolSize = sou.symbolSize;
                this.standardScale = sou.standardScale;
                this.baseFloorName = sou.baseFloorName;

                string[] names = sou.sharedViewportNames;
                if (names != null)
                {
                    this.sharedViewportNames = names;
                }
                else
                {
                    this.sharedViewportNames = null;
                }
            }
        }

        /// <summary>
        /// ディクショナリから登録情報を読み込む
        /// </summary>
        /// <param name="reader">ディクショナリ読み込み器</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            reader.ReadString(@"ShowViewportName", ref this.showViewportName);
            reader.ReadInt16(@"PenColor", ref this.penColor);
            reader.ReadInt16(@"PenWidth", ref this.penWidth);
            reader.ReadInt16(@"PenPattern", ref this.penPattern);
            // Older data without CGColor takes the ARGB of the palette entry for the pen colour
            // when that index is valid, and 0 otherwise. The pen colour is read first so this
            // fallback has it.
            if (!reader.ReadUInt32(@"CGColor", ref this.cgColor))
            {
                if (Application.Colors.IsEnableIndex(this.penColor))
                {
                    int n = this.penColor;
                    this.cgColor = (uint)Application.Colors[n].Color.ToArgb();
                }
                else
                {
                    this.cgColor = 0;
                }
            }

            reader.ReadBoolean(@"IsAnchorBolt", ref this.isAnchorBolt);
            reader.ReadEnum<IInsert.InsertTypes>(@"InsertType", ref this.insertType);
            reader.ReadEnum<IInsert.AnchorBoltTypes>(@"AnchorBoltType", ref this.anchorBoltType);
            reader.ReadEnum<IInsert.InsertSizes>(@"InsertSize", ref this.insertSize);
            reader.ReadInt32(@"InsertCount", ref this.insertCount);
            // A stored symbol size of 0 stays 0 here and is derived from the alignment scale on
            // first read. A stored standard scale of 0 restores paper mode.
            reader.ReadDouble(@"SymbolSize", ref this.symbolSize);
            reader.ReadDouble(@"StandardScale", ref this.standardScale);
            reader.ReadString(@"BaseFloorName", ref this.baseFloorName);
            reader.ReadStringArray(@"SharedViewportNames", ref this.sharedViewportNames);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ディクショナリに登録情報を保存する
        /// </summary>
        /// <param name="writer">ディクショナリ書き込み器</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            // The raw fields are written, so a null viewport name, an unstored floor name or a
            // zero count are saved as stored and not as the getters would report them.
            writer.WriteString(@"ShowViewportName", this.showViewportName);
            writer.WriteInt16(@"PenColor", this.penColor);
            writer.WriteInt16(@"PenWidth", this.penWidth);
            writer.WriteInt16(@"PenPattern", this.penPattern);
            writer.WriteUInt32(@"CGColor", this.cgColor);
            writer.WriteBoolean(@"IsAnchorBolt", this.isAnchorBolt);
            writer.WriteEnum<IInsert.InsertTypes>(@"InsertType", this.insertType);
            writer.WriteEnum<IInsert.AnchorBoltTypes>(@"AnchorBoltType", this.anchorBoltType);
            writer.WriteEnum<IInsert.InsertSizes>(@"InsertSize", this.insertSize);
            writer.WriteInt32(@"InsertCount", this.insertCount);
            writer.WriteDouble(@"SymbolSize", this.symbolSize);
            writer.WriteDouble(@"StandardScale", this.standardScale);
            writer.WriteString(@"BaseFloorName", this.baseFloorName);
            writer.WriteStringArray(@"SharedViewportNames", this.sharedViewportNames);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータ文字列を取得する(直接でない場合は使用しない)
        /// </summary>
        /// <param name="name">名前(大文字小文字は区別しない)</param>
        /// <param name="value">値(成功した場合格納される)</param>
        /// <returns>成功した場合は true</returns>
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            // Base parameters win over the ones below, and names are normalised by
            // GetParameterName before the comparison.
            string paramName = StringConvert.GetParameterName(name);

            if (paramName == @"PenColor")
            {
                value = this.PenColor.ToString();
                return true;
            }
            else if (paramName == @"PenWidth")
            {
                value = this.PenWidth.ToString();
                return true;
            }
            else if (paramName == @"PenPattern")
            {
                value = this.PenPattern.ToString();
                return true;
            }
            else if (paramName == @"CGColor")
            {
                value = this.CGColor.ToString();
                return true;
            }
            else if (paramName == @"IsAnchorBolt")
            {
                value = this.IsAnchorBolt.ToString();
                return true;
            }
            else if (paramName == @"InsertType")
            {
                value = this.InsertType.ToString();
                return true;
            }
            else if (paramName == @"AnchorBoltType")
            {
                value = this.AnchorBoltType.ToString();
                return true;
            }
            else if (paramName == @"InsertName")
            {
                value = this.InsertName;
                return true;
            }
            else if (paramName == @"InsertTypeName")
            {
                value = this.TypeName;
                return true;
            }
            else if (paramName == @"SymbolSize")
            {
                value = this.SymbolSize.ToString();
                return true;
            }
            else if (paramName == @"InsertSize")
            {
                value = this.InsertSize.ToString();
                return true;
            }
            else if (paramName == @"InsertCount")
            {
                value = this.InsertCount.ToString();
                return true;
            }
            else if (paramName == @"InsertSymbol")
            {
                value = this.Symbol;
                return true;
            }
            else if (paramName == @"ScaleModePaper")
            {
                value = this.ScaleModePaper.ToString();
                return true;
            }
            else if (paramName == @"StandardScale")
            {
                value = this.StandardScale.ToString();
                return true;
            }
            else if (paramName == @"BaseFloorName")
            {
                value = this.BaseFloorName;
                return true;
            }
            else if (paramName == @"Height")
            {
                // Height and Height_NoCommand give the same rounded relative height. Height_Meter
                // multiplies it by 0.001, so 1500 becomes 1.5.
                double height = Calc.RoundEntity(this.Height);
                value = height.ToString();
                return true;
            }
            else if (paramName == @"Height_NoCommand")
            {
                double dValue = Calc.RoundEntity(this.Height);
                value = dValue.ToString();
                return true;
            }
            else if (paramName == @"Height_Meter")
            {
                double dValue = Calc.RoundEntity(this.Height) * 0.001;
                value = dValue.ToString();
                return true;
            }
            else if (paramName == @"ViewportName")
            {
                // The viewport name is read through ShowViewportName, so an insert visible
                // everywhere reports an empty string rather than null.
                value = ShowViewportName;
                return true;
            }
            else if (paramName == @"SharedViewportNamesText")
            {
                value = this.SharedViewportNamesText;
                return true;
            }

            return false;
        }

        /// <summary>
        /// パラメータ文字列を設定する(直接でない場合は使用しない)
        /// </summary>
        /// <param name="name">名前(大文字小文字は区別しない)</param>
        /// <param name="value">値</param>
        /// <returns>成功した場合は true</returns>
        public override bool SetParameter(string name, string value)
        {
            // Base parameters are tried first, and names are compared as given. Values go through
            // the property setters, so their guards apply: InsertType is ignored while
            // IsAnchorBolt is true, so apply IsAnchorBolt first. True is returned even when a
            // setter ignores the value.
            if (base.SetParameter(name, value))
            {
                return true;
            }

            if (name == @"PenColor")
            {
                this.PenColor = StringConvert.ToInt16(value);
            }
            else if (name == @"PenWidth")
            {
                this.PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == @"PenPattern")
            {
                this.PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == @"CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == @"IsAnchorBolt")
            {
                this.IsAnchorBolt = StringConvert.ToBoolean(value);
            }
            else if (name == @"InsertType")
            {
                this.InsertType = StringConvert.ToEnum<IInsert.InsertTypes>(value);
            }
            else if (name == @"AnchorBoltType")
            {
                this.AnchorBoltType = StringConvert.ToEnum<IInsert.AnchorBoltTypes>(value);
            }
            else if (name == @"SymbolSize")
            {
                this.SymbolSize = StringConvert.ToDouble(value);
            }
            else if (name == @"InsertSize")
            {
                this.InsertSize = StringConvert.ToEnum<IInsert.InsertSizes>(value);
            }
            else if (name == @"InsertCount")
            {
                this.InsertCount = StringConvert.ToInt32(value);
            }
            else if (name == @"InsertSymbol")
            {
                this.Symbol = value;
            }
            else if (name == @"ScaleModePaper")
            {
                this.ScaleModePaper = StringConvert.ToBoolean(value);
            }
            else if (name == @"StandardScale")
            {
                this.StandardScale = StringConvert.ToDouble(value);
            }
            else if (name == @"BaseFloorName")
            {
                this.BaseFloorName = value;
            }
            else if (name == @"Height")
            {
                this.Height = StringConvert.ToDouble(value);
            }
            else if (name == @"Height_NoCommand")
            {
                this.Height = StringConvert.ToDouble(value);
            }
            else if (name == @"ViewportName")
            {
                this.ShowViewportName = value;
            }
            else if (name == @"SharedViewportNamesText")
            {
                // The comma-separated text is split back into names, mirroring
                // SharedViewportNamesText. The setter clones the result and skips it when it
                // equals the stored list.
                this.SharedViewportNames = value.Split(',');
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// プロパティID文字列集合を取得する
        /// </summary>
        /// <param name="arg">プロパティの取得パタンを示す引数</param>
        /// <returns>プロパティID文字列の集合</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // The type property shown depends on IsAnchorBolt. Shared names appear only when they
            // can be edited, and StandardScale only in model mode. The list is then merged with
            // the external parts properties.
            StringCollection stringCollection = base.GetPropertyIDs(arg);

            stringCollection.Add("Common.ViewportName");
            stringCollection.Add("Design.PenColor");
            stringCollection.Add("Design.PenWidth");
            stringCollection.Add("Design.PenPattern");
            stringCollection.Add("Design.CGColor");

            stringCollection.Add("Route.BaseFloorName");
            stringCollection.Add("Route.Height_NoCommand");
            stringCollection.Add("Shape.IsAnchorBolt");
            if (IsAnchorBolt == true)
            {
                stringCollection.Add("Shape.AnchorBoltType");
            }
            else
            {
                stringCollection.Add("Shape.InsertType");
            }

            stringCollection.Add("Shape.SymbolSize");
            stringCollection.Add("Shape.InsertSize");
            stringCollection.Add("Shape.InsertCount");
            stringCollection.Add("Shape.InsertSymbol");
            stringCollection.Add("Shape.ScaleModePaper");
            if (this.EnabledSharedViewportNames == true)
            {
                stringCollection.Add("Common.SharedViewportNamesText");
            }
            if (this.ScaleModePaper == false)
            {
                stringCollection.Add("Shape.StandardScale");
            }

            GC.KeepAlive(this);
            return UnionExternalPartsPropertyIDs(stringCollection);
        }

        /// <summary>
        /// パラメータ連動を行うパラメータ名集合を取得する
        /// </summary>
        /// <returns>パラメータ連動を行うパラメータ名の集合</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Unlike GetPropertyIDs, both type parameters are always linked, so linked inserts
            // keep both types in step whichever kind they are; StandardScale is linked only in
            // model mode.
            StringCollection parameterNamesOfParameterLink = base.GetParameterNamesOfParameterLink();

            parameterNamesOfParameterLink.Add("Common.ViewportName");
            parameterNamesOfParameterLink.Add("Design.PenColor");
            parameterNamesOfParameterLink.Add("Design.PenWidth");
            parameterNamesOfParameterLink.Add("Design.PenPattern");
            parameterNamesOfParameterLink.Add("Design.CGColor");

            parameterNamesOfParameterLink.Add("Shape.IsAnchorBolt");
            parameterNamesOfParameterLink.Add("Shape.InsertType");
            parameterNamesOfParameterLink.Add("Shape.AnchorBoltType");
            parameterNamesOfParameterLink.Add("Shape.SymbolSize");
            parameterNamesOfParameterLink.Add("Shape.InsertSize");
            parameterNamesOfParameterLink.Add("Shape.InsertCount");
            parameterNamesOfParameterLink.Add("Shape.InsertSymbol");
            parameterNamesOfParameterLink.Add("Shape.ScaleModePaper");
            if (this.ScaleModePaper == false)
            {
                parameterNamesOfParameterLink.Add("Shape.StandardScale");
            }
            parameterNamesOfParameterLink.Add("Route.BaseFloorName");
            parameterNamesOfParameterLink.Add("Route.Height_NoCommand");

            GC.KeepAlive(this);
            return parameterNamesOfParameterLink;
        }

        /// <summary>
        /// 図形情報に記入される登録情報IDが変換された場合に実行される
        /// </summary>
        /// <param name="info">変換にで使用する情報</param>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            base.ReplacedEntityID(info);

            // Only a requested private-viewport replacement changes anything. Null names and the
            // common top plane marker stay as they are; any other name is replaced by the new
            // name, or cleared when that name is empty. The field is written directly, without
            // Backup.
            if (info.ReplacePrivateViewport == true)
            {
                if (this.showViewportName != null && this.showViewportName != "#####_CommonTopPlane_$$$$$")
                {
                    if (string.IsNullOrEmpty(info.PrivateViewportName) == true)
                    {
                        this.showViewportName = null;
                    }
                    else
                    {
                        this.showViewportName = info.PrivateViewportName;
                    }
                }
            }
        }

        /// <summary>
        /// 描画を行うか
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>描画を行う場合は true</returns>
        public override bool IsDraw(IDrawingSurface drawingSurface)
        {
            // The base test must pass first. After that the result depends on the surface type and
            // on showViewportName.
            if (base.IsDraw(drawingSurface) == false)
            {
                return false;
            }

            bool return_value = false;

            if (drawingSurface.Type == DrawingSurfaceType.Viewport)
            {
                // An insert with no viewport is drawn in every ordinary viewport.
                if (this.showViewportName == null)
                {
                    return_value = true;
                }
                else
                {
                    Viewport viewport = (Viewport)drawingSurface;
                    // In the viewport bar, inserts on the common top plane and private inserts are
                    // shown according to two separate static settings.
                    if (viewport.IsViewportBar == true)
                    {
                        if (this.IsCommonTopPlaneViewport == true)
                        {
                            return_value = Application.StaticSettings.ShowCommonTopPlaneEntitiesInViewportBar;
                        }
                        else if (this.IsPrivateViewport == true)
                        {
                            return_value = Application.StaticSettings.ShowPrivateEntitiesInViewportBar;
                        }
                    }
                    else
                    {
                        // An external insert is first checked against the external base viewport.
                        // If that viewport refuses it, it is hidden whatever the current viewport
                        // would decide.
                        if (this.IsExternal == true)
                        {
                            Viewport viewport2 = viewport.ExternalBaseViewport;
                            if (viewport2 != null)
                            {
                                if (viewport2.IsDrawViewportName(this.showViewportName, this.sharedViewportNames) == true)
                                {
                                    return_value = true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }

                        // Otherwise the viewport decides from the insert's own name and its shared
                        // names.
                        if (viewport.IsDrawViewportName(this.showViewportName, this.sharedViewportNames) == true)
                        {
                            return_value = true;
                        }
                    }
                }
            }
            else if (drawingSurface.Type == DrawingSurfaceType.Shading)
            {
                // Shading, print and bitmap surfaces show only inserts that are not tied to a
                // viewport.
                if (this.showViewportName == null)
                {
                    return_value = true;
                }
            }
            else if (drawingSurface.Type == DrawingSurfaceType.Print)
            {
                if (this.showViewportName == null)
                {
                    return_value = true;
                }
            }
            else if (drawingSurface.Type == DrawingSurfaceType.Bitmap)
            {
                if (this.showViewportName == null)
                {
                    return_value = true;
                }
            }
            else
            {
                // Every other surface type, selection included, gets false from this method.
                if (drawingSurface.Type != DrawingSurfaceType.Selection)
                {
                    return_value = false;
                }
                else
                {
                    return_value = false;
                }
            }

            GC.KeepAlive(this);
            return return_value;
        }

        /// <summary>
        /// シェーディング対象であるか
        /// </summary>
        /// <param name="viewport">ビューポート(null不可)</param>
        /// <returns>対象である場合は true</returns>
        public override bool IsShading(Viewport viewport)
        {
            // Private inserts are left out of shading unless the viewport is a viewport bar. A
            // null viewport is treated as not a bar, so private inserts are left out then too.
            if (viewport == null || viewport.IsViewportBar == false)
            {
                if (this.showViewportName != null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            return base.IsShading(viewport);
        }

        /// <summary>
        /// シェーディング図形情報を定義する
        /// </summary>
        /// <param name="shadingDocument">作図文書</param>
        /// <returns>定義した図形情報。対象が無い場合は null。</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // 基本的なシェーディング図形情報を作る
            ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
            {
                return null;
            }

            // 部材の図形情報を合成する
            System.Drawing.Color checkColor = new System.Drawing.Color();
            // In check mode the display colour is resolved once and used for all shapes. Because
            // EnableZoneProperty is true for this class as written, the colour is looked up at the
            // base point.
            if (this.CheckMode == true)
            {
                if (this.EnableZoneProperty == true)
                {
                    Point point = this.BasePoint;
                    checkColor = GetDisplayCheckColor(point);
                }
                else
                {
                    checkColor = GetDisplayCheckColor();
                }
            }

            // Drawing on a shading surface runs GetPrimitives' shading branch, so paper-mode
            // symbols are also divided by the shading settings scale.
            ShadingDrawingSurface drawingSurface = new ShadingDrawingSurface();
            Primitives.Primitives primitives = GetPrimitives(drawingSurface);
            if (primitives != null)
            {
                foreach (Primitive primitive in primitives.Values)
                {
                    if (this.CheckMode == true)
                    {
                        primitive.SetCGColor(checkColor);
                    }

                    primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
                }
            }

            // インサートを作図する
            if (shadingDocument.Settings.CreateInsert == true)
            {
                // When the settings ask for inserts, a solid cylinder is added at the base point
                // along the placement normal and vector. Its depth comes from the settings, and
                // its diameter from the setting for this size.
                Cylinder cylinder = new Cylinder();

                Point point = this.BasePoint;
                cylinder.ShapeOfLower.Center = point;

                Point normal = this.Normal;
                cylinder.ShapeOfLower.Normal = normal;

                Point vector = this.Vector;
                cylinder.ShapeOfLower.Vector = vector;

                double length = shadingDocument.Settings.InsertDepth;

                double diameter = 0;
                // Only M8, M10, M12, M16 and M20 have a diameter setting. Any other size keeps a
                // diameter of 0, which gives a cylinder with zero radius.
                if (this.InsertSize == IInsert.InsertSizes.M8)
                {
                    diameter = shadingDocument.Settings.InsertDiameterM8;
                }
                else if (this.InsertSize == IInsert.InsertSizes.M10)
                {
                    diameter = shadingDocument.Settings.InsertDiameterM10;
                }
                else if (this.InsertSize == IInsert.InsertSizes.M12)
                {
                    diameter = shadingDocument.Settings.InsertDiameterM12;
                }
                else if (this.InsertSize == IInsert.InsertSizes.M16)
                {
                    diameter = shadingDocument.Settings.InsertDiameterM16;
                }
                else if (this.InsertSize == IInsert.InsertSizes.M20)
                {
                    diameter = shadingDocument.Settings.InsertDiameterM20;
                }

                // The radius is half the configured diameter, so 20 gives 10.
                cylinder.ShapeOfLower.Radius = diameter * 0.5;

                cylinder.Depth = length;

                cylinder.SetCGColor(checkColor);

                // In check mode a clone recoloured with the check colour is added, and otherwise
                // the cylinder itself is added.
                if (this.CheckMode == true)
                {
                    Primitive primitive = cylinder.Clone();
                    primitive.SetCGColor(checkColor);

                    primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
                }
                else
                {
                    cylinder.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
                }
            }

            GC.KeepAlive(this);
            return shadingEntity;
        }

        /// <summary>
        /// 作図面に追加するトラッカーを作成する
        /// </summary>
        /// <param name="drawingSurface">作図面のインターフェース</param>
        /// <returns>追加したトラッカー</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Only a move handle at the base point is offered, so the insert can be dragged but
            // has no grips for rotation or symbol size.
            Trackers trackers = new Trackers();

            Tracker tracker;
            Point point = this.BasePoint;

            tracker = base.CreateMoveTracker(drawingSurface, point);
            trackers.Add(tracker);

            GC.KeepAlive(this);
            return trackers;
        }

        #endregion

        #region IExpSelItemSize メンバ

        /// <summary>
        /// 略選択用アイテムサイズを適用してアイテムグループを調べるか
        /// </summary>
        /// <returns>適用する場合は true</returns>
        public override bool IsExpSelItemSize()
        {
            return true;
        }

        /// <summary>
        /// 略選択用に現在配置する階床名の取得
        /// </summary>
        /// <returns>階床名</returns>
        public override string GetExpSelFloor()
        {
            return this.BaseFloorName;
        }

        /// <summary>
        /// 略選択用アイテムの種類名（アイテムグループ名の横文字）＋大きさ名
        /// </summary>
        /// <returns>略選択用アイテムサイズ</returns>
        public override string GetExpSelItemSize()
        {
            // The key joins the entity type and the size with a backslash, as in
            // "Architecture.Insert.Insert\M12", so inserts group by size alone and not by type or
            // anchor shape.
            string itemSize = this.EntityType + @"\" + this.InsertSize.ToString();

            GC.KeepAlive(this);
            return itemSize;
        }

        #endregion

        #region IMove メンバ

        /// <summary>
        /// 作図面の座標系上で移動する
        /// </summary>
        /// <param name="arg">移動指示引数</param>
        public virtual void Move(MoveArg arg)
        {
            // Backup runs first so the move can be undone. The base point is then shifted by the
            // move vector.
            this.Backup();

            Point point = this.BasePoint + arg.MoveVector;
            this.BasePoint = point;

            GC.KeepAlive(this);
        }

        #endregion

        #region RotatePlaneMove メンバ

        /// <summary>
        /// 作図面の座標系上で回転させる
        /// </summary>
        /// <param name="arg">回転指示引数</param>
        public virtual void Rotate(RotateArg arg)
        {
            // The base point is shifted so that the rotation centre becomes the origin. The
            // alignment's normal, vector and point are multiplied by the rotation matrix, and the
            // base point is then shifted back.
            this.Backup();

            Point point2 = this.BasePoint - arg.BasePoint;
            this.BasePoint = point2;

            PartsAlignmentInfo alignment = this.PartsAlignmentInfo;
            alignment.Normal.op_MultiplicationAssignment(arg.RotateMatrix);
            alignment.Vector.op_MultiplicationAssignment(arg.RotateMatrix);
            alignment.Point.op_MultiplicationAssignment(arg.RotateMatrix);
            this.PartsAlignmentInfo = alignment;

            Point point = this.BasePoint + arg.BasePoint;
            this.BasePoint = point;

            GC.KeepAlive(this);
        }

        #endregion

        #region ScalePlaneMove メンバ

        /// <summary>
        /// 作図面の座標系上で拡大縮小させる
        /// </summary>
        /// <param name="arg">拡大縮小指示引数</param>
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();

            Point point2 = this.BasePoint - arg.BasePoint;
            this.BasePoint = point2;

            Databases.PartsAlignmentInfo partsAlignmentInfo = this.PartsAlignmentInfo;
            // Only the alignment point is scaled. The normal, the vector, the symbol size and the
            // alignment scale stay unchanged, so the drawn symbol keeps its size.
            partsAlignmentInfo.Point.op_MultiplicationAssignment(arg.Scale);
            this.PartsAlignmentInfo = partsAlignmentInfo;

            Point point = this.BasePoint + arg.BasePoint;
            this.BasePoint = point;

            GC.KeepAlive(this);
        }

        #endregion

        #region ReverseMove メンバ

        /// <summary>
        /// 反転させる
        /// </summary>
        /// <param name="arg">反転指示引数</param>
        public virtual void Reverse(ReverseArg arg)
        {
            // The alignment point is mirrored about the argument's base point with the same shift,
            // change and shift back as in Rotate. The vector and normal are changed only when
            // PartsReverse is set.
            this.Backup();

            Point point2 = this.BasePoint - arg.BasePoint;
            this.BasePoint = point2;

            PartsAlignmentInfo alignment = this.PartsAlignmentInfo;
            alignment.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.PartsAlignmentInfo = alignment;

            Point point = this.BasePoint + arg.BasePoint;
            this.BasePoint = point;

            if (arg.PartsReverse == true)
            {
                // 部材の反転の場合はマトリクス行列に配置ベクトルをかける
                Matrix matrix = Matrix.Identity;

                PartsAlignmentInfo info = this.PartsAlignmentInfo;

                // Each requested axis flips info.ReverseX and recomputes the matrix from the
                // current Y vector and normal. Only the matrix from the last true axis is applied
                // to the vector and normal below.
                if (arg.ReverseX == true)
                {
                    info.ReverseX = !info.ReverseX;
                    Point latestVector = info.YVector;

                    matrix = info.GetReverseMatrix(latestVector, info.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }

                if (arg.ReverseY == true)
                {
                    info.ReverseX = !info.ReverseX;
                    Point latestVector = info.YVector;

                    matrix = info.GetReverseMatrix(latestVector, info.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }

                if (arg.ReverseZ == true)
                {
                    info.ReverseX = !info.ReverseX;
                    Point latestVector = info.YVector;

                    matrix = info.GetReverseMatrix(latestVector, info.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }

                info.Vector.op_MultiplicationAssignment(matrix);
                info.Normal.op_MultiplicationAssignment(matrix);
                this.PartsAlignmentInfo = info;
            }
        }

        #endregion

        #region BoundingBoxInfomation メンバ

        /// <summary>
        /// 直系を求める
        /// </summary>
        /// <returns>直径</returns>
        public override Box GetBoundingBox()
        {
            return GetBoundingBox(null);
        }

        /// <summary>
        /// 直系を求める
        /// </summary>
        /// <param name="drawingSurface">作図面</param>
        /// <returns>直径</returns>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // The box has only its centre set at the base point, so it describes where the insert
            // is, not how large it is.
            Box box = new Box();

            Point point = this.BasePoint;
            box.Center = point;

            GC.KeepAlive(this);
            return box;
        }

        #endregion

        #region DbEntity 関連メンバ

        /// <summary>
        /// 図形情報が他と同じであるかを検査する
        /// </summary>
        /// <param name="entity">図形情報</param>
        /// <returns>同じ場合は true</returns>
        public override bool IsNearShape(Entity entity)
        {
            Insert insert = entity as Insert;
            if (insert == null)
            {
                return false;
            }

            // External offsets are added to both points before comparing, so an external insert
            // and an internal one can match when their placed positions are the same.
            Point basePoint = this.BasePoint;
            Point point3 = insert.BasePoint;
            if (this.IsExternal == true)
            {
                Point point4 = this.ExternalBasePoint;
                basePoint.op_AdditionAssignment(point4);
            }
            if (insert.IsExternal == true)
            {
                Point point4 = insert.ExternalBasePoint;
                point3.op_AdditionAssignment(point4);
            }

            // Position, vector and normal must each pass IsNear, and the symbols must be equal.
            // The Symbol getter applies the external ID mapping to both sides.
            if (basePoint.IsNear(point3) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            Point v = insert.Vector;
            Point v2 = this.Vector;
            if (v2.IsNear(v) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            Point n = insert.Normal;
            Point n2 = this.Normal;
            if (n2.IsNear(n) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.Symbol != insert.Symbol)
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// DbEntity の関連通知を受け取る
        /// </summary>
        /// <param name="linkageName">リンク名称</param>
        /// <param name="senderEntity">送信側の DbEntity</param>
        /// <param name="parameter1">送信側から指定された文字列パラメータ1</param>
        /// <param name="parameter2">送信側から指定された文字列パラメータ2</param>
        /// <returns>成功した場合は true</returns>
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
            {
                return true;
            }

            // インサート連動名
            bool return_value = false;
            // Names have the form InsertLinkToSupport(name). The text between the first "(" and
            // the first ")" is the support insert item to follow.
            if (linkageName.StartsWith(InsertLinkToSupportName) == true)
            {
                int wnum = linkageName.IndexOf(@"(");
                int wnum1 = linkageName.IndexOf(@")");
                string insertName = linkageName.Substring(wnum + 1, wnum1 - wnum - 1);

                // 支持連動
                ISupport support = senderEntity as ValleLia.Entities.ISupport;
                if (support != null)
                {
                    foreach (SupportInsertItem supportInsertItem in support.GetSupportInsertItems())
                    {
                        if (supportInsertItem.Name == insertName)
                        {
                            // Parameter1 holds the offset stored by AfterNotifyLinkedEntity, and
                            // the new base point is the support item's point minus that offset.
                            // For example, offset (0,0,200) and support point (1200,0,3000) give
                            // (1200,0,2800).
                            Point point = Point.Parse(parameter1);

                            Point subtract = supportInsertItem.Point - point;

                            this.BasePoint = subtract;

                            return_value = true;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return return_value;
        }

        /// <summary>
        /// 削除した DbEntity の関連通知を受け取る
        /// </summary>
        /// <param name="linkageName">リンク名称</param>
        /// <param name="senderEntity">送信側の DbEntity</param>
        /// <param name="parameter1">送信側から指定された文字列パラメータ1</param>
        /// <param name="parameter2">送信側から指定された文字列パラメータ2</param>
        /// <returns>成功した場合は true</returns>
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
            {
                return true;
            }

            // インサート連動名
            bool return_value = false;
            // When the linked support is deleted, this insert deletes itself and reports success.
            if (linkageName.StartsWith(InsertLinkToSupportName) == true)
            {
                // 削除
                this.Delete();
                return_value = true;
            }

            return return_value;
        }

        /// <summary>
        /// 親を作図面や図形一覧に登録するときに下位の DbEntity から呼び出される
        /// </summary>
        public override void AfterNotifyLinkedEntity()
        {
            // For each link to a support, the offset from this insert to the matching support item
            // is recomputed as item point minus base point, so (1000,0,3000) - (1000,0,2800) gives
            // (0,0,200). That offset is stored as Parameter1, and NotifyLinkage later subtracts it
            // again.
            LinkageItem newItem;

            foreach (LinkageItem item in this.GetLinkageItems())
            {
                // 連動情報の図形情報を求める
                DbEntity entity = this.FindEntity(item.ID);
                if (entity != null)
                {
                    // インサートの取得
                    ISupport support = entity as ValleLia.Entities.ISupport;
                    if (support != null)
                    {
                        foreach (SupportInsertItem supportInsertItem in support.GetSupportInsertItems())
                        {
                            if (item.Name == InsertLinkToSupportName + "(" + supportInsertItem.Name + ")")
                            {
                                Point basePoint = this.BasePoint;
                                Point subtract = supportInsertItem.Point - basePoint;

                                // 指定されている文字列パラメータ1は配置方法
                                newItem = new LinkageItem(item);
                                newItem.Parameter1 = subtract.ToString();

                                // 現在登録されている連動情報を解除
                                entity.DeleteLinkageItem(item.Name);

                                // 連動情報に再登録
                                AddLinkageItem(newItem.Name, entity, newItem.Parameter1, null);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 連動情報のインサート名を求める
        /// </summary>
        /// <returns>連動情報のインサート名</returns>
        public virtual string GetLinkedInsertItemName()
        {
            // The first link that matches a support insert item decides the result. When no link
            // matches, the result is an empty string.
            foreach (LinkageItem item in this.GetLinkageItems())
            {
                // 連動情報の図形情報を求める
                ISupport support = this.FindEntity(item.ID) as ISupport;
                if (support != null)
                {
                    // インサートの取得
                    foreach (SupportInsertItem supportInsertItem in support.GetSupportInsertItems())
                    {
                        if (item.Name == InsertLinkToSupportName + "(" + supportInsertItem.Name + ")")
                        {
                            string iName = supportInsertItem.Name;

                            GC.KeepAlive(this);
                            return iName;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return "";
        }

        #endregion
    }
}
