/*
 * Rotates the contents of each view layer about its part center point. For every Layer whose name
 * ends in one of six backslash-preceded view suffixes it chooses a fixed rotation matrix. It then
 * finds the first PartsCenterPoint on that layer and rotates every IRotate entity there about the
 * point's BasePoint. Layers with any other name, or without a center point, are left unchanged.
 * The updates are flushed once at the end and the command ends itself.
 */
using System;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common
{
    public class PartsRotetUndo : Command
    {
        public PartsRotetUndo()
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
        /// 回転の取り消し処理を開始
        /// </summary>
        public override void OnStart()
        {
            DbEntities entities0 = FindEntities(typeof(Layer));
            if (entities0 != null)
            {
                foreach (DbEntity entity0 in entities0.Values)
                {
                    Layer layer0 = entity0 as Layer;

                    RotateArg arg = new RotateArg();

                    Point basepoint;

                    // Each suffix maps to one matrix: 平面 identity, 裏面 -180 about Y, 正面 -90 about
                    // X, 背面 90 about X, 右面 -90 about Y, 左面 90 about Y.
                    if (layer0.Name.EndsWith("\\平面"))
                    {
                        arg.RotateMatrix = Matrix.Identity;
                    }
                    else if (layer0.Name.EndsWith("\\裏面"))
                    {
                        arg.RotateMatrix = Matrix.RotationV(Point.YVector, -180);
                    }
                    else if (layer0.Name.EndsWith("\\正面"))
                    {
                        arg.RotateMatrix = Matrix.RotationV(Point.XVector, -90);
                    }
                    else if (layer0.Name.EndsWith("\\背面"))
                    {
                        arg.RotateMatrix = Matrix.RotationV(Point.XVector, 90);
                    }
                    else if (layer0.Name.EndsWith("\\右面"))
                    {
                        arg.RotateMatrix = Matrix.RotationV(Point.YVector, -90);
                    }
                    else if (layer0.Name.EndsWith("\\左面"))
                    {
                        arg.RotateMatrix = Matrix.RotationV(Point.YVector, 90);
                    }
                    else
                    {
                        continue;
                    }

                    DbEntities entities1 = FindEntities(new FindEntitiesByLayerID(layer0.ID));
                    PartsCenterPoint pcp = null;

                    // Only the first center point found on the layer is used as the pivot.
                    foreach (DbEntity entity1 in entities1.Values)
                    {
                        if (entity1.GetType() == typeof(PartsCenterPoint))
                        {
                            pcp = entity1 as PartsCenterPoint;
                            break;
                        }
                    }
                    if (pcp != null)
                    {
                        basepoint = pcp.BasePoint;
                        arg.BasePoint = basepoint;

                        // Every entity on the layer is backed up, including ones that are not
                        // IRotate. On identity layers each IRotate entity still receives a Rotate
                        // call, with the identity matrix.
                        foreach (DbEntity entity1 in entities1.Values)
                        {
                            entity1.Backup();

                            IRotate entity2 = entity1 as IRotate;
                            if (entity2 != null)
                            {
                                entity2.Rotate(arg);
                            }
                        }
                    }
                }
            }
            this.FlushUpdateEntities();

            this.CommandEnd();
        }

        /// <summary>
        /// 回転処理の終了
        /// </summary>
        public override void OnEnd()
        {
        }

    }
}
