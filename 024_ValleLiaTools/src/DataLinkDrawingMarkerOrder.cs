/*
 * Holds the display options for comment markers brought in by DataLink: whether only the latest
 * comment counts, where pins go and whether they stack vertically, and which property category and
 * name tie a comment to an entity. The constructor sets defaults, and Copy and Clone duplicate all
 * six fields. Each Read/Write pair stores the fields as separate entries named by the caller's key
 * prefix plus the field name. Each Read uses the same entry names as the Write that takes the same
 * store type.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// DataLink取り込み時のコメント属性値評価順序
    /// </summary>
    [Serializable]
    public class DataLinkDrawingMarkerOrder
    {
        /// <summary>
        /// Pinの表示位置
        /// </summary>
        public enum PinOrder
        {
            /// <summary>
            /// Setting has value 0, so it is the enum default and also the fallback that the
            /// constructor and both Read methods use; the corner values follow as 1 to 4.
            /// </summary>
            Setting,        // 設定ファイル定義
            LeftTop,        // 左上
            RightTop,       // 右上
            LeftBottom,     // 左下
            RightBottom,    // 右下
            // 呼び出し側が使う項目
            Unspecified = 5,
        }

        // 最新のコメントのみ有効にする
        public bool IsCommentByLatest;

        // Pinの表示位置指定
        public PinOrder PinPosOrder;

        // Pinを縦に並べて表示する
        public bool IsPinVertical;

        // コメントにEntityとの紐づけ用Property情報を使う
        public bool IsEntityOrderByProperty;
        // コメントに使用するProperty情報カテゴリ名
        public string Category;
        // コメントに使用するProperty情報プロパティ名
        public string PropertyName;

        /// <summary>
        /// 属性値順序 コンストラクタ
        /// </summary>
        public DataLinkDrawingMarkerOrder()
        {
            // Strings start as empty rather than null, so Copy and Write pass on "" rather than
            // null until a value is set.
            IsCommentByLatest = false;
            PinPosOrder = PinOrder.Setting;
            IsPinVertical = false;
            IsEntityOrderByProperty = false;
            Category = "";
            PropertyName = "";
        }

        /// <summary>
        /// データコピー
        /// </summary>
        public void Copy(DataLinkDrawingMarkerOrder source)
        {
            // Overwrites all six fields from source; the strings are shared, which is harmless
            // because strings are immutable, and a null source throws before any field changes.
            IsCommentByLatest = source.IsCommentByLatest;
            PinPosOrder = source.PinPosOrder;
            IsPinVertical = source.IsPinVertical;
            IsEntityOrderByProperty = source.IsEntityOrderByProperty;
            Category = source.Category;
            PropertyName = source.PropertyName;
        }
        /// <summary>
        /// Builds a fresh instance and fills it through Copy, so the clone and the original can
        /// then be changed independently.
        /// </summary>
        public DataLinkDrawingMarkerOrder Clone()
        {
            DataLinkDrawingMarkerOrder newData = new DataLinkDrawingMarkerOrder();
            newData.Copy(this);
            return newData;
        }

        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        public void Read(SettingsProvider settings, string key)
        {
            string xKey = null;
            string xValue = null;

            // Each local is preset before the ref call, so if the store does not assign it the
            // field gets the constructor's default; for key "Marker." this reads
            // "Marker.IsCommentByLatest".
            bool commentByLatest = false;
            xKey = $"{key}IsCommentByLatest";
            settings.GetValue(xKey, ref commentByLatest);
            IsCommentByLatest = commentByLatest;

            // PinPosOrder is read through the enum helper with PinOrder.Setting as the fallback,
            // unlike the other fields, which go through GetValue with a ref local.
            PinPosOrder = settings.GetEnum($"{key}PinPosOrder", PinOrder.Setting);

            bool isPinVertical = false;
            xKey = $"{key}IsPinVertical";
            settings.GetValue(xKey, ref isPinVertical);
            IsPinVertical = isPinVertical;

            bool isEntityOrderByProperty = false;
            xKey = $"{key}IsEntityOrderByProperty";
            settings.GetValue(xKey, ref isEntityOrderByProperty);
            IsEntityOrderByProperty = isEntityOrderByProperty;

            xValue = "";
            xKey = $"{key}Category";
            settings.GetValue(xKey, ref xValue);
            Category = xValue;

            xValue = "";
            xKey = $"{key}PropertyName";
            settings.GetValue(xKey, ref xValue);
            PropertyName = xValue;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        public void Read(string key, DictionaryReader reader)
        {
            // Each field is reset to its constructor default right before its ref read, so a value
            // from earlier state does not survive when the reader leaves the argument untouched.
            IsCommentByLatest = false;
            reader.ReadBoolean($"{key}IsCommentByLatest", ref IsCommentByLatest);

            PinPosOrder = PinOrder.Setting;
            reader.ReadEnum($"{key}PinPosOrder", ref PinPosOrder);

            IsPinVertical = false;
            reader.ReadBoolean($"{key}IsPinVertical", ref IsPinVertical);

            IsEntityOrderByProperty = false;
            reader.ReadBoolean($"{key}IsEntityOrderByProperty", ref IsEntityOrderByProperty);

            Category = "";
            reader.ReadString($"{key}Category", ref Category);

            PropertyName = "";
            reader.ReadString($"{key}PropertyName", ref PropertyName);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設定ファイル書き込み
        /// </summary>
        public void Write(SettingsProvider settings, string key)
        {
            string xKey = null;
            string xValue = null;

            // Entry names match Read(SettingsProvider, string) exactly, so changing a suffix here
            // without changing Read stops stored values from loading back.
            bool commentByLatest = IsCommentByLatest;
            xKey = $"{key}IsCommentByLatest";
            settings.SetValue(xKey, commentByLatest);

            PinOrder pinOrder = PinPosOrder;
            settings.SetValue($"{key}PinPosOrder", pinOrder);

            bool isPinVertical = IsPinVertical;
            xKey = $"{key}IsPinVertical";
            settings.SetValue(xKey, isPinVertical);

            bool isEntityOrderByProperty = IsEntityOrderByProperty;
            xKey = $"{key}IsEntityOrderByProperty";
            settings.SetValue(xKey, isEntityOrderByProperty);

            xValue = Category;
            xKey = $"{key}Category";
            settings.SetValue(xKey, xValue);

            xValue = PropertyName;
            xKey = $"{key}PropertyName";
            settings.SetValue(xKey, xValue);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設定ファイル書き込み
        /// </summary>
        public void Write(string key, DictionaryWriter writer)
        {
            string xKey = null;
            string xValue = null;

            // Same suffixes as Read(string, DictionaryReader); the enum goes through WriteEnum so
            // that ReadEnum can restore it.
            bool commentByLatest = IsCommentByLatest;
            xKey = $"{key}IsCommentByLatest";
            writer.WriteBoolean(xKey, commentByLatest);

            PinOrder pinOrder = PinPosOrder;
            writer.WriteEnum($"{key}PinPosOrder", pinOrder);

            bool isPinVertical = IsPinVertical;
            xKey = $"{key}IsPinVertical";
            writer.WriteBoolean(xKey, isPinVertical);

            bool isEntityOrderByProperty = IsEntityOrderByProperty;
            xKey = $"{key}IsEntityOrderByProperty";
            writer.WriteBoolean(xKey, isEntityOrderByProperty);

            xValue = Category;
            xKey = $"{key}Category";
            writer.WriteString(xKey, xValue);

            xValue = PropertyName;
            xKey = $"{key}PropertyName";
            writer.WriteString(xKey, xValue);

            GC.KeepAlive(this);
        }
    }
}
