/*
 * Issue states, with Unknown as zero, the default of an unset field.
 */
namespace ValleLia.Web.CatendaHub
{
    public enum CatendaHubIssueStatusType
    {
        Unknown = 0,
        Open = 1,
        Closed = 2,
        Candidate = 3,
        KeepDoing = 4,
    }
}
