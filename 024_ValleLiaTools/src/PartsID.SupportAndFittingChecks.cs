/*
 * Decides whether a PartsID is a particular support bracket, fitting, instrument symbol or joint
 * part. Most checks pass SheetID through RemoveSheetIDLanguagePrifix and compare the result with
 * fixed literal strings. The hanger subtype checks work in two stages: they first require a
 * sheet-level match and then narrow the result by a set of FolderID values. IsStructuralBrackets
 * ORs many single checks into one group test. The instrument, valve, dummy, free-joint-folder and
 * weld-point checks work differently: they build or fetch a reference PartsID and compare with
 * IsEqual_Original or IsEqualFolder_Original. Each static form of these takes a PartsID, and each
 * instance form passes this. No method here assigns a field.
 */
namespace ValleLia.Tools
{
    /// <summary>
    /// 設備部品のIDを保持するクラス
    /// </summary>
    public partial class PartsID
    {
        #region Box1枚用

        /// <summary>
        /// 室内支持金物接続ヘッダー 吊ボルト用L型
        /// </summary>
        /// <returns></returns>
        public bool IsHangerWithSteadyRestLType()
        {
            // Two stages: the sheet must first pass IsHangerWithSteadyRest, and only then is
            // FolderID tested. A folder that matches the list on any other sheet still gives
            // false.
            if (IsHangerWithSteadyRest())
            {
                // FolderID is compared with C# string ==, which is ordinal and case-sensitive, so
                // "0100" or " 100" do not match and a null FolderID simply fails every comparison.
                // The L set is not contiguous: 100 to 106, then 120 to 122, then 127.
                if (FolderID == "100"
                    ||
                    FolderID == "101"
                    ||
                    FolderID == "102"
                    ||
                    FolderID == "103"
                    ||
                    FolderID == "104"
                    ||
                    FolderID == "105"
                    ||
                    FolderID == "106"
                    ||
                    FolderID == "120"
                    ||
                    FolderID == "121"
                    ||
                    FolderID == "122"
                    ||
                    FolderID == "127"
                   )
                {
                    return true;
                }

            }
            // Reached when the sheet is not a steady-rest hanger or the folder is outside the L
            // set. For example, folder "107" on a matching sheet falls through here and is
            // accepted by IsHangerWithSteadyRestCType instead.
            return false;
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー 吊ボルト用C型
        /// </summary>
        /// <returns></returns>
        public bool IsHangerWithSteadyRestCType()
        {
            if (IsHangerWithSteadyRest())
            {
                // The C set is 107 to 110. The L, C, Lip, Flat and Dactor lists are disjoint, so a
                // folder on a steady-rest hanger sheet satisfies at most one of these five subtype
                // checks. Folders 112 to 119 appear in none of them, so for those all five return
                // false while IsHangerWithSteadyRest is still true.
                if (FolderID == "107"
                    ||
                    FolderID == "108"
                    ||
                    FolderID == "109"
                    ||
                    FolderID == "110"
                   )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー 吊ボルト用L(リップ)型
        /// </summary>
        /// <returns></returns>
        public bool IsHangerWithSteadyRestLipType()
        {
            if (IsHangerWithSteadyRest())
            {
                // The Lip set 123 to 126 sits between the L folders 122 and 127, which is why the
                // L list has a gap.
                if (FolderID == "123"
                    ||
                    FolderID == "124"
                    ||
                    FolderID == "125"
                    ||
                    FolderID == "126"
                    )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー 吊ボルト用フラット型
        /// </summary>
        /// <returns></returns>
        public bool IsHangerWithSteadyRestFlatType()
        {
            if (IsHangerWithSteadyRest())
            {
                // Flat is a single folder, so the equality itself is returned instead of being
                // wrapped in an if block.
                return (FolderID == "111");
            }
            return false;
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー 吊ボルト用ダクター型
        /// </summary>
        /// <returns></returns>
        public bool IsHangerWithSteadyRestDactorType()
        {
            if (IsHangerWithSteadyRest())
            {
                // The Dactor set is the contiguous run 128 to 138, eleven folders, all above every
                // other subtype's folders.
                if (FolderID == "128"
                    ||
                    FolderID == "129"
                    ||
                    FolderID == "130"
                    ||
                    FolderID == "131"
                    ||
                    FolderID == "132"
                    ||
                    FolderID == "133"
                    ||
                    FolderID == "134"
                    ||
                    FolderID == "135"
                    ||
                    FolderID == "136"
                    ||
                    FolderID == "137"
                    ||
                    FolderID == "138"
                   )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー 起立定規
        /// </summary>
        /// <returns></returns>
        public bool IsStandingBand()
        {
            // Only the processed SheetID is compared; FolderID is not consulted, so every folder
            // under this sheet matches. The literal must equal what RemoveSheetIDLanguagePrifix
            // returns character for character.
            return RemoveSheetIDLanguagePrifix(SheetID) == "2-03-10-01-111";
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー 床定規
        /// </summary>
        /// <returns></returns>
        public bool IsFloorBand()
        {
            // Same group 2-03-10-01 as IsStandingBand but last segment 108 instead of 111, so one
            // sheet can satisfy at most one of the two.
            return RemoveSheetIDLanguagePrifix(SheetID) == "2-03-10-01-108";
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー 全ネジボルト
        /// </summary>
        /// <returns></returns>
        public bool IsAllScrewBolt()
        {
            // Sheet-only test in group 2-03-10-02; the folder does not matter.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-02-102";
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー 空調機器用振止め
        /// </summary>
        /// <returns></returns>
        public bool IsSteadyRestForAirConditioningEquipment()
        {
            // Group 2-03-10-03 is shared with the roller hanging bands; 102 is this steady rest,
            // and 101, 103, 104 and 105 are the four roller band checks below.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-03-102";
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー 防振架台用脚部背場
        /// </summary>
        /// <returns></returns>
        public bool IsBaseForIsolationFitting()
        {
            // Number 101 in group 2-03-10-04, the group that also holds the self-standing support
            // checks from 102 upward.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-101";
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー ローラー吊バンド(角)
        /// </summary>
        /// <returns></returns>
        public bool IsRollerHangingBandRect()
        {
            // Rectangular roller band, sheet-only. Each roller band variant, with or without
            // steady rest, has its own sheet number rather than a folder distinction.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-03-101";
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー ローラー吊バンド(セット)
        /// </summary>
        /// <returns></returns>
        public bool IsRollerHangingBandSetType()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-03-103";
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー ローラー吊バンド(角)+振止め
        /// </summary>
        /// <returns></returns>
        public bool IsRollerHangingBandRectWithSteadyRest()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-03-104";
        }
        /// <summary>
        /// 室内支持金物接続ヘッダー ローラー吊バンド(セット)+振止め
        /// </summary>
        /// <returns></returns>
        public bool IsRollerHangingBandSetTypeWithSteadyRest()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-03-105";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 吊り金物取付け
        /// </summary>
        /// <returns></returns>
        public bool IsStructuralBrackets()
        {
            // Short-circuit OR: evaluation stops at the first check that returns true, so the
            // order of the list never changes the result, only how many calls run. The checks
            // defined here each call RemoveSheetIDLanguagePrifix again, so a non-matching part
            // pays for the whole list. The IsSupportSteel checks, bolt holes, plates and all IsOld
            // renovation checks are not in the chain, so those parts return false here unless a
            // listed check also accepts them.
            return IsUBolt()
                || IsUBoltUrethane()
                || IsUBoltUrethaneRing()
                || IsUBoltUrethaneUPType()
                || IsUBoltForSpiralDuct()
                || IsHangingBand()
                || IsHangingBandWithSteadyRest()
                || IsHangingBandWithSteadyRestSide()
                || IsHangingBandForFireResitDoublePipe()
                || IsHangingBandForFireResitDoublePipeWithSteadyRest()
                || IsHangingBandForSpiralDuct()
                || IsHangingBandForSpiralDuctTwoPointHanger()
                || IsHangingBandForSpiralDuctIronStripBand()
                || IsHangingBandForSpiralDuctIronStripBandWithHangingBolt()
                || IsHangingBandForSpiralDuctWithSteadyRest()
                || IsHanger()
                || IsHangerLType()
                || IsHangerLTypeW()
                || IsHangerCType()
                || IsHangerCTypeW()
                || IsHangerLipType()
                || IsHangerFlatType()
                || IsHangerDactorType()
                || IsHangerWithSteadyRest()
                || IsHangerWithSteadyRestLType()
                || IsHangerWithSteadyRestCType()
                || IsHangerWithSteadyRestLipType()
                || IsHangerWithSteadyRestFlatType()
                || IsHangerWithSteadyRestDactorType()
                || IsStandingBand()
                || IsFloorBand()
                || IsAllScrewBolt()
                || IsSteadyRestForAirConditioningEquipment()
                || IsBaseForIsolationFitting()
                || IsRollerHangingBandRect()
                || IsRollerHangingBandSetType()
                || IsRollerHangingBandRectWithSteadyRest()
                || IsRollerHangingBandSetTypeWithSteadyRest();
        }
        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物型鋼
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelBracket()
        {
            // The self-standing support checks each map exactly one sheet in group 2-03-10-04 to
            // one method and ignore FolderID. They cover 102 to 110, 112, and 121 to 130.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-102";
        }
        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物計上
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelCounter()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-103";
        }
        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物鋼材
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelSteel()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-104";
        }
        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物吊持鋼材取付
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelHangingBracket()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-105";
        }
        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物吊持鋼材取付(梁)
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelHangingBracketToBeam()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-106";
        }
        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物縦鋼材取付
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelVerticalBracket()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-107";
        }
        /// <summary>
        /// 鋼製金物ヘッダー 縦鋼材取付（ダクト用）（スラブから）
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelVerticalSteelForDuctToSlab()
        {
            // Sheet numbers do not follow the method order: this is 109, the next is 110, and
            // ToSlab1 further down is 108.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-109";
        }
        /// <summary>
        /// 鋼製金物ヘッダー 縦鋼材取付（梁）（ダクト用）
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelVerticalBracketForDuct()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-110";
        }
        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物縦鋼材（スラブから）1
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelVerticalSteelToSlab1()
        {
            // The two ToSlab variants are not adjacent in numbering: 1 is 108 and 2 is 112.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-108";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物縦鋼材（スラブから）2
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelVerticalSteelToSlab2()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-112";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物吊持鋼材取付（ダクト用）L
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelHangingBracket_Duct1()
        {
            // From 121 to 128 each method takes one consecutive number in turn; match on the
            // literal, not on the method name suffix.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-121";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物吊持鋼材取付(梁)L
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelHangingBracket1()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-122";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物吊持鋼材取付（ダクト用）Z
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelHangingBracketToBeam_Duct1()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-123";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物吊持鋼材取付(梁)Z
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelHangingBracketToBeam1()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-124";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物吊持鋼材取付（ダクト用）嵌めこみ
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelHangingBracket_Duct2()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-125";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物吊持鋼材取付(梁)嵌めこみ
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelHangingBracket2()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-126";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物吊持鋼材取付（ダクト用）突張り
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelHangingBracketToBeam_Duct2()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-127";
        }


        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート金物吊持鋼材取付(梁)突張り
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelHangingBracketToBeam2()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-128";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート鋼材（スラブから）
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelOneVerticalMember()
        {
            // 129 and 130 are the highest numbers tested in group 2-03-10-04.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-129";
        }

        /// <summary>
        /// 鋼製金物ヘッダー 自立サポート鋼材（梁）
        /// </summary>
        /// <returns></returns>
        public bool IsSupportSteelOneVerticalMemberToBeam()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-04-130";
        }


        /// <summary>
        /// 鋼製の金物下穴
        /// </summary>
        /// <returns></returns>
        public bool IsBoltHole()
        {
            // Stored in a local so the prefix removal runs once for both comparisons; either 101
            // or 102 in group 2-03-13-01 counts as a bolt hole.
            var sheetID = RemoveSheetIDLanguagePrifix(SheetID);
            return	sheetID == "2-03-13-01-101" ||
                    sheetID == "2-03-13-01-102";
        }

        /// <summary>
        /// プレート　筋かい取付け
        /// </summary>
        /// <returns></returns>
        public bool IsPlateGusset()
        {
            // The plate checks use group 2-03-13-02 with the numbers 001, 002 and 003, one per
            // plate kind, each ignoring FolderID.
            return RemoveSheetIDLanguagePrifix(SheetID) == "2-03-13-02-001";
        }

        /// <summary>
        /// プレート　四角リブ取付け
        /// </summary>
        /// <returns></returns>
        public bool IsPlateRibRectangle()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) == "2-03-13-02-002";
        }

        /// <summary>
        /// プレート　三角リブ取付け
        /// </summary>
        /// <returns></returns>
        public bool IsPlateRibTriangle()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) == "2-03-13-02-003";
        }
        #endregion

        #region 改修用Boxサイズ

        #region 室内支持金物接続ヘッダー

        /// <summary>
        /// 改修　吊りバンド
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangingBand()
        {
            // The renovation checks reuse the new-build groups but with a 0xx last segment where
            // the new-build checks use 1xx, for example 2-03-10-02-002 for the all-thread bolt
            // against 2-03-10-02-102. A sheet accepted by one family of checks shown here is
            // therefore rejected by the other. This one accepts either 004 or 005.
            var sheetID = RemoveSheetIDLanguagePrifix(SheetID);
            return sheetID == "2-03-10-02-004" ||
                   sheetID == "2-03-10-02-005";
        }

        /// <summary>
        /// 改修　吊りバンド（振止付き）
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangingBandWithSteadyRest()
        {
            // The steady-rest form takes the next two numbers, 006 and 007, so it never overlaps
            // the plain renovation hanging band.
            var sheetID = RemoveSheetIDLanguagePrifix(SheetID);
            return sheetID == "2-03-10-02-006" ||
                   sheetID == "2-03-10-02-007";
        }

        /// <summary>
        /// 改修　吊りバンド（振止付き片側アンカー）
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangingBandWithSteadyRestSide()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-02-012";
        }

        /// <summary>
        /// 改修　吊りバンド　耐火用２重管固定
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangingBandForFireResitDoublePipe()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-02-013";
        }

        /// <summary>
        /// 改修　吊りバンド　（振止付き）耐火用２重管固定
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangingBandForFireResitDoublePipeWithSteadyRest()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-02-014";
        }

