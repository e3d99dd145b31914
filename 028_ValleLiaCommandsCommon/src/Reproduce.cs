using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using Cube = ValleLia.Primitives.Cube;
using Layout = ValleLia.Drawing.Layout;
using Viewport = ValleLia.Drawing.Viewport;
using Container = ValleLia.Entities.Facility.Container;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Base of the commands that reproduce the selected entities somewhere else (move, copy, rotate,
    /// reverse, stretch, rearrange, multiple reproduce): the entities being worked on, the copies
    /// made from them, the outside box shown as a rubber cube in simple rubber mode, and the
    /// coordinate-axis rotation (cy) applied to what is placed.
    /// </summary>
    public abstract class Reproduce : CommandCommon
    {
        protected DbEntities entities;                  // 対象の要素
        protected DbEntities newEntities;               // DoCopy で作成された要素
        protected RubberOfPrimitive rubberOutSideItem;  // 外形ボックスのラバー
        protected Cube rubberCube;
        protected Box outsideBox;                       // 簡易ラバー時の外形 (移動に合わせて動く)
        protected Box originalOutsideBox;               // 開始時の外形
        protected Matrix cy = Matrix.Identity;          // 座標軸の回転
        protected Matrix defaultMatrix = Matrix.Identity;   // 挿入部品の回転前の向き
        protected Matrix popInMatrix = Matrix.Identity;     // 挿入後の部品の向き

        /// <summary>
        /// Empties the outside box, then, in simple rubber mode, spans it over the bounding boxes
        /// of the entities. Passing null only clears it.
        /// </summary>
        protected void SetOutsideBox(DbEntities entities)
        {
            this.outsideBox = GetOutsideBox(entities, false);
        }

        /// <summary>
        /// Keeps the outside box of the entities at the start. With simpleRubberOnly the box is
        /// made only in simple rubber mode, as SetOutsideBox does; otherwise always.
        /// </summary>
        protected void SetOriginalOutsideBox(DbEntities entities, bool simpleRubberOnly)
        {
            this.originalOutsideBox = GetOutsideBox(entities, !simpleRubberOnly);
            this.outsideBox = this.originalOutsideBox;
        }

        private Box GetOutsideBox(DbEntities entities, bool always)
        {
            Box box = new Box();
            box.Vector = Point.XVector;
            box.Normal = Point.ZVector;
            box.Width = 0.0;
            box.Height = 0.0;
            box.Depth = 0.0;
            if (entities != null && entities.Count > 0 && (always || IsSimpleRubberMode(entities)))
            {
                BeginBufferingOfContainer();
                foreach (DbEntity entity in entities.Values)
                {
                    Box boundingBox = entity.GetBoundingBox();
                    if (!boundingBox.IsEmpty())
                    {
                        if (box.IsEmpty())
                        {
                            box.Center = boundingBox.Center;
                        }
                        for (int i = 0; i < 8; i += 1)
                        {
                            box.ExpandArea(boundingBox.get_Edge(i));
                        }
                    }
                }
                EndBufferingOfContainer();
            }
            return box;
        }

        /// <summary>
        /// Copies the entities into the drawing; the copies are left in newEntities, at the place
        /// of the originals, for the command to move or rotate.
        /// </summary>
        protected void DoCopy(DbEntities entities, Point basePoint, Layout layout, Viewport viewport)
        {
            ReplacedInformation info = null;
            DoCopy(entities, basePoint, layout, viewport, viewport, ref info);
        }

        /// <summary>
        /// Copies the entities; info receives the old-to-new ID table of the copy (a new table when
        /// null). A layout given puts the copies on it.
        /// </summary>
        protected void DoCopy(DbEntities entities, Point basePoint, Layout layout, Viewport viewport, Viewport toViewport, ref ReplacedInformation info)
        {
            if (info == null)
            {
                info = new ReplacedInformation();
            }
            if (layout != null)
            {
                info.ReplaceLayout = true;
                info.DefaultLayout = layout.ID;
            }
            this.newEntities = CreateEntities(entities, info);
            ReviceEntitiesByStatus(this.newEntities);
        }

        /// <summary>
        /// Drops what a copy marked deleted and enables the rest, as after a paste.
        /// </summary>
        protected void ReviceEntitiesByStatus(DbEntities entities)
        {
            if (entities == null)
            {
                return;
            }
            ReviceEntitiesByStatusDelete(entities);
            ReviceEntitiesByStatusEnable(entities);
        }

        /// <summary>
        /// Turns the entities by the coordinate-axis rotation (cy) about the point. The identity
        /// leaves them as they are.
        /// </summary>
        protected void RotateMatrixEntities(DbEntities entities, Point point, Viewport view)
        {
            if (entities == null || this.cy.ToString() == Matrix.Identity.ToString())
            {
                return;
            }
            RotateArg arg = new RotateArg();
            arg.RotateMatrix = this.cy;
            arg.BasePoint = point;
            RotateEntities(entities, arg);
        }

        /// <summary>
        /// Turns the entities by cy about the picked point of the item.
        /// </summary>
        protected void RotateMatrixEntities(DbEntities entities, SelectedPoint item)
        {
            if (item != null)
            {
                RotateMatrixEntities(entities, item.Point, item.Viewport);
            }
        }

        /// <summary>
        /// Moves the copies by the vector (their containers with them).
        /// </summary>
        protected void ReproduceEntities(DbEntities entities, Point vector, Viewport viewport)
        {
            if (entities == null || entities.Count == 0 || vector.IsEmpty())
            {
                return;
            }
            MoveArg arg = new MoveArg();
            arg.MoveVector = vector;
            arg.Entities = entities;
            foreach (DbEntity entity in entities.Values)
            {
                if (entity is IMove move)
                {
                    move.Move(arg);
                }
            }
        }

        /// <summary>
        /// Frees the chained items of the entities from their containers' vectors, so that parts
        /// moved apart keep their own direction.
        /// </summary>
        protected void SetFreeChainedItemVector(DbEntities entities)
        {
            if (entities == null)
            {
                return;
            }
            var containerEntities = Container.GetContainerEntities(entities);
            foreach (uint key in containerEntities.Keys)
            {
                Container container = FindEntity(key) as Container;
                if (container != null)
                {
                    container.FreeChainedItemVectorSetContainer(containerEntities[key]);
                }
            }
        }

        /// <summary>
        /// True when the entities hold parts of route containers, which a move can cut from their
        /// routes and paste at the new place.
        /// </summary>
        protected bool IsCatPasteContainerRoute(DbEntities entities)
        {
            return entities != null && entities.Count > 0 && Container.GetContainerEntities(entities).Count > 0;
        }

        /// <summary>
        /// True when the entities are routes only (pipes, ducts), which join a route by
        /// PopInContainer.
        /// </summary>
        protected bool CanPopInContainerRoute(DbEntities entities)
        {
            if (entities == null || entities.Count == 0)
            {
                return false;
            }
            foreach (DbEntity entity in entities.Values)
            {
                FacilityEntity facility = entity as FacilityEntity;
                if (facility == null || !facility.IsRoute())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when route containers with more than 500 facility entities are selected: then
        /// connecting is too heavy and is switched off.
        /// </summary>
        protected bool IsOverCount(DbEntities entities)
        {
            bool container = false;
            int entityCount = 0;
            if (entities != null)
            {
                foreach (DbEntity value in entities.Values)
                {
                    if (value.GetType() == typeof(SingleLine))
                    {
                        continue;
                    }
                    if (value.GetType() == typeof(Container))
                    {
                        container = true;
                    }
                    else if (value is FacilityEntity)
                    {
                        entityCount++;
                    }
                }
            }
            return container && entityCount > 500;
        }

        /// <summary>
        /// Whether the connect panel applies to the entities. connectPanelNo is 1 for route
        /// containers (materials, only with withContainer) and 2 for a single pop-in part or a
        /// wire that can connect (only with withPopIn); 0 otherwise.
        /// </summary>
        protected bool IsAddPanel(DbEntities entities, bool withContainer, bool withPopIn, ref int connectPanelNo)
        {
            connectPanelNo = 0;
            if (entities == null || entities.Count == 0)
            {
                return false;
            }
            if (withContainer)
            {
                foreach (DbEntity value in entities.Values)
                {
                    if (value.GetType() == typeof(Container))
                    {
                        connectPanelNo = 1;
                        return true;
                    }
                }
            }
            if (withPopIn && (GetPopInFacilityEntity(entities) != null || CanConnectElectricWireAndFacilityEntity(entities, false)))
            {
                connectPanelNo = 2;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inserts the single pop-in part of the entities, moved by the picked vector, into the
        /// route at the picked end point. Returns 0 when there is no part or no pick, 1 when
        /// connected, 2 when refused.
        /// </summary>
        protected int PopIn(DbEntities entities, SelectedVector item, bool isBlockEntity)
        {
            if (item == null)
            {
                return 0;
            }
            return PopIn(entities, item.SelectedPoint, item.Vector, isBlockEntity);
        }

        /// <summary>
        /// As PopIn, with the part placed at the base point plus vector.
        /// </summary>
        protected int PopIn(DbEntities entities, SelectedPoint item, Point vector, bool isBlockEntity)
        {
            if (entities == null || item == null)
            {
                return 0;
            }
            FacilityEntity popInEntity = GetPopInFacilityEntity(entities);
            if (popInEntity == null)
            {
                return 0;
            }
            this.defaultMatrix = Matrix.FromPlane(popInEntity.Normal, popInEntity.Vector);
            if (!PopInContainer(entities, item, item.Point + vector, !isBlockEntity))
            {
                return 2;
            }
            this.popInMatrix = Matrix.FromPlane(popInEntity.Normal, popInEntity.Vector);
            return 1;
        }
    }
}
