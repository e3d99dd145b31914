/*
 * Abstract store for OAuth 2.0 tokens, addressed by a key string. Derived classes supply four
 * cancellable async operations to read, save, lock and unlock a token. Every other method builds
 * on those four: each async overload without a token passes CancellationToken.None, and each
 * synchronous method blocks on that overload through WaitAndUnwrapException. The base class keeps
 * no state and does not check that LockToken and UnlockToken calls are paired. Callers wanting
 * exclusive use of a key must place their read and save between the two.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.OAuth {
	/// <summary>
	/// Holds tokens.
	/// </summary>
	public abstract class OAuth2TokenContainer {
		#region Methods

		/// <summary>
		/// Asynchronously retrieve the token.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		/// <param name="cancellationToken">A CancellationToken for cancel the asynchronous work.</param>
		/// <returns>A task.</returns>
		public abstract Task<OAuth2Token> GetTokenAsync(string key, CancellationToken cancellationToken);

		/// <summary>
		/// Asynchronously save the token.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		/// <param name="token">A <see cref="OAuth2Token"/> to save.</param>
		/// <param name="cancellationToken">A CancellationToken for cancel the asynchronous work.</param>
		/// <returns>A task.</returns>
		public abstract Task SetTokenAsync(string key, OAuth2Token token, CancellationToken cancellationToken);

		/// <summary>
		/// Asynchronously locks the token with the exclusive access right to use.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		/// <param name="cancellationToken">A CancellationToken for cancel the asynchronous work.</param>
		/// <returns>A task.</returns>
		public abstract Task LockTokenAsync(string key, CancellationToken cancellationToken);

		/// <summary>
		/// Asynchronously unlocks the token with the exclusive access right to use.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		/// <param name="cancellationToken">A CancellationToken for cancel the asynchronous work.</param>
		/// <returns>A task.</returns>
		public abstract Task UnlockTokenAsync(string key, CancellationToken cancellationToken);

		/// <summary>
		/// Retrieve the token.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		/// <returns>A <see cref="OAuth2Token"/></returns>
		public OAuth2Token GetToken(string key) {
			// Blocks the calling thread until the derived GetTokenAsync finishes, with no way to
			// cancel the wait.
			return GetTokenAsync(key).WaitAndUnwrapException();
		}

		/// <summary>
		/// Asynchronously retrieve the token.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		/// <returns>A task.</returns>
		public Task<OAuth2Token> GetTokenAsync(string key) {
			// No cancellation is ever requested along this path, so the derived operation runs
			// until it finishes or fails.
			return GetTokenAsync(key, CancellationToken.None);
		}

		/// <summary>
		/// Save the token.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		/// <param name="token">A <see cref="OAuth2Token"/> to save.</param>
		public void SetToken(string key, OAuth2Token token) {
			// Same blocking pattern as GetToken, routed through the overload below to the derived
			// SetTokenAsync.
			SetTokenAsync(key, token).WaitAndUnwrapException();
		}

		/// <summary>
		/// Asynchronously save the token.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		/// <param name="token">A <see cref="OAuth2Token"/> to save.</param>
		/// <returns>A task.</returns>
		public Task SetTokenAsync(string key, OAuth2Token token) {
			// Passes CancellationToken.None, so the save cannot be cancelled from this overload.
			return SetTokenAsync(key, token, CancellationToken.None);
		}

		/// <summary>
		/// Locks the token with the exclusive access right to use.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		public void LockToken(string key) {
			// Blocks until the derived class reports the lock taken for this key; a matching
			// UnlockToken call has to follow.
			LockTokenAsync(key).WaitAndUnwrapException();
		}

		/// <summary>
		/// Asynchronously locks the token with the exclusive access right to use.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		/// <returns>A task.</returns>
		public Task LockTokenAsync(string key) {
			// Passes CancellationToken.None, so waiting for the lock cannot be cancelled from
			// here.
			return LockTokenAsync(key, CancellationToken.None);
		}

		/// <summary>
		/// Unlocks the token with the exclusive access right to use.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		public void UnlockToken(string key) {
			// Blocks until the derived UnlockTokenAsync finishes, releasing what LockToken took
			// for the same key.
			UnlockTokenAsync(key).WaitAndUnwrapException();
		}

		/// <summary>
		/// Asynchronously unlocks the token with the exclusive access right to use.
		/// </summary>
		/// <param name="key">A key value that identifies the access token.</param>
		/// <returns>A task.</returns>
		public Task UnlockTokenAsync(string key) {
			// Passes CancellationToken.None to the derived unlock.
			return UnlockTokenAsync(key, CancellationToken.None);
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OAuth2TokenContainer"/> class.
		/// </summary>
		protected OAuth2TokenContainer() {
		}
		#endregion
	}
}
