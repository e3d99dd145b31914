/*
 * Adjusts the generic OAuth2 flow for Dropbox and holds the sharing flags that entries use for
 * access checks.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using System.Text.Json.Serialization;


using ValleLia.Web.OAuth;
using ValleLia.Web.CloudStorage;
using System.Security.AccessControl;
using System.Security.Authentication;

namespace ValleLia.Web.Dropbox
{
    // https://www.dropbox.com/lp/developers/reference/oauth-guide

    public class DropboxOAuth2 : OAuth2
    {
        public DropboxOAuth2(OAuth2Setting setting) : base(setting)
        {
        }


        protected override Dictionary<string, string> GetAuthorizeParameters(Uri redirectUrl, string state, string codeVerifier)
        {
            var baseParam = base.GetAuthorizeParameters(redirectUrl, state, codeVerifier);
            // Dropbox issues a refresh token only when token_access_type is "offline", so access
            // can continue after the short-lived access token expires.
            baseParam["token_access_type"] = "offline";
            return baseParam;
        }
    }


    /// <summary>
    /// Read by the entry and file CanRead and CanWrite checks; NoAccess denies both, ReadOnly
    /// denies writing.
    /// </summary>
    public class DropboxSharingInfo
    {
        [JsonInclude]
        [JsonPropertyName("read_only")]
        public bool ReadOnly { get; set; }
        [JsonInclude]
        [JsonPropertyName("no_access")]
        public bool NoAccess { get; set; }
    }
}
