using System;
using System.Collections.Generic;

namespace ValleLia.Web.OAuth
{
    /// <summary>
    /// What one service's OAuth 2.0 sign-in needs: the application's identity at the service, the
    /// two endpoints, and how the browser's redirect is received and checked.
    /// </summary>
    public class OAuth2Setting
    {
        public string ClientID { get; set; }

        /// <summary>
        /// Null for a public client, which then relies on PKCE.
        /// </summary>
        public string ClientSecret { get; set; }

        public Uri AuthorizationEndpointUrl { get; set; }

        public Uri TokenEndpointUrl { get; set; }

        /// <summary>
        /// Scopes asked for; null sends no scope parameter.
        /// </summary>
        public IEnumerable<string> Scopes { get; set; }

        public bool UseState { get; set; }

        public bool UsePKCE { get; set; }

        public OAuth2RedirectPortType RedirectPortType { get; set; }
    }
}
