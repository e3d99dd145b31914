/*
 * Holds four serializable settings classes: a mapping from one value to a list of strings, the
 * output conditions for comments, image sizing, and a row or column span. The four classes all
 * offer Copy, Clone, two Read methods and two Write methods, one pair using SettingsProvider and
 * one using DictionaryReader/DictionaryWriter. Every field is stored under a dotted name built
 * from the caller's key, such as key + ".Dpi". A list is stored as a count entry followed by
 * entries indexed from zero. Read assigns a default to a field before loading it, and
 * DataLinkImageSetting also turns millimetre sizes into a point size that fits a cell.
 */
using System;
using System.Collections.Generic;

/// Type Objects
namespace ValleLia.Tools
{
    /*****************************************************************************
    * Type Class
    ****************************************************************************/
    #region DataLinkValueMapping
    /// <summary>
    /// 値の対応付け
    /// </summary>
    [Serializable]
    public class DataLinkValueMapping
    {
        /// <summary>
        /// マップ
        /// </summary>
        public string RebroValue;

        /// <summary>
        /// 出力名称
        /// </summary>
        public string[] ExcelValueList;

        /// <summary>
        /// 同一判定
        /// </summary>
        public bool IsEqualRebroValue(string value)
        {
            // Null and "" count as the same value here, so a mapping with RebroValue null matches
            // "" and returns true. Only when both sides are non-empty does the ordinal string
            // comparison below decide.
            if ((string.IsNullOrEmpty(this.RebroValue)) !=
                (string.IsNullOrEmpty(value)))
            {
                return (false);
            }

            // If RebroValue is empty at this point, the check above has proved value is empty too,
            // so the strings are not compared.
            if (!string.IsNullOrEmpty(this.RebroValue))
            {
                if (this.RebroValue != value)
                {
                    return (false);
                }
            }

            return (true);
        }

        /// <summary>
        /// 同一判定
        /// </summary>
        public bool IsEqualExcelValueList(string[] value)
        {
            // A null array counts as zero elements, so a null list equals an empty one. This
            // matters because Read always allocates an array, even for a count of zero.
            int countS = (this.ExcelValueList != null) ? this.ExcelValueList.Length : 0;
            int countT = (value != null) ? value.Length : 0;
            if (countS != countT)
            {
                return (false);
            }

            int i;
            string valueS;
            string valueT;
            bool is_valueS;
            bool is_valueT;

            // The two lists are compared position by position, so the same strings in a different
            // order do not match.
            for (i = 0; i < countS; i++)
            {
                valueS = this.ExcelValueList[i];
                valueT = value[i];
                is_valueS = string.IsNullOrEmpty(valueS);
                is_valueT = string.IsNullOrEmpty(valueT);
                // Inside an element, null and "" match each other. Only non-empty strings are
                // compared by value, so { "A", null } equals { "A", "" }.
                if (is_valueS != is_valueT)
                {
                    return (false);
                }

                if (!is_valueS && valueS != valueT)
                {
                    return (false);
                }
            }

            return (true);
        }

        /// <summary>
        /// 同一判定
        /// </summary>
        public bool IsEqual(DataLinkValueMapping value)
        {
            // A null argument never equals this instance. Otherwise both parts must match, and the
            // string list is only compared when RebroValue has already matched.
            if (value == null)
            {
                return (false);
            }

            return (this.IsEqualRebroValue(value.RebroValue) &&
                    this.IsEqualExcelValueList(value.ExcelValueList));
        }

        /// <summary>
        /// コピー
        /// </summary>
        public void Copy(DataLinkValueMapping source)
        {
            // A null source leaves this instance unchanged and does not clear it.
            if (source != null)
            {
                this.RebroValue = source.RebroValue;

                if (source.ExcelValueList != null)
                {
                    int count = source.ExcelValueList.Length;
                    // A new array is allocated instead of sharing the source's array, so a later
                    // change to one element of either list does not show in the other.
                    string[] destExcelValueList = new string[count];
                    this.ExcelValueList = destExcelValueList;
                    Array.Copy(source.ExcelValueList, destExcelValueList, count);
                }
                else
                {
                    this.ExcelValueList = null;
                }
            }
        }

