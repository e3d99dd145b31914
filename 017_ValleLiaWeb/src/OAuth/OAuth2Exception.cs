#nullable enable

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace ValleLia.Web.OAuth;

/// <summary>
/// OAuth 2.0 認可中に発生した例外を表します。
/// </summary>
/// <seealso cref="Exception"/>
/// <remarks>
/// ここでは UTF-8 と ASCII のエンコード方法を含めた、ドキュメント全内容は
/// <see href="https://www.rfc-editor.org/rfc/rfc6749">RFC 6749: The OAuth 2.0 Authorization Framework</see> および
/// <see href="https://www.rfc-editor.org/rfc/rfc7636">RFC 7636: Proof Key for Code Exchange by OAuth Public Clients </see> に基づきます。
/// </remarks>
public class OAuth2Exception : Exception
{
   /// <summary>
   /// エラー コードを取得します。
   /// </summary>
   public OAuth2Error Error { get; private set; }

   /// <summary>
   /// 開発者を支援するための UTF-8 の説明を取得します。
   /// </summary>
   public string? Description { get; private set; }

   /// <summary>
   /// 解読可能な Web ページの URL を取得します。
   /// </summary>
   public string? Url { get; private set; }

   /// <summary>
   /// 拡張プロパティを持つ辞書を取得します。
   /// </summary>
   public IReadOnlyDictionary<string, object?>? ExtensionData { get; private set; }

   /// <summary>
   /// <see cref="OAuth2Exception"/> の新しいインスタンスを初期化します。
   /// </summary>
   /// <param name="error">エラーを識別するコード。</param>
   /// <param name="description">認可エラーの説明。</param>
   /// <param name="url">認可エラーの Web ページの URL。</param>
   /// <param name="extensionData">拡張プロパティを持つ辞書。</param>
   public OAuth2Exception(string? error, string? description, string? url = null, IReadOnlyDictionary<string, object?>? extensionData = null)
      : base(GetMessage(error, description, url))
   {
      // Codes outside the known set, including the literal "unknown" used by OAuth2, map to
      // OAuth2Error.Unknown.
      Error = GetError(error);
      Description = description;
      Url = url;
      ExtensionData = extensionData;
   }

   /// <summary>
   /// <see cref="OAuth2Exception"/> の新しいインスタンスを初期化します。
   /// </summary>
   /// <param name="response">認可エラー レスポンス。</param>
   public OAuth2Exception(OAuth2ErrorResponse response)
      : base(GetMessage(response.Error, response.Description, response.Url))
   {
      Error = GetError(response.Error);
      Description = response.Description;
      Url = response.Url;
      // The extension data is shared with the response object, not copied here.
      ExtensionData = response.ExtensionData;
   }

   /// <summary>
   /// エラー メッセージを取得します。
   /// </summary>
   /// <param name="error">エラーを識別するコード。</param>
   /// <param name="description">認可エラーの説明。</param>
   /// <param name="url">認可エラーの Web ページの URL。</param>
   /// <returns>エラー メッセージ。</returns>
   private static string GetMessage(string? error, string? description, string? url)
   {
      if (description is null)
      {
         // A null description is replaced by a fixed text, so the recursion happens at most once.
         return GetMessage(error, "An unknown error occurred.", url);
      }

      if (url is not null)
      {
         // Example: error "invalid_grant" with description "Expired." and a URL gives
         // "invalid_grant : Expired." followed by a line break and "See also : " plus the URL.
         return error + " : " + description + "\r\nSee also : " + url;
      }

      // A null error code leaves the message starting with " : ".
      return error + " : " + description;
   }

   /// <summary>
   /// エラー コードを取得します。
   /// </summary>
   /// <param name="error">エラーを識別するコード。</param>
   /// <returns>エラーを識別するコード。</returns>
   private static OAuth2Error GetError(string? error)
   {
      // A null code falls through to OAuth2Error.Unknown.
      return error switch
      {
         // 認可リクエスト
         "access_denied" => OAuth2Error.AccessDenied, // The resource owner or authorization server denied the request.

         // 認可リクエスト, トークン リクエスト
         "invalid_grant" => OAuth2Error.InvalidGrant, // The provided authorization grant (e.g., authorization code, resource owner credentials) or refresh token is invalid, expired, revoked, does not match the redirection URI used in the authorization request, or was issued to another client.

         // トークン リクエスト
         "invalid_client" => OAuth2Error.InvalidClient, // Client authentication failed (e.g., unknown client, no client authentication included, or unsupported authentication method).

         // 認可リクエスト, トークン リクエスト
         "invalid_scope" => OAuth2Error.InvalidScope, // The requested scope is invalid, unknown, malformed, or exceeds the scope granted by the resource owner.

         // 認可リクエスト, トークン リクエスト
         "unauthorized_client" => OAuth2Error.UnauthorizedClient, // The client is not authorized to request an authorization code using this method.

         // 認可リクエスト
         "unsupported_response_type" => OAuth2Error.UnsupportedResponseType, // The authorization server does not support obtaining an authorization code using this method.

         // トークン リクエスト
         "unsupported_grant_type" => OAuth2Error.UnsupportedGrantType, // The authorization grant type is not supported by the authorization server.

         // 認可リクエスト, トークン リクエスト
         "invalid_request" => OAuth2Error.InvalidRequest, // The request is missing a required parameter, includes an unsupported parameter value (other than grant type), includes a parameter more than once, or is otherwise malformed.

         // 認可リクエスト
         "temporarily_unavailable" => OAuth2Error.TemporarilyUnavailable, // The authorization server is currently unable to handle the request because of a temporary overloading or maintenance of the server.

         // 認可リクエスト
         "server_error" => OAuth2Error.ServerError, // The authorization server encountered an unexpected condition that prevented it from fulfilling the request.

         _ => OAuth2Error.Unknown,
      };
   }
}
