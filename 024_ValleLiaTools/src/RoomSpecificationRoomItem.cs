/*
 * Defines the cells of a room specification table. An abstract base carries a title, an aggregate
 * type and a string value, and the room item kinds differ in whether they are read-only and in
 * what Value returns. Each kind persists itself through a SettingsProvider by appending suffixes
 * to a key the caller gives, and supports Clone and value equality. Clone in each item kind builds
 * a fresh instance of its own type and runs Copy, so Copy decides what a clone carries.
 * RoomSpecificationConditionalExpression pairs property names with match expressions in two
 * parallel lists that its methods change, copy and persist in step, alongside a result string.
 */
using System.Collections.Generic;

using System.Web;

using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 室表のアイテムの項目
    /// </summary>
    public abstract class RoomSpecificationItem
    {
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        protected RoomSpecificationItem()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title"></param>
        protected RoomSpecificationItem(string title)
        {
            // AggregateType and the stored value stay at their defaults until set, copied or
            // loaded.
            this.Title = title;
        }

        /// <summary>
        /// 読み取り専用か？
        /// </summary>
        public abstract bool IsReadOnly
        {
            // Each shown item kind answers with a constant. Group, property, IFC information and
            // formula items are read-only; text and custom property items are not.
            get; 
        }
        /// <summary>
        /// タイトル
        /// </summary>
        public string Title; 

        /// <summary>
        /// 集計内容
        /// </summary>
        public RoomSpecificationAggregateType AggregateType;

        /// <summary>
        /// 値
        /// </summary>
        protected string value;
        /// <summary>
        /// 値を取得
        /// </summary>
        public virtual string Value
        {
            // Subclasses replace this property. Copy, Load, Save and Equals use the field
            // directly, so they see the stored string even where an override returns something
            // else.
            get { return this.value; }
            set { this.value = value; }
        }
        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns></returns>
        public abstract RoomSpecificationItem Clone();

        /// <summary>
        /// 値のコピー
        /// </summary>
        /// <param name="source"></param>
        public virtual void Copy(RoomSpecificationItem source)
        {
            // source must be non-null. Writing the field rather than Value copies the stored text
            // even for kinds whose Value getter ignores it.
            this.Title = source.Title;
            this.AggregateType = source.AggregateType;
            this.value = source.value;
        }

        /// <summary>
        /// 設定値の読み込み
        /// </summary>
        /// <param name="key"></param>
        /// <param name="settings"></param>
        public virtual bool Load(string key, SettingsProvider settings)
        {
            string _value = null;
            string _valueAggregateType = null;

            string valueTitle = "";
            // Suffixes are appended with a dot: key "Room.0" reads "Room.0.Title",
            // "Room.0.AggregateType" and "Room.0.Value".
            settings.GetValue(key + ".Title", ref valueTitle);
            this.Title = valueTitle;

            string valueAggregateType = "";
            settings.GetValue(key + ".AggregateType", ref valueAggregateType);
            _valueAggregateType = valueAggregateType;
            // The aggregate type is read back as text and converted with StringConvert.ToEnum,
            // while Save passes the enum value itself to SetValue.
            AggregateType = StringConvert.ToEnum<RoomSpecificationAggregateType>(_valueAggregateType);

            string value = "";
            settings.GetValue(key + ".Value", ref value);
            _value = value;
            this.value = _value;
            // Returns true on every path.
            return true;
        }

        /// <summary>
        /// 設定値の保存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="settings"></param>
        public virtual void Save(string key, SettingsProvider settings)
        {
            string _valueTitle = this.Title;
            // Writes the same three suffixes that Load reads, in the same order.
            settings.SetValue(key + ".Title", _valueTitle);
            RoomSpecificationAggregateType _valueAggregateType = AggregateType;
            settings.SetValue(key + ".AggregateType", _valueAggregateType);
            string _value = this.value;
            settings.SetValue(key + ".Value", _value);
        }

        /// <summary>
        /// 等価性の比較
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public virtual bool Equals(RoomSpecificationItem source)
        {
            // This is an overload, not an override of object.Equals, so an argument typed as
            // object goes to object.Equals instead. source must be non-null. The stored field, not
            // Value, is compared, and strings compare by content.
            if (this.Title != source.Title)
                return false;

            if (this.AggregateType != source.AggregateType)
                return false;

            if (this.value != source.value)
                return false;

            return true;
        }
    }

    /// <summary>
    /// 室表のアイテムの室(群)
    /// </summary>
    public partial class RoomSpecificationRoomGroupItem : RoomSpecificationRoomItem
    {
        /// <summary>
        /// 読み取り専用か？
        /// </summary>
        public override bool IsReadOnly
        {
            // A read-only kind whose displayed value is always empty.
            get { return true; }
        }
        /// <summary>
        /// 値を取得
        /// </summary>
        public override string Value
        {
            // Only the getter is overridden, so assignments still reach the inherited setter and
            // store text that Copy, Save and Equals carry. Reading Value here still gives "".
            get { return ""; }
        }
        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns></returns>
        public override RoomSpecificationItem Clone()
        {
            // Starts from the parameterless constructor and lets Copy fill the title, the
            // aggregate type and the stored value.
            RoomSpecificationRoomGroupItem item = new RoomSpecificationRoomGroupItem();
            item.Copy(this);
            return item;
        }
    }

    /// <summary>
    /// 室表のアイテムの室(テキスト)
    /// </summary>
    public partial class RoomSpecificationRoomTextItem : RoomSpecificationRoomItem
    {
        /// <summary>
        /// 読み取り専用か？
        /// </summary>
        public override bool IsReadOnly
        {
            // Editable, unlike the group kind, although its Value getter also returns "".
            get { return false; }
        }
        /// <summary>
        /// 値を取得
        /// </summary>
        public override string Value
        {
            // Same get-only override as the group kind: writes go to the inherited setter, and
            // reads give "".
            get { return ""; }
        }
        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns></returns>
        public override RoomSpecificationItem Clone()
        {
            RoomSpecificationRoomTextItem item = new RoomSpecificationRoomTextItem();
            item.Copy(this);
            return item;
        }
    }

    /// <summary>
    /// 室表のアイテムの室(プロパティ)
    /// </summary>
    public partial class RoomSpecificationRoomPropertyItem : RoomSpecificationRoomItem
    {
        /// <summary>
        /// 室タイプ
        /// </summary>
        protected RoomSpecificationRoomPropertyType propertyType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RoomSpecificationRoomPropertyItem(RoomSpecificationRoomPropertyType propertyType)
            : this("", propertyType)
        {
        }

        /// <summary>
        /// 室タイプ
        /// </summary>
        public virtual RoomSpecificationRoomPropertyType PropertyType
        {
            // Read-only view. The type changes only through the constructor, Copy or Load.
            get { return this.propertyType; }
        }

        /// <summary>
        /// 読み取り専用か？
        /// </summary>
        public override bool IsReadOnly
        {
            get { return true; }
        }
        /// <summary>
        /// 値を取得
        /// </summary>
        public override string Value
        {
            get
            {
                // Maps the property type to a fixed property name and ignores the stored value.
                // For example, RoomArea gives "SpaceArea" and Floor gives "BaseFloorName".
                switch( this.propertyType )
                {
                    case RoomSpecificationRoomPropertyType.Floor:
                        return "BaseFloorName";
                    case RoomSpecificationRoomPropertyType.RoomName:
                        return "RoomName";
                    case RoomSpecificationRoomPropertyType.RoomHeight:
                        return "RoomHeight";
                    case RoomSpecificationRoomPropertyType.RoomArea:
                        return "SpaceArea";
                    case RoomSpecificationRoomPropertyType.RoomVolume:
                        return "SpaceVolume";
                    // Any other enum value, such as an integer cast outside the five cases, throws
                    // ArgumentException when Value is read.
                    default:
                        throw new System.ArgumentException("Unknown propertyType (" + this.propertyType.ToString() + ")");
                }
            }
        }
        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns></returns>
        public override RoomSpecificationItem Clone()
        {
            // The constructor requires a type, so this instance's type is passed. Copy then
            // overwrites the title, aggregate type, stored value and type.
            RoomSpecificationRoomPropertyItem item = new RoomSpecificationRoomPropertyItem(this.propertyType);
            item.Copy(this);
            return item;
        }
        /// <summary>
        /// 値のコピー
        /// </summary>
        /// <param name="source"></param>
        public override void Copy(RoomSpecificationItem source)
        {
            base.Copy(source);
            // The as-cast lets any RoomSpecificationItem serve as source. For other kinds only the
            // base fields are copied, and propertyType keeps its current value.
            RoomSpecificationRoomPropertyItem si = source as RoomSpecificationRoomPropertyItem;
            if (si != null)
            {
                this.propertyType = si.propertyType;
            }
        }

        /// <summary>
        /// 設定値の読み込み
        /// </summary>
        /// <param name="key"></param>
        /// <param name="settings"></param>
        public override bool Load(string key, SettingsProvider settings)
        {
            string _valuePropertyType = null;

            // Reads Title, AggregateType and Value first, then the type under key +
            // ".PropertyType". The base result is discarded, and true is returned on every path.
            base.Load(key, settings);

            string valuePropertyType = "";
            settings.GetValue(key + ".PropertyType", ref valuePropertyType);
            _valuePropertyType = valuePropertyType;
            // Converted from text with StringConvert.ToEnum, matching how AggregateType is read.
            this.propertyType = StringConvert.ToEnum<RoomSpecificationRoomPropertyType>(_valuePropertyType);
            return true;
        }

        /// <summary>
        /// 設定値の保存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="settings"></param>
        public override void Save(string key, SettingsProvider settings)
        {
            // Writes the three base suffixes, then ".PropertyType", which is the same set Load
            // reads.
            base.Save(key, settings);
            RoomSpecificationRoomPropertyType _valuePropertyType = this.propertyType;
            settings.SetValue(key + ".PropertyType", _valuePropertyType);
        }

        /// <summary>
        /// 等価性の比較
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public override bool Equals(RoomSpecificationItem source)
        {
            // A null source or a source of another item kind is unequal, so a property item never
            // equals a text or custom item, even when title and value match.
            RoomSpecificationRoomPropertyItem item = source as RoomSpecificationRoomPropertyItem;
            if (item == null)
                return false;

            if (!base.Equals(item))
                return false;

            // Compared after the base fields, so two items that differ only in type are unequal.
            if (this.PropertyType != item.PropertyType)
                return false;

            return true;
        }
    }


    /// <summary>
    /// 室表のアイテムの室(カスタムプロパティ)
    /// </summary>
    public partial class RoomSpecificationRoomCustomPropertyItem : RoomSpecificationRoomItem
    {
        /// <summary>
        /// 読み取り専用か？
        /// </summary>
        public override bool IsReadOnly
        {
            // An editable kind whose Value reads and writes the stored field directly.
            get { return false; }
        }
        /// <summary>
        /// 値を取得
        /// </summary>
        public override string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }
        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns></returns>
        public override RoomSpecificationItem Clone()
        {
            RoomSpecificationRoomCustomPropertyItem item = new RoomSpecificationRoomCustomPropertyItem();
            item.Copy(this);
            return item;
        }
    }

    /// <summary>
    /// 室表のアイテムの室(IFC情報)
    /// </summary>
    public partial class RoomSpecificationRoomIfcInformationItem : RoomSpecificationRoomItem
    {
        /// <summary>
        /// 読み取り専用か？
        /// </summary>
        public override bool IsReadOnly
        {
            // Reports read-only, yet its Value setter still stores text; the flag is only reported
            // to callers and is not enforced in this class.
            get { return true; }
        }
        /// <summary>
        /// 値を取得
        /// </summary>
        public override string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }
        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns></returns>
        public override RoomSpecificationItem Clone()
        {
            RoomSpecificationRoomIfcInformationItem item = new RoomSpecificationRoomIfcInformationItem();
            item.Copy(this);
            return item;
        }
    }

    /// <summary>
    /// 室表のアイテムの室(数式)
    /// </summary>
    public partial class RoomSpecificationFormulaItem : RoomSpecificationRoomItem
    {
        /// <summary>
        /// 読み取り専用か？
        /// </summary>
        public override bool IsReadOnly
        {
            // Read-only flag with the same direct read/write Value as the IFC information kind.
            get { return true; }
        }
        /// <summary>
        /// 値を取得
        /// </summary>
        public override string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }
        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns></returns>
        public override RoomSpecificationItem Clone()
        {
            RoomSpecificationFormulaItem item = new RoomSpecificationFormulaItem();
            item.Copy(this);
            return item;
        }
    }

    /// <summary>
    /// 室表のアイテムの集計条件式
    /// </summary>
    public class RoomSpecificationConditionalExpression
    {
        /// <summary>
        /// 結果
        /// </summary>
        private string value;

        /// <summary>
        /// プロパティ名のリスト
        /// </summary>
        private List<string> matchingProperties;
        /// <summary>
        /// 条件式オブジェクトのリスト
        /// </summary>
        private List<ValleLia.Tools.MatchingExpressions.MatchingExpression> matchingExpressions;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public RoomSpecificationConditionalExpression()
        {
            // The two lists are parallel: entry i of matchingProperties pairs with entry i of
            // matchingExpressions. Add, Remove, Clear and Load change both together, and Clone,
            // Equals and Save walk them by the same index.
            this.matchingProperties = new List<string>();
            this.matchingExpressions = new List<ValleLia.Tools.MatchingExpressions.MatchingExpression>();
        }

        /// <summary>
        /// 結果
        /// </summary>
        public  string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// プロパティ名
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string get_MatchingProperty(int index)
        {
            // Throws ArgumentOutOfRangeException for an index outside 0..Count-1, like the
            // expression indexer.
            return this.matchingProperties[index];
        }

        /// <summary>
        /// 条件式オブジェクトの取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ValleLia.Tools.MatchingExpressions.MatchingExpression get_MatchingExpression(System.Int32 index) { return this[index]; }

        public ValleLia.Tools.MatchingExpressions.MatchingExpression this[System.Int32 index]
        {
            get
            {
                return this.matchingExpressions[index];
            }
        }

        /// <summary>
        /// アイテム数
        /// </summary>
        public System.Int32 Count
        {
            // Counted from the property list. Add, Remove, Clear and Load keep the expression list
            // at the same length.
            get { return this.matchingProperties.Count; }
        }

        /// <summary>
        /// 新規アイテム追加
        /// </summary>
        /// <param name="property"></param>
        /// <param name="expression"></param>
        public void Add(string property, ValleLia.Tools.MatchingExpressions.MatchingExpression expression)
        {
            // All checks run before either list changes, so a rejected call leaves both lists as
            // they were. Null arguments raise ArgumentNullException, and an empty property name
            // raises ArgumentException.
            if (property == null)
                throw new System.ArgumentNullException();
            if (property.Length == 0)
                throw new System.ArgumentException();
            if (expression == null)
                throw new System.ArgumentNullException();

            this.matchingProperties.Add(property);
            this.matchingExpressions.Add(expression);
        }

        /// <summary>
        /// アイテムの削除
        /// </summary>
        /// <param name="index"></param>
        public void Remove(System.Int32 index)
        {
            // An out-of-range index throws on the first RemoveAt before anything is removed, so
            // the lists stay paired.
            this.matchingProperties.RemoveAt(index);
            this.matchingExpressions.RemoveAt(index);
        }

        /// <summary>
        /// リスト内容を空にする
        /// </summary>
        public void Clear()
        {
            this.matchingProperties.Clear();
            this.matchingExpressions.Clear();
        }

        /// <summary>
        /// 覆製を作成する
        /// </summary>
        /// <returns></returns>
        public RoomSpecificationConditionalExpression Clone()
        {
            // Duplicates each expression through its own Clone and shares the immutable
            // property-name strings. A later Add or Remove on the clone does not touch this
            // instance's lists.
            RoomSpecificationConditionalExpression item = new RoomSpecificationConditionalExpression();
            item.value = this.value;

            for (int index = 0; index < this.matchingProperties.Count; index++)
            {
                item.matchingProperties.Add(this.matchingProperties[index]);
                item.matchingExpressions.Add(this.matchingExpressions[index].Clone());
            }

            return item;
        }

        /// <summary>
        /// 等価性の比較
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public override bool Equals(object source)
        {
            // Non-null objects of this type go to the typed overload. Anything else, including
            // null, is unequal.
            RoomSpecificationConditionalExpression item =
                source as RoomSpecificationConditionalExpression;
            if (item == null)
                return false;

            return this.Equals(item);
        }

        /// <summary>
        /// 等価性の比較
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool Equals(RoomSpecificationConditionalExpression source)
        {
            // source must be non-null. Equality requires the same result text, the same number of
            // conditions, and at each index the same property name and equal expressions. Order
            // matters, so [A, B] differs from [B, A].
            if (source.value != this.value)
                return false;

            if (source.matchingProperties.Count != this.matchingProperties.Count)
                return false;

            for (int index = 0; index < this.matchingProperties.Count; index++)
            {
                if (source.matchingProperties[index] != this.matchingProperties[index])
                    return false;

                // Expressions compare through the source entry's Equals when it is non-null. Two
                // null entries count as equal, and a single null counts as unequal.
                if (source.matchingExpressions[index] != null)
                {
                    if (!source.matchingExpressions[index].Equals(this.matchingExpressions[index]))
                        return false;
                }
                else if (this.matchingExpressions[index] != null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 設定値を読み込む
        /// </summary>
        /// <param name="key"></param>
        /// <param name="settings"></param>
        public void Load(string key, SettingsProvider settings)
        {
            string _valueKey = null;
            string _valueExpression = null;

            string valueValue = "";
            // Suffixes are appended without a separator: key "Cond." reads "Cond.Value",
            // "Cond.Count", then "Cond.Prop0"/"Cond.Exp0", "Cond.Prop1"/"Cond.Exp1" and so on.
            settings.GetValue(key + "Value", ref valueValue);
            this.value = valueValue;

            // The old conditions are dropped before reading, so Load replaces the list rather than
            // merging into it.
            this.matchingProperties.Clear();
            this.matchingExpressions.Clear();

            int valueCount = 0;
            settings.GetValue(key + "Count", ref valueCount);

            // A count of 0 or less loads no conditions.
            for (int index = 0; index < valueCount; index++)
            {
                string valueKey = "";
                settings.GetValue(key + "Prop" + index, ref valueKey);
                _valueKey = valueKey;

                string valueExpression = "";
                settings.GetValue(key + "Exp" + index, ref valueExpression);
                _valueExpression = valueExpression;

                // Pairs with an empty property name or empty expression text are skipped, and the
                // kept pairs are renumbered. With stored Count 3 and Prop1 empty, two conditions
                // load (old indices 0 and 2, now 0 and 1), and a later Save writes Count 2.
                if (!string.IsNullOrEmpty(_valueKey) && !string.IsNullOrEmpty(_valueExpression))
                {
                    this.matchingProperties.Add(_valueKey);
                    // MatchingExpression.Parse turns the stored text into an expression object;
                    // Save supplies that text from ToString.
                    this.matchingExpressions.Add(ValleLia.Tools.MatchingExpressions.MatchingExpression.Parse(_valueExpression));
                }
            }
        }

        /// <summary>
        /// 設定値を保存する
        /// </summary>
        /// <param name="key"></param>
        /// <param name="settings"></param>
        public void Save(string key, SettingsProvider settings)
        {
            string _valueValue = this.value;
            settings.SetValue(key + "Value", _valueValue);

            // Count is written first so Load knows how many Prop/Exp pairs to read. Pairs beyond
            // it from an earlier, longer save stay in the settings, but Load does not read them.
            int _valueCount = this.matchingProperties.Count;
            settings.SetValue(key + "Count", _valueCount);

            for (int index = 0; index < this.matchingProperties.Count; index++)
            {
                string _valueKey = this.matchingProperties[index];
                // Property and expression at the same index are written with the same index
                // suffix, which keeps the pairing that Load restores.
                settings.SetValue(key + "Prop" + index, _valueKey);
                string _valueExpression = this.matchingExpressions[index].ToString();
                settings.SetValue(key + "Exp" + index, _valueExpression);
            }
        }
    }
}
