/*
 * Removes the straight length from duct joints in the selection. IsTargetEntity decides which
 * entities qualify. IsStatusEnabled uses it to enable the menu item for a key. OnStart uses it
 * through GetTargetEntities with a null key to collect every qualifying joint. Each joint is then
 * passed to its container with no route, and each successful change is flushed, redrawn and
 * followed by a static pressure recalculation before the command ends.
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
    /// ダクト継手直線長さ削除
    /// </summary>
    public class DuctJointStraightLengthDel : Command
    {
        /// <summary>
        /// Selection handed in by OnInitialize; OnStart reads it and OnEnd clears it.
        /// </summary>
        SelectEntity selectEntity;

        public DuctJointStraightLengthDel()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            // An empty selection refuses the command, so OnStart never runs on nothing.
            if (0 == selectEntity.Count) { GC.KeepAlive(this); return false; }
            return true;
        }

        public override void OnStart()
        {
            var isViewport = ValleLia.Application.get_Debug("ラバー色表示");
            if (isViewport)
            {
                RubberColorInRubberEntities = true;
            }

            // Unlike the add command, several joints can be processed in one run, with no
            // single-joint or route requirement.
            foreach (var entity in GetTargetEntities(selectEntity.GetEntities(), null).Values)
            { 
                var fe = entity as FacilityEntity;
                if (fe != null)
                {
                    var container = fe.GetContainer();
                    if (container != null)
                    {
                        bool result;
                        // Only elbows go to the elbow method; every other qualifying kind (hopper,
                        // S-curve, S-curve2, dodge beam) goes to the hopper method. Null fills the
                        // route slot where the add command passes the chosen route.
                        if (fe.IsElbow() || fe.IsCircleElbow())
                        {
                            result = container.ElbowStraightLengthSetContainer(fe, null);
                        }
                        else
                        {
                            result = container.HopperStraightLengthSetContainer(fe, null);
                        }
                        // Flush, redraw and recalculation run once for each joint that changed,
                        // inside the loop.
                        if (result)
                        {
                            this.FlushUpdateEntities();

                            this.Invalidate();

                            Calc_UpdateStaticPressure();
                        }
                    }
                }
            }

            // The command ends on every path, even when nothing qualified.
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
            status.Enabled = IsStatusEnabled(selectEntity.GetEntities(), key);
        }

        /// <summary>
        /// メニュー選択チェック
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static bool IsStatusEnabled(DbEntities entities, string key)
        {
            // Stops at the first qualifying entity; an empty collection gives false.
            foreach (var entity in entities.Values)
            {
                if (IsTargetEntity(entity, key)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// 指定の要素は対象か判定
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsTargetEntity(DbEntity entity, string key)
        {
            FacilityEntity fe;
            string edgeLength1;
            string edgeLength2;
            double willEdgeLength1;
            double willEdgeLength2;

            if (entity != null)
            {
                fe = entity as FacilityEntity;
                if (fe != null)
                {
                    // Entities with ContainerID 0 never qualify.
                    if (fe.ContainerID == 0) { return false; }
                    if (fe.IsDuct())
                    {
                        edgeLength1 = null;
                        edgeLength2 = null;
                        // Both edge-length parameters must be readable; a joint missing either one
                        // is not a target.
                        if (fe.GetParameter("EdgeLength1", ref edgeLength1) && fe.GetParameter("EdgeLength2", ref edgeLength2))
                        {
                            willEdgeLength1 = StringConvert.ToDouble(edgeLength1);
                            willEdgeLength2 = StringConvert.ToDouble(edgeLength2);
                            // A joint qualifies only when at least one edge length is not near
                            // zero. For example, "0" and "150" qualify, while "0" and "0" do not.
                            if (Calc.IsNearZero(willEdgeLength1) == false || Calc.IsNearZero(willEdgeLength2) == false)
                            {
                                // The key narrows the accepted joint kinds. A null or unlisted key
                                // accepts any of the eight kinds in the last branch, which, unlike
                                // the add command, do not include a circle branch.
                                if (key == "Hopper")
                                {
                                    if (fe.IsHopper() || fe.IsCircleHopper() || fe.IsCubeCylinderHopper())
                                    {
                                        return true;
                                    }
                                }
                                else
                                if (key == "Elbow")
                                {
                                    if (fe.IsElbow() || fe.IsCircleElbow())
                                    {
                                        return true;
                                    }
                                }
                                else
                                if (key == "Scurve")
                                {
                                    if (fe.IsScurve())
                                    {
                                        return true;
                                    }
                                }
                                else
                                if (key == "Scurve2")
                                {
                                    if (fe.IsScurve2())
                                    {
                                        return true;
                                    }
                                }
                                else
                                if (key == "DodgeBeam")
                                {
                                    if (fe.IsDodgeBeam())
                                    {
                                        return true;
                                    }
                                }
                                else
                                if (fe.IsElbow() || fe.IsCircleElbow() || fe.IsHopper() || fe.IsCircleHopper() || fe.IsCubeCylinderHopper() || fe.IsScurve() || fe.IsScurve2() || fe.IsDodgeBeam())
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new collection holding the qualifying entities; the input is left unchanged.
        /// </summary>
        DbEntities GetTargetEntities(DbEntities entities, string key)
        {
            DbEntities targetEntities;

            targetEntities = new DbEntities();
            foreach (var entity in entities.Values)
            {
                if (IsTargetEntity(entity, key))
                {
                    targetEntities.Add(entity);
                }
            }
            GC.KeepAlive(this);

            return targetEntities;
        }


    } // class DuctJointStraightLengthDel

}
