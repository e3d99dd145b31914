/*
 * Classifies a PartsID by comparing its SheetID and FolderID strings against fixed ID literals. It
 * answers yes/no questions for ducts, electrical racks, bus ducts, conduit pipes and their joints,
 * diffusers, U-bolts, hanging bands and hangers. Most instance checks pass SheetID through
 * RemoveSheetIDLanguagePrifix and compare the result with ==, so a null result yields false
 * instead of throwing. The rest delegate to IsEqualFolder_Original or an IsEqualSheet_* method,
 * passing either a PartsID from a Get...PartsID helper or a literal sheet and folder pair. Many
 * checks are layered: a sheet-level test runs first, then FolderID picks the subtype.
 */
using System;

namespace ValleLia.Tools
{
    public partial class PartsID
    {
        /// <summary>
        /// True when the stripped sheet ID equals either of two literals. String == with a null
        /// operand returns false, so a SheetID that strips to null is simply not a match.
        /// </summary>
        public bool IsSusDuctParts()
        {
            var sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if ((sheetID == "2-02-01-01-013")||(sheetID == "2-02-01-01-003")){
                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows the same pattern as IsSusDuctParts with its own pair of IDs.
        /// </summary>
        public bool IsGalDuctParts()
        {
            var sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if ((sheetID == "2-02-01-01-015")||(sheetID == "2-02-01-01-005"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The pairs used by the three duct-material checks are disjoint, so a part matches at most
        /// one of IsSusDuctParts, IsGalDuctParts and IsVinylChlorideDuctParts.
        /// </summary>
        public bool IsVinylChlorideDuctParts()
        {
            var sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if ((sheetID == "2-02-01-01-018") || (sheetID == "2-02-01-01-016"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Static, and it compares the argument exactly as passed, without calling
        /// RemoveSheetIDLanguagePrifix as the instance checks do. Callers must supply the ID in the
        /// form the literals use.
        /// </summary>
        public static bool IsSpiralDuctKurimotoSheetID(string sheetID)
        {
            if ((sheetID == "2-02-01-02-101")||(sheetID == "2-02-01-02-102")||(sheetID == "2-02-01-02-103"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same contract as the static check above, with no prefix stripping. Its three IDs differ
        /// from that method's three, so a sheet ID satisfies at most one of the two.
        /// </summary>
        public static bool IsSpiralDuctFukagawaSheetID(string sheetID)
        {
            if ((sheetID == "2-02-01-02-004")|| 
                (sheetID == "2-02-01-02-005")|| 
                (sheetID == "2-02-01-02-006"))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Matches six literal rack sheet IDs. For example, "1-03-01-01-011" returns true, while
        /// "1-03-01-01-002" falls through every test to false.
        /// </summary>
        public bool IsElRack()
        {
            var sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            // The == tests below already give false for null or empty input, so this guard only
            // returns early in that case.
            if (string.IsNullOrEmpty(sheetID) == true)
            {
                return false;
            }
            if (sheetID == "1-03-01-01-001")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-011")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-012")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-013")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-014")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-015")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The result depends entirely on IsEqualFolder_Original and the PartsID that
        /// GetElDuctFolderPartsID returns. Nothing is compared here directly.
        /// </summary>
        public bool IsElDuct()
        {
            return this.IsEqualFolder_Original(GetElDuctFolderPartsID());
        }

        public bool IsElLaceway()
        {
            return this.IsEqualFolder_Original(GetElLacewayFolderPartsID());
        }

        /// <summary>
        /// Matches seven non-contiguous IDs under the same prefix as IsElRack. The two lists share
        /// no value, so a sheet ID is never both a rack and a bus duct here.
        /// </summary>
        public bool IsElBusduct()
        {
            var sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (string.IsNullOrEmpty(sheetID) == true)
            {
                return false;
            }
            if (sheetID == "1-03-01-01-004")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-006")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-007")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-008")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-016")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-017")
            {
                return true;
            }
            if (sheetID == "1-03-01-01-010")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The thin, thick and flexible pipe checks all delegate to IsEqualFolder_Original with a
        /// PartsID from their own Get...FolderPartsID helper.
        /// </summary>
        public bool IsElPipeThin()
        {
            return this.IsEqualFolder_Original(GetElPipeThinFolderPartsID());
        }
        public bool IsElPipeThick()
        {
            return this.IsEqualFolder_Original(GetElPipeThickFolderPartsID());
        }

        public bool IsElFlexiblePipe()
        {
            return this.IsEqualFolder_Original(GetElFlexiblePipeFolderPartsID());
        }
        /// <summary>
        /// Passes a literal sheet and folder pair straight to IsEqualFolder_Original.
        /// "1-03-01-02-030" is not among the IDs that GetElPipeNonUseToNewPartsID converts.
        /// </summary>
        public bool IsElPipeThick2()
        {
            return this.IsEqualFolder_Original("1-03-01-02-030", "100");
        }
        /// <summary>
        /// Accepts a source ID and the replacement that GetElPipeNonUseToNewPartsID maps it to.
        /// Here "1-03-01-02-004" maps to "1-03-01-02-020", both with folder "100", so this check
        /// stays true after the conversion.
        /// </summary>
        public bool IsElPipe1()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-004", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-020", "100"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Each of IsElPipe1 to IsElPipe13 pairs one source ID (004 to 016) with its mapped
        /// replacement. Changing a pair in the mapping means changing the matching IsElPipeN too.
        /// </summary>
        public bool IsElPipe2()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-005", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-025", "100"))
            {
                return true;
            }
            return false;
        }
        public bool IsElPipe3()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-006", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-026", "100"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The replacement IDs are not in ascending order across the numbered checks: here 007
        /// pairs with 019, not 020.
        /// </summary>
        public bool IsElPipe4()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-007", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-019", "100"))
            {
                return true;
            }
            return false;
        }
        public bool IsElPipe5()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-008", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-017", "100"))
            {
                return true;
            }
            return false;
        }
        public bool IsElPipe6()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-009", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-018", "100"))
            {
                return true;
            }
            return false;
        }
        public bool IsElPipe7()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-010", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-024", "100"))
            {
                return true;
            }
            return false;
        }
        public bool IsElPipe8()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-011", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-022", "100"))
            {
                return true;
            }
            return false;
        }
        public bool IsElPipe9()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-012", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-023", "100"))
            {
                return true;
            }
            return false;
        }
        public bool IsElPipe10()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-013", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-029", "100"))
            {
                return true;
            }
            return false;
        }
        public bool IsElPipe11()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-014", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-021", "100"))
            {
                return true;
            }
            return false;
        }
        public bool IsElPipe12()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-015", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-027", "100"))
            {
                return true;
            }
            return false;
        }
        public bool IsElPipe13()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-016", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-028", "100"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// "1-03-01-02-031" has no counterpart in the conversion table. Like IsElPipeThick2, this
        /// check matches a single ID.
        /// </summary>
        public bool IsElPipe14()
        {
            return this.IsEqualFolder_Original("1-03-01-02-031", "100");
        }

        /// <summary>
        /// Maps one of thirteen source IDs, each with folder "100", to its replacement and returns
        /// a new PartsID for it. For example, ("1-03-01-02-007", "100") yields ("1-03-01-02-019",
        /// "100").
        /// </summary>
        public PartsID GetElPipeNonUseToNewPartsID()
        {
            // The source IDs in this chain are all distinct, so the order of the branches does not
            // change which result is returned.
            if (this.IsEqualFolder_Original("1-03-01-02-004", "100"))
            {
                return new PartsID("1-03-01-02-020", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-005", "100"))
            {
                return new PartsID("1-03-01-02-025", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-006", "100"))
            {
                return new PartsID("1-03-01-02-026", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-007", "100"))
            {
                return new PartsID("1-03-01-02-019", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-008", "100"))
            {
                return new PartsID("1-03-01-02-017", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-009", "100"))
            {
                return new PartsID("1-03-01-02-018", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-010", "100"))
            {
                return new PartsID("1-03-01-02-024", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-011", "100"))
            {
                return new PartsID("1-03-01-02-022", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-012", "100"))
            {
                return new PartsID("1-03-01-02-023", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-013", "100"))
            {
                return new PartsID("1-03-01-02-029", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-014", "100"))
            {
                return new PartsID("1-03-01-02-021", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-015", "100"))
            {
                return new PartsID("1-03-01-02-027", "100");
            }
            else if (this.IsEqualFolder_Original("1-03-01-02-016", "100"))
            {
                return new PartsID("1-03-01-02-028", "100");
            }
            // Reached for any other sheet, and for a listed sheet whose folder is not "100".
            // Callers must handle the null.
            return null;
        }

        /// <summary>
        /// Lists the same thirteen source pairs as the branches of GetElPipeNonUseToNewPartsID.
        /// Entries must be added or removed in both places together to keep them in step.
        /// </summary>
        public bool IsElPipeNonUsePartsID()
        {
            if (this.IsEqualFolder_Original("1-03-01-02-004", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-005", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-006", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-007", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-008", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-009", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-010", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-011", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-012", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-013", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-014", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-015", "100") ||
                this.IsEqualFolder_Original("1-03-01-02-016", "100"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The pipe joint and bend checks use sheet-level comparisons (IsEqualSheet_*), not the
        /// folder-level IsEqualFolder_Original used for the pipes themselves.
        /// </summary>
        public bool IsElPipeThinJoint()
        {
            return this.IsEqualSheet_OriginalAndChineseVersion(GetElPipeThinJointFolderPartsID());
        }
        public bool IsElPipeThickJoint()
        {
            return this.IsEqualSheet_OriginalAndChineseVersion(GetElPipeThickJointFolderPartsID());
        }
        public bool IsElFlexiblePipeBend()
        {
            return this.IsEqualSheet_Original(GetElFlexiblePipeBendFolderPartsID());
        }
        /// <summary>
        /// Each joiner variant first requires IsElBusDuctJoinerKyodoKyTecPartsSheet and then tests
        /// a single FolderID. The eight folder values used across these checks are distinct, so at
        /// most one variant is true for a given part.
        /// </summary>
        public bool IsElBusDuctJoinerKyodoKyTecVL()
        {
            // Without this sheet guard, folder "100" on any unrelated sheet would be reported as
            // this joiner variant.
            if (this.IsElBusDuctJoinerKyodoKyTecPartsSheet() == false)
            {
                return false;
            }
            if (this.FolderID == "100")
            {
                return true;
            }
            return false;
        }
        public bool IsElBusDuctJoinerKyodoKyTecHL()
        {
            if (this.IsElBusDuctJoinerKyodoKyTecPartsSheet() == false)
            {
                return false;
            }
            if (this.FolderID == "101")
            {
                return true;
            }
            return false;
        }
        public bool IsElBusDuctJoinerKyodoKyTecVZ()
        {
            if (this.IsElBusDuctJoinerKyodoKyTecPartsSheet() == false)
            {
                return false;
            }
            if (this.FolderID == "115")
            {
                return true;
            }
            return false;
        }
        public bool IsElBusDuctJoinerKyodoKyTecHZ()
        {
            if (this.IsElBusDuctJoinerKyodoKyTecPartsSheet() == false)
            {
                return false;
            }
            if (this.FolderID == "116")
            {
                return true;
            }
            return false;
        }
        public bool IsElBusDuctJoinerKyodoKyTecVT()
        {
            if (this.IsElBusDuctJoinerKyodoKyTecPartsSheet() == false)
            {
                return false;
            }
            if (this.FolderID == "105")
            {
                return true;
            }
            return false;
        }
        public bool IsElBusDuctJoinerKyodoKyTecNHT()
        {
            if (this.IsElBusDuctJoinerKyodoKyTecPartsSheet() == false)
            {
                return false;
            }
            if (this.FolderID == "106")
            {
                return true;
            }
            return false;
        }
        public bool IsElBusDuctJoinerKyodoKyTecHT()
        {
            if (this.IsElBusDuctJoinerKyodoKyTecPartsSheet() == false)
            {
                return false;
            }
            if (this.FolderID == "107")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Folder "110" falls between the values used by the other variants. It is still unique
        /// within this family.
        /// </summary>
        public bool IsElBusDuctJoinerKyodoKyTecPluginJoiner()
        {
            if (this.IsElBusDuctJoinerKyodoKyTecPartsSheet() == false)
            {
                return false;
            }
            if (this.FolderID == "110")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the rack, duct and raceway S-type checks below, which test literals here, this
        /// check delegates to IsEqualFolder_Original with the PartsID from
        /// GetElBusductJointSTypeFolderPartsID.
        /// </summary>
        public bool IsElBusDuctJointSType()
        {
            return this.IsEqualFolder_Original(GetElBusductJointSTypeFolderPartsID());
        }

        /// <summary>
        /// Requires IsElRackJointPartsSheet first, then folder "108". IsElRackJointClampSType uses
        /// the same guard with folder "104", so the two checks never agree.
        /// </summary>
        public bool IsElRackJointNoDrawSType()
        {
            if (this.IsElRackJointPartsSheet() == false)
            {
                return false;
            }
            if (this.FolderID == "108")
            {
                return true;
            }
            return false;
        }
        public bool IsElRackJointClampSType()
        {
            if (this.IsElRackJointPartsSheet() == false)
            {
                return false;
            }
            if (this.FolderID == "104")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both conditions must hold: the stripped sheet ID and folder "103". IsElRacewayJointSType
        /// uses the same folder on a different sheet, so the sheet ID alone decides between them.
        /// </summary>
        public bool IsElDuctJointSType()
        {
            var sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (sheetID == "2-06-02-01-002")
            {
                if (this.FolderID == "103")
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsElRacewayJointSType()
        {
            var sheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (sheetID == "2-06-02-01-003")
            {
                if (this.FolderID == "103")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A prefix test, not an exact match. For example, "2-02-01-05-003" returns true, and any
        /// ID that begins with these characters matches, because no separator is required after
        /// them.
        /// </summary>
        public bool IsDiffuser()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID.StartsWith("2-02-01-05"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Static overload for a bare sheet ID. Unlike the static spiral duct checks, it strips the
        /// language prefix itself before running the same prefix test.
        /// </summary>
        public static bool IsDiffuser(string sheetID)
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(sheetID);
            if (originalSheetID.StartsWith("2-02-01-05"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks only at the folder string and never at a sheet. Folder "100" of any part passes,
        /// so the sheet must be checked separately, for example with IsDiffuser.
        /// </summary>
        public static bool IsDiffuserBLFolderID(string folderID)
        {
            if (folderID == "100")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Folder-only test like IsDiffuserBLFolderID, using "101". The two values differ, so a
        /// folder ID is never both.
        /// </summary>
        public static bool IsDiffuserCLFolderID(string folderID)
        {
            if (folderID == "101")
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Like the other delegating checks, the result comes from IsEqualFolder_Original and the
        /// PartsID built by the matching Get...PartsID helper.
        /// </summary>
        public bool IsAnemoRect()
        {
            return this.IsEqualFolder_Original(GetAnemoRectPartsID());
        }

        public bool IsBendcapCircle()
        {
            return this.IsEqualFolder_Original(GetBendcapCirclePartsID());
        }
        public bool IsBendcapDeep()
        {
            return this.IsEqualFolder_Original(GetBendcapDeepPartsID());
        }
        public bool IsNozzleDouble()
        {
            return this.IsEqualFolder_Original(GetNozzleDoublePartsID());
        }

        /// <summary>
        /// Exact match on one stripped sheet ID. The urethane and spiral duct U-bolt IDs below are
        /// different values, so IsUBolt is false for those parts.
        /// </summary>
        public bool IsUBolt()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-01-101")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The union of the ring and UP-type checks. Each of them strips the prefix on its own, so
        /// SheetID is stripped up to twice per call.
        /// </summary>
        public bool IsUBoltUrethane()
        {
            if ((this.IsUBoltUrethaneRing() == true) || (this.IsUBoltUrethaneUPType() == true))
            {
                return true;
            }
            return false;
        }

        public bool IsUBoltUrethaneRing()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-01-109")
            {
                return true;
            }
            return false;
        }
        public bool IsUBoltUrethaneUPType()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-01-110")
            {
                return true;
            }
            return false;
        }

        public bool IsUBoltForSpiralDuct()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-01-112")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every hanging-band check tests its own stripped ID or ID pair, and no ID is shared
        /// between any two of them. A part therefore satisfies at most one hanging-band check.
        /// </summary>
        public bool IsHangingBand()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if ((originalSheetID == "2-03-10-02-104")||(originalSheetID == "2-03-10-02-105"))
            {
                return true;
            }
            return false;
        }
        public bool IsHangingBandWithSteadyRest()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if ((originalSheetID == "2-03-10-02-106")||(originalSheetID == "2-03-10-02-107"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The plain and steady-rest hanging-band checks accept two IDs each; this side variant and
        /// those below accept exactly one.
        /// </summary>
        public bool IsHangingBandWithSteadyRestSide()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-02-112")
            {
                return true;
            }
            return false;
        }
        public bool IsHangingBandForFireResitDoublePipe()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-02-113")
            {
                return true;
            }
            return false;
        }
        public bool IsHangingBandForFireResitDoublePipeWithSteadyRest()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-02-114")
            {
                return true;
            }
            return false;
        }
        public bool IsHangingBandForSpiralDuct()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-02-115")
            {
                return true;
            }
            return false;
        }
        public bool IsHangingBandForSpiralDuctTwoPointHanger()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-02-117")
            {
                return true;
            }
            return false;
        }
        public bool IsHangingBandForSpiralDuctIronStripBand()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-02-118")
            {
                return true;
            }
            return false;
        }
        public bool IsHangingBandForSpiralDuctIronStripBandWithHangingBolt()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-02-119")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses "2-03-10-02-116", which sits numerically between the IDs of the other spiral duct
        /// band checks above.
        /// </summary>
        public bool IsHangingBandForSpiralDuctWithSteadyRest()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-02-116")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A sheet-level test that the hanger subtype checks below depend on.
        /// IsHangerWithSteadyRest uses a different sheet ID, so those subtypes are never true for
        /// it.
        /// </summary>
        public bool IsHanger()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-02-110")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Requires IsHanger, then one of eleven folder IDs. The folder sets used by the seven
        /// subtype checks are disjoint, so a hanger part matches at most one subtype.
        /// </summary>
        public bool IsHangerLType()
        {
            if (this.IsHanger() == true)
            {
                if ((this.FolderID == "100") ||
                     (this.FolderID == "101") ||
                     (this.FolderID == "102") ||
                     (this.FolderID == "103") ||
                     (this.FolderID == "104") ||
                     (this.FolderID == "105") ||
                     (this.FolderID == "106") ||
                     (this.FolderID == "131") ||
                     (this.FolderID == "132") ||
                     (this.FolderID == "133") ||
                     (this.FolderID == "134"))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Takes folders 107 to 113 and 135 to 138, the ranges that sit alongside those of
        /// IsHangerLType.
        /// </summary>
        public bool IsHangerLTypeW()
        {
            if (this.IsHanger() == true)
            {
                if ((this.FolderID == "107") ||
                     (this.FolderID == "108") ||
                     (this.FolderID == "109") ||
                     (this.FolderID == "110") ||
                     (this.FolderID == "111") ||
                     (this.FolderID == "112") ||
                     (this.FolderID == "113") ||
                     (this.FolderID == "135") ||
                     (this.FolderID == "136") ||
                     (this.FolderID == "137") ||
                     (this.FolderID == "138"))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Four folders, 114 to 117. The next four, 118 to 121, belong to IsHangerCTypeW.
        /// </summary>
        public bool IsHangerCType()
        {
            if (this.IsHanger() == true)
            {
                if ((this.FolderID == "114") ||
                     (this.FolderID == "115") ||
                     (this.FolderID == "116") ||
                     (this.FolderID == "117"))
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsHangerCTypeW()
        {
            if (this.IsHanger() == true)
            {
                if ((this.FolderID == "118") ||
                    (this.FolderID == "119") ||
                    (this.FolderID == "120") ||
                    (this.FolderID == "121"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsHangerLipType()
        {
            if (this.IsHanger() == true)
            {
                if ((this.FolderID == "139") ||
                    (this.FolderID == "140") ||
                    (this.FolderID == "141") ||
                    (this.FolderID == "142"))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only folder "122". Folders 123 to 130 belong to no subtype, so a hanger in one of those
        /// folders returns false from every subtype check.
        /// </summary>
        public bool IsHangerFlatType()
        {
            if (this.IsHanger() == true)
            {
                if (this.FolderID == "122")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Covers the eleven folders 143 to 153, the highest range among the subtype checks.
        /// </summary>
        public bool IsHangerDactorType()
        {
            if (this.IsHanger() == true)
            {
                if ((this.FolderID == "143") ||
                    (this.FolderID == "144") ||
                    (this.FolderID == "145") ||
                    (this.FolderID == "146") ||
                    (this.FolderID == "147") ||
                    (this.FolderID == "148") ||
                    (this.FolderID == "149") ||
                    (this.FolderID == "150") ||
                    (this.FolderID == "151") ||
                    (this.FolderID == "152") ||
                    (this.FolderID == "153"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Exact match on its own sheet ID, independent of IsHanger. Its FolderID is not examined.
        /// </summary>
        public bool IsHangerWithSteadyRest()
        {
            var originalSheetID = RemoveSheetIDLanguagePrifix(this.SheetID);
            if (originalSheetID == "2-03-10-02-111")
            {
                return true;
            }
            return false;
        }

    }
}
