using System.Text.Json.Serialization;
using ValleLia.Web.Json;

namespace ValleLia.Web.ACC;

#pragma warning disable CS0649
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Local
// ReSharper disable NotAccessedField.Global
// ReSharper disable NotAccessedField.Local

/// <summary>
/// Wrapper type that handles paginated API result.
/// </summary>
internal class AccArray<T>
{
    /// <summary>
    /// The links block is private and is read only through the non-public inclusion attribute, so
    /// it takes part in deserialization without being exposed.
    /// </summary>
    [JsonIncludeNonPublic]
    [JsonPropertyName("links")]
    private Links_ Links { get; set; }
    
    /// <summary>
    /// 取得したエントリー配列を取得します。
    /// </summary>
    [JsonInclude]
    [JsonPropertyName("data")]
    public T[] Entries { get; private set; }
    
    /// <summary>
    /// 取得したバージョン配列を取得します。
    /// </summary>
    [JsonInclude]
    [JsonPropertyName("included")]
    public T[] Versions { get; private set; }

    /// <summary>
    /// 指定したインデックスのエントリを取得します。
    /// </summary>
    public T this[int index] => Entries[index];

    /// <summary>
    /// エントリ数を取得します。
    /// </summary>
    public int Count => Entries.Length;

    /// <summary>
    /// 次のページがあるかと取得します。
    /// </summary>
    public bool HasNextPage => !string.IsNullOrEmpty(Links?.Next?.Href);

    /// <summary>
    /// Instances are created only by the deserializer.
    /// </summary>
    private AccArray()
    {
    }
    
    /// <summary>
    /// Mirrors the "links.next.href" shape of paged responses; only the presence of an href is
    /// used.
    /// </summary>
    private class Links_
    {
        /// <summary>
        /// 次のページのリンク情報を取得します。
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("next")]
        public Page_ Next { get; private set; }

        public class Page_
        {
            /// <summary>
            /// リンク先を取得します。
            /// </summary>
            [JsonInclude]
            [JsonPropertyName("href")]
            public string Href { get; private set; }
        }
    }
}
