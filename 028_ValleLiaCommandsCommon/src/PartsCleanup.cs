/*
 * Tidies the drawing in steps that run in a fixed order. Inside each group it replaces plain Line
 * entities with open polylines built by chaining line endpoints. It then clears the group ID of
 * every entity and calls CleanGroupEntity, and next deletes drawing and group entities whose
 * CheckParameters(null) check fails. After flushing the updates it dispatches the
 * connector-adjustment command through the main form. The command needs no selection and clears
 * the one it is given.
 */
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Entities.General.Line;

namespace ValleLia.Commands.Common
{
    public class PartsCleanup : Command
    {
        public PartsCleanup()
		{
		}

		/// <summary>
		/// コマンド引数で初期化
		/// </summary>
		/// <param name="cmd">コマンド名</param>
		/// <param name="args">引数</param>
		/// <returns>初期化に成功>なら</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{

			selectEntity.Clear();

			return true;
		}

		/// <summary>
		/// 削除処理を開始
		/// </summary>
		public override void OnStart()
		{

            //グループ毎に線分のを整理
            {
                // Groups are found first and then each group's members by group ID; a null result
                // from either lookup skips that step.
                DbEntities entities0 = this.FindEntities(typeof(Group));
                if (entities0 != null)
                {
                    List<DbEntity> entries = new List<DbEntity>();
                    DbEntities entities1;

                    //図面のグループで繰り返し
                    foreach (DbEntity entity0 in entities0.Values)
                    {
                        entities1 = this.FindEntities(new FindEntitiesByGroupID(entity0.ID));
                        if (entities1 != null)
                        {
                            entries.Clear();

                            // These polylines belong to the current group only, so lines from
                            // other groups never join them.
                            List<Polyline> polylines = new List<Polyline>();

                            //グループの図形で繰り返し
                            foreach (DbEntity entity1 in entities1.Values)
                            {
                                //線分なら
                                if (entity1.GetType() == typeof(Line))
                                {
                                    bool trap0 = false;
                                    Line line0 = entity1 as Line;

                                    // Each existing polyline is tested against the line's two
                                    // ends, and a match extends it with the line's far point:
                                    // Points.Insert(0, ...) prepends at the start, Add appends at
                                    // the end. Example: with polyline (0,0)-(1,0) and line
                                    // (1,0)-(2,0), the polyline's end is near the line's start, so
                                    // (2,0) is appended. IsNear decides the match, so the points
                                    // need not be exactly equal.
                                    foreach (Polyline polyline0 in polylines)
                                    {
                                        if (polyline0.StartPoint.IsNear(line0.StartPoint))
                                        {
                                            polyline0.Points.Insert(0, line0.EndPoint);
                                        }
                                        else if (polyline0.StartPoint.IsNear(line0.EndPoint))
                                        {
                                            polyline0.Points.Insert(0, line0.StartPoint);
                                        }
                                        else if (polyline0.EndPoint.IsNear(line0.StartPoint))
                                        {
                                            polyline0.Add(line0.EndPoint);
                                        }
                                        else if (polyline0.EndPoint.IsNear(line0.EndPoint))
                                        {
                                            polyline0.Add(line0.StartPoint);
                                        }
                                        else
                                        {
                                            continue;
                                        }

                                        entries.Add(entity1);
                                        trap0 = true;
                                    }
                                    // A line that touches no polyline seeds a new one and is also
                                    // added to entries, so the polyline replaces that line.
                                    // Polylines are never merged with each other.
                                    if (!trap0)
                                    {
                                        // The new polyline copies layer, layout, viewport and pen
                                        // settings from the line and is open with Paint 0, so it
                                        // takes the line's place with the same appearance.
                                        Polyline polyline1 = (Polyline)this.CreateEntity(typeof(Polyline));

                                        //各種プロパティ設定
                                        polyline1.LayerID = line0.LayerID;
                                        polyline1.LayoutID = line0.LayoutID;
                                        polyline1.ViewportName = line0.ViewportName;
                                        polyline1.PenColor = line0.PenColor;
                                        polyline1.PenWidth = line0.PenWidth;
                                        polyline1.PenPattern = line0.PenPattern;
                                        polyline1.Paint = 0;
                                        polyline1.Closed = false;
                                        polyline1.Add(line0.StartPoint);
                                        polyline1.Add(line0.EndPoint);

                                        polylines.Add(polyline1);
                                        entries.Add(entity1);
                                    }
                                }
                            }
                            // Deletion waits until the whole group has been scanned, and only the
                            // consumed lines are deleted while the polylines remain.
                            foreach (DbEntity entity1 in entries)
                            {
                                entity1.Delete();
                            }
                            entries.Clear();
                        }

                    }
                }
            }
            {
                // Every Entity loses its group membership (GroupID 0) before CleanGroupEntity
                // runs; objects that are not Entity are left as they are.
                DbEntities entities1 = this.FindEntities();
                foreach (DbEntity entity1 in entities1.Values)
                {
                    Entity entity2 = entity1 as Entity;
                    if (entity2 != null)
                    {
                        entity2.GroupID = 0;
                    }
                }
            }
            this.CleanGroupEntity();

            List<DbEntity> entries2 = new List<DbEntity>();

            //不正な図面要素を削除
            {
                // Only the drawing and group categories are checked; the failures are gathered
                // into entries2 and deleted after the scan has finished.
                DbEntities entities1 = this.FindEntities();
                foreach (DbEntity entity1 in entities1.Values)
                {

                    if (entity1.EntityCategoryType == EntityInfo.CategoryTypes.DrawingEntity ||
                        entity1.EntityCategoryType == EntityInfo.CategoryTypes.GroupEntity)
                    {
                        if (!entity1.CheckParameters(null))
                        {
                            entries2.Add(entity1);
                        }
                    }
                }
                foreach (DbEntity entity2 in entries2)
                {
                    entity2.Delete();
                }
            }




            // The changes above are pushed here, before the follow-up command is dispatched.
            this.FlushUpdateEntities();


            //特例として、コネクタ座標の修正も行います。
            {
                // The string names the AdjustConnect command followed by "|PartsCleanup" and is
                // passed to MainForm.OnCommand instead of being called directly.
                string cmd0 = "Cmd.Common.AdjustConnect|PartsCleanup";
                Application.MainForm.OnCommand(cmd0);
            }

        }

		/// <summary>
		/// コマンドの終了
		/// </summary>
		public override void OnEnd()
		{
		}

    }
}