        /// <summary>
        /// 改修　ハンガー
        /// </summary>
        /// <returns></returns>
        public bool IsOldHanger()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-02-010";
        }

        /// <summary>
        /// 改修　吊ボルト用L型
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangerLType()
        {
            // Same two-stage pattern as the new-build hanger subtypes, gated on IsOldHanger, which
            // is sheet 2-03-10-02-010.
            if (IsOldHanger())
            {
                if (FolderID == "100"
                    ||
                    FolderID == "101"
                    ||
                    FolderID == "102"
                    ||
                    FolderID == "103"
                    ||
                    FolderID == "104"
                    ||
                    FolderID == "105"
                    ||
                    FolderID == "106"
                   )
                {
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// 改修　吊ボルト用L(W)型
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangerLTypeW()
        {
            // L(W) takes folders 107 to 113. Under IsHangerWithSteadyRest those same folders mean
            // C and Flat, so a folder's meaning depends on which sheet gate passed.
            if (IsOldHanger())
            {
                if (FolderID == "107"
                    ||
                    FolderID == "108"
                    ||
                    FolderID == "109"
                    ||
                    FolderID == "110"
                    ||
                    FolderID == "111"
                    ||
                    FolderID == "112"
                    ||
                    FolderID == "113"
                   )
                {
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// 改修　吊ボルト用C型
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangerCType()
        {
            if (IsOldHanger())
            {
                // The old hanger folders 100 to 122 are split into five disjoint runs: L 100–106,
                // L(W) 107–113, C 114–117, C(W) 118–121 and Flat 122. Every folder in 100 to 122
                // on sheet 010 therefore gets exactly one subtype.
                if (FolderID == "114"
                    ||
                    FolderID == "115"
                    ||
                    FolderID == "116"
                    ||
                    FolderID == "117"
                   )
                {
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// 改修　吊ボルト用C(W)型
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangerCTypeW()
        {
            if (IsOldHanger())
            {
                // C(W) is 118 to 121, directly after C.
                if (FolderID == "118"
                    ||
                    FolderID == "119"
                    ||
                    FolderID == "120"
                    ||
                    FolderID == "121"
                   )
                {
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// 改修　吊ボルト用フラット型
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangerFlatType()
        {
            // Flat is the single folder 122, the last of the old hanger runs.
            if (IsOldHanger())
            {
                return
                    (FolderID == "122");
            }
            return false;
        }

        /// <summary>
        /// 改修　ハンガー（振止付き）
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangerWithSteadyRest()
        {
            // Sheet 011, distinct from IsOldHanger's 010, so a part can pass one of the two gates
            // but never both.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-02-011";
        }

        /// <summary>
        /// 改修　吊ボルト用L型
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangerWithSteadyRestLType()
        {
            if (IsOldHangerWithSteadyRest())
            {
                // Folder numbering restarts under this gate. Folder "107" returns true from
                // IsOldHangerLTypeW when the sheet is 010, but from IsOldHangerWithSteadyRestCType
                // when the sheet is 011.
                if (FolderID == "100"
                    ||
                    FolderID == "101"
                    ||
                    FolderID == "102"
                    ||
                    FolderID == "103"
                    ||
                    FolderID == "104"
                    ||
                    FolderID == "105"
                    ||
                    FolderID == "106"
                   )
                {
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// 改修　吊ボルト用C型
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangerWithSteadyRestCType()
        {
            // C under the steady-rest gate is 107 to 110, the same range as the new-build
            // steady-rest C type.
            if (IsOldHangerWithSteadyRest())
            {
                if (FolderID == "107"
                    ||
                    FolderID == "108"
                    ||
                    FolderID == "109"
                    ||
                    FolderID == "110"
                   )
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// 改修　吊ボルト用FlatBar型
        /// </summary>
        /// <returns></returns>
        public bool IsOldHangerWithSteadyRestFlatType()
        {
            if (IsOldHangerWithSteadyRest())
            {
                // Flat is folder 111 here, while the plain old hanger uses 122.
                return (FolderID == "111");
            }
            return false;
        }
        #endregion

        #region 室内支持金物接続ヘッダー

        /// <summary>
        /// 改修　起立定規
        /// </summary>
        /// <returns></returns>
        public bool IsOldStandingBand()
        {
            // The renovation standing band is 011, against 111 for the new-build one.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-01-011";
        }
        /// <summary>
        /// 改修　床定規
        /// </summary>
        /// <returns></returns>
        public bool IsOldFloorBand()
        {
            // The renovation floor band is 008, against 108 for the new-build one.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-01-008";
        }
        /// <summary>
        /// 改修　全ネジボルト
        /// </summary>
        /// <returns></returns>
        public bool IsOldAllScrewBolt()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-02-002";
        }
        /// <summary>
        /// 改修　空調機器用振止め
        /// </summary>
        /// <returns></returns>
        public bool IsOldSteadyRestForAirConditioningEquipment()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-03-002";
        }
        /// <summary>
        /// 鋼製　現：ローラー吊バンド（角）
        /// </summary>
        /// <returns></returns>
        public bool IsOldRollerHangingBandRect()
        {
            // The renovation roller band checks mirror the new-build numbers 101, 103, 104 and 105
            // as 001, 003, 004 and 005.
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-03-001";
        }
        /// <summary>
        /// 改修　ローラー吊バンド(セット)
        /// </summary>
        /// <returns></returns>
        public bool IsOldRollerHangingBandSetType()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-03-003";
        }
        /// <summary>
        /// 改修　ローラー吊バンド(角)＋振止め
        /// </summary>
        /// <returns></returns>
        public bool IsOldRollerHangingBandRectWithSteadyRest()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-03-004";
        }
        /// <summary>
        /// 改修　ローラー吊バンド(セット)＋振止め
        /// </summary>
        /// <returns></returns>
        public bool IsOldRollerHangingBandSetTypeWithSteadyRest()
        {
            return RemoveSheetIDLanguagePrifix(SheetID) ==
                                                                  "2-03-10-03-005";
        }
        /// <summary>
        /// 改修　下穴
        /// </summary>
        /// <returns></returns>
        public bool IsOldBoltHole()
        {
            // The renovation bolt holes are 001 or 002 in group 2-03-13-01, against 101 or 102 for
            // the new-build ones.
            var sheetID = RemoveSheetIDLanguagePrifix(SheetID);
            return	sheetID == "2-03-13-01-001" ||
                    sheetID == "2-03-13-01-002";
        }
        #endregion

        #endregion

        #region 計装用Box

        /// <summary>
        /// 計装のリテラル　圧力計
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsGaugeSymbolPressure(PartsID partsID)
        {
            // Builds a fresh reference PartsID on every call and compares through
            // IsEqual_Original. The pressure and temperature references share the sheet
            // 2-07-01-03-003 and folder "100" and differ only in the third constructor argument,
            // so telling them apart relies on how IsEqual_Original treats that argument.
            return partsID.IsEqual_Original(new PartsID("2-07-01-03-003", "100", "圧力計"));
        }

        /// <summary>
        /// 計装のリテラル　圧力計、自身のパーツＩＤ
        /// </summary>
        /// <returns></returns>
        public bool IsGaugeSymbolPressure()
        {
            // The instance form passes this to the static form, so both overloads compare against
            // the same reference.
            return IsGaugeSymbolPressure(this);
        }

        /// <summary>
        /// 計装のリテラル　温度計
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsGaugeSymbolTemperature(PartsID partsID)
        {
            // Same sheet and folder as the pressure reference; only the third argument differs.
            return partsID.IsEqual_Original(new PartsID("2-07-01-03-003", "100", "温度計"));
        }

        /// <summary>
        /// 計装のリテラル　温度計、自身のパーツＩＤ
        /// </summary>
        /// <returns></returns>
        public bool IsGaugeSymbolTemperature()
        {
            // Delegates to the static overload with this.
            return IsGaugeSymbolTemperature(this);
        }
        #endregion

        #region バルブボックス

        /// <summary>
        /// 計装のリテラル　自動空気抜き弁
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsValveSymbolAirVent(PartsID partsID)
        {
            // The air vent reference uses 001 in the same 2-07-01-03 group as the gauge symbols,
            // with folder "100".
            return partsID.IsEqual_Original(new PartsID("2-07-01-03-001", "100", "自動空気抜き弁"));
        }

        /// <summary>
        /// 計装のリテラル　自動空気抜き弁、自身のパーツＩＤ
        /// </summary>
        /// <returns></returns>
        public bool IsValveSymbolAirVent()
        {
            // Delegates to the static overload with this, like the gauge checks.
            return IsValveSymbolAirVent(this);
        }
        #endregion

        #region ダミーボックス

        /// <summary>
        /// ダミー
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsDummy(PartsID partsID)
        {
            // The reference comes from GetDummyPartsID rather than an inline literal, so both
            // overloads share one definition of the dummy identity.
            return partsID.IsEqual_Original(GetDummyPartsID());
        }
        /// <summary>
        /// ダミー　自身のパーツＩＤ
        /// </summary>
        /// <returns></returns>
        public bool IsDummy()
        {
            // Calls IsEqual_Original directly instead of going through the static overload; the
            // comparison is the same.
            return IsEqual_Original(GetDummyPartsID());
        }
        #endregion
        #region フリーバルブ
        /// <summary>
        /// フリーバルブ
        /// </summary>
        /// <returns></returns>
        public bool IsFreeValve()
        {
            // The sheet literal is held in a local only for readability; it is compared with the
            // processed SheetID.
            var drawID = "2-01-99-02-001";
            // Both conditions must hold: sheet 2-01-99-02-001 and folder "100". For example, the
            // same sheet with folder "101" returns false.
            if (RemoveSheetIDLanguagePrifix(SheetID) == drawID &&
                FolderID == "100")
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        #endregion
        #region フリー配管用継手
        /// <summary>
        /// フリー配管用継手　自在継手
        /// </summary>
        /// <returns></returns>
        public bool IsFreeAnglePipeJoint()
        {

            // Sheet-only test; any folder under 2-01-01-14-002 counts as the free-angle joint.
            var drawID = "2-01-01-14-002";
            var retValue = RemoveSheetIDLanguagePrifix(SheetID) == drawID;
            return retValue;
        }

        /// <summary>
        /// フリー配管用継手エルボフォルダー
        /// </summary>
        /// <returns></returns>
        public static bool IsFreeAnglePipeElbowFolder(PartsID partsID)
        {
            // A folder-level comparison through IsEqualFolder_Original against a reference always
            // built with SpotPartsTreeLanguage.JP, whatever language the tested part's own IDs
            // carry.
            return partsID.IsEqualFolder_Original(GetFreeAnglePipeElbowFolderPartsID(SpotPartsTreeLanguage.JP));
        }

        /// <summary>
        /// フリー配管用継手エルボフォルダー
        /// </summary>
        /// <returns></returns>
        public bool IsFreeAnglePipeElbowFolder()
        {
            // Instance form with the same JP reference as the static overload.
            return IsEqualFolder_Original(GetFreeAnglePipeElbowFolderPartsID(SpotPartsTreeLanguage.JP));
        }
        /// <summary>
        /// フリー配管用継手Tフォルダー
        /// </summary>
        /// <returns></returns>
        public static bool IsFreeAnglePipeTFolder(PartsID partsID)
        {
            // Same pattern as the elbow folder check, but against the T-folder reference.
            return partsID.IsEqualFolder_Original(GetFreeAnglePipeTFolderPartsID(SpotPartsTreeLanguage.JP));
        }

        /// <summary>
        /// フリー配管用継手Tフォルダー
        /// </summary>
        /// <returns></returns>
        public bool IsFreeAnglePipeTFolder()
        {
            // Instance form with the same JP T-folder reference.
            return IsEqualFolder_Original(GetFreeAnglePipeTFolderPartsID(SpotPartsTreeLanguage.JP));
        }
        #endregion
        #region m本管ジョイント
        /// <summary>
        /// m本管ジョイント側
        /// </summary>
        /// <returns></returns>
        public bool IsMdJointCo()
        {

            // Sheet-only test on 2-01-01-01-015; FolderID is not checked.
            var drawID = "2-01-01-01-015";
            var retValue = RemoveSheetIDLanguagePrifix(SheetID) == drawID;
            return retValue;
        }
        #endregion
        #region グロージョイント

        /// <summary>
        /// グロージョイント継手　分水器側
        /// </summary>
        /// <returns></returns>
        public bool IsGrowJointSocket()
        {
            // The prefix is removed once and the result is reused for both sheet comparisons.
            var sheetID = RemoveSheetIDLanguagePrifix(SheetID);

            // Either grow joint sheet qualifies, but only with folder "101". Every part accepted
            // here is also accepted by IsGrowJoint, but not the reverse; for example, sheet
            // 2-01-01-05-007 with folder "100" passes IsGrowJoint only.
            if (sheetID == "2-01-01-05-007" && FolderID == "101")
            {
                return true;
            }
            if (sheetID == "2-01-01-05-008" && FolderID == "101")
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// グロージョイント継手
        /// </summary>
        /// <returns></returns>
        public bool IsGrowJoint()
        {
            var sheetID = RemoveSheetIDLanguagePrifix(SheetID);

            // No folder test: any folder under either sheet is a grow joint.
            if (sheetID == "2-01-01-05-007")
            {
                return true;
            }
            if (sheetID == "2-01-01-05-008")
            {
                return true;
            }
            return false;
        }
        #endregion
        #region タスカル
        /// <summary>
        /// タスカル継手　分水器側
        /// </summary>
        /// <returns></returns>
        public bool IsTuscalJointSocket()
        {
            // A single sheet, 2-01-01-06-009, and it must be paired with folder "101".
            if (RemoveSheetIDLanguagePrifix(SheetID) == "2-01-01-06-009" && FolderID == "101")
            {
                return true;
            }
            return false;
        }
        #endregion
        #region パイプウエルド用ポイントチェック
        /// <summary>
        /// パイプウエルド用ポイントチェック
        /// </summary>
        /// <returns></returns>
        public bool IsPipeWeldPoint()
        {
            //リテラルフォルダと比較
            return IsEqualFolder_Original(GetPipeWeldPointFolderPartsID(SpotPartsTreeLanguage.JP));
        }
        #endregion


        #region 異径管


        /// <summary>
        /// 異径管継手
        /// </summary>
        /// <returns></returns>
        public bool IsNormalReverse()
        {
            // The prefix is removed once and the result is reused for all seven comparisons.
            var sheetID = RemoveSheetIDLanguagePrifix(SheetID);

            // FolderID is read once into a local and used by every folder comparison below.
            var foldreNo = FolderID;
            // Each if below can only set retValue to true, never back to false. The result is
            // therefore the OR of all seven conditions, and their order does not matter.
            var retValue = false;
            // Sheet 001 in group 2-01-02-24 matches with any folder.
            if (sheetID == "2-01-02-24-001")
                retValue = true;
            // For 501 and 502 only listed folders count: 501 accepts 100 and 101; 502 accepts 100,
            // 102, 107 and 109. Traced: sheet 501 with folder "101" sets true here via the next
            // if; sheet 502 with folder "101" hits no if and returns false.
            if (sheetID == "2-01-02-24-501" && foldreNo == "100")
                retValue = true;
            if (sheetID == "2-01-02-24-501" && foldreNo == "101")
                retValue = true;
            if (sheetID == "2-01-02-24-502" && foldreNo == "100")
                retValue = true;
            if (sheetID == "2-01-02-24-502" && foldreNo == "102")
                retValue = true;
            if (sheetID == "2-01-02-24-502" && foldreNo == "107")
                retValue = true;
            if (sheetID == "2-01-02-24-502" && foldreNo == "109")
                retValue = true;
            return retValue;
        }
        #endregion
        #region 同径T字管
        /// <summary>
        /// 継手
        /// </summary>
        /// <returns></returns>
        public bool IsSameDiameterTreatment()
        {
            // Starts false so that any sheet other than the single literal below returns false.
            var retValue = false;
            var sheetID = RemoveSheetIDLanguagePrifix(SheetID);
            // Sheet-only test; any folder under 2-01-01-12-001 matches.
            if (sheetID == "2-01-01-12-001")
                retValue = true;
            return retValue;
        }
        #endregion
    }
}
