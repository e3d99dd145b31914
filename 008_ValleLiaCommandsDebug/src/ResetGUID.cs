/*
 * Gives every entity with GUIDs enabled a freshly generated GUID string, clears the stored GUID
 * linking settings, writes the changed entities back and reports completion.
 */
using System;
using ValleLia.Databases;
using ValleLia.Math;
using static ValleLia.Application;

namespace ValleLia.Commands.Debug
{
    public class ResetGUID : Command
    {
        #region 初期化
        public ResetGUID()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }
        #endregion

        #region Command
        public override void OnStart()
        {
            DbEntity entity;
            String guid = null;
            foreach (DbEntity entity_loopVariable in Entities) {
                entity = entity_loopVariable;
                if (entity.EnableGUID) {
                    guid = null;
                    // If the conversion fails, the entity gets an empty string, so no enabled
                    // entity keeps its old GUID.
                    if (StringConvert.UuidToGuid(Guid.NewGuid(), ref guid)) {
                        entity.GUID = guid;
                    }
                    else {
                        entity.GUID = "";
                    }
                }
            }
            // GUID紐付け情報を消去する。
            GUIDExchangeSetting.Settings.Clear();

            // Saves the GUID changes made in the loop before the message is shown.
            FlushUpdateEntities();

            MessageBox.ShowInformation("GUIDを振り直しました。", "ResetGUID");

            CommandEnd();
        }
        #endregion
    }
}