        /// <summary>
        /// 複製生成
        /// </summary>
        public DataLinkValueMapping Clone()
        {
            // Builds the clone from a new instance through Copy, so it never shares the
            // ExcelValueList array with this one.
            DataLinkValueMapping result = new DataLinkValueMapping();
            result.Copy(this);
            return (result);
        }

        /// <summary>
        /// 設定値の読み込み処理
        /// </summary>
        public void Read(SettingsProvider settings, string key)
        {
            int i;
            string value = null;
            string keySub;

            /* マップの取得 */
            string string_name = key + ".Rebro";
            // The value is reset to "" before each GetValue, so a missing entry cannot carry over
            // the string read for an earlier key.
            value = "";
            settings.GetValue(string_name, ref value);
            this.RebroValue = value;

            /* 出力件数の取得 */
            int count = 0;
            string ext_count = key + ".ExcelCount";
            settings.GetValue(ext_count, ref count);
            // The array is sized by the stored ExcelCount. Entries are then read from key +
            // ".Excel0" to key + ".Excel" + (count - 1); for key "Map" and a count of 2 these are
            // "Map.Excel0" and "Map.Excel1".
            this.ExcelValueList = new string[count];
            for (i = 0; i < count; i++)
            {
                value = "";
                keySub = key + ".Excel" + i;
                settings.GetValue(keySub, ref value);
                this.ExcelValueList[i] = value;
            }
        }

        /// <summary>
        /// ディクショナリからの読み込み処理
        /// </summary>
        public void Read(
            string key,
            DictionaryReader reader)
        {
            /* マップの取得 */
            reader.ReadString(key + ".Rebro", ref this.RebroValue);

            /* 出力件数の取得 */
            int count = 0;
            // A negative count from the dictionary is raised to 0, giving an empty array instead
            // of an allocation with a negative size.
            reader.ReadInt32(key + ".ExcelCount", ref count);
            if (count < 0) {
                count = 0;
            }
            this.ExcelValueList = new string[count];
            for (int i = 0; i < count; i++)
            {
                // Each string is read straight into its array slot by ref. The slot starts as null
                // in the new array, and that value is what remains if the reader leaves it
                // untouched.
                reader.ReadString(
                    key + ".Excel" + i,
                    ref this.ExcelValueList[i]);
            }
        }

        /// <summary>
        /// 設定値の書き込み処理
        /// </summary>
        public void Write(SettingsProvider settings, string key)
        {
            int i;
            string after;
            string value = this.RebroValue;
            // A null RebroValue is written as "", which the IsEqualRebroValue rule treats the same
            // as null, so a round trip keeps the mapping equal.
            if (string.IsNullOrEmpty(value))
            {
                value = "";
            }

            /* マップの取得 */
            string string_name = key + ".Rebro";
            settings.SetValue(string_name, value);

            /* 出力件数の取得 */
            int count = 0;
            // A null list is written as ExcelCount 0, and Read then gives back an empty array,
            // which IsEqualExcelValueList counts as equal to null.
            string[] _ExcelValueList_ = this.ExcelValueList;
            if (_ExcelValueList_ != null)
            {
                count = _ExcelValueList_.Length;
            }
            string ext_count = key + ".ExcelCount";
            settings.SetValue(ext_count, count);

            // The element strings are written as they are, with no "" substitution like the one
            // used for RebroValue.
            for (i = 0; i < count; i++)
            {
                after = this.ExcelValueList[i];
                string keySub = key + ".Excel" + i;
                settings.SetValue(keySub, after);
            }
        }

