/*
 * OAuth2 client whose token is fetched, refreshed, revoked and checked over the network, and
 * persisted through a SettingsProvider.
 */
using ValleLia.Tools;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.OAuth
{
    public interface IOAuth2Client : IService
    {
        OAuth2 OAuth2 { get; }
        OAuth2Token Token { get; }

        Task AuthorizeAsync(CancellationToken cancellationToken);
        Task RefreshTokenAsync(CancellationToken cancellationToken);
        Task RevokeTokenAsync(CancellationToken cancellationToken);
        Task<bool> ValidateTokenAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Synchronous check, separate from the awaited ValidateTokenAsync.
        /// </summary>
        bool ValidateTokenFast();
        /// <summary>
        /// Load, save and clear all act on the SettingsProvider passed in, not on stored state.
        /// </summary>
        void LoadToken(SettingsProvider settingsProvider);
        void SaveToken(SettingsProvider settingsProvider);
        void ClearToken(SettingsProvider settingsProvider);
    }
}
