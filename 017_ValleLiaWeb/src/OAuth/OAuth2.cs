/*
 * Runs the OAuth 2.0 authorization code flow and the refresh-token grant against the endpoints in
 * an OAuth2Setting. AuthorizeAsync starts a local redirect receiver, opens the browser on the
 * authorization URL, waits for the redirect and checks its error, code and state. It then posts
 * the code to the token endpoint and turns the response into an OAuth2Token. RefreshAsync posts a
 * refresh_token grant to the same endpoint and parses the result the same way. The protected
 * virtual Get*Parameters and Get*Url methods build each request's form fields and target, so a
 * subclass can change them without touching the HTTP handling.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.Json;
using ValleLia.Web.Properties;

namespace ValleLia.Web.OAuth;

/// <summary>
/// OAuth 2.0 の認証・認可処理を提供します。
/// </summary>
/// <remarks>
/// このクラスは <see href="https://www.rfc-editor.org/rfc/rfc6749">RFC 6749: The OAuth 2.0 Authorization Framework</see> および
/// <see href="https://www.rfc-editor.org/rfc/rfc7636">RFC 7636: Proof Key for Code Exchange by OAuth Public Clients </see> を参考にしています。
/// </remarks>
public class OAuth2
{
   /// <summary>
   /// OAuth 2.0 認証、認可の設定値を取得します。
   /// </summary>
   public OAuth2Setting Setting { get; }

   /// <summary>
   /// <see cref="OAuth2"/> クラスの新しいインスタンスを初期化します。
   /// </summary>
   /// <param name="setting">OAuth 2.0 認証、認可の設定値。</param>
   /// <exception cref="ArgumentNullException"><paramref name="setting"/> が <see langword="null"/> です。</exception>
   public OAuth2(OAuth2Setting setting)
   {
      // Every request builder reads Setting, so a null setting is rejected here rather than
      // failing later inside a request.
      Setting = setting ?? throw new ArgumentNullException(nameof(setting));
   }

   /// <summary>
   /// OAuth 2.0 認可に基づいてユーザーの認証を行います。
   /// </summary>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns><see cref="OAuth2"/> を表す非同期操作。</returns>
   /// <exception cref="OAuth2Exception">OAuth 2.0 認証中に例外が発生しました。</exception>
   public async Task<OAuth2Token> AuthorizeAsync(CancellationToken cancellationToken)
   {
      // The receiver lives until the token request finishes. Its URL is read once and reused,
      // since the same redirect_uri goes into both the authorization request and the token
      // request.
      using (var receiver = new OAuth2RedirectReceiver(Setting.RedirectPortType))
      {
         var redirectUrl = receiver.GetUrl(); // Start
         // A fresh 64-character random value for each call. It is sent with the authorization
         // request and must come back unchanged on the redirect, which is checked below; it is
         // null when state is turned off.
         var state = (Setting.UseState) ? HttpUtility.GetRandomString(length: 64) : null; // Cross-site request forgery
         // A fresh 128-character random code verifier. Only its hash goes to the browser, and the
         // verifier itself is sent later with the token request; it is null when PKCE is off.
         var verifier = Setting.UsePKCE ? HttpUtility.GetRandomString(length: 128) : null; // Proof Key for Code Exchange

         var authorizeParameters = GetAuthorizeParameters(redirectUrl, state, verifier);
         // The browser handles sign-in and consent, and control continues only when ReceiveAsync
         // below sees the redirect.
         HttpUtility.LaunchBrowser(GetAuthorizeUrl(authorizeParameters)); // Browser - Authenticate and authorize resource owner

         // Redirect
         /* http://127.0.0.1:16301/?code=qAz&state=338&iss=https%3A%2F%2Fsite.example.com&app_permission=ServiceA&somean=value */
         var redirectParameters = await receiver.ReceiveAsync(cancellationToken).ConfigureAwait(false);
         // An error redirect is checked first because it carries no code; ThrowOAuth2Exception
         // never returns normally.
         if (redirectParameters.ContainsKey("error"))
         {
            ThrowOAuth2Exception(redirectParameters); /* 例外がスローされます */
         }

         // A redirect with neither error nor code can't be exchanged for a token.
         if (!redirectParameters.TryGetValue("code", out var code))
         {
            throw new OAuth2Exception("unknown", "Missing authorization code.");
         }

         if (Setting.UseState)
         {
            // A missing state counts as a mismatch, so a redirect whose state differs from the
            // value sent is rejected before any token request is made.
            if (!redirectParameters.TryGetValue("state", out var test) || test != state)
            {
               throw new OAuth2Exception("unknown", "The \"state\" parameter does not match, authorization is not allowed to mitigate CSRF-style attacks.");
            }
         }

         // Token request
         var tokenRequestParameters = GetTokenRequestParameters(code, redirectUrl, verifier);
         // The redirect parameters are passed so an override can choose the token endpoint from
         // them; the default ignores both dictionaries.
         var tokenRequestUrl = GetTokenRequestUrl(tokenRequestParameters, redirectParameters);

         try
         {
            using var response = await HttpClientPool.Default.PostAsync(tokenRequestUrl, tokenRequestParameters.ToFormUrlEncodedContent(), cancellationToken).ConfigureAwait(false);

            if (response.StatusCode != HttpStatusCode.OK)
            {
               // Only 400 and 401 responses are searched for a JSON error body; other statuses go
               // straight to the generic handling below.
               if (response.StatusCode is HttpStatusCode.BadRequest
                                       or HttpStatusCode.Unauthorized)
               {
                  // 400(Bad Request), 401(Unauthorized) の場合はメッセージを取得して最後に OAuth2Exception を送出します
                  if (string.Equals(response.Content?.Headers?.ContentType?.MediaType, "application/json", StringComparison.OrdinalIgnoreCase))
                  {
                     // A JSON body with at least one of error or error_description becomes an
                     // OAuth2Exception carrying the server's code. Otherwise the code falls
                     // through to the status check below.
                     var @object = await response.Content.ReadFromJsonAsync<OAuth2ErrorResponse>(JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false);
                     if (@object.Error is not null || @object.Description is not null)
                     {
                        throw new OAuth2Exception(@object);
                     }
                  }
               }

               // Throws HttpRequestException for any non-2xx status. A 2xx status other than 200,
               // such as 204, passes this call and reaches the exception on the next line.
               response.EnsureSuccessStatusCode();
               throw new OAuth2Exception("unknown", $"Invalid status code. ({(int)response.StatusCode})");
            }

            // A 200 response without a body can't be parsed into a token.
            if (response.Content is null)
            {
               throw new OAuth2Exception("unknown", "Missing response content.");
            }

            using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
            {
               // When the response has a Date header, that time is handed to the parser along with
               // the stream; without one, the overload that takes no time is used.
               if (response.Headers.Date is { } time)
               {
                  return await OAuth2Token.FromStreamAsync(stream, time, cancellationToken).ConfigureAwait(false);
               }

               return await OAuth2Token.FromStreamAsync(stream, cancellationToken).ConfigureAwait(false);
            }
         }
         catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
         {
            // Reached when the request was cancelled but the caller's token was not, which is how
            // HttpClient reports its own timeout. Cancellation the caller requested is not caught
            // and propagates unchanged.
            throw new TimeoutException(Resources.HttpRequestTimeout, ex);
         }
      }
   }

   /// <summary>
   /// 認証情報を更新します。
   /// </summary>
   /// <param name="token">認証情報。</param>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns>リフレッシュ トークンを使用して、新しいアクセス トークンを取得します。</returns>
   /// <exception cref="ArgumentNullException"><paramref name="token" /> が<see langword="null" />です。</exception>
   /// <exception cref="ArgumentException">リフレッシュ トークンがありません。</exception>
   /// <exception cref="OAuth2Exception">OAuth 2.0 認証中に例外が発生しました。</exception>
   public async Task<OAuth2Token> RefreshAsync(OAuth2Token token, CancellationToken cancellationToken)
   {
      if (token is null)
      {
         throw new ArgumentNullException(nameof(token));
      }

      // A token without a refresh token can't be refreshed, so it is rejected before any request
      // is made.
      if (!token.HasRefreshToken)
      {
         throw new ArgumentException(null, nameof(token));
      }

      // Delegates to the string overload, which performs the request and the parsing.
      return await RefreshAsync(token.RefreshToken, cancellationToken).ConfigureAwait(false);
   }

   /// <summary>
   /// リフレッシュ トークンを使用して、新しいアクセス トークンを取得します。
   /// </summary>
   /// <param name="refreshToken">再発行トークン。</param>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns>リフレッシュ トークンを使用して、新しいアクセス トークンを取得します。</returns>
   /// <exception cref="ArgumentNullException"><paramref name="refreshToken" /> が<see langword="null" />です。</exception>
   /// <exception cref="OAuth2Exception">OAuth 2.0 認証中に例外が発生しました。</exception>
   public async Task<OAuth2Token> RefreshAsync(string refreshToken, CancellationToken cancellationToken)
   {
      if (refreshToken is null)
      {
         throw new ArgumentNullException(nameof(refreshToken));
      }

      var refreshTokenParameters = GetTokenRefreshParameters(refreshToken);
      // The URL builder gets a read-only wrapper over the same dictionary. An override can read
      // the parameters but can't change what is posted next.
      var refreshTokenUrl = GetTokenRefreshUrl(new ReadOnlyDictionary<string, string>(refreshTokenParameters));

      // HTTP client
      using (var response = await HttpClientPool.Default.PostAsync(refreshTokenUrl, refreshTokenParameters.ToFormUrlEncodedContent(), cancellationToken).ConfigureAwait(false))
      {
         if (response.StatusCode != HttpStatusCode.OK)
         {
            // For 400 and 401, a JSON body is kept for the error parse further down; any other
            // content type makes EnsureSuccessStatusCode throw HttpRequestException.
            if (response.StatusCode is HttpStatusCode.BadRequest
                                    or HttpStatusCode.Unauthorized)
            {
               // 400(Bad Request), 401(Unauthorized) の場合は内容を確認するため後で OAuth2Exception を送出します
               if (!string.Equals(response?.Content?.Headers?.ContentType?.MediaType, "application/json", StringComparison.OrdinalIgnoreCase))
               {
                  response.EnsureSuccessStatusCode();
               }
            }
            else
            {
               // Covers every other non-200 status. Non-2xx statuses throw HttpRequestException
               // here, and a 2xx other than 200 reaches the OAuth2Exception on the next line.
               response.EnsureSuccessStatusCode();
               throw new OAuth2Exception("unknown", $"Invalid status code. ({(int)response.StatusCode})");
            }
         }

         if (response.Content is null)
         {
            throw new OAuth2Exception("unknown", "Missing response content.");
         }

         using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
         {
            // Only a 400 or 401 with a JSON body is still non-200 at this point; its body is read
            // as an error response and thrown as an OAuth2Exception.
            if (response.StatusCode != HttpStatusCode.OK)
            {
               throw new OAuth2Exception(await JsonSerializer.DeserializeAsync<OAuth2ErrorResponse>(stream, JsonSerializerGlobal.DefaultOptions, cancellationToken).ConfigureAwait(false));
            }

            if (response.Headers.Date is { } time)
            {
               return await OAuth2Token.FromStreamAsync(stream, time, cancellationToken).ConfigureAwait(false);
            }

            return await OAuth2Token.FromStreamAsync(stream, cancellationToken).ConfigureAwait(false);
         }
      }
   }

   /// <summary>
   /// 認可リクエストのリクエスト パラメーターを取得します。
   /// </summary>
   /// <param name="redirectUrl">リダイレクト URI。</param>
   /// <param name="state">状態。</param>
   /// <param name="codeVerifier">認可コードの検証。</param>
   /// <returns>認可リクエストのリクエスト パラメーター。</returns>
   protected virtual Dictionary<string, string> GetAuthorizeParameters(Uri redirectUrl, string? state, string? codeVerifier)
   {
      // These are the base fields of an authorization-code request. The optional fields below are
      // added only when the matching setting is on.
      var parameters = new Dictionary<string, string>
      {
         ["response_type"] = "code", // Authorization response
         ["client_id"] = Setting.ClientID,
         ["redirect_uri"] = redirectUrl.ToString(),
      };

      if (Setting.UseState)
      {
         // state is non-null whenever UseState is true, because AuthorizeAsync creates it under
         // the same setting.
         parameters["state"] = state!;
      }

      if (Setting.UsePKCE)
      {
         // The challenge is the SHA-256 hash of the verifier's UTF-8 bytes. S256 tells the server
         // which transform to apply to the verifier it receives later.
         parameters["code_challenge"] = HttpUtility.GetSha256HashString(Encoding.UTF8.GetBytes(codeVerifier!));
         parameters["code_challenge_method"] = "S256";
      }

      if (Setting.Scopes is not null)
      {
         // Scopes are sent space-separated, so ["read", "write"] becomes "read write". A null
         // collection leaves the field out entirely.
         parameters["scope"] = String.Join(" ", Setting.Scopes);
      }

      return parameters;
   }

   /// <summary>
   /// 認可リクエストのエンドポイント URL を取得します。
   /// </summary>
   /// <param name="parameters">リクエスト パラメーター。</param>
   /// <returns>認可リクエストのエンドポイント URL。</returns>
   protected virtual Uri GetAuthorizeUrl(IDictionary<string, string> parameters)
   {
      // The endpoint's string form is followed directly by whatever ToQueryString returns, so that
      // method's output decides the separator between them.
      return new Uri(Setting.AuthorizationEndpointUrl?.ToString() + parameters.ToQueryString());
   }

   /// <summary>
   /// トークン リクエストのリクエスト パラメーターを取得します。
   /// </summary>
   /// <param name="code">認可コード。</param>
   /// <param name="redirectUrl">リダイレクト URI。</param>
   /// <param name="codeVerifier">認可コードの検証。</param>
   /// <returns> トークン リクエストのリクエスト パラメーター。</returns>
   protected virtual IDictionary<string, string> GetTokenRequestParameters(string code, Uri redirectUrl, string? codeVerifier)
   {
      // redirect_uri must match the value sent in the authorization request, which is why
      // AuthorizeAsync passes the same URL to both builders.
      var parameters = new Dictionary<string, string>
      {
         ["grant_type"] = "authorization_code", // Access token request
         ["client_id"] = Setting.ClientID,
         ["redirect_uri"] = redirectUrl.ToString(),
         ["code"] = code,
      };

      if (Setting.ClientSecret is not null)
      {
         // client_secret is added only when the setting has one, so clients configured without a
         // secret send none.
         parameters.Add("client_secret", Setting.ClientSecret);
      }

      if (Setting.UsePKCE)
      {
         // The raw verifier is sent here, unlike the hash sent earlier, so the server can hash it
         // and compare the result with the stored challenge.
         parameters.Add("code_verifier", codeVerifier!);
      }

      return parameters;
   }

   /// <summary>
   /// トークン リクエストのエンドポイント URL を取得します。
   /// </summary>
   /// <param name="parameters">トークン リクエストのリクエスト パラメーター。</param>
   /// <param name="redirectParameters">認可リクエストのレスポンス パラメーター。</param>
   /// <returns>トークン リクエストのエンドポイント URL。</returns>
   protected virtual Uri GetTokenRequestUrl(IDictionary<string, string> parameters, IDictionary<string, string> redirectParameters)
   {
      // オーバーライドしてユーザー毎にエンドポイント URL を作り出すなど柔軟に行えます
      return Setting.TokenEndpointUrl!;
   }

   /// <summary>
   /// トークン リフレッシュ リクエストのパラメーターを取得します。
   /// </summary>
   /// <param name="refreshToken">再発行トークン。</param>
   /// <returns>トークン リフレッシュ リクエストのリクエスト パラメーター。</returns>
   protected virtual IDictionary<string, string> GetTokenRefreshParameters(string refreshToken)
   {
      // A refresh_token grant; client_secret and scope follow the same null rules as the
      // authorization builders.
      var parameters = new Dictionary<string, string>
      {
         ["grant_type"] = "refresh_token", // Refreshing an access token
         ["client_id"] = Setting.ClientID,
         ["refresh_token"] = refreshToken, // Refreshing an access token
      };

      if (Setting.ClientSecret is not null)
      {
         parameters.Add("client_secret", Setting.ClientSecret);
      }

      if (Setting.Scopes is not null)
      {
         parameters["scope"] = String.Join(" ", Setting.Scopes);
      }

      return parameters;
   }

   /// <summary>
   /// トークン リフレッシュ リクエストのエンドポイント URL を取得します。
   /// </summary>
   /// <param name="parameters">トークン リフレッシュ リクエストのリクエスト パラメーター。</param>
   /// <returns>トークン リフレッシュ リクエストのエンドポイント URL。。</returns>
   protected virtual Uri GetTokenRefreshUrl(IDictionary<string, string> parameters)
   {
      // オーバーライドしてユーザー毎にエンドポイント URL を作り出すなど柔軟に行えます
      return Setting.TokenEndpointUrl!;
   }

   /// <summary>
   /// OAuth 2.0 認証中に発生した例外メッセージを送出します。
   /// </summary>
   /// <param name="parameters">リダイレクト パラメーター。</param>
   [MethodImpl(MethodImplOptions.AggressiveInlining)]
   private void ThrowOAuth2Exception(IDictionary<string, string> parameters)
   {
      // Missing keys leave these values null. OAuth2Exception maps a null error to
      // OAuth2Error.Unknown and substitutes a default message for a null description.
      parameters.TryGetValue("error", out var error);
      parameters.TryGetValue("error_description", out var errorDescription);
      parameters.TryGetValue("error_uri", out var errorUri);

      // others stays null when the redirect holds only error fields, so the exception's
      // ExtensionData is then null.
      Dictionary<string, object?>? others = null;

      foreach (var item in parameters)
      {
         // Every other redirect parameter is kept; for example, error=access_denied&state=abc
         // gives others = { state: abc }.
         if (item.Key is not ("error" or "error_description" or "error_uri"))
         {
            others ??= new Dictionary<string, object?>();
            others.Add(item.Key, item.Value);
         }
      }

      throw new OAuth2Exception(error, errorDescription, errorUri, others);
   }
}
