/*
 * Duct face-alignment directions as single-bit flags that can be combined; for example Right |
 * DirectionTop is 0x05. The alias names share their partner's value.
 */
using System;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ダクトの面合わせの向き（複数立つ）
    /// </summary>
    [Flags]
    public enum EqualSideFlag
    {
        None = 0,
        NoEqual = None,
        Right = 0x01,
        DirectionRight = Right,
        Left = 0x02,
        DirectionLeft = Left,
        DirectionTop = 0x04,
        DirectionBottom = 0x08,
        /// <summary>一方の辺だけ面合わせ</summary>
        FIRST_SIDE_ONLY = 0x10,
        /// <summary>もう一方の辺だけ面合わせ</summary>
        SECOND_SIDE_ONLY = 0x20,
    }
}
