/*
 * Base for Web API clients that hold one OAuth2Token and keep it usable through the OAuth2 class.
 * A derived class calls InitializeOAuth2 once, supplies the service keys, and implements token
 * validation and revocation. Authorize, refresh, validate and revoke run under one async lock and
 * update Token together with TokenEnabled, a tri-state flag where null means validity has not been
 * checked yet. The token can be stored in and read back from a SettingsProvider as protected JSON
 * under TokenKey, and ValidateTokenFast gives a lock-free estimate from the current state.
 */
#nullable enable

using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Web.Synchronization;

namespace ValleLia.Web.OAuth;

/// <summary>
/// OAuth 2.0 の認証・認可を使う Web API クライアントのテンプレートを表します。
/// </summary>
public abstract class OAuth2Client : IOAuth2Client, IService, IDisposable
{
   /// <summary>
   /// Web API サービスを識別するキーを取得します。
   /// </summary>
   public abstract string ServiceKey { get; }

   /// <summary>
   /// Web API サービスの名称を取得します。
   /// </summary>
   public abstract string ServiceName { get; }

   /// <summary>
   /// アプリケーション設定ファイルに認証情報を保存するキーを取得します。
   /// </summary>
   protected abstract string TokenKey { get; }

   /// <summary>
   /// OAuth 2.0 認証、認可の操作を取得します。
   /// </summary>
   public OAuth2 OAuth2 { get; private set; } = null!;

   /// <summary>
   /// OAuth2 のスレッド排他のロックを取得します。
   /// </summary>
   protected IAsyncLockContext OAuth2LockContext { get; private set; } = null!;

   /// <summary>
   /// OAuth 2.0 トークン データを取得します。
   /// </summary>
   public OAuth2Token? Token { get; private set; }

   /// <summary>
   /// トークンの有効状態を取得します。
   /// </summary>
   protected bool? TokenEnabled { get; private set; } = null;

   /// <summary>
   /// OAuth2 クラスを初期化します。
   /// </summary>
   /// <param name="setting">認証設定。</param>
   /// <param name="token">認証情報。</param>
   /// <exception cref="ArgumentNullException"><paramref name="setting"/> が <see langword="null"/> です。</exception>
   protected void InitializeOAuth2(OAuth2Setting setting, OAuth2Token? token)
   {
      // Initialization is allowed only once; the same check is repeated in the overload called
      // below.
      if (OAuth2 is not null)
      {
         throw new InvalidOperationException();
      }

      if (setting is null)
      {
         throw new ArgumentNullException(nameof(setting));
      }

      InitializeOAuth2(new OAuth2(setting), token);
   }

   /// <summary>
   /// OAuth2 クラスを初期化します。
   /// </summary>
   /// <param name="oauth2">OAuth2 クラスのインスタンス。</param>
   /// <param name="token">認証情報。</param>
   /// <exception cref="ArgumentNullException"><paramref name="oauth2"/> が <see langword="null"/> です。</exception>
   protected void InitializeOAuth2(OAuth2 oauth2, OAuth2Token? token = null)
   {
      if (OAuth2 is not null)
      {
         throw new InvalidOperationException();
      }

      OAuth2 = oauth2 ?? throw new ArgumentNullException(nameof(oauth2));
      // The lock is created here, so every locking method in this class requires InitializeOAuth2
      // to have run first.
      OAuth2LockContext = new AsyncLockContextSlim();
      Token = token;
      // A token passed in has not been checked yet, so its validity starts as unknown.
      TokenEnabled = null;
   }

   /// <summary>
   /// OAuth 2.0 認可に基づいてユーザーの認証を行います。
   /// </summary>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns><see cref="OAuth2"/> を表す非同期操作。</returns>
   /// <exception cref="OAuth2Exception">OAuth 2.0 認証中に例外が発生しました。</exception>
   public async Task AuthorizeAsync(CancellationToken cancellationToken)
   {
      using (await OAuth2LockContext.LockAsync(cancellationToken).ConfigureAwait(false))
      {
         Token = await OAuth2.AuthorizeAsync(cancellationToken).ConfigureAwait(false);
         // A token just issued by the server is taken as valid without calling
         // ValidateTokenCoreAsync.
         TokenEnabled = true;
      }
   }

   /// <summary>
   /// 認証情報を更新します。
   /// </summary>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns><see cref="OAuth2"/> を表す非同期操作。</returns>
   public async Task RefreshTokenAsync(CancellationToken cancellationToken)
   {
      using (await OAuth2LockContext.LockAsync(cancellationToken).ConfigureAwait(false))
      {
         // Unlike RefreshTokenIfNeededAsync, an explicit refresh with no refresh token to use is
         // an error rather than a no-op.
         if (Token is null || !Token.HasRefreshToken)
         {
            throw new InvalidOperationException();
         }

         await RefreshTokenCoreAsync(cancellationToken);
      }
   }