        /// <summary>
        /// ディクショナリへの書き込み処理
        /// </summary>
        public void Write(
            string key,
            DictionaryWriter writer)
        {
            int i;
            string after;

            /* マップの取得 */
            string value = RebroValue;
            // Unlike the SettingsProvider Write, the dictionary path passes RebroValue through
            // even when it is null.
            writer.WriteString(key + ".Rebro", value);

            /* 出力件数の取得 */
            int count = 0;
            string[] _ExcelValueList_ = this.ExcelValueList;
            if (_ExcelValueList_ != null)
            {
                count = _ExcelValueList_.Length;
            }
            // The count is written before the elements because Read needs it to size the array
            // before it loads any ".Excel" entry.
            writer.WriteInt32(key + ".ExcelCount", count);

            for (i = 0; i < count; i++)
            {
                after = this.ExcelValueList[i];
                writer.WriteString(
                    key + ".Excel" + i,
                    after);
            }
        }
    }
    #endregion

    #region DataLinkMarkerComments
    /// <summary>
    /// 帳票化対象のコメントの情報。
    /// </summary>
    [Serializable]
    public class DataLinkMarkerComments
    {
        #region Public Methods
        /// <summary>
        /// 帳票化対象のコメントの情報クラスのコンストラクタ
        /// </summary>
        public DataLinkMarkerComments()
        {
            /* 出力条件リストの生成 */
            this.ItemList = new List<Item>();

            /* 出力件数の保存先の生成 */
            this.OutputCount = 1;

            /* 出力方向の情報の生成 */
            this.IsDirLeftRight = false;
        }

        /// <summary>
        /// 複製処理
        /// </summary>
        public void Copy(DataLinkMarkerComments source)
        {
            /* 出力条件リストの複製 */
            List<Item> sourceItemList = source.ItemList;
            // A new list is made from the source's items. Item is an enum, so the copy is fully
            // independent of the source, and a null source list stays null.
            if (sourceItemList != null)
            {
                this.ItemList = new List<Item>(sourceItemList);
            }
            else
            {
                this.ItemList = null;
            }

            /* 出力件数の複製 */
            this.OutputCount = source.OutputCount;

            /* 出力方向の複製 */
            this.IsDirLeftRight = source.IsDirLeftRight;
        }

        /// <summary>
        /// 複製生成処理
        /// </summary>
        public DataLinkMarkerComments Clone()
        {
            // The constructor's default list is replaced by Copy, so the clone never shares
            // ItemList with this instance.
            DataLinkMarkerComments result = new DataLinkMarkerComments();
            result.Copy(this);
            return (result);
        }

        /// <summary>
        /// 設定値の読み込み処理
        /// </summary>
        public void Read(
            SettingsProvider settings,
            string key)
        {
            int i;

            /* 出力条件リストを破棄 */
            List<Item> itemList = this.ItemList;
            // The existing list is cleared in place rather than replaced, so any other holder of
            // this list instance also sees it emptied.
            if (itemList != null)
            {
                itemList.Clear();
            }

            /* 出力条件リストの取得 */
            int count = 0;
            string string_name = key + ".ItemListCount";
            settings.GetValue(string_name, ref count);
            for (i = 0; i < count; i++)
            {
                // The list is created only when there is at least one item to add. A null ItemList
                // therefore stays null when ItemListCount is 0 or missing.
                if (this.ItemList == null)
                {
                    this.ItemList = new List<Item>();
                }

                // The indexed entries are key + ".Item0", key + ".Item1" and so on. Item.Void is
                // passed to GetEnum as the fallback, and whatever GetEnum returns is added at that
                // position.
                Item item = settings.GetEnum(
                    key + ".Item" + i,
                    Item.Void);

                this.ItemList.Add(item);
            }

            /* 出力件数の取得 */
            int v_01 = 1;
            // OutputCount is preset to 1, matching the constructor, and that value is kept when
            // the entry is missing.
            string string_name_01 = key + ".OutputCount";
            settings.GetValue(string_name_01, ref v_01);
            this.OutputCount = v_01;

            /* 出力方向の取得 */
            bool v_02 = false;
            string string_name_02 = key + ".IsDirLeftRight";
            settings.GetValue(string_name_02, ref v_02);
            this.IsDirLeftRight = v_02;
        }

