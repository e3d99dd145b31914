/*
 * Resolves a full folder ID to the spot parts tree node that shows that folder, or to the tree
 * that holds that node. PartsID parses the ID, and PartsSheets supplies the sheet's file type.
 * That type picks one of the application's per-type trees, while system and other types pick a
 * per-language tree. Every overload ends in the three-argument FindSpotPartsTreeItem, whose ref
 * outputs report the file type and language that were used.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ToolsControls = ValleLia.Forms.Controls;
using WebControls = ValleLia.Web;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Databases
{
partial class PartsFolder
{
    /// <summary>
    /// Returns the parent tree of the matched node, or null when nothing matches; the ref outputs
    /// are reset here and then set again by FindSpotPartsTreeItem.
    /// </summary>
    public static SpotPartsTree FindSpotPartsTree(string folderFullID, ref PartsSheetFileTypes sheetFileType, ref SpotPartsTreeLanguage partsLanguage)
    {
        SpotPartsTree result = null;
        sheetFileType = PartsSheetFileTypes.None;
        partsLanguage = Application.SpotPartsTreeDefaultLanguage;

        SpotPartsTreeItem item = FindSpotPartsTreeItem(folderFullID, ref sheetFileType, ref partsLanguage);
        if (item != null)
            result = item.Parent;

        return result;
    }

    public static SpotPartsTree FindSpotPartsTree(string folderFullID)
    {
        SpotPartsTreeItem item;
        SpotPartsTreeLanguage language = default(SpotPartsTreeLanguage);
        PartsSheetFileTypes sheetFileType = PartsSheetFileTypes.None;
        language = Application.SpotPartsTreeDefaultLanguage;
        item = FindSpotPartsTreeItem(folderFullID, ref sheetFileType, ref language);
        return ((item != null) ? item.Parent : null);
    }

    public static SpotPartsTreeItem FindSpotPartsTreeItem(string folderFullID, ref PartsSheetFileTypes sheetFileType, ref SpotPartsTreeLanguage partsLanguage)
    {
        // Outputs are reset before the lookup, so an unknown sheet returns null with type None and
        // the default language.
        sheetFileType = PartsSheetFileTypes.None;
        partsLanguage = Application.SpotPartsTreeDefaultLanguage;
        PartsID partsID = new PartsID(folderFullID);
        SpotPartsTreeItem result = null;
        PartsSheetInfo partsSheetInfo = PartsSheets.GetPartsSheetInfo(partsID.SheetID);
        if (partsSheetInfo != null)
        {
            sheetFileType = partsSheetInfo.FileType;
            // Only the default branch changes the language output: it takes the language carried
            // in the ID, and that language selects which system tree is searched.
            switch (sheetFileType)
            {
                case PartsSheetFileTypes.UserLocal:
                    result = Application.SpotPartsTreeItemsUserLocal.FindParts(partsID.FolderFullID, "");
                    break;
                case PartsSheetFileTypes.UserSharing:
                    result = Application.SpotPartsTreeItemsUserSharing.FindParts(partsID.FolderFullID, "");
                    break;
                case PartsSheetFileTypes.MakerLocal:
                    result = Application.SpotPartsTreeItemsMakerLocal.FindParts(partsID.FolderFullID, "");
                    break;
                case PartsSheetFileTypes.MakerSharing:
                    result = Application.SpotPartsTreeItemsMakerSharing.FindParts(partsID.FolderFullID, "");
                    break;
                case PartsSheetFileTypes.UserDesignSymbolLocal:
                    result = Application.SpotPartsTreeItemsUserDesignSymbolLocal.FindParts(partsID.FolderFullID, "");
                    break;
                case PartsSheetFileTypes.UserDesignSymbolSharing:
                    // The shared design symbol type is looked up in the sharing tree.
                    result = Application.SpotPartsTreeItemsUserDesignSymbolSharing.FindParts(partsID.FolderFullID, "");
                    break;
                default:
                    partsLanguage = partsID.GetPartsLanguage();
                    result = Application.get_SpotPartsTreeItemsSystem(partsLanguage).FindParts(partsID.FolderFullID, "");
                    break;
            }
        }
        return result;
    }

    public static SpotPartsTreeItem FindSpotPartsTreeItem(string folderFullID)
    {
        PartsSheetFileTypes sheetFileType;
        SpotPartsTreeLanguage partsLanguage;
        sheetFileType = PartsSheetFileTypes.None;
        partsLanguage = default(SpotPartsTreeLanguage);
        // The initial values here do not matter, because the callee overwrites both outputs before
        // using them.
        return FindSpotPartsTreeItem(folderFullID, ref sheetFileType, ref partsLanguage);
    }
}
}
