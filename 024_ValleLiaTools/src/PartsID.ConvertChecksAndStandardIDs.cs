/*
 * Classifies a PartsID by its sheet and folder IDs, and builds fixed PartsID values for specific
 * sheets, folders and items. The Is... checks run a sheet ID through RemoveSheetIDLanguagePrifix
 * and compare the result with literal IDs or prefixes. Most are static methods taking a raw sheet
 * ID; some have instance wrappers that pass this.SheetID. The Get... factories construct a PartsID
 * from a literal sheet ID, a folder ID and sometimes an item ID. Most then return the result of
 * GetPartsIDByLanguage, called either with a caller-given SpotPartsTreeLanguage or through its
 * parameterless overload. Equality operators, Clear and ToString complete the value handling.
 */
namespace ValleLia.Tools
{
  using System;
  using System.Collections.Generic;

  public partial class PartsID
  {
    public bool IsConvert01060100()
    {
      // The switch compares the normalised sheet ID, so any raw ID that
      // RemoveSheetIDLanguagePrifix maps to one of these two texts returns true; folder and item
      // IDs are not consulted.
      switch (RemoveSheetIDLanguagePrifix(this.SheetID))
      {
        case "2-01-02-28-001":
        case "2-01-02-28-506":
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// True for two sheets: 1-01-01-11-003, which GetRefrigerantSinglePipeFolderPartsID is built
    /// on, and 1-01-01-04-003.
    /// </summary>
    public bool IsDownConvertCopperRefrigerantPipePartsID2015()
    {
      switch (RemoveSheetIDLanguagePrifix(this.SheetID))
      {
        case "1-01-01-11-003":
        case "1-01-01-04-003":
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Single-sheet counterpart of the switch-based checks around it; only the normalised sheet ID
    /// is compared.
    /// </summary>
    public bool IsDownConvertDCipKPipePartsID2015()
    {
      return RemoveSheetIDLanguagePrifix(this.SheetID) == "1-01-01-06-007";
    }

    /// <summary>
    /// Sheet 1-01-01-04-001 in this list is also the sheet that GetCupPipeFolderPartsID is built
    /// on.
    /// </summary>
    public bool IsDownConvertToCopperRefrigerantPipePartsID2015()
    {
      switch (RemoveSheetIDLanguagePrifix(this.SheetID))
      {
        case "1-01-01-04-001":
        case "1-01-01-04-002":
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Sheet 1-01-01-06-004 in this list is also the sheet that GetDCipGXPipeFolderPartsID is built
    /// on.
    /// </summary>
    public bool IsDownConvertToDCipKPipePartsID2015()
    {
      switch (RemoveSheetIDLanguagePrifix(this.SheetID))
      {
        case "1-01-01-06-002":
        case "1-01-01-06-003":
        case "1-01-01-06-004":
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Each of the three end-of-use checks compares this instance with a reference PartsID through
    /// IsEqual_Original, and each uses its own getter.
    /// </summary>
    public bool IsEndOfUseSymbolRect()
    {
      return this.IsEqual_Original(GetEndOfUseSymbolRectPartsID());
    }

    public bool IsEndOfUseSymbolCircle()
    {
      return this.IsEqual_Original(GetEndOfUseSymbolCirclePartsID());
    }

    public bool IsEndOfUseSymbolNone()
    {
      return this.IsEqual_Original(GetEndOfUseSymbolNonePartsID());
    }

    /// <summary>
    /// Compares through IsEqualFolder_Original instead of the IsEqual_Original used by the
    /// end-of-use checks above.
    /// </summary>
    public bool IsPanRect()
    {
      return this.IsEqualFolder_Original(GetPanRectPartsID());
    }

    public bool IsDuctTCollarFolder()
    {
      // Short-circuit order: FolderID is compared only after IsSpiralPartsSheet returns true, and
      // folder "120" on any other sheet gives false.
      return this.IsSpiralPartsSheet() && this.FolderID == "120";
    }

    public bool IsSpiralDuctJointNippleFolder()
    {
      // Same pattern as IsDuctTCollarFolder, but with folder "115".
      return this.IsSpiralPartsSheet() && this.FolderID == "115";
    }

    /// <summary>
    /// The static sheet checks below each accept a raw sheet ID, normalise it with
    /// RemoveSheetIDLanguagePrifix and test equality with exactly one literal. They ignore folder
    /// and item IDs.
    /// </summary>
    public static bool IsElWire(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-03-01-03-001";
    }

    public static bool IsElMachine(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-03-01-03-002";
    }

    /// <summary>
    /// The rectangular duct checks pair up: odd final numbers 001, 003, 005 and 007 are Flange
    /// variants, and the even numbers that follow are the matching Tdc variants.
    /// </summary>
    public static bool IsDuctFlange(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-001";
    }

    public static bool IsDuctTdc(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-002";
    }

    public static bool IsDuctFlangeSus(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-003";
    }

    public static bool IsDuctTdcSus(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-004";
    }

    public static bool IsDuctFlangeGal(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-005";
    }

    public static bool IsDuctTdcGal(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-006";
    }

    public static bool IsDuctFlangeVinylChloride(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-007";
    }

    public static bool IsDuctTdcVinylChloride(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-01-008";
    }

    public static bool IsDuctNewhope(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-04-001";
    }

    public static bool IsDuctFlexAluminum(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-04-002";
    }

    /// <summary>
    /// The three spiral sheet IDs tested here and in the next two methods are the same set that
    /// IsSpiral accepts.
    /// </summary>
    public static bool IsDuctSpiralZn(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-02-001";
    }

    public static bool IsDuctSpiralSus(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-02-002";
    }

    public static bool IsDuctSpiralGal(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-02-003";
    }

    public static bool IsCircleDuctFlange(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-06-001";
    }

    public static bool IsCircleDuctFlangeSus(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-06-002";
    }

    public static bool IsCircleDuctFlangeGal(string sheetID)
    {
      return RemoveSheetIDLanguagePrifix(sheetID) == "1-02-01-06-003";
    }

    public static bool IsSpiral(string sheetID, string folderID)
    {
      // Normalised once and reused for all three comparisons.
      string str = RemoveSheetIDLanguagePrifix(sheetID);
      // Both conditions must hold. For example, ("1-02-01-02-002", "101") returns true, while
      // ("1-02-01-02-002", "102") or ("1-02-01-06-001", "100") returns false. folderID is compared
      // raw, without any normalisation.
      return (str == "1-02-01-02-001" || str == "1-02-01-02-002" || str == "1-02-01-02-003") && (folderID == "100" || folderID == "101");
    }

    public static bool IsElectric(string sheetID)
    {
      // The accepted IDs are exactly those of IsElWire and IsElMachine, so IsElectric(id) equals
      // IsElWire(id) || IsElMachine(id).
      string str = RemoveSheetIDLanguagePrifix(sheetID);
      switch (str)
      {
        case "1-03-01-03-001":
        case "1-03-01-03-002":
          return true;
        default:
          return false;
      }
    }

    public static bool IsSystemDesignSymbol(string sheetID)
    {
      // A union of the two prefix checks; because || short-circuits, the electric prefix is tested
      // only when the facility prefix fails.
      return IsSystemDesignSymbolFacility(sheetID) || IsSystemDesignSymbolElectric(sheetID);
    }

    public bool IsSystemDesignSymbol()
    {
      return IsSystemDesignSymbol(this.SheetID);
    }

    public static bool IsSystemDesignSymbolFacility(string sheetID)
    {
      // The IsNullOrEmpty guard keeps StartsWith from being called on a null result; a null or
      // empty sheet ID therefore yields false.
      string str = RemoveSheetIDLanguagePrifix(sheetID);
      // Prefix match, so any sheet whose normalised ID begins with 2-07-13- counts, e.g.
      // 2-07-13-01-001 but not 2-07-14-01-001.
      return !string.IsNullOrEmpty(str) && str.StartsWith("2-07-13-");
    }

    public bool IsSystemDesignSymbolFacility()
    {
      return IsSystemDesignSymbolFacility(this.SheetID);
    }

    public static bool IsSystemDesignSymbolElectric(string sheetID)
    {
      string str = RemoveSheetIDLanguagePrifix(sheetID);
      // Same null/empty guard and prefix rule as the facility check, with the 2-07-15- prefix.
      return !string.IsNullOrEmpty(str) && str.StartsWith("2-07-15-");
    }

    public bool IsSystemDesignSymbolElectric()
    {
      return IsSystemDesignSymbolElectric(this.SheetID);
    }

    public void Clear()
    {
      // Resets all three ID components to empty strings rather than null, so string comparisons
      // such as FolderID == "120" stay valid after Clear.
      this.SheetID = "";
      this.FolderID = "";
      this.ItemID = "";
    }

    public override string ToString()
    {
      // Returns FullID as the text form of the instance.
      return this.FullID;
    }

    public static bool operator ==(PartsID val1, PartsID val2)
    {
      // Uses object.Equals instead of == on the operands, because == on two PartsID values would
      // call this operator again and recurse. Two nulls count as equal.
      if (object.Equals((object) val1, (object) null) && object.Equals((object) val2, (object) null))
        return true;
      // If exactly one side is null the result is false; if neither is, the outcome is
      // IsEqual(val2).
      return !object.Equals((object) val1, (object) null) && !object.Equals((object) val2, (object) null) && val1.IsEqual(val2);
    }

    public static bool operator !=(PartsID val1, PartsID val2)
    {
      // Defined through == so the two operators can never disagree.
      return !(val1 == val2);
    }

    public static PartsID GetQuestionPartsID(
      SpotPartsTreeLanguage language)
    {
      // Shares its sheet and folder with GetOverLapCrossPartsID below; the two differ only in item
      // ID.
      return new PartsID(@"2-99-01-01-001", "100", "NG").GetPartsIDByLanguage(language);
    }

    public static PartsID GetOverLapCrossPartsID(
      SpotPartsTreeLanguage language)
    {
      return new PartsID(@"2-99-01-01-001", "100", "CROSS").GetPartsIDByLanguage(language);
    }

    public static PartsID GetDummyPartsID()
    {
      // Unlike the two getters above, which take a language argument, this one and most of the
      // following call the parameterless GetPartsIDByLanguage overload.
      return new PartsID(@"2-99-01-01-002", "100", "DUMMY").GetPartsIDByLanguage();
    }

    public static PartsID GetElRackFittingElbowPartsID()
    {
      return new PartsID(@"2-06-02-01-001", "105", "0～").GetPartsIDByLanguage();
    }

    /// <summary>
    /// Only the item ID comes from the caller; the sheet and folder are fixed.
    /// </summary>
    public static PartsID GetInsertPartsID(string itemID)
    {
      return new PartsID(@"2-07-01-99-001", "100", itemID).GetPartsIDByLanguage();
    }

    public static PartsID GetDuctDodgeBeamPartsID()
    {
      return new PartsID(@"2-02-01-01-011", "107", "0～450").GetPartsIDByLanguage();
    }

    public static PartsID GetMachineHeaderPartsID()
    {
      return new PartsID(@"2-03-11-01-001", "100", "ヘッダ").GetPartsIDByLanguage();
    }

    public static PartsID GetFireDamperSymbolPartsID()
    {
      // This getter and the five that follow all use sheet 2-07-01-04-001 with folder "100", so
      // only their item IDs tell them apart.
      return new PartsID(@"2-07-01-04-001", "100", "防災用ダンパー").GetPartsIDByLanguage();
    }

    public static PartsID GetDamperSymbolPartsID()
    {
      return new PartsID(@"2-07-01-04-001", "100", "ダンパー").GetPartsIDByLanguage();
    }

    public static PartsID GetCanvasSymbolPartsID()
    {
      return new PartsID(@"2-07-01-04-001", "100", "キャンバス").GetPartsIDByLanguage();
    }

    public static PartsID GetVAVSymbolPartsID()
    {
      return new PartsID(@"2-07-01-04-001", "100", "可変風量ユニット");
    }

    public static PartsID GetCAVSymbolPartsID()
    {
      return new PartsID(@"2-07-01-04-001", "100", "定風量ユニット");
    }

    public static PartsID GetSilentElbowSymbolPartsID()
    {
      return new PartsID(@"2-07-01-04-001", "100", "消音エルボ");
    }

    public static PartsID GetPurposeSymbolPartsID(string itemID)
    {
      // As with GetInsertPartsID, the caller supplies the item ID on a fixed sheet and folder.
      return new PartsID(@"2-07-01-01-001", "100", itemID).GetPartsIDByLanguage();
    }

    public static PartsID GetOldRefrigerantSeparatorPartsID()
    {
      return new PartsID(@"2-01-01-13-001", "100", "セパレータ").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant2BendFolderPartsID()
    {
      // The two-argument constructor gives a PartsID with a sheet and folder but no item ID; the
      // refrigerant getters that follow use 2-01-01-13-002 and 2-01-01-13-003 as paired sheets.
      return new PartsID(@"2-01-01-13-002", "103").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant3BendFolderPartsID()
    {
      return new PartsID(@"2-01-01-13-003", "103").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant2SeparatorFolderPartsID()
    {
      return new PartsID(@"2-01-01-13-002", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant3SeparatorFolderPartsID()
    {
      return new PartsID(@"2-01-01-13-003", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant2SeparatorPartsID()
    {
      // The separator item getters use folders 100 and 101 with item "0×0×0", and folder 102 with
      // item "0×0×0×0", on both paired sheets.
      return new PartsID(@"2-01-01-13-002", "100", "0×0×0").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant3SeparatorPartsID()
    {
      return new PartsID(@"2-01-01-13-003", "100", "0×0×0").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant2Separator2PartsID()
    {
      return new PartsID(@"2-01-01-13-002", "101", "0×0×0").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant3Separator2PartsID()
    {
      return new PartsID(@"2-01-01-13-003", "101", "0×0×0").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant2Separator3PartsID()
    {
      return new PartsID(@"2-01-01-13-002", "102", "0×0×0×0").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant3Separator3PartsID()
    {
      return new PartsID(@"2-01-01-13-003", "102", "0×0×0×0").GetPartsIDByLanguage();
    }

    public static PartsID GetFlexibleDuctBendFolderPartsID()
    {
      return new PartsID(@"2-02-01-06-001", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetBendFolderPartsID()
    {
      return new PartsID(@"2-01-01-14-001", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetVinylVuFolderPartsID()
    {
      return new PartsID(@"1-01-01-03-001", "101").GetPartsIDByLanguage();
    }

    public static PartsID GetDCipGXPipeFolderPartsID()
    {
      return new PartsID(@"1-01-01-06-004", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetCupPipeFolderPartsID()
    {
      return new PartsID(@"1-01-01-04-001", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetCupElbowJointFolderPartsID()
    {
      return new PartsID(@"2-01-01-07-001", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetCupRefrigerantElbowJointFolderPartsID()
    {
      return new PartsID(@"2-01-01-07-002", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetCollectingPipeBendPartsID()
    {
      // The six collecting-pipe bend getters share one sheet and differ only in folder ID, from
      // "100" through "105".
      return new PartsID(@"2-03-14-01-015", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetCollectingPipeBendWithCOCleanOutPartsID()
    {
      return new PartsID(@"2-03-14-01-015", "101").GetPartsIDByLanguage();
    }

    public static PartsID GetCollectingPipeBendShortPartsID()
    {
      return new PartsID(@"2-03-14-01-015", "102").GetPartsIDByLanguage();
    }

    public static PartsID GetCollectingPipeBendWithCOShortPartsID()
    {
      return new PartsID(@"2-03-14-01-015", "103").GetPartsIDByLanguage();
    }

    public static PartsID GetCollectingPipeBendLongPartsID()
    {
      return new PartsID(@"2-03-14-01-015", "104").GetPartsIDByLanguage();
    }

    public static PartsID GetCollectingPipeBendWithCOLongPartsID()
    {
      return new PartsID(@"2-03-14-01-015", "105").GetPartsIDByLanguage();
    }

    public static PartsID GetFreeAngleDuctElbowFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      // The duct and pipe free-angle families use the same folder and item scheme: 100 with "0×0",
      // 101 with "0×0×0", 102 with "0×0×0×0", 103 with "0×0" and 104 with "0". They differ only in
      // sheet ID.
      return new PartsID(@"2-02-01-06-002", "100", "0×0").GetPartsIDByLanguage(language);
    }

    public static PartsID GetFreeAngleDuctTFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      return new PartsID(@"2-02-01-06-002", "101", "0×0×0").GetPartsIDByLanguage(language);
    }

    public static PartsID GetFreeAngleDuctCrossFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      return new PartsID(@"2-02-01-06-002", "102", "0×0×0×0").GetPartsIDByLanguage(language);
    }

    public static PartsID GetFreeAngleDuctReducerFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      return new PartsID(@"2-02-01-06-002", "103", "0×0").GetPartsIDByLanguage(language);
    }

    public static PartsID GetFreeAngleDuctCapFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      return new PartsID(@"2-02-01-06-002", "104", "0").GetPartsIDByLanguage(language);
    }

    public static PartsID GetFreeAnglePipeElbowFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      // Pipe family on sheet 2-01-01-14-002, following the same folder/item scheme as the duct
      // family above.
      return new PartsID(@"2-01-01-14-002", "100", "0×0").GetPartsIDByLanguage(language);
    }

    public static PartsID GetFreeAnglePipeTFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      return new PartsID(@"2-01-01-14-002", "101", "0×0×0").GetPartsIDByLanguage(language);
    }

    public static PartsID GetFreeAnglePipeCrossFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      return new PartsID(@"2-01-01-14-002", "102", "0×0×0×0").GetPartsIDByLanguage(language);
    }

    public static PartsID GetFreeAnglePipeReducerFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      return new PartsID(@"2-01-01-14-002", "103", "0×0").GetPartsIDByLanguage(language);
    }

    public static PartsID GetFreeAnglePipeCapFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      return new PartsID(@"2-01-01-14-002", "104", "0").GetPartsIDByLanguage(language);
    }

    public static PartsID GetMdJointPacking1FolderPartsID()
    {
      // The two Md packing getters share one sheet and differ only in folder.
      return new PartsID(@"2-01-01-01-015", "136").GetPartsIDByLanguage();
    }

    public static PartsID GetMdJointPacking2FolderPartsID()
    {
      return new PartsID(@"2-01-01-01-015", "137").GetPartsIDByLanguage();
    }

    public static PartsID GetCipJointPackingFolderPartsID()
    {
      return new PartsID(@"2-01-01-09-001", "167").GetPartsIDByLanguage();
    }

    public static PartsID GetDCipTJointPackingFolderPartsID()
    {
      // The three DCip packing getters share folder "116" and differ only in the final part of the
      // sheet ID.
      return new PartsID(@"2-01-01-09-002", "116").GetPartsIDByLanguage();
    }

    public static PartsID GetDCipNSJointPackingFolderPartsID()
    {
      return new PartsID(@"2-01-01-09-003", "116").GetPartsIDByLanguage();
    }

    public static PartsID GetDCipGXJointPackingFolderPartsID()
    {
      return new PartsID(@"2-01-01-09-004", "116").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant2PipeFolderPartsID(string folderID)
    {
      // The caller chooses the folder; the parameterless overload below returns the same sheet
      // with folder "100".
      return new PartsID(@"1-01-01-11-001", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant2PipeFolderPartsID()
    {
      return new PartsID(@"1-01-01-11-001", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant3PipeFolderPartsID(string folderID)
    {
      return new PartsID(@"1-01-01-11-002", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant3PipeFolderPartsID()
    {
      return new PartsID(@"1-01-01-11-002", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant2AluminumPipeFolderPartsID(
      string folderID)
    {
      // The aluminum variants have no parameterless overload, so callers must always supply the
      // folder.
      return new PartsID(@"1-01-01-11-011", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerant3AluminumPipeFolderPartsID(
      string folderID)
    {
      return new PartsID(@"1-01-01-11-012", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRefrigerantSinglePipeFolderPartsID()
    {
      return new PartsID(@"1-01-01-11-003", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetCircleDuctHiFolderPartsID()
    {
      // The Hi and Low variants share a sheet and differ only in folder: "101" for Hi, "100" for
      // Low.
      return new PartsID(@"1-02-01-06-001", "101").GetPartsIDByLanguage();
    }

    public static PartsID GetCircleDuctLowFolderPartsID()
    {
      return new PartsID(@"1-02-01-06-001", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetCircleDuctElbowFolderPartsID()
    {
      // Same sheet and folder as GetCircleDuctFolderPartsID("100").
      return new PartsID(@"2-02-01-02-011", "100").GetPartsIDByLanguage();
    }

    public static PartsID GetRectDuctFHFolderPartsID(string folderID)
    {
      // The ten rectangular duct folder getters each fix one sheet ID and take the folder from the
      // caller; GetRectMetalDuctPartsSheets uses the same ten sheets in this order.
      return new PartsID(@"2-02-01-01-002", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRectDuctFLFolderPartsID(string folderID)
    {
      return new PartsID(@"2-02-01-01-001", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRectDuctTHFolderPartsID(string folderID)
    {
      return new PartsID(@"2-02-01-01-012", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRectDuctTLFolderPartsID(string folderID)
    {
      return new PartsID(@"2-02-01-01-011", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRectDuctFSusFolderPartsID(string folderID)
    {
      return new PartsID(@"2-02-01-01-003", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRectDuctTSusFolderPartsID(string folderID)
    {
      return new PartsID(@"2-02-01-01-013", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRectDuctFGalFolderPartsID(string folderID)
    {
      return new PartsID(@"2-02-01-01-005", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRectDuctTGalFolderPartsID(string folderID)
    {
      return new PartsID(@"2-02-01-01-015", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRectDuctFVinylChlorideFolderPartsID(
      string folderID)
    {
      return new PartsID(@"2-02-01-01-016", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetRectDuctTVinylChlorideFolderPartsID(
      string folderID)
    {
      return new PartsID(@"2-02-01-01-018", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetCircleDuctFolderPartsID(string folderID)
    {
      // One of three circle duct sheets; GetCircleDuctPartsSheets lists the same three sheets.
      return new PartsID(@"2-02-01-02-011", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetCircleDuctSusFolderPartsID(string folderID)
    {
      return new PartsID(@"2-02-01-02-012", folderID).GetPartsIDByLanguage();
    }

    public static PartsID GetCircleDuctGalFolderPartsID(string folderID)
    {
      return new PartsID(@"2-02-01-02-015", folderID).GetPartsIDByLanguage();
    }

    public static List<PartsID> GetRectMetalDuctPartsSheets(
      params string[] folderID)
    {
      // Starts empty, so a null folderID array returns an empty list rather than throwing.
      List<PartsID> objList = new List<PartsID>();
      if (folderID != null)
      {
        // For each folder, ten entries are appended in a fixed order, matching GetRectDuctFH…
        // through GetRectDuctTVinylChloride…. For example, folders ("100", "101") give 20 entries:
        // the ten sheets for "100", then the ten for "101".
        for (int index = 0; index < folderID.Length; ++index)
        {
          objList.Add(new PartsID(@"2-02-01-01-002", folderID[index]).GetPartsIDByLanguage());
          objList.Add(new PartsID(@"2-02-01-01-001", folderID[index]).GetPartsIDByLanguage());
          objList.Add(new PartsID(@"2-02-01-01-012", folderID[index]).GetPartsIDByLanguage());
          objList.Add(new PartsID(@"2-02-01-01-011", folderID[index]).GetPartsIDByLanguage());
          objList.Add(new PartsID(@"2-02-01-01-003", folderID[index]).GetPartsIDByLanguage());
          objList.Add(new PartsID(@"2-02-01-01-013", folderID[index]).GetPartsIDByLanguage());
          objList.Add(new PartsID(@"2-02-01-01-005", folderID[index]).GetPartsIDByLanguage());
          objList.Add(new PartsID(@"2-02-01-01-015", folderID[index]).GetPartsIDByLanguage());
          objList.Add(new PartsID(@"2-02-01-01-016", folderID[index]).GetPartsIDByLanguage());
          objList.Add(new PartsID(@"2-02-01-01-018", folderID[index]).GetPartsIDByLanguage());
        }
      }
      return objList;
    }

    public static List<PartsID> GetRectMetalDuctPartsSheets()
    {
      string folderID1 = "";
      string folderID2 = "";
      string folderID3 = "";
      string folderID4 = "";
      string folderID5 = "";
      string folderID6 = "";
      string folderID7 = "";
      string folderID8 = "";
      string folderID9 = "";
      // Builds the same ten sheets in the same order as the params overload, each with an empty
      // folder ID.
      List<PartsID> objList = new List<PartsID>();
      objList.Add(new PartsID(@"2-02-01-01-002", folderID1).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-01-001", folderID2).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-01-012", folderID3).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-01-011", folderID4).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-01-003", folderID5).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-01-013", folderID6).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-01-005", folderID7).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-01-015", folderID8).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-01-016", folderID9).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-01-018", folderID9).GetPartsIDByLanguage());
      return objList;
    }

    /// <summary>
    /// Returns the three circle duct sheets used by GetCircleDuctFolderPartsID,
    /// GetCircleDuctSusFolderPartsID and GetCircleDuctGalFolderPartsID, each with an empty folder
    /// ID.
    /// </summary>
    public static List<PartsID> GetCircleDuctPartsSheets()
    {
      string folderID1 = "";
      string folderID2 = "";
      string folderID3 = "";
      List<PartsID> objList = new List<PartsID>();
      objList.Add(new PartsID(@"2-02-01-02-011", folderID1).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-02-012", folderID2).GetPartsIDByLanguage());
      objList.Add(new PartsID(@"2-02-01-02-015", folderID3).GetPartsIDByLanguage());
      return objList;
    }

    public static PartsID GetStrongHousingSocketFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      // The Strong and PowerfulJ housing socket getters share folder "123" on neighbouring sheets.
      // All three socket getters pass the caller's language to GetPartsIDByLanguage.
      return new PartsID(@"2-01-01-08-008", "123").GetPartsIDByLanguage(language);
    }

    public static PartsID GetPowerfulJHousingSocketFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      return new PartsID(@"2-01-01-08-009", "123").GetPartsIDByLanguage(language);
    }

    public static PartsID GetTopHousingSocketFolderPartsID(
      SpotPartsTreeLanguage language)
    {
      // Unlike the other two socket getters, this one uses folder "109" on sheet 2-01-01-08-002.
      return new PartsID(@"2-01-01-08-002", "109").GetPartsIDByLanguage(language);
    }
  }
}