        /// <summary>
        /// ディクショナリからの読み込み処理
        /// </summary>
        public void Read(
            string key,
            DictionaryReader reader)
        {
            int i;

            /* 出力条件リストを破棄 */
            List<Item> itemList = this.ItemList;
            if (itemList != null)
            {
                itemList.Clear();
            }

            /* 出力条件リストの取得 */
            int count = 0;
            // The count comes from ".ItemListCount", and the default of 0 means no items are read
            // when that entry is absent.
            reader.ReadInt32(key + ".ItemListCount", ref count);
            for (i = 0; i < count; i++)
            {
                Item item = Item.Void;
                // An item is added only when ReadEnum returns true. A skipped entry does not leave
                // a gap, so the items after it move down one position in the list.
                if (reader.ReadEnum(
                    key + ".Item" + i,
                    ref item))
                {
                    if (this.ItemList == null)
                    {
                        this.ItemList = new List<Item>();
                    }

                    this.ItemList.Add(item);
                }
            }

            /* 出力件数の取得 */
            this.OutputCount = 1;
            // OutputCount is reset to 1 before it is read. IsDirLeftRight gets no such reset in
            // this path, so it keeps its current value whenever the reader does not overwrite it.
            reader.ReadInt32(key + ".OutputCount", ref this.OutputCount);

            /* 出力方向の取得 */
            reader.ReadBoolean(key + ".IsDirLeftRight", ref this.IsDirLeftRight);
        }

        /// <summary>
        /// 設定値の書き込み処理
        /// </summary>
        public void Write(
            SettingsProvider settings,
            string key)
        {
            int i;

            /* 出力条件リストの保存 */
            List<Item> itemList = this.ItemList;
            // A null list is stored as ItemListCount 0, the same as an empty list, so the two
            // cannot be told apart after a round trip.
            if (itemList != null)
            {
                settings.SetValue(key + ".ItemListCount", itemList.Count);
                for (i = 0; i < this.ItemList.Count; i++)
                {
                    settings.SetValue(
                        key + ".Item" + i,
                        this.ItemList[i]);
                }
            }
            else
            {
                settings.SetValue(key + ".ItemListCount", 0);
            }

            /* 出力件数の保存 */
            int v_00 = OutputCount;
            settings.SetValue(key + ".OutputCount", v_00);

            /* 出力方向の保存 */
            bool v_01 = IsDirLeftRight;
            settings.SetValue(key + ".IsDirLeftRight", v_01);
        }

        /// <summary>
        /// ディクショナリへの書き込み処理
        /// </summary>
        public void Write(
            string key,
            DictionaryWriter writer)
        {
            int i;

            /* 出力条件リストの保存 */
            List<Item> itemList = this.ItemList;
            // This mirrors the SettingsProvider Write: a count entry followed by one enum entry
            // for each position, in list order.
            if (itemList != null)
            {
                writer.WriteInt32(key + ".ItemListCount", itemList.Count);
                for (i = 0; i < this.ItemList.Count; i++)
                {
                    writer.WriteEnum(
                        key + ".Item" + i,
                        this.ItemList[i]);
                }
            }
            else
            {
                writer.WriteInt32(key + ".ItemListCount", 0);
            }

            /* 出力件数の保存 */
            int v_00 = OutputCount;
            writer.WriteInt32(key + ".OutputCount", v_00);

            /* 出力方向の保存 */
            bool v_01 = IsDirLeftRight;
            writer.WriteBoolean(key + ".IsDirLeftRight", v_01);
        }
        #endregion
        #region Public Fields

        /// <summary>
        /// 日付文字列の書式
        /// </summary>
        public const string DateFormat = "yyyy/MM/dd";

        /// <summary>
        /// 出力条件リスト
        /// </summary>
        public List<Item> ItemList;

        /// <summary>
        /// 出力件数
        /// </summary>
        public int OutputCount;

        /// <summary>
        /// 出力方向
        /// </summary>
        public bool IsDirLeftRight;

        #endregion Public Fields
        #region Public Classes

        /// <summary>
        /// 出力条件
        /// </summary>
        public enum Item
        {
            /// <see cref="Item"/>
            Void,
            /// <see cref="Item"/>
            Status,
            /// <see cref="Item"/>
            Author,
            /// <see cref="Item"/>
            Date,
            /// <see cref="Item"/>
            Guid,
            /// <see cref="Item"/>
            Comment,
            // 呼び出し側が使う項目
            CommentText = 6,
            /// <summary>
            /// The values from 6 to 8 are set explicitly and do not appear in any branch of this
            /// class's methods.
            /// </summary>
            Condition = 7,
            DateTime = 8,
        }

