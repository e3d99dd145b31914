/*
 * Implements a property import keyed on entity GUIDs by overriding the hooks of the PropertyImport
 * base class. The overrides supply an add-in gate, the dialog title, settings keys for the last
 * directory and the dialog size, a file filter and an import type. The CSV must contain a GUID
 * column, which becomes its only key column. Each entity is matched to read items through a key
 * built from an empty category, an empty item and its GUID. Afterwards, each failed update and
 * each file GUID that matches no entity is reported as a separate error.
 */
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Tools;
using System.Collections.Generic;

namespace ValleLia.Commands.Drawing
{
    public class DordeNoImport : PropertyImport
    {
        protected override bool EnableAddin()
        {
            // When the add-in flag is off, an error message is shown before false is returned.
            if (!Info.DordeNoAddin)
            {
                Message.Error("アドインの追加を行ってください。");
                return false;
            }

            return true;
        }

        protected override string GetTitle()
        {
            return "SPIDER+からの読み込み";
        }

        protected override string GetLoadDir()
        {
            return "Cmd.Drawing.DordeNoImport.Directory";
        }

        protected override string GetFilter()
        {
            return "SPIDER+専用レブロリンクファイル (*.RebroLinkFromDordeNo;*.RebroLinkFromDordeNoJson)|*.RebroLinkFromDordeNo;*.RebroLinkFromDordeNoJson";
        }

        protected override PropertyImportDialog.ImportTypes GetType()
        {
            return PropertyImportDialog.ImportTypes.DordeNo;
        }

        protected override string GetDialogKey()
        {
            return "Cmd.Drawing.DordeNoImport.PropertyImportDialog.Size";
        }

        protected override bool CheckFile(List<string> header)
        {
            // List.Contains needs an exact, case-sensitive match, so a header entry such as "guid"
            // or " GUID" is rejected.
            return header.Contains("GUID");
        }

        protected override List<PropertyReadItem> GetReadItems(Entity entity, StringCollection disableEntityIDs, GetReadItemsArg arg)
        {
            // An entity without a GUID yields null, the same as an entity whose key has no entry
            // in the lookup.
            if (entity.EnableGUID == false)
                return null;
            var propertyKey = new PropertyKeyInfo();
            var nullString = "";
            // The empty category and item strings mirror the empty PropertyCategory and
            // PropertyItem given to the GUID column below.
            propertyKey.Add(nullString, nullString, entity.GUIDForProperty);
            if (arg.PropertyReadItem.ContainsKey(propertyKey))
            {
                return arg.PropertyReadItem[propertyKey];
            }
            return null;
        }

        protected override Dictionary<int, PropertyImportReadInfo> GetColumnIndexesFromCSV(PropertyImportReadInfos readInfos, List<List<string>> csvDoc)
        {
            int columnIndex;
            columnIndex = GetColumnIndexFromCSV("GUID", csvDoc);
            // A return value of -1 means the CSV has no GUID column, so no column map is produced.
            if (columnIndex == -1)
                return null;
            var readInfo = new PropertyImportReadInfo();
            readInfo.ReadItem = "GUID";
            readInfo.PropertyCategory = "";
            readInfo.PropertyItem = "";
            // The map holds exactly one entry; for example, a GUID in column 3 gives {3: GUID key
            // info}, and every other column is left out.
            readInfo.IsKey = true;
            var dictionary = new Dictionary<int, PropertyImportReadInfo>();
            dictionary[columnIndex] = readInfo;
            return dictionary;
        }

        protected override void ShowErrorMessage(EntityIDInfoSet updateEntityIDList, EntityIDInfoSet failedUpdateIDList, ICollection<PropertyKeyInfo> propertyKeys)
        {
            // Each entity that failed to update gets its own error, identified by its GUID.
            foreach (var id in failedUpdateIDList)
            {
                Message.Error(string.Format("「{0}」のGUIDの要素は一部もしくはすべてのプロパティ情報が更新できませんでした。", id.GUID));
            }

            foreach (var propertyKey in propertyKeys)
            {
                var guid = propertyKey.GetFirstValue();
                // A GUID is reported as missing only if it is non-empty and appears in neither the
                // updated set nor the failed set, so a failed entity is not reported twice.
                if (string.IsNullOrEmpty(guid) == false &&
                    updateEntityIDList.ContainsGUID(guid) == false &&
                    failedUpdateIDList.ContainsGUID(guid) == false)
                {
                    Message.Error(string.Format("「{0}」のGUIDの要素が存在しません。", guid));
                }
            }
        }
    }
}
