/*
 * Holds a three-level part identifier (sheet, folder, item) and converts it to and from a
 * backslash-separated text form that starts with "GUID". A sheet ID may begin with a two-character
 * code and a dash, such as "CN-" or "EN-". The *_Original members strip that code with
 * RemoveSheetIDLanguagePrifix before building strings or comparing, so the same part under
 * different language codes compares equal; the plain members compare the fields exactly.
 * GetPartsIDByLanguage and GetSheetIDByLanguage go the other way and add a code for a target
 * language, with JP getting none. The many Is* predicates classify a part by comparing its
 * stripped sheet ID, and sometimes its folder ID, against fixed values or reference IDs. The
 * GC.KeepAlive calls only keep the instance reachable up to that point and never change a result.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    [Serializable]
    public partial class PartsID
    {
        /// <summary>
        /// Sheet level of the ID, possibly with a leading language code; the *_Original members and
        /// most Is* checks strip that code before comparing.
        /// </summary>
        public string SheetID;
        public string FolderID;
        public string ItemID;

        /// <summary>
        /// Sentinel ItemID value that IsZeroPartsID tests for.
        /// </summary>
        public const string SizeZero = "SizeZero";
        /// <summary>
        /// Sentinel ItemID value that IsQuestionDispPartsID treats like an empty item.
        /// </summary>
        public const string SizeNone = "SizeNone";

        /// <summary>
        /// Copies the three fields from the source. A null source returns at once and leaves every
        /// field null, whereas the other constructors set empty strings, so code reading the fields
        /// cannot assume non-null.
        /// </summary>
        public PartsID(PartsID partsID)
        {
            if (partsID == null) return;
            SheetID = partsID.SheetID;
            FolderID = partsID.FolderID;
            ItemID = partsID.ItemID;

        }

        public PartsID(string sheetID, string folderID, string itemID)
        {
            SheetID = sheetID;
            FolderID = folderID;
            ItemID = itemID;

        }
        /// <summary>
        /// Builds a folder-level ID with an empty ItemID, so its FullID ends with a trailing
        /// backslash.
        /// </summary>
        public PartsID(string sheetID, string folderID)
        {
            SheetID = sheetID;
            FolderID = folderID;
            ItemID = "";
        }
        /// <summary>
        /// Parses text produced by FullID. All fields start as empty strings, so any input rejected
        /// below yields an ID for which IsEmpty returns true rather than one with null fields.
        /// </summary>
        public PartsID(string fullID)
        {
            SheetID = "";
            FolderID = "";
            ItemID = "";
            if (string.IsNullOrEmpty(fullID))
                return;

            // Only the leading text is checked, so anything not starting with "GUID" is ignored
            // silently and leaves all three fields empty.
            if (!fullID.StartsWith("GUID"))
                return;
            // For "GUID\\S1\\F2\\I3" the split gives ["GUID","S1","F2","I3"]; element 0 is the
            // marker and is skipped, and the next three become SheetID, FolderID and ItemID.
            string[] ss = fullID.Split('\\');
            if (ss == null)
                return;

            // Each index is guarded, so short input such as "GUID\\S1" fills only SheetID and
            // leaves the rest empty; any parts after the fourth are dropped.
            if (ss.Length > 1)
            {
                SheetID = ss[1];
            }

            if (ss.Length > 2)
            {
                FolderID = ss[2];
            }
            if (ss.Length > 3)
            {
                ItemID = ss[3];
            }
        }
        public PartsID()
        {
            SheetID = "";
            FolderID = "";
            ItemID = "";

        }
        /// <summary>
        /// Produces "GUID\\Sheet\\Folder\\Item" with the sheet's language code kept; the
        /// string-parsing constructor reads it back into the same three fields, and an empty item
        /// gives a trailing backslash that parses back to "".
        /// </summary>
        public string FullID
        {
            get
            {
				string tRet = "GUID\\" + SheetID + "\\" + FolderID + "\\" + ItemID;
			    GC.KeepAlive(this);
				return tRet; 
             }
        }
        /// <summary>
        /// Same form as FullID but stops after the folder level, so it contains no item part.
        /// </summary>
        public string FolderFullID
        {
            get
            {
                string tRet = "GUID\\" + SheetID + "\\" + FolderID;
                GC.KeepAlive(this);
                return tRet;
            }
        }

        /// <summary>
        /// FullID without the leading "GUID" marker; this string does not parse back through the
        /// string constructor, because that constructor requires the marker.
        /// </summary>
        public string FullIDWithoutGUID
        {
            get
            {
                string tRet = SheetID + "\\" + FolderID + "\\" + ItemID;
                GC.KeepAlive(this);
                return tRet;
            }
        }

        /// <summary>
        /// Sheet ID with any language code removed; for "EN-1-02" this yields "1-02".
        /// </summary>
        public string SheetID_Original
        {
            get
            {
                string tRet = RemoveSheetIDLanguagePrifix(SheetID);
                GC.KeepAlive(this);
                return tRet; 
            }
        }
        /// <summary>
        /// FullID built from the stripped sheet ID, so IDs that differ only in language code
        /// produce identical strings.
        /// </summary>
        public string FullID_Original
        {
            get
            {
                string tRet = "GUID\\" + RemoveSheetIDLanguagePrifix(SheetID) + "\\" + FolderID + "\\" + ItemID;
                GC.KeepAlive(this);
                return tRet;
            }
        }
        public string FolderFullID_Original
        {
            get
            {
                string sid = RemoveSheetIDLanguagePrifix(SheetID);
                GC.KeepAlive(this);
                string tRet = "GUID\\" + sid + "\\" + FolderID;
                GC.KeepAlive(this);
                return tRet;
            }
        }

        public string FullIDWithoutGUID_Original
        {
            get
            {
                string tRet = RemoveSheetIDLanguagePrifix(SheetID) + "\\" + FolderID + "\\" + ItemID;
                GC.KeepAlive(this);
                return tRet;
            }
        }

        /// <summary>
        /// Builds an empty instance and fills it through Copy. The fields are strings and are
        /// reassigned, not shared as mutable state, so later changes to either object do not affect
        /// the other.
        /// </summary>
        public PartsID Clone()
        {
            PartsID tPartsID = new PartsID();
            tPartsID.Copy(this);
            return tPartsID;
        }
        /// <summary>
        /// Overwrites all three fields from the source; a null source is ignored and this instance
        /// stays unchanged.
        /// </summary>
        public void Copy(PartsID partsID)
        {
            if (partsID == null)
                return;
            SheetID = partsID.SheetID;
            FolderID = partsID.FolderID;
            ItemID = partsID.ItemID;

        }

        /// <summary>
        /// Removes the first three characters when the third character is a dash. "CN-1-02-01"
        /// gives "1-02-01", while "1-01-01-11-001" is returned unchanged because its third
        /// character is '0'. Null, empty or strings shorter than four characters come back as they
        /// are.
        /// </summary>
        public static string RemoveSheetIDLanguagePrifix(string sheetID)
        {
            if (string.IsNullOrEmpty(sheetID) || sheetID.Length < 4)
                return sheetID;

            // Only the dash position is tested, not the letters in front of it, so any two
            // characters followed by a dash are stripped.
            if (sheetID[2] == '-')
            {
                string str = sheetID.Substring(3);
                return str;
            }
            return sheetID;
        }

        /// <summary>
        /// Sheet and folder must match exactly, with no language stripping and an ordinal
        /// comparison, so null and "" count as different at these levels.
        /// </summary>
        public bool IsEqual(string sheetID, string folderID, string itemID)
        {
            bool bRet;
            if (sheetID == SheetID && folderID == FolderID)
            {
                // At item level alone, null and "" count as the same, so a folder-level ID with an
                // empty item still equals one whose item is null.
                if (itemID == ItemID || (string.IsNullOrEmpty(itemID) && string.IsNullOrEmpty(ItemID)))
                {
                    bRet = true;
                }
                else
                {
                    bRet = false;
                }
            }
            else
            {
                bRet = false;
            }
            GC.KeepAlive(this);
            return bRet;
        }
        /// <summary>
        /// A null argument gives false instead of comparing against null fields.
        /// </summary>
        public bool IsEqual(PartsID partsID)
        {
            return partsID != null && IsEqual(partsID.SheetID, partsID.FolderID, partsID.ItemID);
        }
        /// <summary>
        /// Exact sheet comparison: "CN-1-02" and "1-02" do not match here; IsEqualSheet_Original
        /// treats them as equal.
        /// </summary>
        public bool IsEqualSheet(PartsID partsID)
        {
            bool bRet = false;
            if(partsID != null)
            {
                if(partsID.SheetID == SheetID)
                {
                    bRet = true;
                }
            }
            GC.KeepAlive(this);
            return bRet;
        }
        /// <summary>
        /// True as soon as any list entry shares this ID's sheet and folder; a null or empty list
        /// gives false, and null entries are skipped by the single-ID overload.
        /// </summary>
        public bool IsEqualFolder(List<PartsID> partslist)
        {
            if (partslist != null)
            {
                for (int i = 0; i < partslist.Count; i++)
                {
                    if (IsEqualFolder(partslist[i]))
                        return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Ignores ItemID, so every item inside the same sheet and folder matches.
        /// </summary>
        public bool IsEqualFolder(string sheetID, string folderID)
        {
            bool bRet;
            if (sheetID == SheetID && folderID == FolderID)
            {
                bRet = true;
            }
            else
            {
                bRet = false;
            }
            GC.KeepAlive(this);
            return bRet;
        }
        public bool IsEqualFolder(PartsID partsID)
        {
            return partsID != null && IsEqualFolder(partsID.SheetID, partsID.FolderID);
        }

        /// <summary>
        /// Strips the language code from both sheet IDs before comparing, so "CN-1-02-01" and
        /// "1-02-01" match when folder and item also match. Folder and item follow the same rules
        /// as IsEqual.
        /// </summary>
        public bool IsEqual_Original(string sheetID, string folderID, string itemID)
        {
            bool bRet;
            string frontSheet = RemoveSheetIDLanguagePrifix(sheetID);
            string backSheet = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (frontSheet == backSheet && folderID == FolderID)
            {
                if (itemID == ItemID || (string.IsNullOrEmpty(itemID) && string.IsNullOrEmpty(ItemID)))
                {
                    bRet = true;
                }
                else
                {
                    bRet = false;
                }
            }
            else
            {
                bRet = false;
            }
            GC.KeepAlive(this);
            return bRet;
        }
        public bool IsEqual_Original(PartsID partsID)
        {
            return partsID != null && IsEqual_Original(partsID.SheetID, partsID.FolderID, partsID.ItemID);
        }

        /// <summary>
        /// Sheet-only comparison after stripping the language code on both sides; folder and item
        /// are ignored.
        /// </summary>
        public bool IsEqualSheet_Original(PartsID partsID)
        {
            bool bRet = false;
            if (partsID != null)
            {
                string frontSheet = RemoveSheetIDLanguagePrifix(SheetID);
                GC.KeepAlive(this);
                string backSheet = RemoveSheetIDLanguagePrifix(partsID.SheetID);
                GC.KeepAlive(partsID);

                if (backSheet == frontSheet)
                {
                    bRet = true;
                }
            }
            GC.KeepAlive(this);
            return bRet;
        }
        /// <summary>
        /// True when any entry matches this ID's stripped sheet and folder; a null or empty list
        /// gives false.
        /// </summary>
        public bool IsEqualFolder_Original(List<PartsID> partslist)
        {
            if (partslist != null)
            {
                for (int i = 0; i < partslist.Count; i++)
                {
                    if (IsEqualFolder_Original(partslist[i]))
                        return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Same as IsEqualFolder but with language codes removed from both sheet IDs first.
        /// </summary>
        public bool IsEqualFolder_Original(string sheetID, string folderID)
        {
            string frontSheet = RemoveSheetIDLanguagePrifix(sheetID);
            string backSheet = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            bool bRet;
            if (frontSheet == backSheet && folderID == FolderID)
            {
                bRet = true;
            }
            else
            {
                bRet = false;
            }
            GC.KeepAlive(this);
            return bRet;
        }
        public bool IsEqualFolder_Original(PartsID partsID)
        {
            return partsID != null && IsEqualFolder_Original(partsID.SheetID, partsID.FolderID);
        }
        /// <summary>
        /// Compares sheet IDs after stripping the language code and then removing "DZJ-" from both.
        /// If either side is empty after stripping, the result is false, even when both are empty.
        /// </summary>
        public bool IsEqualSheet_OriginalAndChineseVersion(PartsID partsID)
        {
            if (partsID == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            string frontSheet = RemoveSheetIDLanguagePrifix(partsID.SheetID);
            GC.KeepAlive(partsID);
            if (string.IsNullOrEmpty(frontSheet))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Replace removes every occurrence of "DZJ-" anywhere in the string, not only at the
            // start.
            frontSheet = frontSheet.Replace("DZJ-", "");
            string backSheet = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(backSheet))
            {
                GC.KeepAlive(this);
                return false;
            }
            backSheet = backSheet.Replace("DZJ-", "");

            bool bRet = frontSheet == backSheet;
            GC.KeepAlive(this);
            return bRet;
        }

        /// <summary>
        /// Returns a new copy whose sheet ID carries the code for the target language; this
        /// instance is not modified. For the sheet "EN-1-02" and CN, the result is "CN-1-02"; for
        /// JP, it is "1-02" with no code.
        /// </summary>
        public PartsID GetPartsIDByLanguage(SpotPartsTreeLanguage language)
        {
            PartsID ret = new PartsID();
            ret.Copy(this);
            string sheetPartOriginal = RemoveSheetIDLanguagePrifix(ret.SheetID);
            GC.KeepAlive(ret);
            ret.SheetID = sheetPartOriginal;

            // An empty sheet ID is left empty instead of becoming a bare "CN-".
            if (!string.IsNullOrEmpty(sheetPartOriginal) && language != SpotPartsTreeLanguage.JP)
            {
                ret.SheetID = language.ToString() + "-" + sheetPartOriginal;
            }

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Returns a copy with the language code removed, the same as the JP case of the overload
        /// above.
        /// </summary>
        public PartsID GetPartsIDByLanguage()
        {
            PartsID ret = new PartsID();
            ret.Copy(this);
            string sheetPartOriginal = RemoveSheetIDLanguagePrifix(ret.SheetID);
            GC.KeepAlive(ret);
            ret.SheetID = sheetPartOriginal;
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Static version of the language conversion. The enum name is used as the code, so EN
        /// turns "CN-1-02" into "EN-1-02", while JP or an empty input gets no code.
        /// </summary>
        public static string GetSheetIDByLanguage(string sheetID, SpotPartsTreeLanguage language)
        {
            string sheetPartOriginal = RemoveSheetIDLanguagePrifix(sheetID);
            if (!string.IsNullOrEmpty(sheetPartOriginal) && language != SpotPartsTreeLanguage.JP)
            {
                sheetPartOriginal = language.ToString() + "-" + sheetPartOriginal;
            }
            return sheetPartOriginal;
        }

        public static string GetSheetIDByLanguage(string sheetID)
        {
            return RemoveSheetIDLanguagePrifix(sheetID);
        }

        /// <summary>
        /// Reads the language from the sheet's leading code. Only "CN-" and "EN-" are recognised;
        /// any other code, or none, reports JP.
        /// </summary>
        public static SpotPartsTreeLanguage GetPartsLanguage(string sheetID)
        {
            if (sheetID.StartsWith("CN-"))
                return SpotPartsTreeLanguage.CN;
            if (sheetID.StartsWith("EN-"))
                return SpotPartsTreeLanguage.EN;
            return SpotPartsTreeLanguage.JP;
        }
        public SpotPartsTreeLanguage GetPartsLanguage()
        {
            SpotPartsTreeLanguage ret = GetPartsLanguage(SheetID);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// The default language is always JP; this matches the language that receives no code in
        /// GetSheetIDByLanguage.
        /// </summary>
        public static SpotPartsTreeLanguage GetDefinLanguage()
        {
            //固定
            return SpotPartsTreeLanguage.JP;
        }


        /// <summary>
        /// Empty means a missing sheet or folder; ItemID is not considered, so a folder-level ID
        /// with no item is not empty.
        /// </summary>
        public bool IsEmpty()
        {
            if (string.IsNullOrEmpty(SheetID))
                return true;
            if (string.IsNullOrEmpty(FolderID))
                return true;
            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// True for both null and "" item IDs.
        /// </summary>
        public bool IsEmptyItemID()
        {
            if (string.IsNullOrEmpty(ItemID))
                return true;
            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// True only for a luminous sheet that does not end in "_90"; the private helper reports
        /// that suffix through its ref flag.
        /// </summary>
        public bool IsLpLuminousSheetUpper2025()
        {
            bool isOldLuminousSheet = false;
            return IsLpLuminousSheet(ref isOldLuminousSheet) && !isOldLuminousSheet;
        }
        /// <summary>
        /// Checks the raw SheetID without stripping a language code, so a sheet with a leading code
        /// does not count as luminous.
        /// </summary>
        private bool IsLpLuminousSheet(ref bool isOldLuminousSheet)
        {
            isOldLuminousSheet = false;
            if (string.IsNullOrEmpty(SheetID))
            {
                GC.KeepAlive(this);
                return false;
            }
            bool isLuminous = SheetID.StartsWith("LORVOLIN_EL_");
            // The Substring cannot fail here: the && evaluates it only after StartsWith has
            // succeeded, and that guarantees a length well over three.
            if (isLuminous && (SheetID.Substring(SheetID.Length - 3) == "_90"))
            {
                isOldLuminousSheet = true;
            }
            GC.KeepAlive(this);
            return isLuminous;
        }

        public bool IsLpLuminousSheet()
        {
            bool isOldLuminousSheet = false;
            return IsLpLuminousSheet(ref isOldLuminousSheet);
        }


        /// <summary>
        /// Like the luminous check, this tests the raw SheetID, so a language code in front
        /// prevents a match.
        /// </summary>
        public bool IsLpMachineSheet()
        {
            if (string.IsNullOrEmpty(SheetID))
            {
                GC.KeepAlive(this);
                return false;
            }
            bool isMachine = SheetID.StartsWith("LORVOLIN_HVAC_");
            GC.KeepAlive(this);
            return isMachine;
        }


        /// <summary>
        /// True for an empty item, for the SizeNone sentinel, or for the JP question reference ID
        /// when compared with language codes stripped. Reading ItemID first means a null argument
        /// is not handled.
        /// </summary>
        public static bool IsQuestionDispPartsID(PartsID partsID)
        {
            if(string.IsNullOrEmpty(partsID.ItemID))
            {
                GC.KeepAlive(partsID);
                return true;
            }
            if(partsID.ItemID == SizeNone)
            {
                return true;
            }
            return partsID.IsEqual_Original(GetQuestionPartsID(SpotPartsTreeLanguage.JP));
        }
        public bool IsQuestionDispPartsID()
        {
            return IsQuestionDispPartsID(this);
        }

        /// <summary>
        /// Unlike the display check, an empty item or SizeNone does not count by itself; the full
        /// stripped ID must match the reference.
        /// </summary>
        public bool IsQuestionPartsID()
        {
            bool bRet = IsEqual_Original(GetQuestionPartsID(SpotPartsTreeLanguage.JP));
            GC.KeepAlive(this);
            return bRet;
        }

        /// <summary>
        /// Folder-level variant: any item within the reference ID's stripped sheet and folder
        /// matches.
        /// </summary>
        public static bool IsQuestionFolderPartsID(PartsID partsID)
        {
            return partsID.IsEqualFolder_Original(GetQuestionPartsID(SpotPartsTreeLanguage.JP));
        }

        /// <summary>
        /// Only an exact SizeZero item matches; sheet and folder are not checked.
        /// </summary>
        public bool IsZeroPartsID()
        {
            if(ItemID == SizeZero)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Only the sheet level is compared, so the empty folder in the reference ID has no effect,
        /// and any language code on this ID is stripped first.
        /// </summary>
        public static bool IsRefrigerant2Pipe(PartsID partsID)
        {
            return partsID.IsEqualSheet_Original(new PartsID("1-01-01-11-001", ""));
        }
        public bool IsRefrigerant2Pipe()
        {
            return IsRefrigerant2Pipe(this);
        }


        public static bool IsRefrigerant3Pipe(PartsID partsID)
        {
            return partsID.IsEqualSheet_Original(new PartsID("1-01-01-11-002", ""));
        }
        public bool IsRefrigerant3Pipe()
        {
            return IsRefrigerant3Pipe(this);
        }


        public static bool IsRefrigerant2AluminumPipe(PartsID partsID)
        {
            return partsID.IsEqualSheet_Original(new PartsID("1-01-01-11-011", ""));
        }
        public bool IsRefrigerant2AluminumPipe()
        {
            return IsRefrigerant2AluminumPipe(this);
        }


        public static bool IsRefrigerant3AluminumPipe(PartsID partsID)
        {
            return partsID.IsEqualSheet_Original(new PartsID("1-01-01-11-012", ""));
        }
        public bool IsRefrigerant3AluminumPipe()
        {
            return IsRefrigerant3AluminumPipe(this);
        }


        /// <summary>
        /// Unlike the pipe checks above, this compares at sheet and folder level against the
        /// reference returned by GetRefrigerantSinglePipeFolderPartsID.
        /// </summary>
        public static bool IsRefrigerantSinglePipe(PartsID partsID)
        {
            return partsID.IsEqualFolder_Original(GetRefrigerantSinglePipeFolderPartsID());
        }
        public bool IsRefrigerantSinglePipe()
        {
            return IsRefrigerantSinglePipe(this);
        }


        /// <summary>
        /// Matches if the stripped sheet equals any one of four fixed sheet IDs; folder and item
        /// are not checked.
        /// </summary>
        public static bool IsFlangeDuct(PartsID partsID)
        {
            if (partsID.IsEqualSheet_Original(new PartsID("1-02-01-01-001", "")))
                return true;
            if (partsID.IsEqualSheet_Original(new PartsID("1-02-01-01-003", "")))
                return true;
            if (partsID.IsEqualSheet_Original(new PartsID("1-02-01-01-005", "")))
                return true;
            if (partsID.IsEqualSheet_Original(new PartsID("1-02-01-01-007", "")))
                return true;
            return false;
        }
        public bool IsFlangeDuct()
        {
            return IsFlangeDuct(this);
        }


        /// <summary>
        /// Same pattern as IsFlangeDuct, using a separate set of four sheet IDs.
        /// </summary>
        public static bool IsTdcDuct(PartsID partsID)
        {
            if (partsID.IsEqualSheet_Original(new PartsID("1-02-01-01-002", "")))
                return true;
            if (partsID.IsEqualSheet_Original(new PartsID("1-02-01-01-004", "")))
                return true;
            if (partsID.IsEqualSheet_Original(new PartsID("1-02-01-01-006", "")))
                return true;
            if (partsID.IsEqualSheet_Original(new PartsID("1-02-01-01-008", "")))
                return true;
            return false;
        }

        public bool IsTdcDuct()
        {
            return IsTdcDuct(this);
        }


        /// <summary>
        /// Folder-level match against the reference from GetDuctNewhopeFolderPartsID, with language
        /// codes stripped on both sides.
        /// </summary>
        public bool IsNewhope()
        {
            bool bRet = IsEqualFolder_Original(GetDuctNewhopeFolderPartsID());
            GC.KeepAlive(this);
            return bRet;
        }


        /// <summary>
        /// The static form tests only the stripped sheet ID against two values, while the instance
        /// form below compares sheet and folder against a reference, so the two can give different
        /// answers for the same part.
        /// </summary>
        public static bool IsDuctFlexible(string sheetID)
        {
            return ((RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-04-001") || (RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-04-002"));
        }

        public bool IsDuctFlexible()
        {
            bool bRet = IsEqualFolder_Original(GetDuctFlexibleFolderPartsID());
            GC.KeepAlive(this);
            return bRet;
        }


        /// <summary>
        /// The reference is requested for JP, but IsEqualFolder_Original strips codes on both
        /// sides, so this ID matches whatever language code it carries.
        /// </summary>
        public bool IsCircleNeck()
        {
            bool bRet;
            PartsID tPartsID = GetDuctCircleNeckFolderPartsID(SpotPartsTreeLanguage.JP);
            bRet = IsEqualFolder_Original(tPartsID);
            GC.KeepAlive(this);
            return bRet;
        }
        public bool IsRectNeck()
        {
            bool bRet;
            PartsID tPartsID = GetDuctRectNeckFolderPartsID(SpotPartsTreeLanguage.JP);
            bRet = IsEqualFolder_Original(tPartsID);
            GC.KeepAlive(this);
            return bRet;
        }
        /// <summary>
        /// True for either a circle or a rectangle neck.
        /// </summary>
        public bool IsNeck()
        {
            return (IsCircleNeck() || IsRectNeck());
        }


        /// <summary>
        /// Exact match on the stripped sheet ID; the folder is ignored.
        /// </summary>
        public bool IsSprinklerFlex()
        {
            return (RemoveSheetIDLanguagePrifix(SheetID) == "1-01-01-10-003");
        }


        public bool IsDrainHose()
        {
            return (RemoveSheetIDLanguagePrifix(SheetID) == "1-01-01-10-002");
        }


        /// <summary>
        /// Prefix match, so every sheet whose stripped ID starts with this family string counts,
        /// whatever follows it.
        /// </summary>
        public bool IsSafetyValve()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (!string.IsNullOrEmpty(spaceHousingSheetID))
            {
                bool bRet = spaceHousingSheetID.StartsWith("2-01-02-07");
                GC.KeepAlive(this);
                return bRet;
            }
            GC.KeepAlive(this);
            return false;
        }
        public bool IsStrainer()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (!string.IsNullOrEmpty(spaceHousingSheetID))
            {
                bool bRet = spaceHousingSheetID.StartsWith("2-01-02-20");
                GC.KeepAlive(this);
                return bRet;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Needs both the exact stripped sheet ID and one of the two folder IDs, so other folders
        /// in the same sheet do not match.
        /// </summary>
        public bool IsGaugeLStem()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (!string.IsNullOrEmpty(spaceHousingSheetID) && spaceHousingSheetID == "2-01-02-24-502" && (FolderID == "106" || FolderID == "108"))
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Exact stripped-sheet match; the empty check only gives an early false for a missing
        /// sheet.
        /// </summary>
        public bool IsGasolineTrap()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (!string.IsNullOrEmpty(spaceHousingSheetID))
            {
                bool bRet = spaceHousingSheetID == "2-01-02-28-513";
                GC.KeepAlive(this);
                return bRet;
            }
            GC.KeepAlive(this);
            return false;
        }
        public bool IsGreaseTrap()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (!string.IsNullOrEmpty(spaceHousingSheetID))
            {
                bool bRet = spaceHousingSheetID == "2-01-02-28-512";
                GC.KeepAlive(this);
                return bRet;
            }
            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// Box checks below compare the stripped sheet ID with one fixed value each and ignore
        /// folder and item.
        /// </summary>
        public bool IsMeterBox()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (!string.IsNullOrEmpty(spaceHousingSheetID))
            {
                bool bRet = spaceHousingSheetID == "2-03-16-01-001";
                GC.KeepAlive(this);
                return bRet;
            }
            GC.KeepAlive(this);
            return false;
        }
        public bool IsValveBox()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (!string.IsNullOrEmpty(spaceHousingSheetID))
            {
                bool bRet = spaceHousingSheetID == "2-03-16-01-002";
                GC.KeepAlive(this);
                return bRet;
            }
            GC.KeepAlive(this);
            return false;
        }
        public bool IsWateringPlugBox()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (!string.IsNullOrEmpty(spaceHousingSheetID))
            {
                bool bRet = spaceHousingSheetID == "2-03-16-01-003";
                GC.KeepAlive(this);
                return bRet;
            }
            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// Each of the two sheets accepts only its own pair of folders; for example, folder "113"
        /// matches under the second sheet but not under the first.
        /// </summary>
        public bool IsRefrigerantPipeRackStand()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(spaceHousingSheetID))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (spaceHousingSheetID == "2-03-15-01-001")
            {
                bool bRet1 = FolderID == "111" || FolderID == "115";
                GC.KeepAlive(this);
                return bRet1;
            }
            if (spaceHousingSheetID == "2-03-15-01-002")
            {
                bool bRet2 = FolderID == "113" || FolderID == "116";
                GC.KeepAlive(this);
                return bRet2;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Matches only folder "100" within this one stripped sheet ID.
        /// </summary>
        public bool IsPipeCoverStraightRectangle()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(spaceHousingSheetID))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (spaceHousingSheetID == "2-03-15-01-003")
            {
                bool bRet = FolderID == "100";
                GC.KeepAlive(this);
                return bRet;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Same rule as the rectangle cover, using a different sheet ID.
        /// </summary>
        public bool IsPipeCoverStraightCircle()
        {
            string spaceHousingSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            GC.KeepAlive(this);
            if (string.IsNullOrEmpty(spaceHousingSheetID))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (spaceHousingSheetID == "2-03-15-01-004")
            {
                bool bRet = FolderID == "100";
                GC.KeepAlive(this);
                return bRet;
            }
            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// Tests only the folder; the sheet is ignored, so any sheet with folder "101" qualifies.
        /// </summary>
        public bool IsHighPressureDuctFolder()
        {
            bool bRet = FolderID == "101";
            GC.KeepAlive(this);
            return bRet;
        }

        /// <summary>
        /// Folder-only test for "100"; the same folder value also appears in the pipe cover checks,
        /// where the sheet is checked as well.
        /// </summary>
        public bool IsLowPressureDuctFolder()
        {
            bool bRet = FolderID == "100";
            GC.KeepAlive(this);
            return bRet;
        }
    }
}
