/*
 * Five arrangement info kinds, implicitly numbered 0 (Parts) through 4 (OldElSymbol).
 */
namespace ValleLia.Tools
{
    public enum PartsArrangementInfoTypes
    {
        Parts,
        DesignSymbol,
        Library,
        OldSymbol,
        OldElSymbol
    }
}
