/*
 * OAuth 2.0 variant whose token request can go to a different host than the configured token
 * endpoint. If the redirect carried a "host" parameter inside the endpoint's domain, the endpoint
 * URL is rewritten to that host. Otherwise the configured URL is used unchanged.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Web.OAuth {
	/// <summary>
	/// Implements OAuth 2.0 for BimXd.
	/// </summary>
	public class BimXdOAuth2 : OAuth2 {

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BimXdOAuth2"/> class.
		/// </summary>
		/// <param name="setting"></param>
		public BimXdOAuth2(OAuth2Setting setting) : base(setting) {
		}
		#endregion

		#region Method implementations of OAuth2

		/// <summary>
		/// Gets the URL of the request to get a token.
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="redirectParameters"></param>
		/// <returns></returns>
		protected override Uri GetTokenRequestUrl(IDictionary<string, string> parameters, IDictionary<string, string> redirectParameters) {
			// Only the host is swapped; the scheme, port and path of the configured endpoint are
			// kept.
			if (redirectParameters.ContainsKey("host") && IsTrustedHost(redirectParameters["host"])) {
				var builder = new UriBuilder(Setting.TokenEndpointUrl);
				builder.Host = redirectParameters["host"];
				return builder.Uri;
			}
			return Setting.TokenEndpointUrl;

		}

		private bool IsTrustedHost(string host) {
			if (Uri.CheckHostName(host) != UriHostNameType.Dns) {
				return false;
			}
			var baseHost = Setting.TokenEndpointUrl.Host;
			var labels = baseHost.Split('.');
			// The last two labels of the endpoint host form the domain, so "auth.example.com"
			// gives "example.com". Then "eu.example.com" and "example.com" pass, but
			// "myexample.com" fails because a dot must come before the domain. A name that is not
			// a DNS name, such as an IP address, has already failed at the check above.
			var domain = labels.Length >= 2 ? labels[labels.Length - 2] + "." + labels[labels.Length - 1] : baseHost;
			return string.Equals(host, domain, StringComparison.OrdinalIgnoreCase)
				|| host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase);
		}
		#endregion
	}
}
