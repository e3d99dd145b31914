/*
 * Bit flags for the mismatches a connection check found; several can be OR-ed together, and each
 * Japanese member has its English member's bit, so both names test the same.
 */
using System;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 接続検査で見つかった不整合（複数立つ）。日本語名は検査結果の表示で使う同じ値の別名です。
    /// </summary>
    [Flags]
    public enum ContainerConnectedErrorSw
    {
        /// <summary>
        /// Zero means no mismatch; HasFlag(None) is always true, so compare with == instead.
        /// </summary>
        None = 0,
        なし = None,
        /// <summary>位置のずれ</summary>
        Position = 0x01,
        ずれ = Position,
        /// <summary>用途の違い</summary>
        Purpose = 0x02,
        用途 = Purpose,
        /// <summary>サイズの違い</summary>
        Size = 0x04,
        サイズ = Size,
        /// <summary>材料（部材セット）の違い</summary>
        PartsSubSet = 0x08,
        材料 = PartsSubSet,
        /// <summary>媒介の違い</summary>
        Proxy = 0x10,
        媒介 = Proxy,
        /// <summary>桝の深さ</summary>
        CellDepth = 0x20,
        桝 = CellDepth,
        /// <summary>その他</summary>
        その他 = 0x40,
    }
}
