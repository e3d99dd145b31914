/*
 * Processing states; None is zero, the value an uninitialised field holds.
 */
namespace ValleLia.Web.CatendaHub
{
    public enum CatendaHubProcessingStatus
    {
        None = 0,
        Waiting = 1,
        Processing = 2,
        Success = 3,
        Failure = 4,
    }
}
