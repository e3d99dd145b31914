/*
 * Moves outlet and switch machines to new folder IDs when a drawing is opened as a new drawing.
 * ConvertDrawing01040602ForDatabaseConvert finds every Machine and passes the set to
 * ReplaceParts01040602, which changes only the FolderID of matching parts. If anything changed,
 * ReplaceParts01040602 adds the label スイッチ、コンセント to the message once. The composite-drawing and
 * library-paste entry points do nothing with their entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region ConvertDrawing01040600

        /// <summary>
        /// 図形情報を最新化する処理(CONVERT.DAT を使わない版）
        /// </summary>
        /// <param name="openMode">図枠開く時などのモード</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        private void ConvertDrawing01040602ForDatabaseConvert(Command.DatabaseConvertOpenMode openMode, ref string convertMessage)
        {
            // スイッチ、コンセントの部品IDを置き換える
            if (openMode == Command.DatabaseConvertOpenMode.NewDrawing)
            {
                DbEntities entities = FindEntities(typeof(Machine));
                ReplaceParts01040602(entities, ref convertMessage);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形情報を最新化する処理(複合図面に使用している場合）
        /// </summary>
        /// <param name="newEntities">新しく増えた図形一覧</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        private void ConvertDrawing01040602ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
        {
        }

        /// <summary>
        /// 図形情報を最新化する処理(ライブラリ貼り付けに使用している場合）
        /// </summary>
        /// <param name="newEntities">新しく増えた図形一覧</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        private void ConvertDrawing01040602ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
        }

        /// <summary>
        /// ドロー用部品IDの置き換え処理(Ver01.04.06.00/Ver01.05.00.00 専用)
        /// </summary>
        /// <param name="entities">図形一覧</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        private void ReplaceParts01040602(DbEntities entities, ref string convertMessage)
        {
            // パラメータを書き換える器具ID。器具ID配置イベントだと置き換えちゃっているので。。。
            Dictionary<string, bool> idInfos3 = new Dictionary<string, bool>();
            // This dictionary serves as a set of item IDs, and its bool values are never read. It
            // is consulted only for sheet 2-06-04-01-001, folder 100, and an item must match its
            // text character for character.
            idInfos3.Add(@"スイッチ1個（大）", true);
            idInfos3.Add(@"スイッチ2個（大）", true);
            idInfos3.Add(@"ワイド形スイッチ(シングル)3連", true);
            idInfos3.Add(@"ワイド形スイッチ(シングル)4連", true);
            idInfos3.Add(@"ワイド形スイッチ(シングル)5連", true);
            idInfos3.Add(@"スイッチ2個（中）", true);
            idInfos3.Add(@"ワイド形スイッチ(トリプル)", true);
            idInfos3.Add(@"ワイド形スイッチ(トリプル＋シングル)2連", true);

            bool isConvert = false;
            // entities must be non-null here, because its Values are read without a check.
            foreach (DbEntity e in entities.Values)
            {
                Machine machine = e as Machine;
                if (machine != null)
                {
                    PartsID id;
                    // Sheet IDs are compared after RemoveSheetIDLanguagePrifix, and both rules
                    // require FolderID "100". A part already moved to 106 or 101 therefore no
                    // longer matches, and a second run changes nothing.
                    if (PartsID.RemoveSheetIDLanguagePrifix(machine.PartsID.SheetID) == "2-06-04-01-002" && machine.PartsID.FolderID == "100")
                    {
                        // コンセント3口TV・TELを置き換え
                        if ( machine.PartsID.ItemID == "コンセント3口TV・TEL")
                        {
                            // Only FolderID changes, while the sheet and item ID are kept, and the
                            // updated ID is assigned back to machine.PartsID. Example: sheet
                            // 2-06-04-01-002, folder 100, item コンセント3口TV・TEL becomes folder 106.
                            id = machine.PartsID;
                            id.FolderID = "106";
                            machine.PartsID = id;
                            isConvert = true;
                            continue;
                        }
                    }

                    if (PartsID.RemoveSheetIDLanguagePrifix(machine.PartsID.SheetID) == "2-06-04-01-001" && machine.PartsID.FolderID == "100")
                    {
                        // 「ワイド形スイッチ(シングル)3連」等を置き換え
                        if (idInfos3.ContainsKey(machine.PartsID.ItemID))
                        {
                            // Listed switch items move from folder 100 to 101; unlisted items on
                            // the same sheet keep folder 100.
                            id = machine.PartsID;
                            id.FolderID = "101";
                            machine.PartsID = id;
                            isConvert = true;
                        }
                    }
                }
            }

            // The label is appended only once per message, with a newline first when the message
            // already has text. convertMessage must be non-null because Contains is called on it.
            if (isConvert == true)
            {
                if (convertMessage.Contains("スイッチ、コンセント") == false)
                {
                    if (string.IsNullOrEmpty(convertMessage) == false)
                    {
                        convertMessage += "\n";
                    }
                    convertMessage += "・スイッチ、コンセント";
                }
            }
            GC.KeepAlive(this);
        }
        #endregion //ConvertDrawing01040600
    }
}