        #endregion Public Classes
    }
    #endregion

    #region DataLinkImageSetting
    /// <summary>
    /// イメージの設定値。 
    /// </summary>
    [Serializable]
    public class DataLinkImageSetting
    {
        /// <summary>
        /// サイズの種類。 
        /// </summary>
        public enum SizeType
        {
            /// <see cref="SizeType"/>
            Ratio,

            /// <see cref="SizeType"/>
            Height,

            /// <see cref="SizeType"/>
            Width,
            // 呼び出し側が使う項目
            FixedHeight = Height,
            /// <summary>
            /// FixedRatio, FixedHeight and FixedWidth are aliases with the same numeric values as
            /// Ratio, Height and Width. Comparisons such as the branch tests in GetSizeInPoint
            /// therefore treat each alias exactly like its base member.
            /// </summary>
            FixedRatio = Ratio,
            FixedWidth = Width,
            /// <summary>
            /// The values from 6 to 13 match neither Height nor Width, so GetSizeInPoint sizes them
            /// with the ratio branch.
            /// </summary>
            ArbitraryFixed = 6,
            CircleExpanderDuct = 7,
            DoubleGas = 8,
            GasAndLiquid = 9,
            Rect = 10,
            Rectangle = 11,
            Unfixed = 12,
            Unknow = 13,
        }

        /// <summary>
        /// 画像サイズの種類。 
        /// </summary>
        public SizeType ImageSizeType;

        /// <summary>
        /// 画像の倍率。 
        /// </summary>
        /// <remarks>
        /// 1 の時には余白の調整を行う。 
        /// </remarks>
        public float CellRatio;

        /// <summary>
        /// 画像の高さ（mm）。 
        /// </summary>
        public double ImageHeight;

        /// <summary>
        /// 画像の幅（mm）。 
        /// </summary>
        public double ImageWidth;

        /// <summary>
        /// 出力画像の解像度。 
        /// </summary>
        public int Dpi;

        /// <summary>
        /// 色
        /// </summary>
        public uint Color;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataLinkImageSetting()
        {
            // CellRatio defaults to 1, which also turns on the margin offset in GetSizeInPoint,
            // and the resolution defaults to 200.
            this.CellRatio = 1;
            this.Dpi = 200;
            // ToArgb gives a signed int, and casting it to uint keeps the same bit pattern, with
            // alpha in the high byte. The Read methods use the same expression as their fallback
            // color.
            this.Color = (uint)System.Drawing.Color.Black.ToArgb();
        }

