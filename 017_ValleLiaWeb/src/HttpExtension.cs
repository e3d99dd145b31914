/*
 * Extension methods the web clients use to build request bodies and query strings and to send HTTP
 * requests carrying an OAuth 2.0 token. Every send goes through SendAsync, which sets the
 * Authorization header and then calls HttpClient. GET and DELETE create and dispose their own
 * request. The body-carrying verbs detach the caller's content before disposing their request, so
 * the content outlives the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.Json;
using ValleLia.Web.OAuth;

namespace ValleLia.Web
{
    /// <summary>
    /// Request helpers of the web clients: bodies, query strings and OAuth 2.0 authorised calls.
    /// </summary>
    public static class HttpExtension
    {
        /// <summary>
        /// The value as a JSON body, written with the given options or
        /// <see cref="JsonSerializerGlobal.DefaultOptions"/>.
        /// </summary>
        public static JsonContent ToJsonContent<T>(this T value, JsonSerializerOptions options = null)
            => JsonContent.Create(value, options: options ?? JsonSerializerGlobal.DefaultOptions);

        /// <summary>
        /// Both overloads hand the pairs unchanged to FormUrlEncodedContent, which form-encodes
        /// them into the body.
        /// </summary>
        public static FormUrlEncodedContent ToFormUrlEncodedContent(this IDictionary<string, string> parameters)
            => new FormUrlEncodedContent(parameters);

        public static FormUrlEncodedContent ToFormUrlEncodedContent(this Dictionary<string, string> parameters)
            => new FormUrlEncodedContent(parameters);

        /// <summary>
        /// "?a=1&amp;b=x%20y" with keys and values escaped, or "" when there is no parameter.
        /// </summary>
        public static string ToQueryString(this IDictionary<string, string> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return "";
            }
            // A null value becomes an empty one, so {"q": null} gives "?q="; pairs appear in the
            // dictionary's enumeration order.
            return "?" + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }

        /// <summary>
        /// The cast picks the IDictionary overload; calling ToQueryString on the Dictionary itself
        /// would bind to this method again and recurse.
        /// </summary>
        public static string ToQueryString(this Dictionary<string, string> parameters)
            => ((IDictionary<string, string>)parameters).ToQueryString();

        /// <summary>
        /// Sets the Authorization header from the token ("Bearer access-token"). A null token adds
        /// nothing.
        /// </summary>
        public static void AddOAuth2AuthorizationHeader(this HttpRequestMessage request, OAuth2Token token)
        {
            // With no token or no access token the request is left untouched, so an Authorization
            // header already on it stays and no new one is added.
            if (token?.AccessToken == null)
            {
                return;
            }
            // Only a token typed MAC uses the "MAC" scheme; every other token type is sent as
            // "Bearer".
            var scheme = token.TokenType == OAuth2TokenType.MAC ? "MAC" : "Bearer";
            request.Headers.Authorization = new AuthenticationHeaderValue(scheme, token.AccessToken);
        }

        /// <summary>
        /// ResponseContentRead makes the task complete only after the whole response body is
        /// buffered.
        /// </summary>
        public static Task<HttpResponseMessage> SendAsync(this HttpClient client, HttpRequestMessage request, OAuth2Token token, CancellationToken cancellationToken)
            => client.SendAsync(request, token, HttpCompletionOption.ResponseContentRead, cancellationToken);

        public static Task<HttpResponseMessage> SendAsync(this HttpClient client, HttpRequestMessage request, OAuth2Token token, HttpCompletionOption completionOption, CancellationToken cancellationToken)
        {
            // Setting Headers.Authorization replaces any header set before, so the token given
            // here wins.
            request.AddOAuth2AuthorizationHeader(token);
            return client.SendAsync(request, completionOption, cancellationToken);
        }

        public static Task<HttpResponseMessage> GetAsync(this HttpClient client, string url, OAuth2Token token, CancellationToken cancellationToken)
            => client.GetAsync(url, token, HttpCompletionOption.ResponseContentRead, cancellationToken);

        public static async Task<HttpResponseMessage> GetAsync(this HttpClient client, string url, OAuth2Token token, HttpCompletionOption completionOption, CancellationToken cancellationToken)
        {
            // The send is awaited inside the using so the request is disposed only after the
            // response has arrived.
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                return await client.SendAsync(request, token, completionOption, cancellationToken).ConfigureAwait(false);
            }
        }

        public static Task<HttpResponseMessage> PostAsync(this HttpClient client, string url, HttpContent content, OAuth2Token token, CancellationToken cancellationToken)
            => client.SendWithContentAsync(HttpMethod.Post, url, content, token, cancellationToken);

        public static Task<HttpResponseMessage> PutAsync(this HttpClient client, string url, HttpContent content, OAuth2Token token, CancellationToken cancellationToken)
            => client.SendWithContentAsync(HttpMethod.Put, url, content, token, cancellationToken);

        public static Task<HttpResponseMessage> PatchAsync(this HttpClient client, string url, HttpContent content, OAuth2Token token, CancellationToken cancellationToken)
            => client.SendWithContentAsync(new HttpMethod("PATCH"), url, content, token, cancellationToken);

        public static async Task<HttpResponseMessage> DeleteAsync(this HttpClient client, string url, OAuth2Token token, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Delete, url))
            {
                // Without a completion option this goes through the overload above, so the body is
                // fully buffered before returning.
                return await client.SendAsync(request, token, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The content is sent but not disposed; it stays the caller's.
        /// </summary>
        private static async Task<HttpResponseMessage> SendWithContentAsync(this HttpClient client, HttpMethod method, string url, HttpContent content, OAuth2Token token, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(method, url) { Content = content };
            var response = await client.SendAsync(request, token, cancellationToken).ConfigureAwait(false);
            // Disposing a request also disposes its Content, so the content is detached first and
            // the caller can still reuse or dispose it.
            request.Content = null;
            request.Dispose();
            return response;
        }
    }
}
