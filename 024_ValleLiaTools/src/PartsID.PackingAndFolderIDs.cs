/*
 * Turns part kinds into PartsID values made of a sheet ID, a folder ID and sometimes an item ID,
 * mostly through fixed lookups. The packing methods are layered: GetPackingFolderPartsID picks one
 * folder getter from its flags and pressure label, and each packing wrapper takes that result and
 * writes a non-empty item size into ItemID as "item×item". GetFlangeAdapterToHousingSocket works
 * the other way, reading an existing PartsID's sheet and folder to choose a housing socket folder.
 * Most getters pass their result through GetPartsIDByLanguage, with or without an explicit
 * language, while the duct damper, VAV, CAV and short pipe getters skip that step.
 */
namespace ValleLia.Tools
{
	using ValleLia.Math;
	using SpreadsheetGear;
	using System;
	using System.Windows.Forms;

	public partial class PartsID
	{
		/// <summary>
		/// Chooses a housing socket folder for a flange adapter from the adapter's sheet and
		/// folder. The language is read from the adapter's SheetID, and the prefix is stripped
		/// before comparing, so a prefixed sheet ID still matches the bare sheet numbers below. On
		/// 2-01-01-08-008, even folders 100 to 110 give the top socket folder and odd folders 101
		/// to 111 give the strong one. On 2-01-01-08-009, only 101, 103 and 105 give the PowerfulJ
		/// folder. For example, folder "107" on 008 goes to GetStrongHousingSocketFolderPartsID.
		/// </summary>
		public static PartsID GetFlangeAdapterToHousingSocket(PartsID flangeAdapterPartsID)
		{
			SpotPartsTreeLanguage Language = GetPartsLanguage(flangeAdapterPartsID.SheetID);
			GC.KeepAlive(flangeAdapterPartsID);
			string sheetID = RemoveSheetIDLanguagePrifix(flangeAdapterPartsID.SheetID);
			GC.KeepAlive(flangeAdapterPartsID);
			if (sheetID == "2-01-01-08-008")
			{
				// Folder comparisons are exact string matches, so "0100" or " 100" match nothing
				// and reach the default at the end. A null FolderID also matches nothing.
				if ((flangeAdapterPartsID.FolderID == "100") || (flangeAdapterPartsID.FolderID == "102") || (flangeAdapterPartsID.FolderID == "104") || (flangeAdapterPartsID.FolderID == "106") || (flangeAdapterPartsID.FolderID == "108") || (flangeAdapterPartsID.FolderID == "110"))
					return GetTopHousingSocketFolderPartsID(Language);

				// Only folders 100 to 111 are mapped on this sheet, so "112" or anything higher
				// falls through both checks.
				if ((flangeAdapterPartsID.FolderID == "101") || (flangeAdapterPartsID.FolderID == "103") || (flangeAdapterPartsID.FolderID == "105") || (flangeAdapterPartsID.FolderID == "107") || (flangeAdapterPartsID.FolderID == "109") || (flangeAdapterPartsID.FolderID == "111"))
					return GetStrongHousingSocketFolderPartsID(Language);
			}
			else if (sheetID == "2-01-01-08-009" && (flangeAdapterPartsID.FolderID == "101" || flangeAdapterPartsID.FolderID == "103" || flangeAdapterPartsID.FolderID == "105"))
			{
				return GetPowerfulJHousingSocketFolderPartsID(Language);
			}

			// A miss returns a default-constructed PartsID, never null, so a caller can tell a
			// miss from a hit only by its contents.
			return new PartsID();
		}

		/// <summary>
		/// Builds a packing PartsID in two steps: GetPackingFolderPartsID chooses the folder from
		/// the flags and kilo label, then a non-empty item is written as a square size. With item
		/// "50" the ItemID becomes "50×50". With null or "" the ItemID stays as the folder lookup
		/// produced it.
		/// </summary>
		public static PartsID GetPackingPartsID(SpotPartsTreeLanguage language, string kilo, bool innerPacking, bool pureWater, bool unionFlange, bool cfFlange, string item)
		{
			PartsID partsID = GetPackingFolderPartsID(language, kilo, innerPacking, pureWater, unionFlange, cfFlange);
			if (!string.IsNullOrEmpty(item))
				partsID.ItemID = item + "×" + item;
			return partsID;
		}

