/*
 * Hub error kinds are grouped by numeric range: access-token problems in the 10s, request and
 * response failures in the 20s, connectivity at 30, account limits and authentication at 100–103,
 * and IFC content at 200.
 */
namespace ValleLia.Web.CatendaHub
{
    public enum CatendaHubErrorType
    {
        Unknown = 0,
        AccessTokenMissing = 10,
        AccessTokenInvalid = 11,
        AccessTokenExpired = 12,
        NotFound = 20,
        Forbidden = 21,
        UnprocessableEntity = 22,
        EmptyFile = 23,
        BadRequest = 24,
        InternetError = 30,
        InsufficientPrivilege = 100,
        ProjectLimitExceeded = 101,
        InvalidViewerToken = 102,
        InsufficientAuthentication = 103,
        InvalidIfc = 200,
    }
}