        /// <summary>
        /// 指定したセルのサイズに対して表示される画像のサイズを取得する。単位は point。
        /// </summary>
        /// <param name="baseWidth"> 比較対象のセルの幅。</param>
        /// <param name="baseHeight"> 比較対象のセルの高さ。</param>
        /// <param name="width"> 比較サイズの幅。</param>
        /// <param name="height"> 比較サイズの高さ。</param>
        /// <returns> 計算されたサイズ。</returns>
        public DataLinkImageSize GetSizeInPoint(
            double baseWidth,
            double baseHeight,
            double width,
            double height)
        {
            // 調整する余白
            double offset;
            // The margin is subtracted only when CellRatio is exactly 1. It is 36 / 25.4 ≈ 1.417
            // points, and it is taken off the fitted dimension in the ratio branch only.
            if (this.CellRatio == 1)
            {
                offset = 36.0 / 25.4;
            }
            else
            {
                offset = 0.0;
            }

            // The result holds one dimension computed directly and the other derived from the
            // width / height aspect. UpdateWidth is true when width is the directly computed one.
            DataLinkImageSize result = new DataLinkImageSize();

            // 高さの指定がある場合
            if (this.ImageSizeType == SizeType.Height)
            {
                result.UpdateWidth = false;
                // Millimetres become points through 72 / 25.4, since 25.4 mm is 72 pt. For
                // example, an ImageHeight of 10 mm gives 28.35 pt, and an image of 200 × 100 then
                // gets a width of 56.69 pt.
                double v_32 = this.ImageHeight * 72.0 / 25.4;
                result.Height = v_32;
                result.Width = v_32 * width / height;
            }
            else if (this.ImageSizeType == SizeType.Width)
            {
                result.UpdateWidth = true;
                // This is the same mm-to-point conversion applied to ImageWidth, and height
                // follows from the aspect. A zero width yields an infinite or NaN height, because
                // double division does not throw.
                double v_33 = this.ImageWidth * 72.0 / 25.4;
                result.Width = v_33;
                result.Height = v_33 * height / width;
            }
            else
            {
                // The ratio branch fits the image inside the base cell. v_1 and v_2 are the scale
                // factors that would make the width or the height fill the cell exactly.
                float v_42 = this.CellRatio;

                double v_1 = baseWidth / width;
                double v_2 = baseHeight / height;
                // The smaller factor limits the fit. When v_1 >= v_2, height is the binding side
                // and is scaled with v_2; otherwise width is scaled with v_1.
                if (v_1 >= v_2)
                {
                    result.UpdateWidth = false;
                    // sqrt(CellRatio) scales a length, so the area changes by CellRatio. For
                    // example, a cell of 100 × 50 with an image of 200 × 100 gives v_1 = v_2 = 0.5
                    // and a height of 1 × 50 − 1.417 = 48.58, with a width of 97.17 and
                    // UpdateWidth false.
                    double v_18 =
                        System.Math.Sqrt(v_42) * (v_2 * height) - offset;
                    result.Height = v_18;
                    result.Width = v_18 * width / height;
                }
                else
                {
                    result.UpdateWidth = true;
                    double v_28 =
                        System.Math.Sqrt(v_42) * (v_1 * width) - offset;
                    result.Width = v_28;
                    result.Height = v_28 * height / width;
                }
            }

            return (result);
        }

        /// <summary>
        /// 複製設定値
        /// </summary>
        public void Copy(DataLinkImageSetting source)
        {
            // All six fields are value types, so the copy shares nothing with the source. A null
            // source throws, unlike DataLinkValueMapping.Copy.
            this.ImageSizeType = source.ImageSizeType;
            this.CellRatio = source.CellRatio;
            this.ImageHeight = source.ImageHeight;
            this.ImageWidth = source.ImageWidth;
            this.Dpi = source.Dpi;
            this.Color = source.Color;
        }

        /// <summary>
        /// 複製生成
        /// </summary>
        public DataLinkImageSetting Clone()
        {
            DataLinkImageSetting result = new DataLinkImageSetting();
            result.Copy(this);
            return (result);
        }

        /// <summary>
        /// 設定値の読み込み処理
        /// </summary>
        public void Read(
            SettingsProvider settings,
            string key)
        {
            /* サイズタイプの取得 */
            this.ImageSizeType = settings.GetEnum(key + ".ImageSizeType", SizeType.Ratio);

            /* 倍率の取得 */
            float value_88 = 1.0F;
            // CellRatio defaults to 1 when the entry is missing, which enables the margin offset
            // in GetSizeInPoint.
            settings.GetValue(key + ".CellRatio", ref value_88);
            this.CellRatio = value_88;

            /* 画像の高さの取得 */
            double value_89 = 0.0;
            settings.GetValue(key + ".ImageHeight", ref value_89);
            this.ImageHeight = value_89;
            // The size type was read before this check. A Height type with a height near zero
            // falls back to Ratio and overwrites the CellRatio just read with 1, which keeps
            // GetSizeInPoint from producing a zero-sized image.
            if (ValleLia.Math.Calc.IsNearZero(value_89))
            {
                if (this.ImageSizeType == SizeType.Height)
                {
                    this.ImageSizeType = SizeType.Ratio;
                    this.CellRatio = 1;
                }
            }

            /* 画像の幅の取得 */
            double value_90 = 0.0;
            settings.GetValue(key + ".ImageWidth", ref value_90);
            this.ImageWidth = value_90;
            // The width test runs after the height test, and it changes the size type only when
            // the type is still Width, so at most one of the two fallbacks can apply.
            if (ValleLia.Math.Calc.IsNearZero(value_90))
            {
                if (this.ImageSizeType == SizeType.Width)
                {
                    this.ImageSizeType = SizeType.Ratio;
                    this.CellRatio = 1;
                }
            }

            /* 解像度の取得 */
            int value_91 = 200;
            // The fallbacks of 200 dpi and black repeat the constructor defaults, so a missing
            // entry reads the same as a newly created instance.
            settings.GetValue(key + ".Dpi", ref value_91);
            this.Dpi = value_91;

            /* 色の取得 */
            uint value_92 = (uint)System.Drawing.Color.Black.ToArgb();
            settings.GetValue(key + ".Color", ref value_92);
            this.Color = value_92;
        }