   /// <summary>
   /// 認証情報を更新します。
   /// </summary>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns><see cref="OAuth2"/> を表す非同期操作。</returns>
   protected async Task RefreshTokenIfNeededAsync(CancellationToken cancellationToken)
   {
      using (await OAuth2LockContext.LockAsync(cancellationToken).ConfigureAwait(false))
      {
         // Returns without making a request when there is no token or the token doesn't report
         // that it should be refreshed.
         if (Token is null || !Token.ShouldRefresh)
         {
            return;
         }

         await RefreshTokenCoreAsync(cancellationToken).ConfigureAwait(false);
      }
   }

   /// <summary>
   /// 認証情報を更新します。
   /// </summary>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns><see cref="OAuth2"/> を表す非同期操作。</returns>
   private async Task RefreshTokenCoreAsync(CancellationToken cancellationToken)
   {
      try
      {
         // Every caller holds the lock and has already checked that Token is not null.
         Token = await OAuth2.RefreshAsync(Token!, cancellationToken).ConfigureAwait(false);
         TokenEnabled = true;
      }
      catch (OAuth2Exception ex) when (ex.Error == OAuth2Error.InvalidGrant) // Refresh token invalid
      {
         // invalid_grant means the refresh token itself is no longer accepted. The token is
         // dropped and marked invalid before the exception propagates, while other
         // OAuth2Exceptions leave Token unchanged.
         Token = null;
         TokenEnabled = false;
         throw;
      }
      catch (OperationCanceledException ex) when (!cancellationToken.IsCancellationRequested)
      {
         // A cancellation the caller did not request is reported as an HTTP timeout.
         throw new TimeoutException(Properties.Resources.HttpRequestTimeout, ex);
      }
   }

   /// <summary>
   /// 認可を取り消します。
   /// </summary>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns><see cref="OAuth2"/> を表す非同期操作。</returns>
   public async Task RevokeTokenAsync(CancellationToken cancellationToken)
   {
      using (await OAuth2LockContext.LockAsync(cancellationToken).ConfigureAwait(false))
      {
         if (Token is null)
         {
            return;
         }

         // An expired token is refreshed first so the revocation call has a live token. A failed
         // refresh, or the lack of a refresh token, clears the token and returns.
         if (Token.IsExpired)
         {
            if (Token.HasRefreshToken)
            {
               try
               {
                  await RefreshTokenCoreAsync(cancellationToken).ConfigureAwait(false);
               }
               catch (Exception)
               {
                  Token = null;
                  TokenEnabled = false;
               }
            }
            else
            {
               Token = null;
               TokenEnabled = false;
            }

            if (Token is null)
            {
               return;
            }
         }

         // Unknown validity is resolved before revoking. A failed check counts as invalid, so no
         // revoke call is made in that case.
         if (!TokenEnabled.HasValue)
         {
            try
            {
               TokenEnabled = await ValidateTokenCoreAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
               TokenEnabled = false;
            }
         }

         // Revocation is best effort: service errors are swallowed, and the local token is cleared
         // below on every path that reaches here.
         try
         {
            if (TokenEnabled.Value)
            {
               await RevokeTokenCoreAsync(cancellationToken).ConfigureAwait(false);
            }
         }
         catch (Exception)
         {
         }

         Token = null;
         TokenEnabled = false;
      }
   }

   /// <summary>
   /// 認可を取り消します。
   /// </summary>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns><see cref="OAuth2"/> を表す非同期操作。</returns>
   protected abstract Task RevokeTokenCoreAsync(CancellationToken cancellationToken);

   /// <summary>
   /// トークンの有効状態を確認します。
   /// </summary>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns><see cref="OAuth2"/> を表す非同期操作。</returns>
   public async Task<bool> ValidateTokenAsync(CancellationToken cancellationToken)
   {
      using (await OAuth2LockContext.LockAsync(cancellationToken).ConfigureAwait(false))
      {
         if (Token is null)
         {
            TokenEnabled = false;
            return false;
         }

         // For an expired token with a refresh token, a successful refresh makes it valid again.
         // On invalid_grant, RefreshTokenCoreAsync leaves Token null and TokenEnabled false; other
         // failures propagate.
         if (Token.IsExpired)
         {
            if (Token.HasRefreshToken)
            {
               try
               {
                  await RefreshTokenCoreAsync(cancellationToken).ConfigureAwait(false);
                  return true;
               }
               catch (OAuth2Exception ex) when (ex.Error == OAuth2Error.InvalidGrant) // Refresh token invalid
               {
                  return false;
               }
            }

            TokenEnabled = false;
            return false;
         }

         // A known result is reused, so the service is asked only once until LoadToken or
         // InitializeOAuth2 resets TokenEnabled to null.
         if (TokenEnabled.HasValue)
         {
            return TokenEnabled.Value;
         }

         TokenEnabled = await ValidateTokenCoreAsync(cancellationToken).ConfigureAwait(false);
         return TokenEnabled.Value;
      }
   }

