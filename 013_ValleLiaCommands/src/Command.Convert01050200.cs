/*
 * Passes PartsSubSet entities to ConvertPartsSubSet01050200. On database conversion that means
 * every PartsSubSet found in the drawing; for a composite drawing, only the newly added entities.
 * Neither entry point takes a message argument, so this step adds nothing to the conversion
 * report.
 */
using System;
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
        #region ConvertDrawing01050200

        /// <summary>
        /// ドロー用部品I図形情報を最新化する処理(CONVERT.DAT を使わない版）
        /// </summary>
        private void ConvertDrawing01050200ForDatabaseConvert()
        {
            // 部品要素通し番号を図面内ユニークにするための変換処理
            DbEntities entities = FindEntities(typeof(PartsSubSet));
            ConvertPartsSubSet01050200(entities);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形情報を最新化する処理(複合図面に使用している場合）
        /// </summary>
        /// <param name="newEntities">新しく増えた図形一覧</param>
        private void ConvertDrawing01050200ForCompositeDrawing(DbEntities newEntities)
        {
            // 部品要素通し番号を図面内ユニークにするための変換処理
            ConvertPartsSubSet01050200(newEntities);
        }

        #endregion //ConvertDrawing01050200

    }
}
