/*
 * Adds a straight length to a duct joint, using one joint and one route taken from the selection.
 * GetTargetEntity is the shared test. The menu status path calls it with the menu key to decide
 * whether the command is enabled. OnStart calls it again with a null key to find the pair, then
 * picks the container method by joint kind. After a successful change the entities are flushed,
 * the view is redrawn and static pressure is recalculated before the command ends.
 */
using System;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Resources;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Commands;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// ダクト継手直線長さ追加
    /// </summary>
    public class DuctJointStraightLengthAdd : Command
    {
        /// <summary>
        /// Selection handed in by OnInitialize; OnStart reads it and OnEnd clears it.
        /// </summary>
        SelectEntity selectEntity;

        public DuctJointStraightLengthAdd()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            // An empty selection refuses the command, so OnStart never runs with nothing to pick
            // from.
            if (0 == selectEntity.Count) { GC.KeepAlive(this); return false; }
            return true;
        }

        public override void OnStart()
        {
            FacilityEntity jointEntity;
            FacilityEntity routeEntity;

            // A debug switch; when it is on, rubber entities are drawn in rubber color during the
            // command.
            if (ValleLia.Application.get_Debug("ラバー色表示"))
            {
                RubberColorInRubberEntities = true;
            }

            jointEntity = null;
            routeEntity = null;
            // A null key lets any supported joint kind qualify, including a circle branch; the
            // call fails unless exactly one joint and one route share a container.
            if (GetTargetEntity(selectEntity.GetEntities(), null, ref jointEntity, ref routeEntity))
            {
                // The container is taken from the route; GetTargetEntity has already required the
                // joint to have the same ContainerID.
                var container = routeEntity.GetContainer();
                if (container != null)
                {
                    bool result;
                    // Circle branches get their own method; hopper, S-curve, S-curve2 and
                    // dodge-beam joints all fall through to the hopper method.
                    if (jointEntity.IsElbow() || jointEntity.IsCircleElbow())
                    {
                        result = container.ElbowStraightLengthSetContainer(jointEntity, routeEntity);
                    }
                    else if (jointEntity.IsCircleBranch())
                    {
                        result = container.BranchStraightLengthSetContainer(jointEntity, routeEntity);
                    }
                    else
                    {
                        result = container.HopperStraightLengthSetContainer(jointEntity, routeEntity);
                    }
                    // Only a change the container reports is committed: pending updates are
                    // flushed, the view is invalidated, then static pressure is recalculated.
                    if (result)
                    {
                        this.FlushUpdateEntities();

                        this.Invalidate();

                        Calc_UpdateStaticPressure();
                    }
                }
            }
            // The command ends on every path, including when no valid pair was found, so it never
            // waits for input.
            CommandEnd();

            return;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// メニュー選択チェック
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <param name="status"></param>
        public static void OnCommandStatus(string key, SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            // Enabled only when the selection holds a matching joint and route pair for this menu
            // key.
            status.Enabled = IsStatusEnabled(selectEntity.GetEntities(), key);
        }

        /// <summary>
        /// メニュー選択チェック
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static bool IsStatusEnabled(DbEntities entities, string key)
        {
            FacilityEntity jointEntity;
            FacilityEntity routeEntity;

            jointEntity = null;
            routeEntity = null;
            // Only the boolean is used; the entities found are dropped.
            return GetTargetEntity(entities, key, ref routeEntity, ref jointEntity);
        }

        /// <summary>
        /// 選択中のラインを取得し。該当するラインを取り出す。
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="key"></param>
        /// <param name="outJointEntity"></param>
        /// <param name="outRouteEntity"></param>
        public static bool GetTargetEntity(DbEntities entities, string key, ref FacilityEntity outJointEntity, ref FacilityEntity outRouteEntity)
        {
            // Outputs are reset first; after an early false return they may still hold an entity
            // found so far.
            outJointEntity = null;
            outRouteEntity = null;
            if (entities != null)
            {
                // Entities that are not ducts are skipped, and so are joints of kinds the key does
                // not accept, so neither can block a match.
                foreach (var entity in entities.Values)
                {
                    var fe = entity as FacilityEntity;
                    if (fe != null && fe.IsDuct())
                    {
                        // Routes are counted whatever the key; a second route returns false at
                        // once.
                        if (fe.IsRoute())
                        {
                            if (outRouteEntity != null) return false;
                            outRouteEntity = fe;
                        }
                        else
                        if (key == "Elbow")
                        {
                            // Each key narrows which joint kinds count, and a second joint of an
                            // accepted kind returns false at once. For example, with key "Elbow",
                            // two elbows give false, while an elbow plus a hopper still passes
                            // because the hopper is ignored.
                            if (fe.IsElbow() || fe.IsCircleElbow())
                            {
                                if (outJointEntity != null) return false;
                                outJointEntity = fe;
                            }
                        }
                        else
                        if (key == "Hopper")
                        {
                            if (fe.IsHopper() || fe.IsCircleHopper() || fe.IsCubeCylinderHopper())
                            {
                                if (outJointEntity != null) return false;
                                outJointEntity = fe;
                            }
                        }
                        else
                        if (key == "Scurve")
                        {
                            if (fe.IsScurve())
                            {
                                if (outJointEntity != null) return false;
                                outJointEntity = fe;
                            }
                        }
                        else
                        if (key == "Scurve2")
                        {
                            if (fe.IsScurve2())
                            {
                                if (outJointEntity != null) return false;
                                outJointEntity = fe;
                            }
                        }
                        else
                        if (key == "DodgeBeam")
                        {
                            if (fe.IsDodgeBeam())
                            {
                                if (outJointEntity != null) return false;
                                outJointEntity = fe;
                            }
                        }
                        else
                        if (fe.IsElbow() || fe.IsCircleElbow() || fe.IsHopper() || fe.IsCircleHopper() || fe.IsCubeCylinderHopper() || fe.IsScurve() || fe.IsScurve2() || fe.IsDodgeBeam() || fe.IsCircleBranch())
                        {
                            // Reached for a null or unlisted key: any of the nine joint kinds
                            // counts, and only here is a circle branch accepted.
                            if (outJointEntity != null) return false;
                            outJointEntity = fe;
                        }
                    }
                }
            }
            // Both entities must be found and must share a ContainerID. For example, a route and
            // an elbow in containers 3 and 3 give true; in containers 3 and 4 they give false.
            if (outJointEntity != null && outRouteEntity != null)
            {
                if (outJointEntity.ContainerID == outRouteEntity.ContainerID)
                {
                    return true;
                }
            }
            return false;
        }

    }

}
