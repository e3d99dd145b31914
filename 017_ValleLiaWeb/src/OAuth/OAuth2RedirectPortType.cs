/*
 * No explicit values: Dynamic is 0 and is the default.
 */
namespace ValleLia.Web.OAuth
{
    public enum OAuth2RedirectPortType
    {
        Dynamic,
        Semidynamic,
        Static
    }
}
