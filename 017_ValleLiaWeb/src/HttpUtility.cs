// LaunchBrowser is a stand-in that refuses (see its comment); the other helpers are real.
using System;
using System.Security.Cryptography;

namespace ValleLia.Web
{
    /// <summary>
    /// Helpers of the OAuth 2.0 sign-in: random state and verifier strings, the PKCE challenge, and
    /// opening the browser.
    /// </summary>
    public static class HttpUtility
    {
        /// <summary>
        /// The characters RFC 7636 allows in a code verifier.
        /// </summary>
        private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";

        public static string GetRandomString(int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            var chars = new char[length];
            for (var i = 0; i < length; i++)
            {
                chars[i] = Characters[bytes[i] % Characters.Length];
            }
            return new string(chars);
        }

        /// <summary>
        /// SHA-256 of the data in Base64url without padding, the S256 code challenge of RFC 7636.
        /// </summary>
        public static string GetSha256HashString(byte[] data)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(data)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        /// <summary>
        /// Stand-in for the user's browser: the addresses it is handed are the web services' (their
        /// sign-in pages, Catenda Hub, the BIMcloud server), which are not reached from here, so it
        /// refuses before any connection and the caller's failure path runs.
        /// </summary>
        public static void LaunchBrowser(Uri url)
        {
            throw new InvalidOperationException($"The web services are not reached from here: {url.GetLeftPart(UriPartial.Authority)} was not opened.");
        }
    }
}