		/// <summary>
		/// Same two-step pattern as GetPackingPartsID, but fixed to the pipe packing folder, so
		/// only kilo and item vary. For example, kilo "16K" with item "25" gives the 16K folder
		/// (102) with ItemID "25×25".
		/// </summary>
		public static PartsID GetPipePackingPartsID(SpotPartsTreeLanguage language, string kilo, string item)
		{
			PartsID partsID = GetPipePackingFolderPartsID(language, kilo);
			if (!string.IsNullOrEmpty(item))
				partsID.ItemID = item + "×" + item;
			return partsID;
		}

		/// <summary>
		/// Inner-packing counterpart of GetPipePackingPartsID. It takes its folder from
		/// GetPipeInnerPackingFolderPartsID and applies the item in the same way.
		/// </summary>
		public static PartsID GetPipeInnerPackingPartsID(SpotPartsTreeLanguage language, string kilo, string item)
		{
			PartsID partsID = GetPipeInnerPackingFolderPartsID(language, kilo);
			if (!string.IsNullOrEmpty(item))
				partsID.ItemID = item + "×" + item;
			return partsID;
		}

		/// <summary>
		/// This wrapper and the flange union and CF wrappers below take no pressure label, because
		/// their folder getters take none. Only the item is applied to the fixed folder.
		/// </summary>
		public static PartsID GetPureWaterPackingPartsID(SpotPartsTreeLanguage language, string item)
		{
			PartsID partsID = GetPureWaterPackingFolderPartsID(language);
			if (!string.IsNullOrEmpty(item))
				partsID.ItemID = item + "×" + item;
			return partsID;
		}

		public static PartsID GetPureWaterInnerPackingPartsID(SpotPartsTreeLanguage language, string item)
		{
			PartsID partsID = GetPureWaterInnerPackingFolderPartsID(language);
			if (!string.IsNullOrEmpty(item))
				partsID.ItemID = item + "×" + item;
			return partsID;
		}

		public static PartsID GetFlangeUnionPackingPartsID(SpotPartsTreeLanguage language, string item)
		{
			PartsID partsID = GetFlangeUnionPackingFolderPartsID(language);
			if (!string.IsNullOrEmpty(item))
				partsID.ItemID = item + "×" + item;
			return partsID;
		}

		public static PartsID GetFlangeCFPackingPartsID(SpotPartsTreeLanguage language, string item)
		{
			PartsID partsID = GetFlangeCFPackingFolderPartsID(language);
			if (!string.IsNullOrEmpty(item))
				partsID.ItemID = item + "×" + item;
			return partsID;
		}

		/// <summary>
		/// Unlike the packing wrappers, there is no empty check here, so a null or empty item
		/// concatenates to the ItemID "×". The sheet and folder match
		/// GetPipeWeldPointFolderPartsID.
		/// </summary>
		public static PartsID GetPipeWeldPointPartsID(SpotPartsTreeLanguage language, string item)
		{
			string strFolderID = "100";
			return new PartsID("2-01-99-01-002", strFolderID, item + "×" + item).GetPartsIDByLanguage(language);
		}

		/// <summary>
		/// The item "0～" is passed as written. GetDuctGasketFolderPartsID names the same sheet and
		/// folder without an item.
		/// </summary>
		public static PartsID GetDuctGasketPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-02-01-99-001", "100", "0～").GetPartsIDByLanguage(language);
		}

		/// <summary>
		/// The flags are tested in a fixed order and the first true one wins: pureWater, then
		/// unionFlange, then cfFlange, then innerPacking. innerPacking only refines the pure-water
		/// and plain pipe cases and is ignored when unionFlange or cfFlange is set. kilo is read
		/// only on the two pipe branches. For example, pureWater false, unionFlange true and
		/// innerPacking true give folder 107 of 2-01-99-01-001.
		/// </summary>
		public static PartsID GetPackingFolderPartsID(SpotPartsTreeLanguage language, string kilo, bool innerPacking, bool pureWater, bool unionFlange, bool cfFlange)
		{
			if (pureWater)
			{
				if (innerPacking)
				{
					return GetPureWaterInnerPackingFolderPartsID(language);
				}
				else
				{
					return GetPureWaterPackingFolderPartsID(language);
				}
			}
			else if (unionFlange)
			{
				return GetFlangeUnionPackingFolderPartsID(language);
			}
			else if (cfFlange)
			{
				return GetFlangeCFPackingFolderPartsID(language);
			}
			else if (innerPacking)
			{
				// Both pipe branches pass kilo on unchanged, so the exact label spellings listed
				// in the pipe getters apply here as well.
				return GetPipeInnerPackingFolderPartsID(language, kilo);
			}
			else
			{
				return GetPipePackingFolderPartsID(language, kilo);
			}
		}

