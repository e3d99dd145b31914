/*
 * Sorts a parts identifier, made of a sheet ID and a folder ID, into duct, pipe, fitting, packing,
 * welding and bus duct groups by comparing those IDs against fixed hyphenated codes. Sheet-based
 * checks first pass SheetID through RemoveSheetIDLanguagePrifix, so the comparison sees the bare
 * code rather than the stored form. Folder-only checks compare FolderID directly. Many checks are
 * paired: a static method takes a PartsID, and an instance wrapper passes this. Other checks build
 * targets from PartsID factory getters and hand them to the IsEqual..._Original comparers. None of
 * the methods here assigns to SheetID or FolderID.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 部材のシート、フォルダIDクラス
    /// </summary>
    public partial class PartsID
    {
        /// <summary>
        /// 高圧円ダクトのフォルダであるか
        /// </summary>
        /// <returns></returns>
        public bool IsHighPressureCircleDuctFolder()
        {
            // Only FolderID is compared and the sheet is ignored, so any sheet whose folder is
            // "101" passes this check.
            return FolderID == "101";
        }

        /// <summary>
        /// 低圧円ダクトのフォルダであるか
        /// </summary>
        /// <returns></returns>
        public bool IsLowPressureCircleDuctFolder()
        {
            // As with the high-pressure check, the sheet is not consulted, so a part on any sheet
            // with folder "100" returns true.
            return FolderID == "100";
        }

        /// <summary>
        /// 角ダクトであるか
        /// </summary>
        /// <returns></returns>
        public bool IsRectMetalDuct()
        {
            // The stripped ID is checked for null or empty before any comparison, so an unset
            // SheetID returns false instead of reaching the string tests.
            string sheetID = RemoveSheetIDLanguagePrifix(SheetID);
            if (!string.IsNullOrEmpty(sheetID))
            {
                // Eight sheet codes, 1-02-01-01-001 through -008, are accepted, and the folder
                // plays no part. The branches are exclusive equality tests, so their order does
                // not change the result.
                if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-002")//角シート 18番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-001")//角シート 19番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-003")//不等辺シート 20番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-004")//不等辺シート 21番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-005")//不等辺シート 22番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-006")//不等辺シート 23番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-007")//不等辺シート 24番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-008")//不等辺シート 25番
                {
                    return true;
                }
            }
            // This is reached when the sheet is null or empty or matches none of the eight codes.
            return false;
        }

        /// <summary>
        /// 親つぎ管であるか
        /// </summary>
        /// <returns></returns>
        public bool IsSpiralDuct()
        {
            // The same guard-then-match pattern as the rectangular check, here over the three
            // codes 1-02-01-02-001 to -003.
            string sheetID = RemoveSheetIDLanguagePrifix(SheetID);
            if (!string.IsNullOrEmpty(sheetID))
            {
                if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-02-001")//親つぎ管シート 13番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-02-002")//親つぎ管シート 14番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-02-003")//親つぎ管シート 15番
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// スパイラル円であるか
        /// </summary>
        /// <returns></returns>
        public bool IsCircleDuct()
        {
            // The same guard-then-match pattern again, over the three codes 1-02-01-06-001 to
            // -003. Any folder on those sheets counts.
            string sheetID = RemoveSheetIDLanguagePrifix(SheetID);
            if (!string.IsNullOrEmpty(sheetID))
            {
                if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-06-001")//スパイラルダクトシート 66番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-06-002")//スパイラルダクトシート 67番
                {
                    return true;
                }
                else if (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-06-003")//スパイラルダクトシート 68番
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// パイプダクトであるか
        /// </summary>
        /// <param name="sheetID"></param>
        /// <returns></returns>
        public static bool IsPipeDuct(String sheetID)
        {
            // The static overload has no null or empty guard of its own. It compares whatever the
            // prefix removal returns against exactly three codes.
            String sheetIDConverted = RemoveSheetIDLanguagePrifix(sheetID);
            // Unlike the instance overload below, this one matches only the -001, -002 and -003
            // codes. For example, "1-02-01-03-004" is false here but true for the instance method.
            return sheetIDConverted == "1-02-01-03-001" || sheetIDConverted == "1-02-01-03-002" || sheetIDConverted == "1-02-01-03-003";
        }

        /// <summary>
        /// 塩ビダクトであるか
        /// </summary>
        /// <returns></returns>
        public bool IsPipeDuct()
        {
            string sheetID = RemoveSheetIDLanguagePrifix(SheetID);
            if (!string.IsNullOrEmpty(sheetID))
            {
                // This is a prefix match, so every sheet code beginning with 1-02-01-03 is
                // accepted, not only the three listed in the static overload.
                return sheetID.StartsWith("1-02-01-03");
            }
            return false;
        }

        /// <summary>
        /// 厚紙ダクトであるか
        /// </summary>
        /// <param name="sheetID"></param>
        /// <returns></returns>
        public static bool IsCardboardDuct(String sheetID)
        {
            // Two sheet codes are accepted. The -002 code is the one the polygon check below
            // singles out.
            String sheetIDConverted = RemoveSheetIDLanguagePrifix(sheetID);
            return sheetIDConverted == "1-02-01-07-001" || sheetIDConverted == "1-02-01-07-002";
        }

        /// <summary>
        /// 厚紙ダクトであるか
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardDuct()
        {
            string sheetID = RemoveSheetIDLanguagePrifix(SheetID);
            if (!string.IsNullOrEmpty(sheetID))
            {
                // The already-stripped ID is passed to the static overload, which runs the prefix
                // removal on it a second time before comparing.
                return IsCardboardDuct(sheetID);
            }
            return false;
        }

        /// <summary>
        /// 多角形の厚紙ダクトであるか (六角形、八角形、十二角形はシート 1-02-01-07-002)
        /// </summary>
        /// <returns></returns>
        public bool IsPolygonCardboardDuct()
        {
            // This has no empty guard, so it returns true only when the stripped sheet is exactly
            // 1-02-01-07-002, whatever the folder.
            return RemoveSheetIDLanguagePrifix(SheetID) == "1-02-01-07-002";
        }

        /// <summary>
        /// ダクトの部材であるか
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsRectDuctPartsSheet(PartsID partsID)
        {
            // The metal-sheet list scan runs first. The cardboard joint sheet is consulted only
            // when no metal sheet matched.
            if (PartsID.IsRectMetalDuctPartsSheet(partsID))
            {
                return true;
            }
            // The target comes from the cardboard joint folder getter but is compared with the
            // sheet comparer, so the folder part of that target is not what decides the match.
            // partsID is dereferenced here and in the metal check, so it must not be null.
            if (partsID.IsEqualSheet_Original(PartsID.GetDuctCardboardDuctJointFolderPartsID()))//厚紙部材
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ダクトの部材であるか
        /// </summary>
        /// <returns></returns>
        public bool IsRectDuctPartsSheet()
        {
            return PartsID.IsRectDuctPartsSheet(this);
        }

        /// <summary>
        /// 角ダクトの部材シートであるか
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsRectMetalDuctPartsSheet(PartsID partsID)
        {
            // The candidate list is fetched again on every call. A null list and an empty list
            // both end in false.
            List<PartsID> ductSheets = PartsID.GetRectMetalDuctPartsSheets();
            if (ductSheets != null)
            {
                // The scan returns on the first sheet match, so duplicates in the list have no
                // effect on the result.
                for (int i = 0; i < ductSheets.Count; i++)
                {
                    if (partsID.IsEqualSheet_Original(ductSheets[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 角ダクトの部材シートであるか
        /// </summary>
        /// <returns></returns>
        public bool IsRectMetalDuctPartsSheet()
        {
            return PartsID.IsRectMetalDuctPartsSheet(this);
        }

        /// <summary>
        /// 角ダクトの乗り台のフォルダであるか
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsRectDuctBumpFolderPartsID(PartsID partsID)
        {
            // Both conditions must hold: the part sits on one of the metal duct part sheets and
            // its folder is "111". A folder "111" on any other sheet returns false.
            if (PartsID.IsRectMetalDuctPartsSheet(partsID))
            {
                return partsID.FolderID == "111"; //乗り台
            }
            return false;
        }

        /// <summary>
        /// 角ダクトの乗り台のフォルダであるか
        /// </summary>
        /// <returns></returns>
        public bool IsRectDuctBumpFolderPartsID()
        {
            return PartsID.IsRectDuctBumpFolderPartsID(this);
        }

        /// <summary>
        /// ダンボール角ダクトの乗り台のフォルダであるか
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsDuctCardboardRectBumpFolderPartsID(PartsID partsID)
        {
            // The target is a new PartsID built on each call from sheet 2-02-01-07-001 and folder
            // 108. It is compared with the folder comparer, unlike the metal bump check, which
            // tests FolderID itself.
            return partsID.IsEqualFolder_Original(new PartsID("2-02-01-07-001", "108"));
        }

        /// <summary>
        /// ダンボール角ダクトの乗り台のフォルダであるか
        /// </summary>
        /// <returns></returns>
        public bool IsDuctCardboardRectBumpFolderPartsID()
        {
            return PartsID.IsDuctCardboardRectBumpFolderPartsID(this);
        }

        /// <summary>
        /// スパイラル円ダクトの部材シートであるか
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsCircleDuctPartsSheet(PartsID partsID)
        {
            List<PartsID> ductSheets = PartsID.GetCircleDuctPartsSheets();
            if (ductSheets != null)
            {
                for (int i = 0; i < ductSheets.Count; i++)
                {
                    if (partsID.IsEqualSheet_Original(ductSheets[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// スパイラル円ダクトの部材シートであるか
        /// </summary>
        /// <returns></returns>
        public bool IsCircleDuctPartsSheet()
        {
            return PartsID.IsCircleDuctPartsSheet(this);
        }

        /// <summary>
        /// 内面パッキンであるか
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsInnerPacking(PartsID partsID)
        {
            // The comparison target carries an empty folder ID and is passed to the sheet
            // comparer. The part is matched against sheet 2-01-99-01-003.
            return partsID.IsEqualSheet_Original(new PartsID("2-01-99-01-003", ""));
        }

        /// <summary>
        /// 内面パッキンであるか
        /// </summary>
        /// <returns></returns>
        public bool IsInnerPacking()
        {
            return PartsID.IsInnerPacking(this);
        }

        /// <summary>
        /// 溶接部材部材であるか
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public static bool IsWeld(PartsID partsID)
        {
            // The target pairs sheet 2-01-99-01-002 with folder 100 and goes to the folder
            // comparer, so this is narrower than a sheet-only test.
            return partsID.IsEqualFolder_Original(new PartsID("2-01-99-01-002", "100"));
        }

        /// <summary>
        /// 溶接部材であるか
        /// </summary>
        /// <returns></returns>
        public bool IsWeld()
        {
            return PartsID.IsWeld(this);
        }

        /// <summary>
        /// フェルールであるか
        /// </summary>
        /// <returns></returns>
        public bool IsFerrule()
        {
            // The sheet must match first. Any part on another sheet returns false before its
            // folder is read.
            String ferruleSheetID = "2-01-01-05-101";
            if (RemoveSheetIDLanguagePrifix(this.SheetID) != ferruleSheetID)
            {
                return false;
            }
            // On the matching sheet, only folders 111, 112 and 113 count. For example, folder
            // "114" on sheet 2-01-01-05-101 gives false.
            if (this.FolderID == "111")
            {
                return true;
            }
            else if (this.FolderID == "112")
            {
                return true;
            }
            else if (this.FolderID == "113")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// フェルールバルブであるか
        /// </summary>
        /// <returns></returns>
        public bool IsFerruleValve()
        {
            // Four unrelated sheet codes are accepted, each with any folder. The first failing
            // branch simply falls through to the next.
            String sheetIDConverted = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (sheetIDConverted == "2-01-02-03-502")
            {
                return true;
            }
            else if (sheetIDConverted == "2-01-02-04-504")
            {
                return true;
            }
            else if (sheetIDConverted == "2-01-02-33-001")
            {
                return true;
            }
            else if (sheetIDConverted == "2-01-02-34-001")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Jハウシングソケットであるか
        /// </summary>
        /// <returns></returns>
        public bool IsSusmateJHousingSocket()
        {
            // The same two-step test as the ferrule check: sheet 2-01-01-08-007 first, then folder
            // 107 or 108.
            String ferruleSheetID = "2-01-01-08-007";
            if (RemoveSheetIDLanguagePrifix(this.SheetID) != ferruleSheetID)
            {
                return false;
            }
            if (this.FolderID == "107")
            {
                return true;
            }
            else if (this.FolderID == "108")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// フランジ⇔ハウジングであるか
        /// </summary>
        /// <returns></returns>
        public bool IsFlangeAdapterToHousingSocket()
        {
            // All three folder targets are requested for the JP parts tree, so the comparison
            // always uses the JP form of those folders, whatever language the part carries. The
            // first matching housing type returns true.
            if (this.IsEqualFolder_Original(PartsID.GetStrongHousingSocketFolderPartsID(SpotPartsTreeLanguage.JP)))//ストロングハウジング
            {
                return true;
            }
            else if (this.IsEqualFolder_Original(PartsID.GetPowerfulJHousingSocketFolderPartsID(SpotPartsTreeLanguage.JP)))//パワフルJハウジング
            {
                return true;
            }
            else if (this.IsEqualFolder_Original(PartsID.GetTopHousingSocketFolderPartsID(SpotPartsTreeLanguage.JP)))//トップハウジング
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// R2分岐であるか
        /// </summary>
        /// <returns></returns>
        public bool IsRefrigerant2Separator()
        {
            // IsEqual_Original is used here rather than the sheet or folder comparer. The four
            // refrigerant separator checks each compare against their own getter's identifier in
            // the same way.
            return this.IsEqual_Original(PartsID.GetRefrigerant2SeparatorPartsID());
        }

        /// <summary>
        /// R3分岐であるか
        /// </summary>
        /// <returns></returns>
        public bool IsRefrigerant3Separator()
        {
            return this.IsEqual_Original(PartsID.GetRefrigerant3SeparatorPartsID());
        }

        /// <summary>
        /// R2分岐2であるか
        /// </summary>
        /// <returns></returns>
        public bool IsRefrigerant2Separator2()
        {
            return this.IsEqual_Original(PartsID.GetRefrigerant2Separator2PartsID());
        }

        /// <summary>
        /// R3分岐2であるか
        /// </summary>
        /// <returns></returns>
        public bool IsRefrigerant3Separator2()
        {
            return this.IsEqual_Original(PartsID.GetRefrigerant3Separator2PartsID());
        }

        /// <summary>
        /// 溶接5Kであるか
        /// </summary>
        /// <returns></returns>
        public bool IsWeldF5K()
        {
            // Each pressure-class weld check compares against one folder target from its own
            // getter. A part therefore matches at most the classes whose targets share its folder.
            return this.IsEqualFolder_Original(PartsID.GetWeldF5KFolderPartsID());
        }
        /// <summary>
        /// 溶接10Kであるか
        /// </summary>
        /// <returns></returns>
        public bool IsWeldF10K()
        {
            return this.IsEqualFolder_Original(PartsID.GetWeldF10KFolderPartsID());
        }
        /// <summary>
        /// 溶接厚板10Kであるか
        /// </summary>
        /// <returns></returns>
        public bool IsWeldThickF10K()
        {
            return this.IsEqualFolder_Original(PartsID.GetWeldThickF10KFolderPartsID());
        }
        /// <summary>
        /// 溶接16Kであるか
        /// </summary>
        /// <returns></returns>
        public bool IsWeldF16K()
        {
            return this.IsEqualFolder_Original(PartsID.GetWeldF16KFolderPartsID());
        }
        /// <summary>
        /// 溶接20Kであるか
        /// </summary>
        /// <returns></returns>
        public bool IsWeldF20K()
        {
            return this.IsEqualFolder_Original(PartsID.GetWeldF20KFolderPartsID());
        }
        /// <summary>
        /// 溶接40Kであるか
        /// </summary>
        /// <returns></returns>
        public bool IsWeldF40K()
        {
            return this.IsEqualFolder_Original(PartsID.GetWeldF40KFolderPartsID());
        }
        /// <summary>
        /// 溶接63Kであるか
        /// </summary>
        /// <returns></returns>
        public bool IsWeldF63K()
        {
            return this.IsEqualFolder_Original(PartsID.GetWeldF63KFolderPartsID());
        }

        /// <summary>
        /// ウエッジソケットであるか
        /// </summary>
        /// <returns></returns>
        public bool IsWedgeSocket()
        {
            // This is a folder-level test. The sheet-level counterpart below accepts any folder on
            // the wedge socket sheet.
            return this.IsEqualFolder_Original(PartsID.GetWedgeSocketFolderPartsID());
        }

        /// <summary>
        /// ウエッジソケットのシートか
        /// </summary>
        /// <returns></returns>
        public bool IsWedgeSocketSheet()
        {
            bool ret;
            String sheetID = "2-01-01-03-001";
            // The part passes when its stripped sheet equals 2-01-01-03-001, independent of
            // FolderID.
            ret = RemoveSheetIDLanguagePrifix(this.SheetID) == sheetID;
            return ret;
        }

        /// <summary>
        /// 親つぎ蝦曲(αあり)であるか
        /// </summary>
        /// <returns></returns>
        public bool IsSpiralShrimpBend()
        {
            // The stripped sheet is computed once up front, because the second alternative in the
            // condition compares it directly. The first alternative strips it again inside the
            // spiral sheet check.
            String sheetIDConverted = RemoveSheetIDLanguagePrifix(this.SheetID);
            // The two alternatives use different folder sets. On any spiral part sheet, folders
            // 101–103 and 106–108 qualify. On sheet 2-02-01-03-001, folders 100–103, 131 and 133
            // qualify. For example, a spiral sheet with folder 100 is false, but sheet
            // 2-02-01-03-001 with folder 100 is true.
            if ((this.IsSpiralPartsSheet() && (this.FolderID == "101" || this.FolderID == "102" || this.FolderID == "103"//フォルダID
                                                       || this.FolderID == "106" || this.FolderID == "107" || this.FolderID == "108"))
                || (sheetIDConverted == "2-02-01-03-001" && (this.FolderID == "100" || this.FolderID == "101" || this.FolderID == "102"//フォルダID
                                                                 || this.FolderID == "103"  || this.FolderID == "131" || this.FolderID == "133")))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 親つぎ管であるか
        /// </summary>
        /// <returns></returns>
        public bool IsSpiralPartsSheet()
        {
            // Null or empty sheets are rejected first. The shrimp-bend and S-curve checks depend
            // on this method and inherit that result.
            String sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (string.IsNullOrEmpty(sheetID))
            {
                return false;
            }

            // Nine sheet codes are accepted in all: 2-02-01-02-001 to -006 and -101 to -103. The
            // branches are independent equality tests, so their order does not change the answer.
            if (sheetID == "2-02-01-02-001" || sheetID == "2-02-01-02-002" || sheetID == "2-02-01-02-003")//SSD-A,SSD-L/SSD-LA
            {
                return true;
            }
            else if (sheetID == "2-02-01-02-004")//U-SSD
            {
                return true;
            }
            else if (sheetID == "2-02-01-02-005")//JS
            {
                return true;
            }
            else if (sheetID == "2-02-01-02-006")//ECガスケット
            {
                return true;
            }
            else if (sheetID == "2-02-01-02-101")//白鳥4号
            {
                return true;
            }
            else if (sheetID == "2-02-01-02-102")//白鳥5号
            {
                return true;
            }
            else if (sheetID == "2-02-01-02-103")//千鳥JC
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The same bus duct sheets under their other maker name (GetSolvoRioEBDBusductBox maps them).
        /// </summary>
        public bool IsElBusDuctJoinerSolvoRioPartsSheet()
        {
            // This delegates entirely to the other joiner sheet check, so both methods always
            // agree for the same identifier.
            return IsElBusDuctJoinerKyodoKyTecPartsSheet();
        }

        /// <summary>
        /// 発電機バスダクトのパーツシートであるか
        /// </summary>
        /// <returns></returns>
        public bool IsElBusDuctJoinerKyodoKyTecPartsSheet()
        {
            // A null or empty stripped sheet returns false before any of the twelve code
            // comparisons.
            String sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (string.IsNullOrEmpty(sheetID))
            {
                return false;
            }

            // Twelve sheet codes are accepted. Each test returns immediately, so the mixed numeric
            // order of 008–025, 012 and 013 has no effect.
            if (sheetID == "2-06-02-01-008")//EBインドア
            {
                return true;
            }
            if (sheetID == "2-06-02-01-009")//EB座付きTNGインドア
            {
                return true;
            }
            if (sheetID == "2-06-02-01-010")//EB足付きTNGインドア
            {
                return true;
            }
            if (sheetID == "2-06-02-01-022")//SST 保持バー付き
            {
                return true;
            }
            if (sheetID == "2-06-02-01-023")//SST 保持バー付き
            {
                return true;
            }
            if (sheetID == "2-06-02-01-019")//EBアウトドア
            {
                return true;
            }
            if (sheetID == "2-06-02-01-020")//EBアウトドア座付きTNG
            {
                return true;
            }
            if (sheetID == "2-06-02-01-021")//EBアウトドア足付きTNG
            {
                return true;
            }
            if (sheetID == "2-06-02-01-024")//辺長差SST
            {
                return true;
            }
            if (sheetID == "2-06-02-01-025")//辺長差SST
            {
                return true;
            }
            if (sheetID == "2-06-02-01-012")//MLBDインドア
            {
                return true;
            }
            if (sheetID == "2-06-02-01-013")//MLBDアウトドア
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 発電機バスダクトのバス種別
        /// </summary>
        /// <returns></returns>
        public ElBusDuctTypes GetElBusDuctType()
        {
            // A null or empty sheet yields None. That is the only path to None.
            String sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (string.IsNullOrEmpty(sheetID))
            {
                return ElBusDuctTypes.None;
            }

            // Sheets 008, 009 and 010 map to the indoor type, and 019, 020 and 021 to the outdoor
            // type.
            if (sheetID == "2-06-02-01-008")//EBインドア
            {
                return ElBusDuctTypes.EBDIndoor;
            }
            if (sheetID == "2-06-02-01-009")//EB座付きTNGインドア
            {
                return ElBusDuctTypes.EBDIndoor;
            }
            if (sheetID == "2-06-02-01-010")//EB足付きTNGインドア
            {
                return ElBusDuctTypes.EBDIndoor;
            }
            if (sheetID == "2-06-02-01-019")//EBアウトドア
            {
                return ElBusDuctTypes.EBDOutdoor;
            }
            if (sheetID == "2-06-02-01-020")//EBアウトドア座付きTNG
            {
                return ElBusDuctTypes.EBDOutdoor;
            }
            if (sheetID == "2-06-02-01-021")//EBアウトドア足付きTNG
            {
                return ElBusDuctTypes.EBDOutdoor;
            }
            // Every other non-empty sheet falls through to SST. This includes the joiner sheets
            // 012 and 013 as well as sheets outside bus ducts; for example, "1-02-01-01-001" also
            // returns SST. The result therefore separates types only for sheets already known to
            // be joiners.
            return ElBusDuctTypes.SST;
        }

        /// <summary>
        /// バスダクト架台のパーツシートであるか
        /// </summary>
        /// <returns></returns>
        public bool IsElRackJointPartsSheet()
        {
            // Six rack sheet codes are accepted, 2-06-02-01-001 and -014 to -018, after the null
            // or empty check.
            String sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (string.IsNullOrEmpty(sheetID))
            {
                return false;
            }

            if (sheetID == "2-06-02-01-001")//架台
            {
                return true;
            }
            if (sheetID == "2-06-02-01-014")//1型
            {
                return true;
            }
            if (sheetID == "2-06-02-01-015")//2型
            {
                return true;
            }
            if (sheetID == "2-06-02-01-016")//3型
            {
                return true;
            }
            if (sheetID == "2-06-02-01-017")//4型
            {
                return true;
            }
            if (sheetID == "2-06-02-01-018")//5型
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// バスダクト架台のフォルダ同士を比較
        /// </summary>
        /// <param name="partsID"></param>
        /// <returns></returns>
        public bool IsEqualFolderElRackJoint(PartsID partsID)
        {
            // A null argument returns false before it is dereferenced.
            if (partsID == null)
            {
                return false;
            }
            // Both parts must be on rack sheets, but not necessarily the same one.
            if (this.IsElRackJointPartsSheet() && partsID.IsElRackJointPartsSheet())
            {
                // Only FolderID decides the result, so folder "100" on sheet -014 equals folder
                // "100" on sheet -015.
                return this.FolderID == partsID.FolderID;
            }
            return false;
        }

        /// <summary>
        /// バリ取り作業のシートであるか
        /// </summary>
        /// <returns></returns>
        public bool IsBurringSheet()
        {
            // The four deburring codes are 2-01-01-03-004 to -007. Any other stripped value,
            // including an empty one, returns false.
            String sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (sheetID != "2-01-01-03-004" && sheetID != "2-01-01-03-005" && sheetID != "2-01-01-03-006" && sheetID != "2-01-01-03-007")//バリ取り作業シートID
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ジョイントパッキンであるか
        /// </summary>
        /// <returns></returns>
        public bool IsJointPacking()
        {
            // This is the union of the four single-type packing checks below plus the two MD
            // folders. The || chain stops at the first folder that matches.
            if (this.IsEqualFolder_Original(PartsID.GetCipJointPackingFolderPartsID())
                || this.IsEqualFolder_Original(PartsID.GetDCipTJointPackingFolderPartsID())
                || this.IsEqualFolder_Original(PartsID.GetDCipNSJointPackingFolderPartsID())
                || this.IsEqualFolder_Original(PartsID.GetDCipGXJointPackingFolderPartsID())
                || this.IsMdJointPacking())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ジョイントパッキンであるか CIPパッキン
        /// </summary>
        /// <returns></returns>
        public bool IsCipJointPacking()
        {
            return this.IsEqualFolder_Original(PartsID.GetCipJointPackingFolderPartsID());
        }

        /// <summary>
        /// ジョイントパッキンであるか DCIPT パッキン
        /// </summary>
        /// <returns></returns>
        public bool IsDCipTJointPacking()
        {
            return this.IsEqualFolder_Original(PartsID.GetDCipTJointPackingFolderPartsID());
        }

        /// <summary>
        /// ジョイントパッキンであるか DCIPNS パッキン
        /// </summary>
        /// <returns></returns>
        public bool IsDCipNSJointPacking()
        {
            return this.IsEqualFolder_Original(PartsID.GetDCipNSJointPackingFolderPartsID());
        }

        /// <summary>
        /// ジョイントパッキンであるか DCIPGX パッキン
        /// </summary>
        /// <returns></returns>
        public bool IsDCipGXJointPacking()
        {
            return this.IsEqualFolder_Original(PartsID.GetDCipGXJointPackingFolderPartsID());
        }

        /// <summary>
        /// MDジョイントパッキンであるか
        /// </summary>
        /// <returns></returns>
        public bool IsMdJointPacking()
        {
            // Two MD packing folder targets are tried in turn, and either one is enough.
            if (this.IsEqualFolder_Original(PartsID.GetMdJointPacking1FolderPartsID()))
            {
                return true;
            }
            else if (this.IsEqualFolder_Original(PartsID.GetMdJointPacking2FolderPartsID()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 親づぎ管Sカーブであるか
        /// </summary>
        /// <returns></returns>
        public bool IsSpiralScurve()
        {
            // A part that is not on a spiral part sheet is rejected before its folder is read, so
            // folder 119 on another sheet is false.
            if (!this.IsSpiralPartsSheet())
            {
                return false;
            }
            // Folders 119 and 129 both count here. Because the parametric check below accepts only
            // 129, every parametric S-curve also passes this check.
            if (this.FolderID == "119")
            {
                return true;
            }
            else if (this.FolderID == "129")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 親づぎ管パラメトリックSカーブであるか
        /// </summary>
        /// <returns></returns>
        public bool IsSpiralScurveParametric()
        {
            if (!this.IsSpiralPartsSheet())
            {
                return false;
            }
            // Only folder 129 is accepted, a subset of the S-curve folders.
            if (this.FolderID == "129")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// エッジ巻であるか
        /// </summary>
        /// <returns></returns>
        public bool IsEdgeWovenWire()
        {
            // The sheet must be a flange duct or TDC duct part, and the folder must be "113". For
            // example, sheet 2-02-01-01-011 with folder 113 gives true, while a ZN-only check is
            // not consulted.
            return (this.IsFlangeDuctParts() || this.IsTdcDuctParts()) && this.FolderID == "113";
        }

        /// <summary>
        /// 集塵管であるか
        /// </summary>
        /// <returns></returns>
        public bool IsCollectingPipeBend()
        {
            // Six collecting pipe bend sheets are tried in sequence: standard, short and long,
            // each with and without the CO variant. Any sheet match returns true.
            if (this.IsEqualSheet_Original(PartsID.GetCollectingPipeBendPartsID()))
            {
                return true;
            }
            if (this.IsEqualSheet_Original(PartsID.GetCollectingPipeBendWithCOCleanOutPartsID()))
            {
                return true;
            }
            if (this.IsEqualSheet_Original(PartsID.GetCollectingPipeBendShortPartsID()))
            {
                return true;
            }
            if (this.IsEqualSheet_Original(PartsID.GetCollectingPipeBendWithCOShortPartsID()))
            {
                return true;
            }
            if (this.IsEqualSheet_Original(PartsID.GetCollectingPipeBendLongPartsID()))
            {
                return true;
            }
            if (this.IsEqualSheet_Original(PartsID.GetCollectingPipeBendWithCOLongPartsID()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ダンパーであるか
        /// </summary>
        /// <returns></returns>
        public bool IsDamper()
        {
            // Each of the duct accessory checks from here to the canvas check takes a target from
            // a getter named for a folder but compares it with the sheet comparer. Which comparer
            // is used decides whether the folder in the target takes part in the match.
            return this.IsEqualSheet_Original(PartsID.GetDuctDamperFolderPartsID());
        }

        /// <summary>
        /// VAVであるか
        /// </summary>
        /// <returns></returns>
        public bool IsVAV()
        {
            return this.IsEqualSheet_Original(PartsID.GetDuctVAVFolderPartsID());
        }

        /// <summary>
        /// CAVであるか
        /// </summary>
        /// <returns></returns>
        public bool IsCAV()
        {
            return this.IsEqualSheet_Original(PartsID.GetDuctCAVFolderPartsID());
        }

        /// <summary>
        /// サイレントエルボーであるか
        /// </summary>
        /// <returns></returns>
        public bool IsSilentElbow()
        {
            return this.IsEqualSheet_Original(PartsID.GetDuctSilentElbowFolderPartsID());
        }

        /// <summary>
        /// サイレンサーであるか
        /// </summary>
        /// <returns></returns>
        public bool IsSilencer()
        {
            return this.IsEqualSheet_Original(PartsID.GetDuctSilencerFolderPartsID());
        }

        /// <summary>
        /// キャンバスであるか
        /// </summary>
        /// <returns></returns>
        public bool IsCanvas()
        {
            return this.IsEqualSheet_Original(PartsID.GetDuctCanvasFolderPartsID());
        }

        /// <summary>
        /// フランジダクトの部材であるか
        /// </summary>
        /// <returns></returns>
        public bool IsFlangeDuctParts()
        {
            String sheetIDConverted = RemoveSheetIDLanguagePrifix(this.SheetID);
            // The part fails as soon as its stripped sheet differs from all five listed codes.
            // Otherwise it is a flange duct part, whatever the folder.
            if (sheetIDConverted != "2-02-01-01-001"//スーパーダクト
                && sheetIDConverted != "2-02-01-01-002"//スーパーダクト(新TTF)
                && sheetIDConverted != "2-02-01-01-003"//フラットダクト
                && sheetIDConverted != "2-02-01-01-005"//あきらかん(L型タイプ)
                && sheetIDConverted != "2-02-01-01-016")//あきらかん(F形タイプ)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// TDCダクトの部材であるか
        /// </summary>
        /// <returns></returns>
        public bool IsTdcDuctParts()
        {
            String sheetIDConverted = RemoveSheetIDLanguagePrifix(this.SheetID);
            // Five TDC-group sheet codes are tested the same way. Sheets 011 and 012 also appear
            // in the ZN check below.
            if (sheetIDConverted != "2-02-01-01-011"//TDCダクト(標準)
                && sheetIDConverted != "2-02-01-01-012"//TDCダクト(強化)
                && sheetIDConverted != "2-02-01-01-013"//TDCダクト(スーパー)
                && sheetIDConverted != "2-02-01-01-015"//あきらかん(Z型タイプ)
                && sheetIDConverted != "2-02-01-01-018")//LAアングルサポート
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ZNダクトの部材であるか
        /// </summary>
        /// <returns></returns>
        public bool IsZnDuctParts()
        {
            String sheetIDConverted = RemoveSheetIDLanguagePrifix(this.SheetID);
            // The ZN set overlaps both other groups: 011 and 012 come from the TDC set, and 001
            // and 002 from the flange set. For example, sheet 2-02-01-01-011 is true for both the
            // TDC check and this one.
            if (sheetIDConverted != "2-02-01-01-011"//TDCダクト(標準)
                && sheetIDConverted != "2-02-01-01-012"//TDCダクト(強化)
                && sheetIDConverted != "2-02-01-01-001"//スーパーダクト
                && sheetIDConverted != "2-02-01-01-002")//スーパーダクト(新TTF)
            {
                return false;
            }
            return true;
        }
    }
}
