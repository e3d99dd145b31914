/*
 * Applies two corrections: a length fix for joints that report themselves as single reducers, and
 * a conversion of cell lists (桝リスト). The database path finds the entities itself: it fixes
 * reducers only for new drawings, reporting in convertMessage, and converts cell lists in every
 * mode, reporting in convertMessage2. The composite-drawing path converts only the newly added
 * cell lists, reporting in convertMessage2. The library-paste path does the same but passes its
 * single convertMessage, so the cell-list sentence lands there.
 */
using System;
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
        #region ConvertDrawing01050100

        /// <summary>
        /// ドロー用部品I図形情報を最新化する処理(CONVERT.DAT を使わない版）
        /// </summary>
        /// <param name="openMode">図枠開く時などのモード</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        /// <param name="convertMessage2">変換結果に表示するメッセージ(図面機能向け）</param>
        private void ConvertDrawing01050100ForDatabaseConvert(Command.DatabaseConvertOpenMode openMode, ref string convertMessage, ref string convertMessage2)
        {
            // レジューサー以外を中継金具として使用している場合の補正処理
            if (openMode == Command.DatabaseConvertOpenMode.NewDrawing)
            {
                // The reducer correction runs only in NewDrawing mode and writes to
                // convertMessage; the cell-list step below runs in every mode and writes to
                // convertMessage2.
                DbEntities entities = FindEntities(typeof(Joint));
                UpdateReducerMark01050100(entities, ref convertMessage);
            }

            // 桝リストの並び替え方法の変更処理
            DbEntities entities2 = FindEntities(typeof(CellList));
            UpdateCellList01050100(entities2, ref convertMessage2);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形情報を最新化する処理(複合図面に使用している場合）
        /// </summary>
        /// <param name="newEntities">新しく増えた図形一覧</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        /// <param name="convertMessage2">変換結果に表示するメッセージ(図面機能向け）</param>
        private void ConvertDrawing01050100ForCompositeDrawing(DbEntities newEntities, ref string convertMessage, ref string convertMessage2)
        {
            // 桝リストの並び替え方法の変更処理
            UpdateCellList01050100(newEntities, ref convertMessage2);
        }

        /// <summary>
        /// 図形情報を最新化する処理(ライブラリ貼り付けに使用している場合）
        /// </summary>
        /// <param name="newEntities">新しく増えた図形一覧</param>
        private void ConvertDrawing01050100ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
            // 桝リストの並び替え方法の変更処理
            UpdateCellList01050100(newEntities, ref convertMessage);
        }

        /// <summary>
        /// レジューサー以外を中継金具として使用している場合の補正処理
        /// </summary>
        /// <param name="entities">図形一覧</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        private void UpdateReducerMark01050100(DbEntities entities, ref string convertMessage)
        {

            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            bool isConvert = false;
            foreach (DbEntity e in entities.Values)
            {
                Joint j = e as Joint;
                // Only joints for which IsSingleReducer() returns true are changed.
                // SetSingleLength applies the correction, and isConvert only records that at least
                // one joint was touched.
                if (j != null && j.IsSingleReducer() == true)
                {
                    j.SetSingleLength();
                    isConvert = true;
                }
            }

            if (isConvert == true)
            {
                // The レジューサ label is appended once per message, with a newline first when the
                // message already has text.
                if (convertMessage.Contains("レジューサ") == false)
                {
                    if (string.IsNullOrEmpty(convertMessage) == false)
                    {
                        convertMessage += "\n";
                    }
                    convertMessage += "・レジューサ";
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 桝リストの並び替え方法の変更処理
        /// </summary>
        /// <param name="entities">図形一覧</param>
        /// <param name="convertMessage2">変換結果に表示するメッセージ</param>
        private void UpdateCellList01050100(DbEntities entities, ref string convertMessage2)
        {
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            bool isConvert = false;
            foreach (DbEntity e in entities.Values)
            {
                CellList cellList = e as CellList;
                if (cellList == null)
                {
                    continue;
                }

                // Convert01050100 reports whether this list changed. Every list is still converted
                // after the first true, because the flag is only ever set, never cleared.
                if (cellList.Convert01050100() == true)
                {
                    isConvert = true;
                }
            }

            // There is no Contains check here. Each call that changes a list appends the full
            // sentence again, preceded by a newline when convertMessage2 already has text.
            if (isConvert == true)
            {
                if (string.IsNullOrEmpty(convertMessage2) == false)
                {
                    convertMessage2 += "\n";
                }
                convertMessage2 += "桝リストの並び替え方法を変更したため、桝リストの並びが変わりました。";
            }
            GC.KeepAlive(this);
        }

        #endregion //ConvertDrawing01050100

    }
}
