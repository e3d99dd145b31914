/*
 * Checks the OAuth 2 helper's authorization parameters and its local redirect receiver.
 * ExposedOAuth2 subclasses OAuth2 only to reach the protected GetAuthorizeParameters. The second
 * test starts a receiver on a dynamic port, sends it HTTP requests as a browser would after
 * sign-in, and reads the parameters it captured.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.OAuth;
using Xunit;

namespace ValleLia.Web.Tests
{
    public class OAuth2Tests
    {
        private class ExposedOAuth2 : OAuth2
        {
            public ExposedOAuth2(OAuth2Setting setting) : base(setting) { }

            public Dictionary<string, string> Authorize(Uri redirect, string state, string verifier)
                => GetAuthorizeParameters(redirect, state, verifier);
        }

        [Fact]
        public void AuthorizeRequestCarriesTheS256Challenge()
        {
            var oauth = new ExposedOAuth2(new OAuth2Setting { ClientID = "c", UseState = true, UsePKCE = true, Scopes = new[] { "read", "write" } });

            // The verifier and challenge of RFC 7636, appendix B.
            var parameters = oauth.Authorize(new Uri("http://127.0.0.1:1/"), "s", "dBjftJeZ4CVP-mB92K27uhbUJU1p1r_wW1gFWFOEjXk");

            // With PKCE the challenge is the base64url SHA-256 of the verifier, and the method is
            // S256; the scopes are joined with a space.
            Assert.Equal("E9Melhoa2OwvFrEMTJguCHaoeK1t8URWbuGJSstw-cM", parameters["code_challenge"]);
            Assert.Equal("S256", parameters["code_challenge_method"]);
            Assert.Equal("s", parameters["state"]);
            Assert.Equal("read write", parameters["scope"]);
        }

        [Fact]
        public async Task RedirectParametersAreReceived()
        {
            using (var receiver = new OAuth2RedirectReceiver(OAuth2RedirectPortType.Dynamic))
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20)))
            using (var client = new HttpClient())
            {
                var url = receiver.GetUrl();
                // Receiving starts before any request is sent, so the redirect cannot arrive while
                // nothing is waiting. The 20-second token ends the wait if the redirect never
                // comes.
                var received = receiver.ReceiveAsync(timeout.Token);

                (await client.GetAsync(url + "favicon.ico", timeout.Token)).Dispose();
                (await client.GetAsync(url + "?code=q%20Az&state=338", timeout.Token)).Dispose();
                // The favicon request must not end the wait: the awaited parameters come from the
                // second request, with %20 decoded to a space.
                var parameters = await received;

                // The receiver's URL uses the loopback address.
                Assert.Equal("127.0.0.1", url.Host);
                Assert.Equal("q Az", parameters["code"]);
                Assert.Equal("338", parameters["state"]);
            }
        }
    }
}
