/*
 * Token types; Unknown (zero) is the unset default.
 */
namespace ValleLia.Web.OAuth
{
    public enum OAuth2TokenType
    {
        Unknown = 0,
        Bearer = 1,
        MAC = 2
    }
}
