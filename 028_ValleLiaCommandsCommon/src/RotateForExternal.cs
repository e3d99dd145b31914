/*
 * Rotates every enabled rotatable entity in the drawing about Point.Empty by the angle in
 * Database.ExternalReferenceSettingItem. It does this only when the command runs externally.
 * Ordinary entities turn first and RouteInfomationText entities are held back. Containers are then
 * reshaped from their member entities, and the held-back route texts are rotated last. Finally the
 * referenced viewport's clip boxes are rotated by the same angle, and all updates are flushed in
 * one call.
 */
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// 部品図回転
    /// </summary>
    public class RotateForExternal : Reproduce
    {
        public RotateForExternal()
        {
        }

        #region implements Command members
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Initialization reports success only when the command was started as an external run.
            return this.IsExternalRun;
        }

        public override void OnStart()
        {
            ExternalReferenceSetting.Item cmd = Database.ExternalReferenceSettingItem;

            // 回転パラメータの設定
            RotateArg args = new RotateArg();
            // The single cmd.Rotate value feeds the matrix, the stored angle and the later clip
            // rotation, so every part turns by the same amount.
            Matrix rMtx = Matrix.RotationZ(cmd.Rotate);
            args.RotateMatrix = rMtx;
            args.BasePoint = Point.Empty;
            args.RotateAngle = cmd.Rotate;

            // 回転対象エンティティリスト
            args.Entities = FindEntities(typeof(Entity));
            args.RotateDesignSymbolChainedItem = true;
            SetFreeChainedItemVector(this.entities);

            // "R%d%Line%"のRouteNodeを除くエンティティを回転
            // "R%d%Line%"の配管は容器座標変換の基準となるため最後に座標変換
            List<RouteInfomationText> routeInfomationTextList = new List<RouteInfomationText>();
            foreach (DbEntity entity in args.Entities.Values)
            {
                // Disabled entities are skipped before the type check, so they are neither rotated
                // now nor queued for the final pass.
                if (!entity.IsStatusEnable)
                    continue;
                else if (typeof(RouteInfomationText).IsInstanceOfType(entity))
                {
                    // Queued rather than rotated here, so that the containers are adjusted against
                    // the route texts' unrotated positions.
                    routeInfomationTextList.Add(entity as RouteInfomationText);
                    continue;
                }
                IRotate item = entity as IRotate;
                if (item != null)
                    item.Rotate(args);
            }

            // 容器図形の形状・位置調整
            Dictionary<uint, DbEntities> containerEntitiesHash = Container.GetContainerEntities(args.Entities);
            foreach (uint id in containerEntitiesHash.Keys)
            {
                // The id may resolve to null or to a non-container entity; either case is skipped.
                Container container = FindEntity(id) as Container;
                if (container != null)
                    (container as Container).RotateContainer(containerEntitiesHash[id], args, (ValleLia.Drawing.Viewport)null, false);
            }

            // "R%d%Line%"の配管
            foreach (IRotate item in routeInfomationTextList)
            {
                if (item != null)
                    item.Rotate(args);
            }

            // 基準となった欄外画枠のサイズ調整
            uint RefViewportID = cmd.ReferenceViewportID;
            // An id of 0 is treated as no reference viewport, so the clip step is skipped.
            if (RefViewportID != 0)
            {
                ValleLia.Entities.Drawing.Viewport viewport = base.FindEntity(RefViewportID) as ValleLia.Entities.Drawing.Viewport;
                if (viewport != null)
                {
                    ViewportClip clip = viewport.Clip;
                    if (clip != null)
                    {
                        clip.RotateBoxes(cmd.Rotate);
                        // The clip is assigned back through the property so the viewport's setter
                        // receives the rotated boxes.
                        viewport.Clip = clip;
                    }
                }
            }

            // Writes back all entities changed in the passes above, once every rotation has
            // finished.
            FlushUpdateEntities();
        }

        public override void OnEnd()
        {
        }
        #endregion

    }
}
