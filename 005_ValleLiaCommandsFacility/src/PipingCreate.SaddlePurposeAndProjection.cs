/*
 * Helpers for the piping-creation command that read the command's shared state (panel,
 * conditionPanel, materialMode, addMode, pipeKind, shapeFlexibleRoute) to make per-entity
 * decisions. The two saddle-flag overloads find a parts subset and a connection size for a route
 * entity, then ask that subset whether the wedge type takes priority; the one-argument overload
 * supplies the panel's subset ID. GetEntities expands a selection into database entities and
 * appends branch routes after the picked ones. GetProjectPoint maps a picked point onto an
 * entity's edge or route line, and may swap the entity for a neighbouring main node. The rest
 * toggle alignment enabling and build the reference parameters listed for an entity, and most
 * methods call GC.KeepAlive(this) on their main return path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
   public partial class PipingCreate : FacilityCommand
   {
        /// <summary>
        /// The return value is marshalled as a one-byte boolean. Any failed lookup gives false: a
        /// zero ID, an entity that is not a route facility entity, or a parts subset that cannot be
        /// found.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetSaddleFlag(uint id, uint subsetID)
        {
            bool ret;
            ret = false;
            // The do/while(false) block lets each failed check break to the shared return with ret
            // still false.
            do
            {
                if (id == 0)
                    break;

                FacilityEntity inFent;
                inFent = FindEntity(id) as FacilityEntity;
                if (inFent == null)
                    break;

                if (inFent.IsRoute() == false)
                    break;

                uint partsSubSetID;
                partsSubSetID = subsetID;
                // In material mode 1, or when the caller gave no subset (0), the subset comes from
                // the entity's container node. If the node is null, the caller's subsetID is kept.
                if (materialMode == 1 ||
                    subsetID == 0)
                {
                    ContainerNode node;
                    node = inFent.GetContainerNode();
                    if (node != null)
                        partsSubSetID = node.PartsSubSetID;
                }

                PartsSubSet partsSubSet;
                partsSubSet = FindEntity(partsSubSetID) as PartsSubSet;
                if (partsSubSet == null)
                    break;

                Size conSize;
                conSize = null;
                // The panel's size is used only when a panel exists and its connect-size option is
                // not selected; in every other case the entity's own size is used.
                if (panel != null && panel.IsSelectedConnectSize() == false)
                    conSize = this.GetSize(false);

                if (conSize == null)
                    conSize = inFent.Size;
                else
                {
                    // Sizes are compared with the document's size table, and the larger one is
                    // kept. For example, a panel size below the entity's size is replaced by the
                    // entity's size, while a larger panel size stays.
                    if (Size.IsLess(conSize, inFent.Size, Size.GetSizeTable(base.DocumentSettings)))
                        conSize = inFent.Size;
                }

                // The third argument is the caller's original subsetID, which can be 0, not the
                // resolved partsSubSetID used for the lookup.
                ret = partsSubSet.IsPriorityTypeToWedge(conSize, Application.PlanMode, subsetID);
            } while (false);

            GC.KeepAlive(this);
            return (ret);
        }

        /// <summary>
        /// Takes the subset ID from the panel. With no panel it passes 0, which makes the
        /// two-argument overload use the entity's container-node subset.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetSaddleFlag(uint id)
        {
            PipingCreatePanel p;
            uint subsetID;
            subsetID = 0;
            p = panel;
            if (p != null)
                subsetID = p.PartsSubSetID;

            GC.KeepAlive(this);
            return (GetSaddleFlag(id, subsetID));
        }

        /// <summary>
        /// Starts from the chained item's purpose name. Only a Cell replaces it with its own
        /// purpose type; a null entity or any other type keeps the item's name.
        /// </summary>
        string GetPurposeType(ChainedItem item, FacilityEntity fent)
        {
            string ret = item.PurposeName;

            if (fent != null)
            {
                Cell cell = fent as Cell;
                if (cell != null)
                    ret = cell.GetPurposeType();
            }
            GC.KeepAlive(this);
            return (ret);
        }

        /// <summary>
        /// Returns null when the layer has no purpose ID (0) or when the found entity is not a
        /// Purpose.
        /// </summary>
        Purpose GetPurposeEntityOfLayer()
        {
            uint id = this.GetLayerPurposeID();
            if (id == 0)
                return (null);

            return (this.FindEntity(id) as Purpose);
        }

        /// <summary>
        /// Works in two passes. The first turns selected items into entities. The second adds
        /// routes that branch off the selected routes, but only ones not already collected.
        /// </summary>
        DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities ret;
            ret = new DbEntities();
            foreach (SelectedEntity selected in selectEntity.Items)
            {
                // The check is an exact type match, so a subclass of SingleLine goes to the else
                // branch and is added as-is.
                if (selected.Entity.GetType() == typeof(SingleLine))
                {
                    System.Collections.Generic.List<uint> ids;
                    // A single line expands into the entity IDs it represents in the picking
                    // viewport. The Contains check stops overlapping lines from adding an entity
                    // twice, and IDs that cannot be resolved are skipped.
                    ids = ((SingleLine)selected.Entity).GetSingleLineIDs(selected.Viewport.ID);
                    if (ids != null)
                    {
                        foreach (uint id in ids)
                        {
                            if (ret.Contains(id) == false)
                            {
                                DbEntity entity;
                                entity = FindEntity(id);
                                if (entity != null)
                                    ret.Add(entity);
                            }
                        }
                    }
                }
                else
                {
                    ret.Add(selected.Entity);
                }
            }

            // Branch entities are gathered in a separate collection because ret.Values is being
            // enumerated and cannot be changed inside the loop.
            DbEntities prior;
            prior = new DbEntities();
            foreach (DbEntity entity in ret.Values)
            {
                FacilityEntity fent;
                fent = entity as FacilityEntity;
                if (fent == null)
                    continue;

                if (fent.IsRoute() == false)
                    continue;

                ContainerNode node;
                node = fent.GetContainerNode();
                if (node == null)
                    continue;

                System.Collections.Generic.List<ContainerNode> branchs;
                branchs = node.GetNodes_StraightNodeWithBranchingNode();
                if (branchs == null)
                    continue;

                // A list of one node or fewer means the route has no branching, so it contributes
                // nothing.
                if (branchs.Count <= 1)
                    continue;

                foreach (ContainerNode branch in branchs)
                {
                    if (branch.Movement.IsRoute() == false)
                        continue;

                    // Branch nodes with no entity ID, or whose entity is already in the first-pass
                    // result, are skipped.
                    if (branch.ID == 0 || ret.Contains(branch.ID))
                        continue;

                    DbEntity branchEnt;
                    branchEnt = FindEntity(branch.ID);
                    if (branchEnt == null)
                        continue;

                    prior.Add(branchEnt);
                }
            }
            
            // The branch entities are appended only after every selected entity has been
            // processed.
            ret.Add(prior);

            GC.KeepAlive(this);
            return (ret);
        }

        /// <summary>
        /// Returns true with projectPoint set. fent is passed by ref because a route pick near an
        /// end can replace it with the neighbouring main node's entity. It returns false, leaving
        /// projectPoint unchanged, for a null entity, a hood that is not a Diffuser, or an entity
        /// with no container node.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetProjectPoint(
            ref FacilityEntity fent,
            Point point,
            Viewport viewport,
            ref Point projectPoint)
        {
            do
            {
                if (fent == null)
                    return (false);

                Chamber ch;
                ch = fent as Chamber;
                if (ch != null)
                {
                    // In add mode the edge-line point is computed by projection; otherwise the
                    // plain edge-line lookup is used. Diffusers follow the same rule below.
                    if (this.addMode)
                        projectPoint = ch.GetOnEdgelinePointByProject(viewport.BasePlaneNormal, point);
                    else
                        projectPoint = ch.GetOnEdgelinePoint(viewport.BasePlaneNormal, point);
                    GC.KeepAlive(this);
                    return (true);
                }

                if (fent.IsHood())
                {
                    Diffuser diffuser = fent as Diffuser;
                    if (diffuser != null)
                    {
                        if (this.addMode)
                            projectPoint = diffuser.GetOnEdgelinePointByProject(viewport.BasePlaneNormal, point);
                        else
                            projectPoint = diffuser.GetOnEdgelinePoint(viewport.BasePlaneNormal, point);

                        GC.KeepAlive(this);
                        return (true);
                    }

                    return (false);
                }

                FacilityEntity entity = fent;
                Cell cell = entity as Cell;
                if (cell != null)
                {
                    projectPoint = cell.GetOnEdgelinePoint(viewport.BasePlaneNormal, point);
                    GC.KeepAlive(this);
                    return (true);
                }

                ContainerNode node = entity.GetContainerNode();
                if (node == null)
                {
                    GC.KeepAlive(this);
                    return (false);
                }

                // When the node's movement is not a route, the entity's base point is used, and
                // the break still leads to a true result.
                if (node.Movement.IsRoute() == false)
                {
                    projectPoint = fent.BasePoint;
                    break;
                }

                // The parameter t is found in paper space: both line ends and the pick are
                // converted to paper coordinates and projected in XY there. Lerp then applies t to
                // the model-space line. For example, a pick whose paper position lands halfway
                // along the drawn line gives t = 0.5 and the model midpoint.
                Line baseLine = node.Movement.GetLine();
                Point temp = viewport.PointToPaper(baseLine.S);
                Point p1 = viewport.PointToPaper(baseLine.E);
                Point p0 = viewport.PointToPaper(point);

                double t = Line.GetProjectInterpolaterXY(temp, p1, p0);
                Point pt1 = baseLine.Lerp(t);
                projectPoint = pt1;
                ContainerNode mainNode = null;
                // If the projected point lands on the line's end, the entity becomes the main node
                // of the first branch. If it lands on the start, it becomes the parent's main
                // node. Otherwise fent is unchanged.
                if (baseLine.E.IsNear(projectPoint))
                {
                    if (node.get_Branch(0) != null)
                        mainNode = node.get_Branch(0).GetMainNode();
                }
                else if (baseLine.S.IsNear(projectPoint))
                {
                    if (node.Parent != null)
                        mainNode = node.Parent.GetMainNode();
                }
                if (mainNode != null && mainNode.ID != 0)
                {
                    fent = FindEntity(mainNode.ID) as FacilityEntity;
                }
            } while (false);

            GC.KeepAlive(this);
            return (true);
        }

        /// <summary>
        /// Material mode 0 leaves the condition panel untouched. Otherwise alignment is enabled
        /// unless the command is single, the route shape is flexible, the material mode is 6 or 8,
        /// or the mode is 7 with pipeKind from 8 to 11 inclusive. For example, mode 7 with pipeKind
        /// 9 disables it, and pipeKind 12 enables it.
        /// </summary>
        void UpdateAlignmentPanelEnable()
        {
            if (this.materialMode == 0)
                return;

            if (this.conditionPanel != null)
            {
                // Any exclusion breaks out of this block to the line that disables alignment; only
                // passing every check reaches the enable-and-return path.
                do
                {
                    if (this.IsSingle())
                        break;

                    if (this.shapeFlexibleRoute)
                        break;

                    if (this.materialMode == 6 || this.materialMode == 8)
                        break;

                    if (this.materialMode == 7 && this.pipeKind >= 8 && this.pipeKind <= 11)
                        break;

                    this.conditionPanel.EnabledAlignment = true;
                    GC.KeepAlive(this);
                    return;
                } while (false);

                this.conditionPanel.EnabledAlignment = false;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns null for a null or non-facility entity. Otherwise the list holds, in order, the
        /// layer, a parts-subset entry, size fields, then floor, height and slope. An entry is
        /// added only when the base class returns a parameter, so the list can be empty.
        /// </summary>
        System.Collections.Generic.List<ReferenceParameter> CreateReferenceParameter(DbEntity entity)
        {
            if (entity == null)
                return null;

            FacilityEntity fent;
            fent = entity as FacilityEntity;
            if (fent == null)
                return null;

            ReferenceParameter parameter;
            System.Collections.Generic.List<ReferenceParameter> ret;
            ret = new System.Collections.Generic.List<ReferenceParameter>();

            parameter = base.CreateReferenceParameter(entity, "Common", "LayerID");
            if (parameter != null)
                ret.Add(parameter);

            bool equal;
            // equal is true for non-electric entities in plan mode. Those entities get no
            // parts-subset, floor, height or slope entries.
            equal = Application.PlanMode && fent.IsElectric() == false;
            // A non-electric entity outside plan mode, or an electric pipe, busduct or rack, gets
            // the PartsSubSet entry. Other electric cable pipes get the wiring-material subset
            // entry instead.
            if ((fent.IsElectric() == false || fent.IsElPipe() || fent.IsElBusduct() || fent.IsElRack()) && equal == false)
            {
                string className;
                className = "PartsSubSet"; 
                parameter = base.CreateReferenceParameter(entity, className, className);
                if (parameter != null)
                    ret.Add(parameter);
            }
            else if (fent.IsElCablePipe())
            {
                parameter = base.CreateReferenceParameter(entity, "PartsSubSet",
                    "PartsSubSetElCableWiringMaterialID");
                if (parameter != null)
                    ret.Add(parameter);
            }

            // Size fields are skipped for cable pipes and for entities without a size. Rectangular
            // types get width and height keys: duct keys for the duct category, and both the rack
            // and electric-rack keys otherwise. Refrigerant two- and three-pipe types get one key
            // per line, and every other size gets a single PipeSize.
            if (fent.Size != null)
            {
                if (fent.IsElCablePipe() == false)
                {
                    if (fent.Size.IsRectDuctType())
                    {
                        //幅、高さ
                        if (fent.Size.IsDuctCategory())
                        {
                            parameter = base.CreateReferenceParameter(entity, "Route", "Duct_W");
                            if (parameter != null)
                                ret.Add(parameter);

                            parameter = base.CreateReferenceParameter(entity, "Route", "Duct_H");
                            if (parameter != null)
                                ret.Add(parameter);
                        }
                        else
                        {
                            parameter = base.CreateReferenceParameter(entity, "Route", "RackW");
                            if (parameter != null)
                                ret.Add(parameter);

                            parameter = base.CreateReferenceParameter(entity, "Route", "RackH");
                            if (parameter != null)
                                ret.Add(parameter);

                            parameter = base.CreateReferenceParameter(entity, "Route", "ElRackW");
                            if (parameter != null)
                                ret.Add(parameter);

                            parameter = base.CreateReferenceParameter(entity, "Route", "ElRackH");
                            if (parameter != null)
                                ret.Add(parameter);
                        }
                    }
                    else if (fent.Size.IsRefrigerantPipe2Type())
                    {
                        parameter = base.CreateReferenceParameter(entity, "Route", "Pipe_Gas");
                        if (parameter != null)
                            ret.Add(parameter);

                        parameter = base.CreateReferenceParameter(entity, "Route", "Pipe_Liquid");
                        if (parameter != null)
                            ret.Add(parameter);
                    }
                    else if (fent.Size.IsRefrigerantPipe3Type())
                    {
                        parameter = base.CreateReferenceParameter(entity, "Route", "Pipe_InGas");
                        if (parameter != null)
                            ret.Add(parameter);

                        parameter = base.CreateReferenceParameter(entity, "Route", "Pipe_3Liquid");
                        if (parameter != null)
                            ret.Add(parameter);

                        parameter = base.CreateReferenceParameter(entity, "Route", "Pipe_OutGas");
                        if (parameter != null)
                            ret.Add(parameter);
                    }
                    else
                    {
                        parameter = base.CreateReferenceParameter(entity, "Route", "PipeSize");
                        if (parameter != null)
                            ret.Add(parameter);
                    }

                }
            }

            if (equal == false)
            {
                parameter = base.CreateReferenceParameter(entity, "Route", "BaseFloorName");
                if (parameter != null)
                    ret.Add(parameter);

                // equal is reused here to mean "flat route". It starts true and is ANDed for Pipe,
                // Duct and ElRack, so a route of any other type counts as flat.
                equal = true;
                if (fent.IsRoute())
                {
                    Pipe pipe = entity as Pipe;
                    if (pipe != null)
                        equal &= pipe.IsFlatRoute();
                    Duct duct = entity as Duct;
                    if (duct != null)
                        equal &= duct.IsFlatRoute();
                    ElRack rack = entity as ElRack;
                    if (rack != null)
                        equal &= rack.IsFlatRoute();
                }
                // Height is listed only for non-routes and flat routes; a sloped Pipe, Duct or
                // ElRack gets no height entry.
                if (fent.IsRoute() == false || equal)
                {

                    if (fent.IsDuct() && fent.Size != null && fent.Size.IsRectDuctType())
                    {
                        //ダクトは寸法線の表現が高さ上、下で違うので最大最小で表示する
                        parameter = base.CreateReferenceParameter(entity, "Route", "TopHeight");
                        if (parameter != null)
                        {
                            // GroupeNo 1 puts the top and bottom heights in the same group.
                            parameter.GroupeNo = 1;
                            ret.Add(parameter);
                        }

                        parameter = base.CreateReferenceParameter(entity, "Route", "BottomHeight");
                        if (parameter != null)
                        {
                            parameter.GroupeNo = 1;
                            ret.Add(parameter);
                        }
                    }
                    else
                    {
                        parameter = base.CreateReferenceParameter(entity, "Route", "Height");
                        if (parameter != null)
                            ret.Add(parameter);
                    }
                }
                // Slope is added for every pipe outside the plan-mode non-electric case, whether
                // or not the pipe is flat.
                if (fent.IsPipe())
                {
                    //勾配、こう配
                    parameter = base.CreateReferenceParameter(entity, "Route", "Slope");
                    if (parameter != null)
                        ret.Add(parameter);
                }
            }
            GC.KeepAlive(this);
            return (ret);
        }
   }
}
