using System;
using System.Runtime.InteropServices;
using System.Web;

namespace ValleLia.Tools
{
    /// <summary>
    /// BimCloudサービスから返却されるエラーコードを表します
    /// </summary>
    public enum BimCloudPortalServerError
    {
        /// <summary>
        /// 原因不明のエラーです
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 一般的なエラーです
        /// </summary>
        GenericError,

        /// <summary>
        /// 操作を行うにあたり、認証が必要です
        /// </summary>
        AuthenticationRequiredError,

        /// <summary>
        /// アクセス権がありません
        /// </summary>
        AccessDeniedError,

        /// <summary>
        /// エンティティの循環参照が発生しました
        /// </summary>
        EntityCyclicDependencyError,

        /// <summary>
        /// エンティティ識別子、または小文字・大文字を区別して同じ名前のエンティティが存在します
        /// </summary>
        EntityExistsError,

        /// <summary>
        /// 存在しないIDを指定しました
        /// </summary>
        EntityNotFoundError,

        /// <summary>
        /// 属性値の入力が不正です
        /// </summary>
        EntityValidationError,

        /// <summary>
        /// 編集中に別のセッションから更新されました。
        /// </summary>
        OptimisticLockError,

        /// <summary>
        /// 変更すべきドキュメントの版数が古い場合に発生します。
        /// </summary>
        RevisionObsoletedError,

        /// <summary>
        /// LDAPサーバへの接続に失敗しました
        /// </summary>
        LdapConnectionError,

        /// <summary>
        /// ログインユーザが認証エラーです
        /// </summary>
        LdapInvalidCredentialsError,

        /// <summary>
        /// File連携でユーザの参照エラーです
        /// </summary>
        FileConnectionBaseDnError,

        /// <summary>
        /// ModelServer側で問題が発生しました
        /// </summary>
        ModelServerSideError,

        /// <summary>
        /// 参照がされているデータの削除を行おうとしました
        /// </summary>
        ReferenceError,

        /// <summary>
        /// 削除を禁止している属性に対して削除を行おうとしました
        /// </summary>
        ProhibitDeleteError,

        /// <summary>
        /// LicenseManagerへの接続に失敗しました
        /// </summary>
        LicenseManagerError,

        /// <summary>
        /// 抽出条件の結果件数が上限値を超えました
        /// </summary>
        ResultLimitExceededError,

        /// <summary>
        /// 操作の整合性が取れていないエラーです
        /// </summary>
        ModelServerNotCompatibleError,

        /// <summary>
        /// ディスクの空き容量が不足しています
        /// </summary>
        NotEnoughFreeSpaceError,

        /// <summary>
        /// ホストの変更に失敗しました
        /// </summary>
        ChangeHostError,

        /// <summary>
        /// GSIDへの接続に失敗しました
        /// </summary>
        GSIDConnectionError,

        /// <summary>
        /// ログインユーザが認証エラーです
        /// </summary>
        GSIDInvalidCredentialsError,

        /// <summary>
        /// タグが既に割り当てられています
        /// </summary>
        TagAlreadyAssignedError,

        /// <summary>
        /// キー重複エラー
        /// </summary>
        KeyExistsError,

        /// <summary>
        /// 不許可操作エラーです。
        /// </summary>
        NotAllowedError,

        /// <summary>
        /// リソース準備未完了エラーです。
        /// </summary>
        NotYetAvailableError,

        /// <summary>
        /// ライセンス数不足エラーです。
        /// </summary>
        InsufficientLicenseError,
        // 呼び出し側が使う項目
        NotAccept = 28,
    }

    /// <summary>
    /// セッションを表すネイティブ構造体です
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 48)]
    [CLSCompliant(false)]
    public struct CSession 
    {
        /// <summary>
        /// The struct size is fixed at 48 bytes by StructLayout, so only the first 8 bytes are
        /// named here; the layout has to match the native session.
        /// </summary>
        private long nativeData;
    }

    /// <summary>
    /// BimCloudBlobサービスから返却されるエラーコードを表します
    /// </summary>
    public enum BimCloudBlobServerError
    {
        /// <summary>
        /// 原因不明のエラーです
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 一般的なエラーです
        /// </summary>
        GenericError,

        /// <summary>
        /// 認証が必要な操作を行おうとしました
        /// </summary>
        AuthenticationRequired,

        /// <summary>
        /// ユーザー認証に失敗しました
        /// </summary>
        AuthenticationFailed,

        /// <summary>
        /// アクセス制御トークンの有効期限切れ
        /// </summary>
        AccessControlTicketExpired,

        /// <summary>
        /// アクセス権がありません
        /// </summary>
        AccessDenied,

        /// <summary>
        /// セッションが見つからない
        /// </summary>
        SessionNotFound = 11,

        /// <summary>
        /// バッチアップロードのコミットに失敗
        /// </summary>
        BatchUploadCommitFailed,

        /// <summary>
        /// 不正なBlobデータパート
        /// </summary>
        InvalidBlobContentPart,

        /// <summary>
        /// アップロードセッションが見つからない
        /// </summary>
        UploadSessionNotFound,

        /// <summary>
        /// アップロードが完了していない
        /// </summary>
        IncompleteUpload,

        /// <summary>
        /// 添付リソースが見つからない
        /// </summary>
        BlobAttachmentNotFound,

        /// <summary>
        /// Blob名前空間が見つからない
        /// </summary>
        BlobNamespaceNotFound,

        /// <summary>
        /// 添付リソースのリビジョンが見つからない
        /// </summary>
        BlobRevisionNotFound,

        /// <summary>
        /// Blobが所属するチャンクが見つからない
        /// </summary>
        BlobChunkNotFound,

        /// <summary>
        /// Blobが既に存在している
        /// </summary>
        BlobAlreadyExists,

        /// <summary>
        /// Blobが見つからない
        /// </summary>
        BlobNotFound,

        /// <summary>
        /// Blobにアクセスする権限がない
        /// </summary>
        BlobAccessDenied,

        /// <summary>
        /// アクセス権限がない操作が行われた
        /// </summary>
        BlobPermissionDenied,
    }
}
