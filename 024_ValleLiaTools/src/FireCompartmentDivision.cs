/*
 * Declares the kinds of fire compartment division and the fire-resistance class of a structure.
 * Division kinds run from Area = 0 to Exemption31 = 9 implicitly, then jump to Other = 100. Both
 * enums then continue with explicitly numbered members.
 */
using System.Diagnostics.CodeAnalysis;

namespace ValleLia.Tools
{
    /// <summary>防火区画の種類を表す区分です。</summary>
    public enum FireCompartmentDivisionType
    {
        /// <summary>面積区画</summary>
        Area = 0, 

        /// <summary>第114条による区画</summary>
        Article114,

        /// <summary>竪穴区画</summary>
        Shaft,

        /// <summary>延焼のおそれのある部分</summary>
        FireSpreadArea,

        /// <summary>異種用途区画</summary>
        ExoticUsage,

        /// <summary>その他（旧令）</summary>
        OtherOld,

        /// <summary>高層区画</summary>
        HighRise,

        /// <summary>主要構造部による区画</summary>
        MainPartition,

        /// <summary>排煙設備等に設けるダクト</summary>
        SmokeProof,

        ///<summary>３１ｍ以下の判定</summary>
        Exemption31,

        /// <summary>その他指導要綱等によるもの</summary>
        Other = 100,
        // 呼び出し側が使う項目
        _100 = 101,
        /// <summary>
        /// Numbers 10 to 99 stay unused; this block starts at 101, right after Other = 100.
        /// </summary>
        _180 = 102,
        Article84 = 103,
        DiffrentUse = 104,
        Division114 = 105,
        Enduring_Half = 106,
        Enduring_Hour = 107,
        Enduring_Qurter = 108,
        Enduring_ThreeQuarter = 109,
        kNone = 110,
        OldEnduring_Qurter = 111,
        OtherInvalid = 112,
        PartitionMain = 113,
        SmokeProofOther = 114,
        User = 115,
        UserSetting = 116,
    }

    /// <summary>耐火構造の分類を表します。</summary>
    public enum FireProofStructure : int
    {
        /// <summary>耐火構造の部分ではありません。</summary>
        No = 0,
        /// <summary>耐火構造の部分です。</summary>
        FireProof = 1,
        /// <summary>準耐火構造の部分です。</summary>
        SemiFireProof = 2,
        // 呼び出し側が使う項目
        Fireproof = 3,
        FireProtection = 4,
        FireProtectionGlass = 5,
        kNone = 6,
        None = 7,
        NonFireProof = 8,
        Nothing = 9,
        QuasiFireProof = 10,
        Semifinished = 11,
        /// <summary>
        /// Semifireproof (12) and Fireproof (3) differ only in case from SemiFireProof (2) and
        /// FireProof (1), yet they are separate values. kNone (6) and None (7) are also distinct.
        /// </summary>
        Semifireproof = 12,
        未選択 = 13,
        準耐火 = 14,
        耐火 = 15,
    }
}
