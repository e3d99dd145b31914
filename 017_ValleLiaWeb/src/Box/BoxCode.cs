/*
 * Box error codes are packed into one integer as the HTTP status code times 100 plus a sub-index
 * for that status. Integer division by 100 gives back the status, and the remainder picks the
 * specific error. For example, InvalidGrant is 400 * 100 + 1 = 40001; 40001 / 100 = 400 and 40001
 * % 100 = 1. Sub-index 0 under each status is the plain, generic code for that status.
 */
using System.Net;

namespace ValleLia.Web.Box
{
    /// <summary>
    /// Sub-indexes must stay below 100, or a value would spill into the next status when divided.
    /// Each value is written out explicitly, so reordering members keeps the stored numbers. Two
    /// members given the same value would become aliases of one number.
    /// </summary>
    public enum BoxCode
    {
        /// <summary>
        /// Zero divides to status 0, which is not an HTTP status, so Unknown cannot collide with a
        /// packed code.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// BadRequest is 40000, the generic 400 entry. The more specific 400 errors follow it,
        /// numbered 40001 through 40022.
        /// </summary>
        BadRequest = (int)HttpStatusCode.BadRequest * 100 + 0,
        InvalidGrant = (int)HttpStatusCode.BadRequest * 100 + 1,
        InvalidRequestParameters = (int)HttpStatusCode.BadRequest * 100 + 2,
        InvalidLimit = (int)HttpStatusCode.BadRequest * 100 + 3,
        InvalidOffset = (int)HttpStatusCode.BadRequest * 100 + 4,
        InvalidStatus = (int)HttpStatusCode.BadRequest * 100 + 5,
        InvalidUploadSessionId = (int)HttpStatusCode.BadRequest * 100 + 6,
        InvalidCollaborationItem = (int)HttpStatusCode.BadRequest * 100 + 7,
        ItemNameInvalid = (int)HttpStatusCode.BadRequest * 100 + 8,
        ItemNameTooLong = (int)HttpStatusCode.BadRequest * 100 + 9,
        BadDigest = (int)HttpStatusCode.BadRequest * 100 + 10,
        MetadataAfterFileContents = (int)HttpStatusCode.BadRequest * 100 + 11,
        FolderNotEmpty = (int)HttpStatusCode.BadRequest * 100 + 12,
        CyclicalFolderStructure = (int)HttpStatusCode.BadRequest * 100 + 13,
        RequestedPreviewUnavailable = (int)HttpStatusCode.BadRequest * 100 + 14,
        RequestedPageOutOfRange = (int)HttpStatusCode.BadRequest * 100 + 15,
        SyncItemMoveFailure = (int)HttpStatusCode.BadRequest * 100 + 16,
        UserAlreadyCollaborator = (int)HttpStatusCode.BadRequest * 100 + 17,
        TaskAssigneeNotAllowed = (int)HttpStatusCode.BadRequest * 100 + 18,
        CannotMakeCollaboratedSubfolderPrivate = (int)HttpStatusCode.BadRequest * 100 + 19,
        CollaborationsNotAvailableOnRootFolder = (int)HttpStatusCode.BadRequest * 100 + 20,
        TermsOfServiceRequired = (int)HttpStatusCode.BadRequest * 100 + 21,
        PasswordResetRequired = (int)HttpStatusCode.BadRequest * 100 + 22,
        /// <summary>
        /// Unauthorized has only the generic entry, 40100.
        /// </summary>
        Unauthorized = (int)HttpStatusCode.Unauthorized * 100 + 0,
        Forbidden = (int)HttpStatusCode.Forbidden * 100 + 0,
        ForbiddenByPolicy = (int)HttpStatusCode.Forbidden * 100 + 1,
        InsufficientScope = (int)HttpStatusCode.Forbidden * 100 + 2,
        AccessDeniedInsufficientPermissions = (int)HttpStatusCode.Forbidden * 100 + 3,
        AccessDeniedItemLocked = (int)HttpStatusCode.Forbidden * 100 + 4,
        AccessFromLocationBlocked = (int)HttpStatusCode.Forbidden * 100 + 5,
        CorsOriginNotWhitelisted = (int)HttpStatusCode.Forbidden * 100 + 6,
        IncorrectSharedItemPassword = (int)HttpStatusCode.Forbidden * 100 + 7,
        FileSizeLimitExceeded = (int)HttpStatusCode.Forbidden * 100 + 8,
        StorageLimitExceeded = (int)HttpStatusCode.Forbidden * 100 + 9,
        UserEmailConfirmationRequired = (int)HttpStatusCode.Forbidden * 100 + 10,
        NotFound = (int)HttpStatusCode.NotFound * 100 + 0,
        NotTrashed = (int)HttpStatusCode.NotFound * 100 + 1,
        Trashed = (int)HttpStatusCode.NotFound * 100 + 2,
        PreviewCannotBeGenerated = (int)HttpStatusCode.NotFound * 100 + 3,
        MethodNotAllowed = (int)HttpStatusCode.MethodNotAllowed * 100 + 0,
        Conflict = (int)HttpStatusCode.Conflict * 100 + 0,
        ItemNameInUse = (int)HttpStatusCode.Conflict * 100 + 1,
        NameTemporarilyReserved = (int)HttpStatusCode.Conflict * 100 + 2,
        RecentSimilarComment = (int)HttpStatusCode.Conflict * 100 + 3,
        OperationBlockedTemporary = (int)HttpStatusCode.Conflict * 100 + 4,
        UserLoginAlreadyUsed = (int)HttpStatusCode.Conflict * 100 + 5,
        Gone = (int)HttpStatusCode.Gone * 100 + 0,
        SessionExpired = (int)HttpStatusCode.Gone * 100 + 1,
        UploadFailed = (int)HttpStatusCode.Gone * 100 + 2,
        LengthRequired = (int)HttpStatusCode.LengthRequired * 100 + 0,
        PreconditionFailed = (int)HttpStatusCode.PreconditionFailed * 100 + 0,
        RequestEntityTooLarge = (int)HttpStatusCode.RequestEntityTooLarge * 100 + 0,
        UnsupportedMediaType = (int)HttpStatusCode.UnsupportedMediaType * 100 + 0,
        /// <summary>
        /// 429 is written as a literal, not as an HttpStatusCode member, but it follows the same
        /// scheme: 42900, and 42901 for RateLimitExceeded.
        /// </summary>
        TooManyRequests = 429 * 100 + 0,
        RateLimitExceeded = 429 * 100 + 1,
        InternalServerError = (int)HttpStatusCode.InternalServerError * 100 + 0,
        BadGateway = (int)HttpStatusCode.BadGateway * 100 + 0,
        /// <summary>
        /// 503 * 100 = 50300 is the largest value and fits easily in an int.
        /// </summary>
        Unavailable = (int)HttpStatusCode.ServiceUnavailable * 100 + 0,
    }
}
