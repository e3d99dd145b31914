/*
 * Clears the import file type and the IFC property set values of every entity that is an Entity,
 * then saves and reports it; only certain serial numbers may run it.
 */
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;

namespace ValleLia.Commands.Debug
{
    public class ResetRebroGenuine : Command
    {
        #region 初期化
        public ResetRebroGenuine()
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
            // Only the listed serial numbers fall through to the reset; any other value shows a
            // warning and ends the command without touching entities.
            switch (Info.SerialNumber) {
                case 30002:
                case 30012:
                case 30013:
                case 30005:
                    break;
                default:
                    MessageBox.ShowWarning("この機能を使用する権限がありません。", "ResetRebroGenuine");
                    CommandEnd();
                    return;
            }

            IfcInformation ifcInformation;
            Entity entity;
            foreach (DbEntity entity_loopVariable in Entities) {
                entity = entity_loopVariable as Entity;
                // Entities of other DbEntity types are skipped.
                if ((object)entity != null) {
                    entity.ImportFileType = Entity.ImportFileTypes.None;
                    // IFCプロパティセットをクリアする。
                    ifcInformation = entity.GetIfcInformation();
                    if ((object)ifcInformation != null && (object)ifcInformation.PropertySet != null) {
                        ((List<IfcPropertySetValue>)ifcInformation.PropertySet).Clear();
                        // The cleared information is passed back through SetIfcInformation; when
                        // there is no property set, nothing is written back.
                        entity.SetIfcInformation(ifcInformation);
                    }
                }
            }
            FlushUpdateEntities();

            MessageBox.ShowInformation("RebroGenuineとIFCプロパティセットを初期化しました。", "ResetRebroGenuine");
            CommandEnd();
        }
        #endregion
    }
}
