/*
 * Member is zero, so a default-initialised role reads as Member.
 */
namespace ValleLia.Web.CatendaHub
{
    public enum CatendaHubRole
    {
        Member = 0,
        Administrator = 1,
        Owner = 2,
    }
}