        /// <summary>
        /// ディクショナリからの読み込み処理
        /// </summary>
        public void Read(
            string key,
            DictionaryReader reader)
        {
            /* サイズタイプの取得 */
            this.ImageSizeType = SizeType.Ratio;
            // Every field is given its default just before its Read call, so the default remains
            // whenever the reader does not overwrite the field.
            reader.ReadEnum(key + ".ImageSizeType", ref this.ImageSizeType);

            /* 倍率の取得 */
            this.CellRatio = 1;
            reader.ReadSingle(key + ".CellRatio", ref this.CellRatio);

            /* 画像の高さの取得 */
            this.ImageHeight = 0;
            reader.ReadDouble(key + ".ImageHeight", ref this.ImageHeight);
            // This applies the same near-zero fallback from Height to Ratio as the
            // SettingsProvider Read, using the field that was just read.
            if (ValleLia.Math.Calc.IsNearZero(this.ImageHeight))
            {
                if (this.ImageSizeType == SizeType.Height)
                {
                    this.ImageSizeType = SizeType.Ratio;
                    this.CellRatio = 1;
                }
            }

            /* 画像の幅の取得 */
            this.ImageWidth = 0.0;
            reader.ReadDouble(key + ".ImageWidth", ref this.ImageWidth);
            // The width fallback comes last here as well, so a read that changes the size type to
            // Ratio resets CellRatio to 1 in both Read paths.
            if (ValleLia.Math.Calc.IsNearZero(this.ImageWidth))
            {
                if (this.ImageSizeType == SizeType.Width)
                {
                    this.ImageSizeType = SizeType.Ratio;
                    this.CellRatio = 1;
                }
            }

            /* 解像度の取得 */
            this.Dpi = 200;
            // The Dpi and Color defaults match the constructor.
            reader.ReadInt32(key + ".Dpi", ref this.Dpi);

            /* 色の取得 */
            this.Color = (uint)System.Drawing.Color.Black.ToArgb();
            reader.ReadUInt32(key + ".Color", ref this.Color);
        }

        /// <summary>
        /// 設定値の書き込み処理
        /// </summary>
        public void Write(SettingsProvider settings, string key)
        {
            /* サイズタイプの取得 */
            SizeType value = this.ImageSizeType;
            // Every field is written as it is, with no checks. The near-zero fallbacks are applied
            // only when the values are read back.
            settings.SetValue(key + ".ImageSizeType", value);

            /* 倍率の取得 */
            float value_77 = this.CellRatio;
            settings.SetValue(key + ".CellRatio", value_77);

            /* 画像の高さの取得 */
            double value_78 = this.ImageHeight;
            settings.SetValue(key + ".ImageHeight", value_78);

            /* 画像の幅の取得 */
            double value_79 = this.ImageWidth;
            settings.SetValue(key + ".ImageWidth", value_79);

            /* 解像度の取得 */
            int value_80 = this.Dpi;
            settings.SetValue(key + ".Dpi", value_80);

            /* 色の取得 */
            uint value_81 = this.Color;
            settings.SetValue(key + ".Color", value_81);
        }