		/// <summary>
		/// Maps a pressure class label to its folder on the pipe packing sheet. The match is exact
		/// and case-sensitive, including the full-width brackets and the middle valvavan in the GB
		/// labels. Folder numbers are not in label order: PN63 and PN100 use 118 and 119, after the
		/// Class entries at 116 and 117.
		/// </summary>
		public static PartsID GetPipePackingFolderPartsID(SpotPartsTreeLanguage language, string kilo)
		{
			// The chain is tried top to bottom using ordinal string equality. A label not listed,
			// such as "10K", a different bracket style or null, drops to the final else and gets
			// folder 101. "井戸14K" is the only label that leaves sheet 2-01-99-01-001: it goes to
			// folder 101 of 2-01-99-01-004, whose folder 100 is used by
			// GetPureWaterPackingFolderPartsID. Folder 107 of this sheet is returned by
			// GetFlangeUnionPackingFolderPartsID, not here.
			if (kilo == "5K")
				return new PartsID("2-01-99-01-001", "100").GetPartsIDByLanguage(language);
			else if (kilo == "16K")
				return new PartsID("2-01-99-01-001", "102").GetPartsIDByLanguage(language);
			else if (kilo == "20K")
				return new PartsID("2-01-99-01-001", "103").GetPartsIDByLanguage(language);
			else if (kilo == "30K")
				return new PartsID("2-01-99-01-001", "104").GetPartsIDByLanguage(language);
			else if (kilo == "40K")
				return new PartsID("2-01-99-01-001", "105").GetPartsIDByLanguage(language);
			else if (kilo == "63K")
				return new PartsID("2-01-99-01-001", "106").GetPartsIDByLanguage(language);
			else if (kilo == "井戸14K")
				return new PartsID("2-01-99-01-004", "101").GetPartsIDByLanguage(language);
			else if (kilo == "PN2.5【GB】")
				return new PartsID("2-01-99-01-001", "110").GetPartsIDByLanguage(language);
			else if (kilo == "PN6【GB】")
				return new PartsID("2-01-99-01-001", "111").GetPartsIDByLanguage(language);
			else if (kilo == "PN10【GB】")
				return new PartsID("2-01-99-01-001", "112").GetPartsIDByLanguage(language);
			else if (kilo == "PN16【GB】")
				return new PartsID("2-01-99-01-001", "113").GetPartsIDByLanguage(language);
			else if (kilo == "PN25【GB】")
				return new PartsID("2-01-99-01-001", "114").GetPartsIDByLanguage(language);
			else if (kilo == "PN40【GB】")
				return new PartsID("2-01-99-01-001", "115").GetPartsIDByLanguage(language);
			else if (kilo == "PN63【GB】")
				return new PartsID("2-01-99-01-001", "118").GetPartsIDByLanguage(language);
			else if (kilo == "PN100【GB】")
				return new PartsID("2-01-99-01-001", "119").GetPartsIDByLanguage(language);
			else if (kilo == "Class150・PN20【GB】")
				return new PartsID("2-01-99-01-001", "116").GetPartsIDByLanguage(language);
			else if (kilo == "Class300・PN50【GB】")
				return new PartsID("2-01-99-01-001", "117").GetPartsIDByLanguage(language);
			else
				return new PartsID("2-01-99-01-001", "101").GetPartsIDByLanguage(language);
		}