   /// <summary>
   /// トークンの有効状態を確認します。
   /// </summary>
   /// <returns>トークンの有効状態。</returns>
   public bool ValidateTokenFast()
   {
      // Reads without taking the lock, copying each property once so the checks below see a single
      // value of each.
      var token = Token;
      var tokenEnabled = TokenEnabled;

      if (token is null)
      {
         return false;
      }

      if (token.IsExpired)
      {
         // An expired token counts as usable if it can be refreshed, without actually attempting
         // the refresh.
         return token.HasRefreshToken;
      }

      // Unknown validity counts as valid. For example, a freshly loaded, unexpired token gives
      // true, and false comes only after a check or refresh has marked it invalid.
      return !tokenEnabled.HasValue || tokenEnabled.Value;
   }

   /// <summary>
   /// トークンの有効状態を確認します。
   /// </summary>
   /// <param name="cancellationToken">コマンドがキャンセルされるまでの時間を制御するトークン。 </param>
   /// <returns><see cref="OAuth2"/> を表す非同期操作。</returns>
   protected abstract Task<bool> ValidateTokenCoreAsync(CancellationToken cancellationToken);

   /// <summary>
   /// アプリケーション データの保護に使うバイト配列を作成します。
   /// </summary>
   /// <returns>データ保護に使うバイト配列。</returns>
   private byte[] GetProtectOptionalEntropy()
   {
      // The entropy is derived from fixed inputs, and SHA-256 yields 32 bytes. LoadToken and
      // SaveToken both call this method, so saving and loading use the same value.
      var optional = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, };
      var reverse = Encoding.UTF8.GetBytes(new string("TokenProtectEntropy".Reverse().ToArray()));

      using (var sha = SHA256.Create())
      {
         return sha.ComputeHash((optional.Concat(reverse)).ToArray());
      }
   }

   /// <summary>
   /// 認証情報をアプリケーション設定ファイルから読み込みます。
   /// </summary>
   /// <param name="settingsProvider">アプリケーションの設定を保管するオブジェクト。</param>
   /// <returns>認証情報。</returns>
   public void LoadToken(SettingsProvider? settingsProvider)
   {
      // A null provider or a missing key gives an empty value, which ends with Token set to null.
      var value = settingsProvider?.GetString(TokenKey, "");

      if (!string.IsNullOrEmpty(value))
      {
         // The stored text is unprotected with the current-user scope and the same entropy that
         // SaveToken uses.
         var json = StringConvert.Unprotect(value, GetProtectOptionalEntropy(), DataProtectionScope.CurrentUser);

         if (!string.IsNullOrEmpty(json))
         {
            Token = OAuth2Token.FromJson(json);
            // A loaded token's validity stays unknown until ValidateTokenAsync checks it.
            TokenEnabled = null;
            return;
         }
      }

      Token = null;
      TokenEnabled = null;
   }

   /// <summary>
   /// 認証情報をアプリケーション設定ファイルに書き込みます。
   /// </summary>
   /// <param name="settingsProvider">アプリケーションの設定を保管するオブジェクト。</param>
   /// <returns>認証情報。</returns>
   public void SaveToken(SettingsProvider? settingsProvider)
   {
      if (Token is not null)
      {
         var protect = StringConvert.Protect(Token.ToJson(), GetProtectOptionalEntropy(), DataProtectionScope.CurrentUser);
         settingsProvider?.SetString(TokenKey, protect);
      }
      else
      {
         // With no token, an empty string is stored, which LoadToken reads back as no token.
         settingsProvider?.SetString(TokenKey, "");
      }
   }

   /// <summary>
   /// 認証情報をアプリケーション設定ファイルから削除します。
   /// </summary>
   /// <param name="settingsProvider">アプリケーションの設定を保管するオブジェクト。</param>
   /// <returns>認証情報。</returns>
   public void ClearToken(SettingsProvider? settingsProvider)
   {
      // Only the stored entry is removed; the in-memory Token is left as it is.
      settingsProvider?.Remove(TokenKey);
   }

   /// <summary>
   /// リソースを開放します。
   /// </summary>
   public virtual void Dispose()
   {
      OAuth2LockContext?.Dispose();
      // After disposal the lock is null, so the methods that take it can no longer be used.
      OAuth2LockContext = null!;
   }
}