        /// <summary>
        /// ディクショナリへの書き込み処理
        /// </summary>
        public void Write(
            string key,
            DictionaryWriter writer)
        {
            /* サイズタイプの取得 */
            SizeType value = this.ImageSizeType;
            // This writes the same six names as the SettingsProvider Write, so the dictionary Read
            // finds ImageSizeType, CellRatio, ImageHeight, ImageWidth, Dpi and Color under
            // matching keys.
            writer.WriteEnum(key + ".ImageSizeType", value);

            /* 倍率の取得 */
            float value_90 = this.CellRatio;
            writer.WriteSingle(key + ".CellRatio", value_90);

            /* 画像の高さの取得 */
            double value_91 = this.ImageHeight;
            writer.WriteDouble(key + ".ImageHeight", value_91);

            /* 画像の幅の取得 */
            double value_93 = this.ImageWidth;
            writer.WriteDouble(key + ".ImageWidth", value_93);

            /* 解像度の取得 */
            int value_94 = Dpi;
            writer.WriteInt32(key + ".Dpi", value_94);

            /* 色の取得 */
            uint value_95 = this.Color;
            writer.WriteUInt32(key + ".Color", value_95);
        }
    }
    #endregion

    #region DataLinkWidenAttr
    /// <summary>
    /// 拡幅属性値の1要素の情報
    /// </summary>
    [Serializable]
    public class DataLinkWidenAttrItem
    {
        /// <summary>
        /// 範囲タイプの保存
        /// </summary>
        public bool IsColumn;

        /// <summary>
        /// 範囲数の保存
        /// </summary>
        public int CellCount;

        /// <summary>
        /// 複製処理
        /// </summary>
        public void Copy(DataLinkWidenAttrItem source)
        {
            // A null source leaves the current values in place.
            if (source != null)
            {
                this.IsColumn = source.IsColumn;
                this.CellCount = source.CellCount;
            }
        }

        /// <summary>
        /// 複製生成
        /// </summary>
        public DataLinkWidenAttrItem Clone()
        {
            DataLinkWidenAttrItem result = new DataLinkWidenAttrItem();
            result.Copy(this);
            return (result);
        }

        /// <summary>
        /// 設定値の読み込み処理
        /// </summary>
        public void Read(SettingsProvider settings, string key)
        {
            /* 範囲タイプの取得 */
            bool is_column = false;
            string string_name = key + ".IsColumn";
            // IsColumn defaults to false and CellCount defaults to 0 when their entries are
            // missing.
            settings.GetValue(string_name, ref is_column);
            this.IsColumn = is_column;

            /* 範囲数の取得 */
            int count = 0;
            string pram_cnt = key + ".CellCount";
            settings.GetValue(pram_cnt, ref count);
            this.CellCount = count;
        }

        /// <summary>
        /// ディクショナリからの読み込み処理
        /// </summary>
        public void Read(
            string key,
            DictionaryReader reader)
        {
            /* 範囲タイプの取得 */
            reader.ReadBoolean(key + ".IsColumn", ref this.IsColumn);

            /* 範囲数の取得 */
            reader.ReadInt32(key + ".CellCount", ref this.CellCount);
        }

        /// <summary>
        /// 設定値の書き込み処理
        /// </summary>
        public void Write(
            SettingsProvider settings,
            string key)
        {
            /* 範囲タイプの保存 */
            bool this_is_column = this.IsColumn;
            // The two entries written here, ".IsColumn" and ".CellCount", are the names both Read
            // methods look up.
            settings.SetValue(key + ".IsColumn", this_is_column);

            /* 範囲数の保存 */
            int count = CellCount;
            settings.SetValue(key + ".CellCount", count);
        }

        /// <summary>
        /// ディクショナリへの書き込み処理
        /// </summary>
        public void Write(
            string key,
            DictionaryWriter writer)
        {
            /* 範囲タイプの保存 */
            bool value_74 = IsColumn;
            // The dictionary form stores the same two entries as the SettingsProvider form.
            writer.WriteBoolean(key + ".IsColumn", value_74);

            /* 範囲数の保存 */
            int value_75 = this.CellCount;
            writer.WriteInt32(key + ".CellCount", value_75);
        }
    }
    #endregion
}
