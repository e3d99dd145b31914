/*
 * Kinds of account; Unknown is zero, the default for an unset value.
 */
namespace ValleLia.Web.CatendaHub
{
    public enum CatendaHubUserType
    {
        Unknown = 0,
        User = 1,
        Team = 2,
        Organization = 3,
    }
}
