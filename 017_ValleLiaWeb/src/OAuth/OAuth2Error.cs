/*
 * OAuth2 error kinds. Unknown is set to 0 explicitly, and the rest are numbered implicitly 1
 * through 10 in declaration order (AccessDenied 1, InvalidClient 10). Inserting a member mid-list
 * would renumber every member after it.
 */
namespace ValleLia.Web.OAuth
{
    public enum OAuth2Error
    {
        Unknown = 0,
        AccessDenied,
        InvalidGrant,
        InvalidScope,
        UnauthorizedClient,
        UnsupportedResponseType,
        UnsupportedGrantType,
        InvalidRequest,
        TemporarilyUnavailable,
        ServerError,
        InvalidClient
    }
}
