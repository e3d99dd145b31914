using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// A user part drawn only in plan view in single-line mode and one drawn as a symbol cell
        /// are not changed into each other while the element is single-line: true (with the
        /// message) means the change is refused. The symbol part decides when there is one, as in
        /// UserPart.IsPlaneViewInSingle.
        /// </summary>
        private bool ChangeParts_IsNotPlanAndCellSymbolChange(FacilityEntity fEntity, GeneratePartsArg generatePartsArg, ref ValueType errorMessage)
        {
            UserPart userPart = fEntity as UserPart;
            if (userPart == null || !fEntity.Single || generatePartsArg.PartsItem.ParentFolder.ClassName != "UserPart")
            {
                return false;
            }
            PartsItem newPartsItem = generatePartsArg.DesignSymbolPartsItem ?? generatePartsArg.PartsItem;
            if (userPart.IsPlaneViewInSingle == newPartsItem.IsPlaneViewInSingle)
            {
                return false;
            }
            errorMessage = new KeyValuePair<string, string>(
                "部材を変更できませんでした。",
                fEntity.EntityName + " → " + ChangeParts_GetEntityTypeName(generatePartsArg.PartsItem));
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Puts the new part on the entity that keeps its class (UserPart entities also record
        /// the sheet revision, as a new entity does) and has its container remake the route
        /// around it: the node gets the part's path and shape type, with the reset asked for by
        /// the caller (all, or split for B joints) on top of the part replacement. An element
        /// outside any container only takes the part. The container may drop the element; then
        /// the change fails with the message.
        /// </summary>
        private bool ChangeParts_SameEntityClass_ResetConnectingRoutes(
            FacilityEntity fEntity,
            ChangePartsArg changePartsArg,
            GeneratePartsArg generatePartsArg,
            ChangePartsBackupInfo backupInfo,
            PartsDatas propertiesEdit,
            SettingsProvider chainedItemsEdit,
            SettingsProvider parametersEdit,
            string newShapeType,
            bool isChangeRevID,
            bool addExtendChainedItem,
            ContainerNode.WorkFlag resetWorkFlag,
            bool isJointConnectEnd,
            ref ValueType errorMessage)
        {
            PartsItem partsItem = generatePartsArg.PartsItem;
            if (fEntity is UserPart)
                fEntity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
            else
                fEntity.PartsID = partsItem.PartsID;

            if (fEntity.ContainerID != 0 && !fEntity.IsRemoveContainer())
            {
                fEntity.ReplaceContainer(resetWorkFlag | ContainerNode.WorkFlag.ReplaceParts);
                if (fEntity.IsStatusDelete)
                {
                    errorMessage = new KeyValuePair<string, string>("部材を変更できませんでした。", fEntity.EntityName);
                    GC.KeepAlive(this);
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }
    }
}