		/// <summary>
		/// Mirrors GetPipePackingFolderPartsID label for label with the same folder numbers, but on
		/// sheet 2-01-99-01-003. "井戸14K" goes to folder 101 of 2-01-99-01-005, next to the
		/// pure-water inner packing folder 100 there. Adding a label to only one of the two getters
		/// would make inner and outer packing resolve differently for that label.
		/// </summary>
		public static PartsID GetPipeInnerPackingFolderPartsID(SpotPartsTreeLanguage language, string kilo)
		{
			// As in the outer pipe getter, unmatched labels, null included, fall to folder 101.
			if (kilo == "5K")
				return new PartsID("2-01-99-01-003", "100").GetPartsIDByLanguage(language);
			else if (kilo == "16K")
				return new PartsID("2-01-99-01-003", "102").GetPartsIDByLanguage(language);
			else if (kilo == "20K")
				return new PartsID("2-01-99-01-003", "103").GetPartsIDByLanguage(language);
			else if (kilo == "30K")
				return new PartsID("2-01-99-01-003", "104").GetPartsIDByLanguage(language);
			else if (kilo == "40K")
				return new PartsID("2-01-99-01-003", "105").GetPartsIDByLanguage(language);
			else if (kilo == "63K")
				return new PartsID("2-01-99-01-003", "106").GetPartsIDByLanguage(language);
			else if (kilo == "井戸14K")
				return new PartsID("2-01-99-01-005", "101").GetPartsIDByLanguage(language);
			else if (kilo == "PN2.5【GB】")
				return new PartsID("2-01-99-01-003", "110").GetPartsIDByLanguage(language);
			else if (kilo == "PN6【GB】")
				return new PartsID("2-01-99-01-003", "111").GetPartsIDByLanguage(language);
			else if (kilo == "PN10【GB】")
				return new PartsID("2-01-99-01-003", "112").GetPartsIDByLanguage(language);
			else if (kilo == "PN16【GB】")
				return new PartsID("2-01-99-01-003", "113").GetPartsIDByLanguage(language);
			else if (kilo == "PN25【GB】")
				return new PartsID("2-01-99-01-003", "114").GetPartsIDByLanguage(language);
			else if (kilo == "PN40【GB】")
				return new PartsID("2-01-99-01-003", "115").GetPartsIDByLanguage(language);
			else if (kilo == "PN63【GB】")
				return new PartsID("2-01-99-01-003", "118").GetPartsIDByLanguage(language);
			else if (kilo == "PN100【GB】")
				return new PartsID("2-01-99-01-003", "119").GetPartsIDByLanguage(language);
			else if (kilo == "Class150・PN20【GB】")
				return new PartsID("2-01-99-01-003", "116").GetPartsIDByLanguage(language);
			else if (kilo == "Class300・PN50【GB】")
				return new PartsID("2-01-99-01-003", "117").GetPartsIDByLanguage(language);
			else
				return new PartsID("2-01-99-01-003", "101").GetPartsIDByLanguage(language);
		}

