/*
 * Sealed AccEntry subtype whose private constructor blocks construction with new from outside
 * code.
 */
namespace ValleLia.Web.ACC
{
    public sealed class AccObject : AccEntry
    {
        private AccObject()
        {
        }
    }
}
