/*
 * Declares two small enums: one chooses whose property data a dialog shows, and one chooses how an
 * external reference is loaded. The documented members take 0 to 2 implicitly, and the rest
 * continue with explicit numbers.
 */
namespace ValleLia.Tools
{
    /// <summary>外部属性データの内容を表示する対象を表します。</summary>
    public enum ExternalPropertyCategoryType
    {
        /// <summary>外部属性データの内容を表示します。</summary>
        Custom,

        /// <summary>部品の属性データの内容を表示します。</summary>
        Parts,
        // 呼び出し側が使う項目
        Category = 2,
        EDITABLE_PROPERTY = 3,
        Normal = 4,
        PartsInfomation = 5,
        PropertyName = 6,
        UDC = 7,
    }

    /// <summary>外部参照の読込方法を表します。</summary>
    public enum ExternalReferenceLoadMethod
    {
        /// <summary>読み込みます。</summary>
        Load,

        /// <summary>読み込みません。</summary>
        Skip,

        /// <summary>ファイルを選択して読み込みます。</summary>
        SelectFile,
        // 呼び出し側が使う項目
        AllLoadSkip = 3,
        Choice = 4,
        Nothing = 5,
    }
}
