/*
 * Holds three settable SymbolRatioByViewScale values, one unsuffixed and one each suffixed W and
 * H.
 */
using ValleLia.Tools;

namespace ValleLia.Entities
{
    /// <summary>
    /// 表示縮尺によるシンボル倍率を使うエンティティ
    /// </summary>
    public interface IUseSymbolRatioByViewScale
    {
        SymbolRatioByViewScale SymbolRatioByViewScale { get; set; }

        SymbolRatioByViewScale SymbolRatioByViewScaleW { get; set; }

        SymbolRatioByViewScale SymbolRatioByViewScaleH { get; set; }
    }
}
