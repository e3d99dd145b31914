/*
 * Contract that returns a list of subscript text strings.
 */
using System.Collections.Generic;

namespace ValleLia.Entities
{
    /// <summary>
    /// 記号の添字を持つエンティティ
    /// </summary>
    public interface ISymbolSubscript
    {
        List<string> GetSymbolSubscriptTexts();
    }
}