		/// <summary>
		/// The pure-water outer and inner packing folders are folder 100 on sheets 004 and 005.
		/// These are the same two sheets that the "井戸14K" pipe labels reach at folder 101.
		/// </summary>
		public static PartsID GetPureWaterPackingFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-01-99-01-004", "100").GetPartsIDByLanguage(language);
		}

		public static PartsID GetPureWaterInnerPackingFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-01-99-01-005", "100").GetPartsIDByLanguage(language);
		}

		/// <summary>
		/// Flange union packing sits on the pipe packing sheet 2-01-99-01-001 as folder 107, while
		/// CF flange packing has its own sheet, 2-01-99-01-006.
		/// </summary>
		public static PartsID GetFlangeUnionPackingFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-01-99-01-001", "107").GetPartsIDByLanguage(language);
		}

		public static PartsID GetFlangeCFPackingFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-01-99-01-006", "100").GetPartsIDByLanguage(language);
		}

		/// <summary>
		/// Same sheet and folder as GetPipeWeldPointPartsID, but with no ItemID supplied.
		/// </summary>
		public static PartsID GetPipeWeldPointFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-01-99-01-002", "100").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctGasketFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-02-01-99-001", "100").GetPartsIDByLanguage(language);
		}

		/// <summary>
		/// From here, most getters take no language and call the parameterless
		/// GetPartsIDByLanguage. Only the cardboard, duct box and neck getters further down also
		/// offer an overload that takes a language.
		/// </summary>
		public static PartsID GetPipeFireproofPipeFolderPartsID()
		{
			return new PartsID("1-01-01-03-005", "100").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The soundproof pipe folders 100 to 104 all sit on sheet 1-01-01-03-009, with the two
		/// fireproof variants at the ends, 100 and 104.
		/// </summary>
		public static PartsID GetPipeSoundproofPipeVUFireproofFolderPartsID()
		{
			return new PartsID("1-01-01-03-009", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetPipeSoundproofPipeVUFolderPartsID()
		{
			return new PartsID("1-01-01-03-009", "101").GetPartsIDByLanguage();
		}

		public static PartsID GetPipeSoundproofPipeVUStraightVPFolderPartsID()
		{
			return new PartsID("1-01-01-03-009", "102").GetPartsIDByLanguage();
		}

		public static PartsID GetPipeSoundproofPipeVPFolderPartsID()
		{
			return new PartsID("1-01-01-03-009", "103").GetPartsIDByLanguage();
		}

		public static PartsID GetPipeSoundproofPipeVPFireproofFolderPartsID()
		{
			return new PartsID("1-01-01-03-009", "104").GetPartsIDByLanguage();
		}

		/// <summary>
		/// These two folders share sheet 1-01-01-03-010, with the VU form at 100 and the VP form at
		/// 101.
		/// </summary>
		public static PartsID GetPipeFunenPipeVUFolderPartsID()
		{
			return new PartsID("1-01-01-03-010", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetPipeFunenPipeVPFolderPartsID()
		{
			return new PartsID("1-01-01-03-010", "101").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The caller's folderID is used as given with no check, so any folder string is accepted
		/// on the sprinkler flex sheet.
		/// </summary>
		public static PartsID GetSprinklerFlexFolderPartsID(string folderID)
		{
			return new PartsID("1-01-01-10-003", folderID).GetPartsIDByLanguage();
		}

		public static PartsID GetDrainHosePipeFolderPartsID()
		{
			return new PartsID("1-01-01-10-002", "100").GetPartsIDByLanguage();
		}

		/// <summary>
		/// Electric rack, duct, laceway and busduct each pair a body sheet 1-03-01-01-00n with a
		/// joint sheet 2-06-02-01-00n that ends in the same digit, for n from 1 to 4.
		/// </summary>
		public static PartsID GetElRackFolderPartsID()
		{
			return new PartsID("1-03-01-01-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElRackJointFolderPartsID()
		{
			return new PartsID("2-06-02-01-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElDuctFolderPartsID()
		{
			return new PartsID("1-03-01-01-002", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElDuctJointFolderPartsID()
		{
			return new PartsID("2-06-02-01-002", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElLacewayFolderPartsID()
		{
			return new PartsID("1-03-01-01-003", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElLacewayJointFolderPartsID()
		{
			return new PartsID("2-06-02-01-003", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElBusductFolderPartsID()
		{
			return new PartsID("1-03-01-01-004", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElBusductJointFolderPartsID()
		{
			return new PartsID("2-06-02-01-004", "100").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The S-type busduct joint is folder 101 on the busduct joint sheet, beside the plain
		/// joint at 100.
		/// </summary>
		public static PartsID GetElBusductJointSTypeFolderPartsID()
		{
			return new PartsID("2-06-02-01-004", "101").GetPartsIDByLanguage();
		}

		/// <summary>
		/// Thin, thick and flexible electric pipes are folder 100 on sheets 1-03-01-02-001 to 003.
		/// The thin and thick joints follow the same last digit on 2-06-01-01-001 and 002, while
		/// the flexible bend sits on 2-06-11-01-001.
		/// </summary>
		public static PartsID GetElPipeThinFolderPartsID()
		{
			return new PartsID("1-03-01-02-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElPipeThinJointFolderPartsID()
		{
			return new PartsID("2-06-01-01-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElPipeThickFolderPartsID()
		{
			return new PartsID("1-03-01-02-002", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElPipeThickJointFolderPartsID()
		{
			return new PartsID("2-06-01-01-002", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElFlexiblePipeFolderPartsID()
		{
			return new PartsID("1-03-01-02-003", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElFlexiblePipeBendFolderPartsID()
		{
			return new PartsID("2-06-11-01-001", "100").GetPartsIDByLanguage();
		}

		/// <summary>
		/// Rack fittings are folders on the rack joint sheet 2-06-02-01-001: elbow 100, branch 101,
		/// sp-branch 103, clamp 104, fitting elbow 105, fitting sp-branch 106, girder-height-up
		/// sp-branch 107 and no-draw 108.
		/// </summary>
		public static PartsID GetElRackFittingSpBranchFolderPartsID()
		{
			return new PartsID("2-06-02-01-001", "106").GetPartsIDByLanguage();
		}

		public static PartsID GetElRackFittingElbowFolderPartsID()
		{
			return new PartsID("2-06-02-01-001", "105").GetPartsIDByLanguage();
		}

		/// <summary>
		/// Returns exactly the same sheet and folder as GetElRackJointFolderPartsID.
		/// </summary>
		public static PartsID GetElRackElbowFolderPartsID()
		{
			return new PartsID("2-06-02-01-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElRackSpBranchFolderPartsID()
		{
			return new PartsID("2-06-02-01-001", "103").GetPartsIDByLanguage();
		}

		public static PartsID GetElRackGirderHeightUpSpBranchFolderPartsID()
		{
			return new PartsID("2-06-02-01-001", "107").GetPartsIDByLanguage();
		}

		public static PartsID GetElRackBranchFolderPartsID()
		{
			return new PartsID("2-06-02-01-001", "101").GetPartsIDByLanguage();
		}

		public static PartsID GetElRackFittingNoDrawFolderPartsID()
		{
			return new PartsID("2-06-02-01-001", "108").GetPartsIDByLanguage();
		}

		public static PartsID GetElRackFittingClampFolderPartsID()
		{
			return new PartsID("2-06-02-01-001", "104").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The junction box is folder 102 on the laceway joint sheet, after the joint at 100 and
		/// the splitter at 101.
		/// </summary>
		public static PartsID GetElJunctionBoxFolderPartsID()
		{
			return new PartsID("2-06-02-01-003", "102").GetPartsIDByLanguage();
		}

		public static PartsID GetElLacewaySplitterFolderPartsID()
		{
			return new PartsID("2-06-02-01-003", "101").GetPartsIDByLanguage();
		}

		/// <summary>
		/// Passes the item "0～" through the three-argument constructor, so the result names an item
		/// and not just a folder.
		/// </summary>
		public static PartsID GetElBoxPartsID()
		{
			return new PartsID("2-06-02-01-005", "100", "0～").GetPartsIDByLanguage();
		}

		public static PartsID GetElWireFolderPartsID()
		{
			return new PartsID("1-03-01-03-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetElMachineFolderPartsID()
		{
			return new PartsID("1-03-01-03-002", "100").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The wire symbol and the end-of-use part use sheets 2-06-02-99-002 and 2-06-02-99-001,
		/// with fixed item labels that are matched exactly as written.
		/// </summary>
		public static PartsID GetElectricWireSymbolPartsID()
		{
			return new PartsID("2-06-02-99-002", "100", "立上り・引下げ").GetPartsIDByLanguage();
		}

		public static PartsID GetEndOfUsePartsID()
		{
			return new PartsID("2-06-02-99-001", "100", "エンド伏せ").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The three end-of-use symbols share sheet 2-07-01-99-002, folder 100, and differ only in
		/// their item label, so the item string alone selects the shape.
		/// </summary>
		public static PartsID GetEndOfUseSymbolRectPartsID()
		{
			return new PartsID("2-07-01-99-002", "100", "エンド伏せ(角)").GetPartsIDByLanguage();
		}

		public static PartsID GetEndOfUseSymbolCirclePartsID()
		{
			return new PartsID("2-07-01-99-002", "100", "エンド伏せ(丸)").GetPartsIDByLanguage();
		}

		public static PartsID GetEndOfUseSymbolNonePartsID()
		{
			return new PartsID("2-07-01-99-002", "100", "エンド伏せ(なし)").GetPartsIDByLanguage();
		}

		/// <summary>
		/// This getter and the VAV, CAV and short pipe getters return the constructed PartsID
		/// directly, without passing it through GetPartsIDByLanguage as the other getters do.
		/// </summary>
		public static PartsID GetDuctDamperFolderPartsID()
		{
			return new PartsID("2-02-01-04-003", "100");
		}

		public static PartsID GetDuctVAVFolderPartsID()
		{
			return new PartsID("2-02-01-04-004", "100");
		}

		public static PartsID GetDuctCAVFolderPartsID()
		{
			return new PartsID("2-02-01-04-005", "100");
		}

		public static PartsID GetDuctShortPipeFolderPartsID()
		{
			return new PartsID("2-02-01-04-009", "100");
		}

		public static PartsID GetDuctSilentElbowFolderPartsID()
		{
			return new PartsID("2-02-01-04-002", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctSilencerFolderPartsID()
		{
			return new PartsID("2-02-01-04-014", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctTCollarFolderPartsID()
		{
			return new PartsID("2-02-01-02-001", "120").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctCanvasFolderPartsID()
		{
			return new PartsID("2-02-01-04-006", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctNewhopeFolderPartsID()
		{
			return new PartsID("1-02-01-04-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctFlexibleFolderPartsID()
		{
			return new PartsID("1-02-01-04-002", "100").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The Low and Hi variants of the Tdc and flange ducts are folders 100 and 101, each pair
		/// on a single sheet.
		/// </summary>
		public static PartsID GetDuctTdcLowFolderPartsID()
		{
			return new PartsID("1-02-01-01-002", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctTdcHiFolderPartsID()
		{
			return new PartsID("1-02-01-01-002", "101").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctFlangeLowFolderPartsID()
		{
			return new PartsID("1-02-01-01-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctFlangeHiFolderPartsID()
		{
			return new PartsID("1-02-01-01-001", "101").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctSpiralFolderPartsID()
		{
			return new PartsID("1-02-01-02-001", "100").GetPartsIDByLanguage();
		}

		/// <summary>
		/// Each cardboard getter comes as a pair: the overload with a language passes it to
		/// GetPartsIDByLanguage, and the parameterless one calls GetPartsIDByLanguage() with no
		/// argument. The hexagon, octagon and dodecagon ducts are folders 100, 101 and 102 on
		/// 1-02-01-07-002.
		/// </summary>
		public static PartsID GetDuctRectCardboardDuctFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("1-02-01-07-001", "100").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctRectCardboardDuctFolderPartsID()
		{
			return new PartsID("1-02-01-07-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctHexagonCardboardDuctFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("1-02-01-07-002", "100").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctHexagonCardboardDuctFolderPartsID()
		{
			return new PartsID("1-02-01-07-002", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctOctagonCardboardDuctFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("1-02-01-07-002", "101").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctOctagonCardboardDuctFolderPartsID()
		{
			return new PartsID("1-02-01-07-002", "101").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctDodecagonCardboardDuctFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("1-02-01-07-002", "102").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctDodecagonCardboardDuctFolderPartsID()
		{
			return new PartsID("1-02-01-07-002", "102").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctCardboardDuctJointFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-02-01-07-001", "100").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctCardboardDuctJointFolderPartsID()
		{
			return new PartsID("2-02-01-07-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctCircleNeckFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("1-02-01-05-002", "100").GetPartsIDByLanguage(language);
		}

		/// <summary>
		/// Unlike the other parameterless overloads, this one passes GetDefinLanguage() to the
		/// language overload, so both overloads build the result through one path.
		/// </summary>
		public static PartsID GetDuctCircleNeckFolderPartsID()
		{
			return PartsID.GetDuctCircleNeckFolderPartsID(PartsID.GetDefinLanguage());
		}

		public static PartsID GetDuctRectNeckFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("1-02-01-05-001", "100").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctRectNeckFolderPartsID()
		{
			// Same approach as the circle neck: the parameterless call delegates with
			// GetDefinLanguage().
			return PartsID.GetDuctRectNeckFolderPartsID(PartsID.GetDefinLanguage());
		}

		public static PartsID GetDuctBoxFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-02-01-04-008", "100").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctBoxFolderPartsID()
		{
			return new PartsID("2-02-01-04-008", "100").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The folder and part versions of the cardboard box use the same sheet and folder. The
		/// part versions add the item "0～".
		/// </summary>
		public static PartsID GetDuctCardboardBoxFolderPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-02-01-04-013", "100").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctCardboardBoxFolderPartsID()
		{
			return new PartsID("2-02-01-04-013", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctCardboardBoxPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-02-01-04-013", "100", "0～").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctCardboardBoxPartsID()
		{
			return new PartsID("2-02-01-04-013", "100", "0～").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctCardboardChamberPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-02-01-04-012", "100", "0～").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctCardboardChamberPartsID()
		{
			return new PartsID("2-02-01-04-012", "100", "0～").GetPartsIDByLanguage();
		}

		/// <summary>
		/// Flange 105, polygon hopper 104 and collar 107 are folders on the cardboard duct joint
		/// sheet 2-02-01-07-001. Folder 100 of that sheet is returned by
		/// GetDuctCardboardDuctJointFolderPartsID.
		/// </summary>
		public static PartsID GetDuctCardboardRectFlangePartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-02-01-07-001", "105", "0～").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctCardboardRectFlangePartsID()
		{
			return new PartsID("2-02-01-07-001", "105", "0～").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctCardboardRectPolygonHopperPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-02-01-07-001", "104", "0～").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctCardboardRectPolygonHopperPartsID()
		{
			return new PartsID("2-02-01-07-001", "104", "0～").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The collar's item "0×0" has the same "a×b" form that the packing wrappers build from
		/// their item argument.
		/// </summary>
		public static PartsID GetDuctCardboardCollarPartsID(SpotPartsTreeLanguage language)
		{
			return new PartsID("2-02-01-07-001", "107", "0×0").GetPartsIDByLanguage(language);
		}

		public static PartsID GetDuctCardboardCollarPartsID()
		{
			return new PartsID("2-02-01-07-001", "107", "0×0").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctChamberFolderPartsID()
		{
			return new PartsID("2-02-01-04-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctConnectingDuctFolderPartsID()
		{
			return new PartsID("2-02-01-04-010", "100").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The hopper-type folders on 2-02-01-01-011 are: hopper 105, cube-cylinder hopper 106,
		/// S-curve 108, bump hopper 109, cube-cylinder bump hopper 110, bump 111, edge woven wire
		/// 113, separater3 116 and branch2 117. The circle hopper sits on 2-02-01-02-011, folder
		/// 102, instead.
		/// </summary>
		public static PartsID GetDuctHopperFolderPartsID()
		{
			return new PartsID("2-02-01-01-011", "105").GetPartsIDByLanguage();
		}

		public static PartsID GetCircleDuctHopperFolderPartsID()
		{
			return new PartsID("2-02-01-02-011", "102").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctCubeCylinderHopperFolderPartsID()
		{
			return new PartsID("2-02-01-01-011", "106").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctScurveFolderPartsID()
		{
			return new PartsID("2-02-01-01-011", "108").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctBumpHopperFolderPartsID()
		{
			return new PartsID("2-02-01-01-011", "109").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctCubeCylinderBumpHopperFolderPartsID()
		{
			return new PartsID("2-02-01-01-011", "110").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctBumpFolderPartsID()
		{
			return new PartsID("2-02-01-01-011", "111").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctBranch2FolderPartsID()
		{
			return new PartsID("2-02-01-01-011", "117").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctSeparater3FolderPartsID()
		{
			return new PartsID("2-02-01-01-011", "116").GetPartsIDByLanguage();
		}

		public static PartsID GetEdgeWovenWireFolderPartsID()
		{
			return new PartsID("2-02-01-01-011", "113").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The weld flange folders on 2-01-01-02-002 run from 100 to 106 in the order 5K, 10K,
		/// thick 10K, 16K, 20K, 40K, 63K. There is no 30K folder here, even though the packing
		/// getters accept "30K".
		/// </summary>
		public static PartsID GetWeldF5KFolderPartsID()
		{
			return new PartsID("2-01-01-02-002", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetWeldF10KFolderPartsID()
		{
			return new PartsID("2-01-01-02-002", "101").GetPartsIDByLanguage();
		}

		public static PartsID GetWeldThickF10KFolderPartsID()
		{
			return new PartsID("2-01-01-02-002", "102").GetPartsIDByLanguage();
		}

		public static PartsID GetWeldF16KFolderPartsID()
		{
			return new PartsID("2-01-01-02-002", "103").GetPartsIDByLanguage();
		}

		public static PartsID GetWeldF20KFolderPartsID()
		{
			return new PartsID("2-01-01-02-002", "104").GetPartsIDByLanguage();
		}

		public static PartsID GetWeldF40KFolderPartsID()
		{
			return new PartsID("2-01-01-02-002", "105").GetPartsIDByLanguage();
		}

		public static PartsID GetWeldF63KFolderPartsID()
		{
			return new PartsID("2-01-01-02-002", "106").GetPartsIDByLanguage();
		}

		/// <summary>
		/// On sheet 2-01-01-03-001 the black wedge socket is folder 100 and the plain one is folder
		/// 101.
		/// </summary>
		public static PartsID GetWedgeBlackSocketFolderPartsID()
		{
			return new PartsID("2-01-01-03-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetWedgeSocketFolderPartsID()
		{
			return new PartsID("2-01-01-03-001", "101").GetPartsIDByLanguage();
		}

		/// <summary>
		/// The joint symbol folders on 2-07-01-02-001 do not follow the number in each method name.
		/// The mapping is: Joint0 100, Joint1 101, Joint4 102, DuctJoint 103, Joint2 104, Joint3
		/// 105, DuctJoint2 106, DuctJoint1 107, DuctJoint3 108. Check this table before giving a
		/// folder number to a new symbol.
		/// </summary>
		public static PartsID GetJoint0SymbolFolderPartsID()
		{
			return new PartsID("2-07-01-02-001", "100").GetPartsIDByLanguage();
		}

		public static PartsID GetJoint1SymbolFolderPartsID()
		{
			return new PartsID("2-07-01-02-001", "101").GetPartsIDByLanguage();
		}

		public static PartsID GetJoint2SymbolFolderPartsID()
		{
			return new PartsID("2-07-01-02-001", "104").GetPartsIDByLanguage();
		}

		public static PartsID GetJoint3SymbolFolderPartsID()
		{
			return new PartsID("2-07-01-02-001", "105").GetPartsIDByLanguage();
		}

		public static PartsID GetJoint4SymbolFolderPartsID()
		{
			return new PartsID("2-07-01-02-001", "102").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctJointSymbolFolderPartsID()
		{
			return new PartsID("2-07-01-02-001", "103").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctJoint2SymbolFolderPartsID()
		{
			return new PartsID("2-07-01-02-001", "106").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctJoint1SymbolFolderPartsID()
		{
			return new PartsID("2-07-01-02-001", "107").GetPartsIDByLanguage();
		}

		public static PartsID GetDuctJoint3SymbolFolderPartsID()
		{
			return new PartsID("2-07-01-02-001", "108").GetPartsIDByLanguage();
		}
	}
}
