#nullable enable

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ValleLia.Web.OAuth;

/// <summary>
/// 認可エラー レスポンスを表します。
/// </summary>
public class OAuth2ErrorResponse
{
   /// <summary>
   /// エラーを識別する ASCII エラー コードを取得します。
   /// </summary>
   [JsonInclude, JsonPropertyName("error")]
   public string? Error { get; private set; }

   /// <summary>
   /// エラーを理解するために開発者を支援するための、人間が解読できる UTF-8 の説明を取得します。
   /// </summary>
   [JsonInclude, JsonPropertyName("error_description")]
   public string? Description { get; private set; }

   /// <summary>
   /// エラー情報について人間が解読可能な Web ページを特定する URI を取得します。 
   /// </summary>
   [JsonInclude, JsonPropertyName("error_uri")]
   public string? Url { get; private set; }

   /// <summary>
   /// 拡張プロパティを持つ辞書を取得します。
   /// </summary>
   [JsonInclude, JsonExtensionData]
   public Dictionary<string, object?>? ExtensionData { get; private set; }

   /// <summary>
   /// <see cref="OAuth2ErrorResponse"/> の新しいインスタンスを初期化します。
   /// </summary>
   /// <remarks>
   /// このコンストラクターは、 <seealso cref="System.Text.Json"/> でデシリアライゼーションする時に使います。
   /// </remarks>
   private OAuth2ErrorResponse()
   {
   }
}
