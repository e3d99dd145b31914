/*
 * Numbers spiral-duct runs and their joints interactively, writing a systematic name, sub-code,
 * number and joint number onto facility entities and drawing those values as labels on the view.
 * OnInitialize builds one shared YSystematics index from every entity in the drawing and wires a
 * method panel (single, area, all) and a setting panel around it. Picks then flow through
 * OnSelectChangedEntity or OnEnter into SetNumberSingle, SetNumberRange or SetNumberAll, which all
 * end in SetNumberingEntity and the joint helpers. Each attempt collects messages in the stock and
 * then either flushes the entity updates and redraws the labels, or cancels them. The index is
 * rebuilt after undo, overwrite-clearing and panel edits, so duplicate-number checks match the
 * drawing.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Message = ValleLia.Application.Message;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// The fields at the end hold the state that every method shares: the two panels, the command's
    /// own selection, the IDs seen at the last expansion, the systematics index and the numbering
    /// type.
    /// </summary>
    public class YFabricateNumberingSpiralDuct : Command
    {
        // Methods
        public YFabricateNumberingSpiralDuct()
        {
        }

        /// <summary>
        /// The incoming selection is cleared, and a separate SelectEntity with range, group,
        /// mini-bar and module selection turned off is created, so entities are picked one at a
        /// time. The index is built before the setting panel because that panel's constructor
        /// receives it. RadioChanged(null, null) has to run last: it reads the method panel, writes
        /// the setting panel and clears selectEntity, so all three must already exist.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            this.systematics = new YSystematics(true);
            // Every get_/set_ of systematic fields on entities in this class passes this value,
            // and it is assigned only here, so the command always numbers the head type.
            this.panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.HEAD;
            this.CreateSystematics();
            this.methodPanel = new YFabricateNumberingSpiralDuctPanel();
            this.methodPanel.RadioChanged += new EventHandler(this.RadioChanged);
            this.settingPanel = new YFabricateNumberingSpiralDuctSettingPanel(this.systematics);
            this.settingPanel.UpdateSystematics += new YFabricateNumberingSpiralDuctSettingPanel.UpdateSystematicsEventHandler(this.UpdateSystematics);
            base.AddPanel(this.methodPanel, 10);
            base.AddPanel(this.settingPanel, 10);
            this.selectEntity = new SelectEntity();
            this.selectEntity.EnabledSelectRange = false;
            this.selectEntity.EnabledSelectGroup = false;
            this.selectEntity.EnabledMiniBar = false;
            this.selectEntity.EnabledSelectModule = false;
            this.selectedEntityIDs = new UInt32Collection();
            this.RadioChanged(null, null);
            return true;
        }

        /// <summary>
        /// Labels for entities that are already numbered are drawn before the prompt appears, and
        /// the command's own selection object is handed to the base class so later picks arrive in
        /// OnSelectingEntity and OnSelectChangedEntity.
        /// </summary>
        public override void OnStart()
        {
            this.ShowRubber();
            base.OperationMessage = "ナンバリングする管を指定します";
            base.SelectItem = this.selectEntity;
        }
        /// <summary>
        /// Removes every label this command added and drops the pending selection when the command
        /// ends.
        /// </summary>
        public override void OnEnd()
        {
            base.ClearRubberItem();
            this.selectEntity.Clear();
        }
        public override void OnModeChanged()
        {
            this.selectEntity.Clear();
        }
        /// <summary>
        /// Enter with nothing selected ends the command. In area mode Enter does nothing, because
        /// range numbering runs in OnSelectChangedEntity once two entities are picked; in all mode
        /// numbering has already happened on the pick, so any pending updates are discarded. Only
        /// single mode numbers the selection here.
        /// </summary>
        public override void OnEnter()
        {
            if (this.selectEntity.Count == 0)
            {
                CommandEnd();
                return;
            }
            if (this.methodPanel.IsArea())
            {
                return;
            }
            if (this.methodPanel.IsAll())
            {
                CancelUpdateEntities();
                this.selectEntity.Clear();
                return;
            }

            // Messages raised while numbering are held in the stock and flushed once, on success
            // and on failure alike, so the user sees them together after the attempt.
            Message.Stock.Clear();
            if (this.SetNumberSingle())
            {
                Message.Stock.Flush();
                // Resetting the remembered IDs lets ExpandSelectEntities treat the next pick as a
                // fresh addition, because the selection is cleared below.
                this.selectedEntityIDs.Clear();
                // With a sub-code in use, each finished single numbering moves to the next
                // sub-code; the number itself was already advanced inside SetNumberingEntity when
                // the entity took the panel's number.
                if (!string.IsNullOrEmpty(this.settingPanel.SystematicSubCode))
                {
                    this.settingPanel.IncrementSubCode();
                }
                this.settingPanel.SetComboBox();
                // Changes are committed before ShowRubber runs, so the redrawn labels read the new
                // systematic values.
                FlushUpdateEntities();
                this.ShowRubber();
            }
            else
            {
                Message.Stock.Flush();
                // A failed attempt rolls back every entity change made before the failure,
                // including those on entities that had already been numbered successfully in this
                // batch.
                CancelUpdateEntities();
            }
            this.selectEntity.Clear();
            return;
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// When at least one batch has been flushed, the last one is undone, and the index and the
        /// setting panel's copy of it are rebuilt so later duplicate checks see the restored
        /// numbers. With nothing flushed yet, Back ends the command and asks for the selection to
        /// be restored.
        /// </summary>
        public override void OnBack()
        {
            if (this.FlushCount > 0)
            {
                this.Undo();
                this.Invalidate();
                this.ShowRubber();
                this.CreateSystematics();
                this.settingPanel.SetSystematics(this.systematics);
            }
            else
            {
                this.ReSelectOnEnd = true;
                this.CommandEnd();
            }
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        /// <summary>
        /// The context form gets a panel built on the same method and setting panels, so choices
        /// made there act on this command's state.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            YFabricateNumberingForSpiralDuctContextPanel panel = new YFabricateNumberingForSpiralDuctContextPanel(this.methodPanel, this.settingPanel);
            contextForm.Panel = panel;
        }
        /// <summary>
        /// In all mode, meaning neither area nor single, picks go through the general filter, which
        /// accepts only route entities; area and single modes use the spiral-duct filter, which
        /// also admits joints, some accessories and flexible ducts.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            if (!this.methodPanel.IsArea() && !this.methodPanel.IsSingle())
            {
                return this.IsNumberingEnable(entity);
            }
            return this.IsNumberingEnableForSpiralDuct(entity);
        }
        /// <summary>
        /// Single mode only grows or shrinks the selection here and numbers on Enter. All mode
        /// numbers the whole route of the first pick at once. Area mode waits for a second pick;
        /// with only one it returns before the stock is flushed and the selection cleared, so the
        /// first pick survives.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (this.methodPanel.IsSingle())
            {
                this.ExpandSelectEntities();
            }
            else
            {
                // Set only when a numbering routine reports success; it decides between committing
                // and cancelling below.
                bool numbered = false;
                if (this.selectEntity.Count > 0)
                {
                    Message.Stock.Clear();
                    if (!this.methodPanel.IsArea())
                    {
                        if (this.SetNumberAll(this.selectEntity[0].Entity))
                        {
                            this.settingPanel.SetComboBox();
                            numbered = true;
                        }
                    }
                    else if (this.selectEntity.Count > 1)
                    {
                        // The second pick's viewport is the one handed to the route search between
                        // the two picks.
                        ValleLia.Drawing.Viewport viewport = this.selectEntity[1].Viewport;
                        DbEntity entity = this.selectEntity[1].Entity;
                        if (this.SetNumberRange(this.selectEntity[0].Entity, entity, viewport))
                        {
                            this.settingPanel.SetComboBox();
                            numbered = true;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                // The stock is flushed and the selection cleared even when nothing was selected,
                // so every pass through here starts the next pick with an empty selection.
                Message.Stock.Flush();
                if (numbered)
                {
                    FlushUpdateEntities();
                    this.ShowRubber();
                }
                else
                {
                    CancelUpdateEntities();
                }
                this.selectEntity.Clear();
            }
        }

        /// <summary>
        /// Rebuilds the index from scratch out of every entity in the drawing, with entity
        /// buffering around the scan, then sorts it. It runs at start-up, after undo, after
        /// overwrite-clearing and after panel edits, whenever the stored numbers may no longer
        /// match the index.
        /// </summary>
        private void CreateSystematics()
        {
            this.systematics.Clear();
            BeginBufferingOfEntities();
            this.systematics.Add(FindEntities(), false);
            EndBufferingOfEntities();
            YSystematics.Sort(this.systematics, null);
        }

        /// <summary>
        /// All labels are removed first, so calling this repeatedly never stacks duplicates.
        /// Without a current viewport nothing is drawn. The index's callback picks out entities
        /// numbered for spiral duct, bend routes are cut down to their longest pipe so a bend route
        /// gets one label, and only entities drawn in the current viewport are labelled.
        /// </summary>
        private void ShowRubber()
        {
            DbEntities entities = null;
            ClearRubberItem();
            if (CurrentViewport != null)
            {
                entities = FindEntities(new FindEntitiesCallback(this.systematics.FindEntitiesCallbackNumberingedForSpiralDuct));
                YSystematics.RemoveBendRouteWithoutLongestPipe(ref entities, CurrentViewport);
                foreach (DbEntity entity2 in entities.Values)
                {
                    if (entity2.IsDraw(CurrentViewport))
                    {
                        this.AddRubber(entity2);
                    }
                }
            }
        }
        /// <summary>
        /// Flexible duct bends get no label. The pipe branch compares the exact runtime type, so
        /// subclasses of Pipe take the facility path. Exact pipes are skipped when they have zero
        /// length, or when they are not drawn as primitives and are connected at both ends.
        /// </summary>
        private void AddRubber(DbEntity ent)
        {
            RubberOfRouteText item = null;
            if (ent != null)
            {
                if (ent.EntityType == "Facility.PipeBend.FlexibleDuctBend")
                {
                }
                else
                {
                    if (ent.GetType() == typeof(Pipe))
                    {
                        Pipe pipe = ent as Pipe;
                        if ((pipe != null) && ((pipe.StartPoint.IsNear(pipe.EndPoint) || (!pipe.IsDisplayPrimitive() && pipe.IsBothConnect()))))
                        {
                            return;
                        }
                        item = this.GetPipeRubberItem(ent);
                    }
                    else
                    {
                        item = this.GetFacilityRubberItem(ent);
                    }
                    if (item != null)
                    {
                        AddRubberItem(item);
                    }
                }
            }
        }
        /// <summary>
        /// A pipe is labelled only when it has a systematic name for the current type, a viewport
        /// exists, the pipe lies outside the viewport's hide areas and its two ends are apart. The
        /// text is the name-and-sub-code, a dash, then the number; a name-and-sub-code of "SA" with
        /// number 12 gives "SA-12". The label runs from the start point to the end point.
        /// </summary>
        private RubberOfRouteText GetPipeRubberItem(DbEntity ent)
        {
            Pipe pipe = ent as Pipe;
            if (((pipe != null) && !string.IsNullOrEmpty(pipe.get_SystematicName(this.panelNumberingType))) && ((CurrentViewport != null) && !pipe.ContainsHideAreas(CurrentViewport)))
            {
                Point startPoint = pipe.StartPoint;
                Point endPoint = pipe.EndPoint;
                if (startPoint.IsNear(endPoint))
                {
                    return null;
                }
                RubberOfRouteText item = new RubberOfRouteText(startPoint, endPoint, (pipe.get_SystematicNameAndSubCode(this.panelNumberingType) + "-") + pipe.get_SystematicNumber(this.panelNumberingType));
                item.DuctMode = true;
                item.TargetID = ent.ID;
                item.DrawingTargetIDOnly = true;
                item.DispTriangle = true;
                return item;
            }
            return null;
        }
        /// <summary>
        /// Facility entities are labelled only when they are not marked as a duct unit, have a
        /// name, a number other than -1 and a nonzero joint number, and lie outside the hide areas.
        /// The text adds "-" plus the joint number only when there is no sub-code: name "SA",
        /// number 12 and joint 2 give "SA-12-2", while with a sub-code only name-and-sub-code and
        /// number are shown.
        /// </summary>
        private RubberOfRouteText GetFacilityRubberItem(DbEntity ent)
        {
            FacilityEntity entity = ent as FacilityEntity;
            if (((entity != null) && !entity.YFablicateDuctUnit) && (!string.IsNullOrEmpty(entity.get_SystematicName(this.panelNumberingType)) && (entity.get_SystematicNumber(this.panelNumberingType) != -1)) && (entity.get_SystematicJointNumber(this.panelNumberingType) != 0))
            {
                if ((CurrentViewport != null) && entity.ContainsHideAreas(CurrentViewport))
                {
                    return null;
                }
                Point basePoint = entity.BasePoint;
                Point point2 = entity.BasePoint;
                Point vector = entity.Vector;
                // The label direction starts from the entity's own vector; with a port 1 it
                // becomes the reverse of that port's vector. If port 2 also exists and is not
                // parallel to it, as at a bend, the screen X axis is used instead, mapped back
                // through the viewport's reverse matrix so the label lies horizontally in the
                // view.
                if (entity.get_ChainedItem(1) != null)
                {
                    vector = -entity.get_ChainedItem(1).Vector;
                    if ((entity.get_ChainedItem(2) != null) && !entity.get_ChainedItem(2).Vector.IsParallel(vector))
                    {
                        vector = Point.XVector;
                        if (CurrentViewport != null)
                        {
                            vector *= CurrentViewport.TransformReverseMatrix;
                        }
                    }
                }
                // Both ends start at the base point, so here the label is spread around the
                // route-information base point: the half-length is 500, or, with both ports
                // present, the average of the distances from that point to the two port points.
                // Distances of 300 and 500 give 400, so the label runs 400 to each side, 800 in
                // all.
                if (basePoint.IsNear(point2))
                {
                    point2 = entity.GetRouteInfomationBasePoint(true);
                    double length = 500.0;
                    if ((entity.get_ChainedItem(1) != null) && (entity.get_ChainedItem(2) != null))
                    {
                        length = (point2.Distance(entity.get_ChainedItem(2).Point) + point2.Distance(entity.get_ChainedItem(1).Point)) * 0.5;
                    }
                    Point point4 = vector * length;
                    basePoint = point2 - point4;
                    Point point5 = vector * length;
                    point2 = point2 + point5;
                }
                string str2 = ((entity.get_SystematicNameAndSubCode(this.panelNumberingType) + "-") + entity.get_SystematicNumber(this.panelNumberingType)) + "";
                if (string.IsNullOrEmpty(entity.get_SystematicSubCode(this.panelNumberingType)))
                {
                    str2 = str2 + ("-" + entity.get_SystematicJointNumber(this.panelNumberingType));
                }
                RubberOfRouteText item = new RubberOfRouteText(basePoint, point2, str2);
                item.DuctMode = true;
                item.TargetID = ent.ID;
                item.DrawingTargetIDOnly = true;
                item.DispTriangle = true;
                return item;
            }
            return null;
        }
        /// <summary>
        /// Used in all mode and by SetNumberAll_SpiralDuct. It accepts facility entities that are
        /// not pipes, are unnamed unless overwrite is on, and pass YSystematics.CanNumberingRoute.
        /// </summary>
        private bool IsNumberingEnable(DbEntity entity)
        {
            FacilityEntity fent = entity as FacilityEntity;
            if (fent == null)
            {
                return false;
            }
            if (!this.settingPanel.OverWrite && !string.IsNullOrEmpty(fent.get_SystematicName(this.panelNumberingType)))
            {
                return false;
            }
            if (fent.IsPipe())
            {
                return false;
            }
            return YSystematics.CanNumberingRoute(fent, false);
        }
        /// <summary>
        /// The checks run in order: non-facility entities, pipes and electric entities are
        /// rejected, as are already named entities unless overwrite is on. Anything that passes
        /// CanNumberingRoute is accepted at once. Otherwise only a fixed set of fittings, flexible
        /// ducts, canvases and woven-wire edge joints go on to the port checks, and at the end any
        /// entity that can be drawn singly in the current viewport is rejected.
        /// </summary>
        private bool IsNumberingEnableForSpiralDuct(DbEntity entity)
        {
            FacilityEntity fent = entity as FacilityEntity;
            if (fent == null)
            {
                return false;
            }
            if (fent.IsPipe())
            {
                return false;
            }
            if (fent.IsElectric())
            {
                return false;
            }
            if (!this.settingPanel.OverWrite && !string.IsNullOrEmpty(fent.get_SystematicName(this.panelNumberingType)))
            {
                return false;
            }
            if (YSystematics.CanNumberingRoute(fent, false))
            {
                return true;
            }
            // GetType comparisons match the exact class only, so a subclass of, say, Damper is
            // rejected here unless it is a flexible duct or a woven-wire edge joint.
            if(
                fent.GetType() !=typeof( Joint) && 
                fent.GetType() != typeof( SilentElbow) &&
                fent.GetType() != typeof( Silencer) &&
                fent.GetType() != typeof( Damper) &&
                fent.GetType() != typeof( AirVolume) &&
                 fent.GetType() != typeof( ShortPipe) &&
                 !fent.IsFlexibleDuct()&&
                 fent.GetType()!=typeof(Canvas)&&
                 fent.EntityType != "Facility.DuctJoint.EdgeWovenWire"
                )
            {
                return false;
            }
            // These two entity types are rejected by their type string even when their class
            // passed the list above.
            if (fent.EntityType == "Facility.DuctJoint.EdgeFlange") return false;
            if (fent.EntityType == "Facility.Joint.AirVolumeMeasurementPort") return false;
            // A woven-wire edge joint needs only port 1, when present, to be of spiral-duct size;
            // other fittings that have both ports need both ports of spiral-duct size. A fitting
            // missing a port skips the size check.
            if (fent.EntityType == "Facility.DuctJoint.EdgeWovenWire")
            {
                if (fent.get_ChainedItem(1) != null)
                {
                    if(false == fent.get_ChainedItem(1).Size.IsSpiralDuctCategory()) return false;
                }
            }
            else if(fent.get_ChainedItem(1) != null && fent.get_ChainedItem(2) != null)
            {
                if(false == fent.get_ChainedItem(1).Size.IsSpiralDuctCategory()|| false == fent.get_ChainedItem(2).Size.IsSpiralDuctCategory()) return false;
            }
            if (CurrentViewport != null)
            {
                if (fent.canSingleDepiction(CurrentViewport)) return false;
            
            }
            return true;
        }
        /// <summary>
        /// The current selection is compared with the IDs stored at the previous call to tell an
        /// added pick from a removed one. An empty selection just resets the stored IDs. When the
        /// selection grew, the newest pick brings its bend route, and optionally its joints; when
        /// it shrank, the bend routes of the removed entities are dropped as well.
        /// </summary>
        private void ExpandSelectEntities()
        {
            if (this.selectEntity.Count == 0)
            {
                this.selectedEntityIDs = this.selectEntity.GetEntityIDs();
                return;
            }
            int count = this.selectedEntityIDs.Count;
            if (this.selectEntity.Count > count)
            {
                // Only the last pick is expanded, on the assumption that one entity was added
                // since the previous call.
                int index = this.selectEntity.Count - 1;
                SelectedEntity entity = this.selectEntity[index];
                FacilityEntity fent = entity.Entity as FacilityEntity;
                if (fent == null)
                {
                    return;
                }
                DbEntities ents = new DbEntities();
                ents.Add(fent.GetBendRouteEntities());
                if (this.settingPanel.SelectDividePoint)
                {
                    // With the divide-point option on, a pick that is not a route, or one whose
                    // joints cannot be found, returns before anything is added and before the
                    // stored IDs are refreshed.
                    if (!fent.IsRoute())
                    {
                        return;
                    }
                    List<FacilityEntity> beforeJointList = null;
                    List<FacilityEntity> jointList = null;
                    List<FacilityEntity> afterJointList = null;
                    List<FacilityEntity> endJointList = null;
                    if (!fent.GetJoints(ref beforeJointList, ref jointList, ref afterJointList, ref endJointList, this.panelNumberingType))
                    {
                        return;
                    }
                    foreach (FacilityEntity entity3 in beforeJointList)
                    {
                        ents.Add(entity3);
                    }
                    foreach (FacilityEntity entity5 in afterJointList)
                    {
                        ents.Add(entity5);
                    }
                    foreach (FacilityEntity entity4 in jointList)
                    {
                        ents.Add(entity4);
                    }
                    foreach (FacilityEntity entity6 in endJointList)
                    {
                        ents.Add(entity6);
                    }
                }
                foreach (DbEntity entity7 in ents)
                {
                    fent = entity7 as FacilityEntity;
                    // A candidate is added only if it is a facility entity that is neither in the
                    // selection nor flagged as selected, passes the spiral-duct filter or is a
                    // flexible duct bend, and is either unnamed or flexible. Added items carry the
                    // Expand method and the originating pick's SelectNo.
                    if (((fent != null) && (!this.selectEntity.ContainsEntity(fent.ID) && !fent.Selected)) && ((this.IsNumberingEnableForSpiralDuct(fent) || (fent.EntityType == "Facility.PipeBend.FlexibleDuctBend")) && (string.IsNullOrEmpty(fent.get_SystematicName(this.panelNumberingType)) || fent.IsFlexibleDuct() || (fent.EntityType == "Facility.PipeBend.FlexibleDuctBend"))))
                    {
                        Point empty = Point.Empty;
                        Point point2 = Point.Empty;
                        this.selectEntity.Add(fent, null, null, null, point2, empty, SelectedEntity.SelectMethod.Expand, entity.SelectNo, false);
                    }
                }
                this.selectedEntityIDs = this.selectEntity.GetEntityIDs();
                return;
            }
            // Example: stored IDs {10, 11, 12} and a current selection {10} leave {11, 12}; every
            // member of the bend routes of 11 and 12 is then removed from the selection, so
            // shrinking drops whole bend routes.
            UInt32Collection ids = this.selectedEntityIDs.Clone();
            ids.RemoveRange(this.selectEntity.GetEntityIDs());
            UInt32Collection collection = new UInt32Collection();
            foreach (uint entityID in ids)
            {
                FacilityEntity entity9 = this.FindEntity(entityID) as FacilityEntity;
                if (entity9 != null)
                {
                    DbEntities bendRouteEntities = entity9.GetBendRouteEntities();
                    if (bendRouteEntities != null)
                    {
                        collection.AddRange(bendRouteEntities.ToIDArray());
                    }
                }
            }
            this.selectEntity.Remove(collection);
            this.selectedEntityIDs = this.selectEntity.GetEntityIDs();
        }
        /// <summary>
        /// Bend-route companions added by expansion are taken out first, so each bend route goes
        /// into numbering once through a single member. The sub-code is not counted up here;
        /// OnEnter advances it once for the whole batch.
        /// </summary>
        private bool SetNumberSingle()
        {
            this.RemoveExpandBendRoute();
            List<DbEntity> selectEntities = new List<DbEntity>();
            foreach (DbEntity entity2 in this.selectEntity.GetEntities().Values)
            {
                selectEntities.Add(entity2);
            }
            return this.SetNumberSelectEntities(selectEntities, false);
        }
        
        /// <summary>
        /// Selected entities are split into routes and other facility entities, treated as joints.
        /// Each route has its joint flags worked out from the selected joints and is then numbered;
        /// any failure returns false at once and the caller rolls back. Joints numbered together
        /// with a route are then removed from the joint list, and what remains is handled below.
        /// </summary>
        private bool SetNumberSelectEntities(List<DbEntity> selectEntities, bool subCodeCountUp)
        {
            List<FacilityEntity> first = new List<FacilityEntity>();
            List<FacilityEntity> jointList = new List<FacilityEntity>();
            foreach (DbEntity entity2 in selectEntities)
            {
                FacilityEntity item = entity2 as FacilityEntity;
                if (item != null)
                {
                    if (item.IsRoute())
                    {
                        first.Add(item);
                    }
                    else
                    {
                        jointList.Add(item);
                    }
                }
            }

            DbEntities setNumberEntities = new DbEntities();
            List<FacilityEntity> removeList = new List<FacilityEntity>();
            foreach (FacilityEntity entity3 in first)
            {
                bool useBeforeJoint = false;
                bool useNextJoint = false;
                if(this.GetMatchJointList(entity3, jointList, removeList, ref useBeforeJoint, ref useNextJoint))
                {
                    if (!this.SetNumberingEntity(entity3, setNumberEntities, subCodeCountUp, useBeforeJoint, useNextJoint, jointList))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // The set holds the numbered routes plus every entity FabricateUpdateEntities and the
            // joint helper attached to them, so removing these leaves only joints that belong to
            // no numbered route.
            foreach (FacilityEntity entity5 in setNumberEntities)
            {
                jointList.Remove(entity5);
            }
            // Without a sub-code a leftover joint is an error, since a joint cannot be numbered on
            // its own; with a sub-code each leftover joint gets its own number through
            // SetNumberSingleForJoint, counting up.
            if (string.IsNullOrEmpty(this.settingPanel.SystematicSubCode))
            {
                if (jointList.Count > 0)
                {
                    Message.Stock.Error("継手は単独でナンバリングできません。");
                    return false;
                }
                return true;
            }
            foreach (FacilityEntity entity4 in jointList)
            {
                if (!this.SetNumberSingleForJoint(entity4, setNumberEntities, true))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// For each selected entity that has a bend route, the other members are queued for
        /// removal, and the entity itself is kept unless it is already queued. Example: with A then
        /// B picked from the bend route {A, B, C}, A is kept while B and C are queued; B is found
        /// already queued, so it is not kept. The first member picked survives.
        /// </summary>
        private void RemoveExpandBendRoute()
        {
            UInt32Collection ids = new UInt32Collection();
            UInt32Collection ids2 = new UInt32Collection();
            for (int i = 0; i < this.selectEntity.Count; i++)
            {
                FacilityEntity entity = this.selectEntity[i].Entity as FacilityEntity;
                if (entity != null)
                {
                    DbEntities bendRouteEntities = entity.GetBendRouteEntities();
                    if (bendRouteEntities != null)
                    {
                        bendRouteEntities.Remove(entity.ID);
                        foreach (DbEntity entity2 in bendRouteEntities)
                        {
                            if (!ids.Contains(entity2.ID) && !ids2.Contains(entity2.ID))
                            {
                                ids2.Add(entity2.ID);
                            }
                        }
                        if (!ids.Contains(entity.ID) && !ids2.Contains(entity.ID))
                        {
                            ids.Add(entity.ID);
                        }
                    }
                }
            }
            this.selectEntity.Remove(ids2);
        }
        /// <summary>
        /// Sets the two flags according to where selected joints sit around the route. Matches in
        /// the before or after lists set useBeforeJoint, and matches in the next or next-over lists
        /// set useNextJoint; a purpose with EFlowToLess flow swaps the two. The flags are only ever
        /// set to true, never cleared, and false is returned only when the route's joints cannot be
        /// read.
        /// </summary>
        private bool GetMatchJointList(FacilityEntity fent, List<FacilityEntity> jointList, List<FacilityEntity> removeList, ref bool useBeforeJoint, ref bool useNextJoint)
        {
            List<FacilityEntity> beforeJointList = null;
            List<FacilityEntity> nextJointList = null;
            List<FacilityEntity> afterJointList = null;
            List<FacilityEntity> nextOverJointList = null;
            if (!fent.GetJoints(ref beforeJointList, ref nextJointList, ref afterJointList, ref nextOverJointList, this.panelNumberingType))
            {
                return false;
            }
            bool flowToLess = false;
            Purpose purpose = fent.GetPurpose();
            if (purpose != null)
            {
                flowToLess = purpose.FlowDirection == ECFlow.EFlowToLess;
            }
            foreach (FacilityEntity entity in beforeJointList)
            {
                foreach (FacilityEntity entity2 in jointList)
                {
                    if (entity.ID == entity2.ID)
                    {
                        if (!flowToLess)
                        {
                            useBeforeJoint = true;
                        }
                        else
                        {
                            useNextJoint = true;
                        }
                        removeList.Add(entity2);
                    }
                }
            }
            foreach (FacilityEntity entity3 in afterJointList)
            {
                foreach (FacilityEntity entity4 in jointList)
                {
                    if (entity3.ID == entity4.ID)
                    {
                        if (!flowToLess)
                        {
                            useBeforeJoint = true;
                        }
                        else
                        {
                            useNextJoint = true;
                        }
                        removeList.Add(entity4);
                    }
                }
            }
            foreach (FacilityEntity entity5 in nextJointList)
            {
                foreach (FacilityEntity entity6 in jointList)
                {
                    if (entity5.ID == entity6.ID)
                    {
                        if (!flowToLess)
                        {
                            useNextJoint = true;
                        }
                        else
                        {
                            useBeforeJoint = true;
                        }
                        removeList.Add(entity6);
                    }
                }
            }
            foreach (FacilityEntity entity7 in nextOverJointList)
            {
                foreach (FacilityEntity entity8 in jointList)
                {
                    if (entity7.ID == entity8.ID)
                    {
                        if (!flowToLess)
                        {
                            useNextJoint = true;
                        }
                        else
                        {
                            useBeforeJoint = true;
                        }
                        removeList.Add(entity8);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The entity is added to the shared set before any check, so one that fails stays marked
        /// and is not tried again in the same pass. An entity already in the set returns true
        /// without any work, which keeps routes shared between units from being numbered twice. A
        /// missing systematic name is an error for every entity.
        /// </summary>
        private bool SetNumberingEntity(DbEntity entity, DbEntities setNumberEntities, bool subCodeCountUp, bool useBeforeJoint, bool useNextJoint,List<FacilityEntity> jointList)
        {
            if (setNumberEntities == null)
            {
                return false;
            }
            if (setNumberEntities.Contains(entity.ID))
            {
                return true;
            }
            setNumberEntities.Add(entity);
            if (string.IsNullOrEmpty(this.settingPanel.SystematicName))
            {
                Message.Stock.Error("系統名を入力してください。");
                return false;
            }
            FacilityEntity fent = entity as FacilityEntity;
            if (fent == null)
            {
                return false;
            }
            // An entity that already has a name and a nonzero number is refused unless overwrite
            // is on; the error message is raised only for routes, while other entities fail
            // silently.
            if (!(this.settingPanel.OverWrite || (string.IsNullOrEmpty(fent.get_SystematicName(this.panelNumberingType)) || (fent.get_SystematicNumber(this.panelNumberingType) == 0))))
            {
                if (fent.IsRoute())
                {
                    Message.Stock.Error("既にナンバリングされた管が指定されました。上書きはできません。");
                }
                return false;
            }
            // On overwrite the entity's old entry leaves the index first, so the duplicate check
            // below does not clash with the entity's own previous number.
            if (this.settingPanel.OverWrite && !string.IsNullOrEmpty(fent.get_SystematicName(this.panelNumberingType)))
            {
                this.systematics.Remove(fent.get_SystematicNameAndSubCode(this.panelNumberingType), fent.get_SystematicNumber(this.panelNumberingType), fent.ID);
            }
            if (!this.ExistNumbering(fent, useBeforeJoint, useNextJoint))
            {
                return false;
            }
            // FabricateUpdateEntities writes the panel's name, sub-code and number and returns
            // related entities; they join the set, so they are not numbered again and are later
            // removed from the leftover-joint list.
            DbEntities entities = YSystematics.FabricateUpdateEntities(fent, this.settingPanel.SystematicName, this.settingPanel.SystematicSubCode, this.settingPanel.SystematicNumber, useBeforeJoint, useNextJoint, CurrentViewport, true, this.panelNumberingType);
            if (entities != null)
            {
                entities.Remove(fent.ID);
                foreach (DbEntity entity2 in entities.Values)
                {
                    if (!setNumberEntities.Contains(entity2.ID))
                    {
                        setNumberEntities.Add(entity2);
                    }
                }
            }
            // Adding the route to the index can fail, and then the whole batch fails. With overlap
            // on, a route identical to one already in the system can take that existing number
            // instead of the panel's number.
            if (fent.IsRoute() && !this.systematics.Add(fent, this.settingPanel.Overlap))
            {
                return false;
            }
            // A route whose number came out as -1 gets no joints numbered and, below, does not
            // advance any counter.
            if (fent.IsRoute() && (fent.get_SystematicNumber(this.panelNumberingType) != -1))
            {
                this.SetNumberingJointForSpiralDuct(fent, setNumberEntities, useBeforeJoint, useNextJoint, jointList);
            }
            if (((fent.get_SystematicNumber(this.panelNumberingType) != this.settingPanel.SystematicNumber) && this.settingPanel.Overlap))
            {
                Message.Stock.Information("加工内容が同じ要素を、系統内で発見しました。同じ番号に変更します。");
            }
            // With sub-code counting (range and all modes) and a sub-code in use, the sub-code
            // advances when the entity took the current one. Otherwise the number advances only
            // when the entity kept the panel's number: with panel 5 and the entity numbered 5 the
            // panel moves to 6, while an overlap reuse of 3 leaves it at 5.
            if (!fent.IsRoute() || (fent.get_SystematicNumber(this.panelNumberingType) != -1))
            {
                if (subCodeCountUp && !string.IsNullOrEmpty(this.settingPanel.SystematicSubCode))
                {
                    if (fent.get_SystematicSubCode(this.panelNumberingType) == this.settingPanel.SystematicSubCode)
                    {
                        this.settingPanel.IncrementSubCode();
                    }
                }
                else if (fent.get_SystematicNumber(this.panelNumberingType) == this.settingPanel.SystematicNumber)
                {
                    this.settingPanel.Increment();
                }
            }
            return true;
        }
        /// <summary>
        /// Passes no joint list, so the joint helper may number every eligible adjacent joint
        /// instead of only selected ones; all mode uses this form.
        /// </summary>
        private bool SetNumberingEntity(DbEntity entity, DbEntities setNumberEntities, bool subCodeCountUp, bool useBeforeJoint, bool useNextJoint)
        {
            return this.SetNumberingEntity(entity, setNumberEntities, subCodeCountUp, useBeforeJoint, useNextJoint, null);
        }
        /// <summary>
        /// Checks that the panel's name, sub-code and number can be used for this route. Without an
        /// existing system under that key any number is fine. A system stored under the same key
        /// but with a different name or sub-code is an error. A pipe already holding the panel
        /// number must match a temporary entry built from this route, otherwise it is an error.
        /// </summary>
        private bool ExistNumbering(FacilityEntity fent, bool useBeforeJoint, bool useNextJoint)
        {
            YSystematicForSpiralDuct system = null;
            string key = YSystematics.CreateSystematicsKey(this.settingPanel.SystematicName, this.settingPanel.SystematicSubCode);
            if (this.systematics.SystematicsDic.ContainsKey(key))
            {
                system = this.systematics.SystematicsDic[key] as YSystematicForSpiralDuct;
            }
            if (system == null)
            {
                return true;
            }
            if ((system.Name != this.settingPanel.SystematicName) || (system.SubCode != this.settingPanel.SystematicSubCode))
            {
                Message.Stock.Error("同じ系統に系統名と枝番の内容が異なる系統があります。別の系統名か枝番を指定してください。");
                return false;
            }
            int systematicNumber = this.settingPanel.SystematicNumber;
            YSystematicPipeForSpiralDuct pipe = this.systematics[key, systematicNumber] as YSystematicPipeForSpiralDuct;
            if (pipe != null)
            {
                YSystematicForSpiralDuct duct2 = new YSystematicForSpiralDuct();
                // The joint-usage flags are written onto the entity itself before the temporary
                // entry is built, so they are part of the comparison and stay on the entity
                // afterwards.
                fent.SetUnitChartUse(this.panelNumberingType, useBeforeJoint, useNextJoint);
                duct2.Add(fent, this.panelNumberingType, false);
                if (!pipe.Equals(duct2.Pipes[0]))
                {
                    Message.Stock.Error("同じ系統に、番号が同じで内容の異なる管があります。別の番号を指定してください。");
                    return false;
                }
            }
            else if (this.systematics.SystematicsDic.ContainsKey(key))
            {
                YSystematicForSpiralDuct system2 = this.systematics.SystematicsDic[key] as YSystematicForSpiralDuct;
                if (system2 != null)
                {
                    foreach (YSystematicPipeForSpiralDuct pipe2 in system2.Pipes)
                    {
                        // Joint-only entries, with number -1 and no pipe, whose before joint uses
                        // the panel number also block that number for a route.
                        if(
                           pipe2.Number == -1 && 
                           pipe2.DataForSpiralDcut.Pipe.ID==0 && 
                           pipe2.DataForSpiralDcut.BeforeJointForSpiralDuct != null
                           )
                        {
                            if (pipe2.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber == this.settingPanel.SystematicNumber)
                            {
                                Message.Stock.Error("同じ系統に、番号が同じで内容の異なる管があります。別の番号を指定してください。");
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Numbers the joints around a route that has just been numbered. The route's entry is
        /// looked up by its own name-and-sub-code and number. The loop runs over a copy of the
        /// entry's ID map, so changes made to the entry inside the loop leave the enumeration
        /// intact. Each eligible joint that is unnamed, numbered -1 or open to overwrite gets the
        /// route's name, sub-code and number.
        /// </summary>
        private void SetNumberingJointForSpiralDuct(FacilityEntity numberingMainEntity, DbEntities setNumberEntities, bool useBeforeJoint, bool useNextJoint, List<FacilityEntity> jointList)
        {
            int systematicNumber = numberingMainEntity.get_SystematicNumber(this.panelNumberingType);
            YSystematicPipeForSpiralDuct pipe = this.systematics[numberingMainEntity.get_SystematicNameAndSubCode(this.panelNumberingType), systematicNumber] as YSystematicPipeForSpiralDuct;
            if ((pipe != null) && (pipe.IDs != null))
            {
                Dictionary<UInt32, YFabricateData> dictionary = new Dictionary<UInt32, YFabricateData>();
                foreach (UInt32 entityID in pipe.IDs.Keys)
                {
                    dictionary[entityID] = pipe.IDs[entityID];
                }
                foreach (YFabricateDataForSpiralDuct data in dictionary.Values)
                {
                    List<uint> jointHasPipeFrontAndBack = this.GetJointHasPipeFrontAndBack(data, useBeforeJoint, useNextJoint);
                    for (int i = 0; i < jointHasPipeFrontAndBack.Count; i++)
                    {
                        FacilityEntity entity = this.FindEntity(jointHasPipeFrontAndBack[i]) as FacilityEntity;
                        if (entity != null && IsNumberingEnableForSpiralDuct(entity) && !setNumberEntities.Contains(entity.ID))
                        {
                            if (string.IsNullOrEmpty(entity.get_SystematicName(this.panelNumberingType))|| entity.get_SystematicNumber(this.panelNumberingType)==-1 || this.settingPanel.OverWrite)
                            {
                                if(!entity.IsFlexibleDuct())
                                {
                                    // In single and range modes only joints the user also selected
                                    // are numbered; with a null list, from all mode, every
                                    // eligible joint is.
                                    if(jointList==null || jointList.Contains(entity))
                                    {
                                        // The joint number is read from the entry for each joint,
                                        // after the previous joint was added to the index, so
                                        // successive joints can receive different joint numbers.
                                        uint jointNo = pipe.MaxJointNo;
                                        this.SetNumberingEntityForJoint(entity, numberingMainEntity.get_SystematicName(panelNumberingType),numberingMainEntity.get_SystematicSubCode(this.panelNumberingType), numberingMainEntity.get_SystematicNumber(this.panelNumberingType), jointNo);
                                        YFabricateJointForSpiralDuct joint = null;
                                        if (data.BeforeJointForSpiralDuct.ID == entity.ID)
                                        {
                                            joint = data.BeforeJointForSpiralDuct;
                                        }
                                        else if (data.NextJointForSpiralDuct.ID == entity.ID)
                                        {
                                            joint = data.NextJointForSpiralDuct;
                                        }
                                        // The values written to the entity are mirrored into the
                                        // matching before or next joint record of the entry, so
                                        // the index and the entity agree without a rebuild.
                                        if (joint != null)
                                        {
                                            joint.SystematicNameAndSubCode = entity.get_SystematicNameAndSubCode(this.panelNumberingType);
                                            joint.SystematicNumber = (int)entity.get_SystematicNumber(this.panelNumberingType);
                                            joint.SystematicJointNumber = (uint)entity.get_SystematicJointNumber(this.panelNumberingType);
                                        }
                                        this.systematics.AddSpiralDuctJoint(entity, numberingMainEntity, this.settingPanel.Overlap);
                                        setNumberEntities.Add(entity);
                                    }
                                }                                

                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Earlier fabricate data is cleared before the four values are written, and the entity is
        /// marked as a spiral-duct unit. Number and joint number are narrowed to short when stored.
        /// </summary>
        private void SetNumberingEntityForJoint(FacilityEntity setEntity, string systematicName, string systematicSubCode, int systematicNumber, uint systematicJointNumber)
        {
            setEntity.ClearFabricate();
            setEntity.set_SystematicName(this.panelNumberingType, systematicName);
            setEntity.set_SystematicSubCode(this.panelNumberingType, systematicSubCode);
            setEntity.set_SystematicNumber(panelNumberingType, (short)systematicNumber);
            setEntity.set_SystematicJointNumber(panelNumberingType, (short)systematicJointNumber);
            setEntity.YFablicateSpiralDuctUnit = true;
        }
        /// <summary>
        /// Collects joint IDs at both ends of the pipe in the given data. For a flexible duct every
        /// member of its bend route counts as an end. A parent-side main node that is among the
        /// data's entity IDs for the chosen joint usage is listed, preceded by the before joint's
        /// over-joints when useBeforeJoint is set; the branch side works the same with the next
        /// joint's over-joints after it. A missing pipe gives an empty list.
        /// </summary>
        private List<uint> GetJointHasPipeFrontAndBack(YFabricateData data, bool useBeforeJoint, bool useNextJoint)
        {
            List<uint> list = new List<uint>();
            List<uint> allEntityIDs = data.GetAllEntityIDs(useBeforeJoint, useNextJoint);
            DbEntities entities = new DbEntities();
            FacilityEntity entity = this.FindEntity(data.Pipe.ID) as FacilityEntity;
            if (entity == null)
            {
                return list;
            }
            if (entity.IsFlexibleDuct())
            {
                entities = entity.GetBendRouteEntities();
            }
            else
            {
                entities.Add(entity);
            }
            foreach (DbEntity entity2 in entities.Values)
            {
                entity = entity2 as FacilityEntity;
                if(entity!=null)
                {
                    ContainerNode containerNode = entity.GetContainerNode();
                    if ((containerNode.GetMainNodeOfParentSide() != null) && allEntityIDs.Contains(containerNode.GetMainNodeOfParentSide().ID))
                    {
                        if (((data.BeforeJoint.OverJoints != null) && (data.BeforeJoint.OverJoints.Count > 0)) && useBeforeJoint)
                        {
                            foreach (YFabricateJoint joint in data.BeforeJoint.OverJoints)
                            {
                                UInt32 id = joint.ID;
                                // Zero IDs are filtered only among first-level over-joints; the
                                // nested over-joints below and the main nodes are checked only for
                                // repeats, or not at all.
                                if ((id != 0) && !list.Contains(id))
                                {
                                    list.Add(joint.ID);
                                }
                                if (joint.OverJoints != null)
                                {
                                    for (int i = 0; i < joint.OverJoints.Count; i++)
                                    {
                                        if (!list.Contains(joint.OverJoints[i].ID))
                                        {
                                            list.Add(joint.OverJoints[i].ID);
                                        }
                                    }
                                }
                            }
                        }
                        list.Add(containerNode.GetMainNodeOfParentSide().ID);
                    }
                    if (((containerNode.GetMainNodeOfBranchSide() != null) && allEntityIDs.Contains(containerNode.GetMainNodeOfBranchSide().ID)))
                    {
                        list.Add(containerNode.GetMainNodeOfBranchSide().ID);
                        if (((data.NextJoint.OverJoints != null) && (data.NextJoint.OverJoints.Count > 0)) && useNextJoint)
                        {
                            foreach (YFabricateJoint joint2 in data.NextJoint.OverJoints)
                            {
                                UInt32 id = joint2.ID;
                                if ((id != 0) && !list.Contains(id))
                                {
                                    list.Add(joint2.ID);
                                }
                                if (joint2.OverJoints != null)
                                {
                                    for (int i = 0; i < joint2.OverJoints.Count; i++)
                                    {
                                        if (!list.Contains(joint2.OverJoints[i].ID))
                                        {
                                            list.Add(joint2.OverJoints[i].ID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }
        private uint[] GetIDsJointFlexibleDuct(uint baseEntityID)
        {
            UInt32Collection ids = new UInt32Collection();
            FacilityEntity entity = this.FindEntity(baseEntityID) as FacilityEntity;
            if (entity != null)
            {
                ContainerNode containerNode = entity.GetContainerNode();
                if ((containerNode.Parent != null) && (containerNode.Parent.ID != 0))
                {
                    FacilityEntity item = this.FindEntity(containerNode.Parent.ID) as FacilityEntity;
                    if ((item != null) && item.IsFlexibleDuct())
                    {
                        if (!ids.Contains(item.ID))
                        {
                            ids.Add(item.ID);
                        }
                        uint[] numArray = item.GetBendRouteEntitiesWithNipple(baseEntityID).ToIDArray();
                        FacilityEntity entity3 = this.FindEntity(numArray[numArray.Length - 1]) as FacilityEntity;
                        if ((entity3 != null) && (entity3.IsNipple() && !ids.Contains(entity3.ID)))
                        {
                            ids.Add(entity3.ID);
                        }
                    }
                }
                for (int i = 0; i < containerNode.BranchNodeCount; i++)
                {
                    FacilityEntity entity4 = this.FindEntity(containerNode.Branches[i].ID) as FacilityEntity;
                    if ((entity4 != null) && entity4.IsFlexibleDuct())
                    {
                        if (!ids.Contains(entity4.ID))
                        {
                            ids.Add(entity4.ID);
                        }
                        uint[] numArray2 = entity4.GetBendRouteEntitiesWithNipple(baseEntityID).ToIDArray();
                        FacilityEntity entity5 = this.FindEntity(numArray2[numArray2.Length - 1]) as FacilityEntity;
                        if ((entity5 != null) && (entity5.IsNipple() && !ids.Contains(entity5.ID)))
                        {
                            ids.Add(entity5.ID);
                        }
                    }
                }
            }
            uint[] items = ids.ToArray();
            return items;
        }
        /// <summary>
        /// Numbers a joint on its own, which SetNumberSelectEntities allows only with a sub-code.
        /// Like the route version, it marks the entity in the set first and requires a name. The
        /// existing-number check here reports its error for every entity type. Overwrite removes
        /// the joint's old index entry before the conflict check.
        /// </summary>
        private bool SetNumberSingleForJoint(DbEntity entity, DbEntities setNumberEntities, bool countUp)
        {
            if (setNumberEntities == null)
            {
                return false;
            }
            if (setNumberEntities.Contains(entity.ID))
            {
                return true;
            }
            setNumberEntities.Add(entity);
            if (string.IsNullOrEmpty(this.settingPanel.SystematicName))
            {
                Message.Stock.Error("系統名を入力してください。");
                return false;
            }
            FacilityEntity fent = entity as FacilityEntity;
            if (fent == null)
            {
                return false;
            }
            if (!(this.settingPanel.OverWrite || (string.IsNullOrEmpty(fent.get_SystematicName(this.panelNumberingType)) || (fent.get_SystematicNumber(this.panelNumberingType) == 0))))
            {
                Message.Stock.Error("既にナンバリングされた要素が指定されました。上書きはできません。");
                return false;
            }
            if (this.settingPanel.OverWrite && !string.IsNullOrEmpty(fent.get_SystematicName(this.panelNumberingType)))
            {
                this.RemoveSystematicForJoint(fent);
            }
            if (!this.ExistNumberingForJoint(fent))
            {
                return false;
            }
            // With overlap on, a joint identical to an existing joint-only entry reuses that
            // entry's number instead of the panel's.
            int systematicNumber = this.settingPanel.SystematicNumber;
            if (this.settingPanel.Overlap)
            {
                int number = -1;
                if (this.GetOverlapJointSystematicNumber(fent, ref number))
                {
                    systematicNumber = number;
                }
            }

            // Joint numbers always start at 1 for a joint numbered alone.
            this.SetNumberingEntityForJoint(fent, this.settingPanel.SystematicName, this.settingPanel.SystematicSubCode, systematicNumber, 1);
            if (!this.systematics.AddSpiralDuctJoint(fent, null, this.settingPanel.Overlap))
            {
                return false;
            }
            // The panel number advances only when the joint kept it; a reused number leaves the
            // panel as it is and, with overlap on, tells the user the number was changed to match.
            if (fent.get_SystematicNumber(this.panelNumberingType) == this.settingPanel.SystematicNumber)
            {
                this.settingPanel.Increment();
                return true;
            }
            if(this.settingPanel.Overlap)
            {
                Message.Stock.Information("加工内容が同じ要素を、系統内で発見しました。同じ番号に変更します。");
            }
            return true;
        }
        /// <summary>
        /// Removes at most one joint-only entry, the first whose before joint carries the entity's
        /// current number, from the system under the entity's name-and-sub-code; the loop stops
        /// right after removing it, so indexes never shift during the scan.
        /// </summary>
        private void RemoveSystematicForJoint(FacilityEntity fent)
        {
            if (this.systematics.SystematicsDic.ContainsKey(fent.get_SystematicNameAndSubCode(this.panelNumberingType)))
            {
                YSystematicForSpiralDuct duct = this.systematics.SystematicsDic[fent.get_SystematicNameAndSubCode(this.panelNumberingType)] as YSystematicForSpiralDuct;
                if (duct != null)
                {
                    for (int i = 0; i < duct.Pipes.Count; i++)
                    {
                        YSystematicPipeForSpiralDuct duct2 = duct.Pipes[i] as YSystematicPipeForSpiralDuct;
                        if (((duct2 != null) && (duct2.Number == -1)) && ((duct2.DataForSpiralDcut.BeforeJointForSpiralDuct != null) && (duct2.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber == fent.get_SystematicNumber(this.panelNumberingType))))
                        {
                            duct.Pipes.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Stricter than the route check: any pipe already holding the panel number is an error
        /// whatever its content. A joint-only entry with that number is accepted only when a
        /// temporary entry built from this joint, with before-joint usage only, equals it.
        /// </summary>
        private bool ExistNumberingForJoint(FacilityEntity fent)
        {
            YSystematicForSpiralDuct system = null;
            string key = YSystematics.CreateSystematicsKey(this.settingPanel.SystematicName, this.settingPanel.SystematicSubCode);
            if (this.systematics.SystematicsDic.ContainsKey(key))
            {
                system = this.systematics.SystematicsDic[key] as YSystematicForSpiralDuct;
            }
            if (system == null)
            {
                return true;
            }
            if ((system.Name != this.settingPanel.SystematicName) || (system.SubCode != this.settingPanel.SystematicSubCode))
            {
                Message.Stock.Error("同じ系統に系統名と枝番の内容が異なる系統があります。別の系統名か枝番を指定してください。");
                return false;
            }
            int systematicNumber = this.settingPanel.SystematicNumber;
            if ((this.systematics[key, systematicNumber] as YSystematicPipeForSpiralDuct) != null)
            {
                Message.Stock.Error("同じ系統に、番号が同じで内容の異なる管があります。別の番号を指定してください。");
                return false;
            }
            if (this.systematics.SystematicsDic.ContainsKey(key))
            {
                YSystematicForSpiralDuct system2 = this.systematics.SystematicsDic[key] as YSystematicForSpiralDuct;
                if (system2 != null)
                {
                    foreach (YSystematicPipeForSpiralDuct pipe in system2.Pipes)
                    {
                        if(
                        pipe.Number == -1&&
                        pipe.DataForSpiralDcut.BeforeJointForSpiralDuct !=null &&
                        pipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber == this.settingPanel.SystematicNumber
                        )
                        {
                            YSystematicForSpiralDuct duct2 = new YSystematicForSpiralDuct();
                            fent.SetUnitChartUse(this.panelNumberingType, true, false);
                            duct2.Add(fent, this.panelNumberingType, false);
                            if (!pipe.Equals(duct2.Pipes[0]))
                            {
                                Message.Stock.Error("同じ系統に、番号が同じで内容の異なる管があります。別の番号を指定してください。");
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Builds fabricate data for the joint and looks for the first joint-only entry of the
        /// panel's system whose before joint equals it, returning that entry's number. No system,
        /// or no match, returns false and leaves the number unchanged.
        /// </summary>
        private bool GetOverlapJointSystematicNumber(FacilityEntity fent, ref int number)
        {
            string key = YSystematics.CreateSystematicsKey(this.settingPanel.SystematicName, this.settingPanel.SystematicSubCode);
            if (!this.systematics.SystematicsDic.ContainsKey(key))
            {
                return false;
            }
            YSystematicForSpiralDuct duct = this.systematics.SystematicsDic[key] as YSystematicForSpiralDuct;
            if (duct == null)
            {
                return false;
            }
            bool found = false;
            YFabricateDataForSpiralDuct duct2 = new YFabricateDataForSpiralDuct();
            duct2.Set(fent, false);
            for (int i = 0; i < duct.Pipes.Count; i++)
            {
                YSystematicPipeForSpiralDuct duct3 = duct.Pipes[i] as YSystematicPipeForSpiralDuct;
                if (((duct3 != null) && (duct3.Number == -1))
                    &&
                    (duct2.BeforeJointForSpiralDuct != null) && (duct3.DataForSpiralDcut.BeforeJointForSpiralDuct.Equals(duct2.BeforeJointForSpiralDuct))
)
                {
                    number = duct3.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber;
                    found = true;
                    break;
                }
            }
            return found;
        }
        /// <summary>
        /// entityS is the first pick and entityE the second. Only filtered entities between them
        /// are collected, while both picks are added at the ends without filtering. With overwrite
        /// on, every collected entity is cleared and the index rebuilt before numbering. Bend-route
        /// companions are then removed as in RemoveExpandBendRoute, and numbering counts up the
        /// sub-code.
        /// </summary>
        private bool SetNumberRange(DbEntity entityS, DbEntity entityE, Viewport viewport)
        {
            FacilityEntity fent = entityS as FacilityEntity;
            FacilityEntity start = entityE as FacilityEntity;
            if ((fent != null) && (start != null))
            {
                DbEntities routeBetween = fent.GetRouteBetween(start, viewport);
                List<DbEntity> selectEntities = new List<DbEntity>();
                if (routeBetween != null)
                {
                    // The direction is chosen from the first entity that passes the filter: when
                    // its node is not on the branch or parent side of the first pick's node, the
                    // route came back in reverse and every accepted entity is inserted at the
                    // front.
                    bool prepend = false;
                    foreach (DbEntity entity3 in routeBetween.Values)
                    {
                        if (this.IsNumberingEnableForSpiralDuct(entity3))
                        {
                            if (selectEntities.Count == 0)
                            {
                                FacilityEntity entity4 = entity3 as FacilityEntity;
                                if (entity4 != null)
                                {
                                    ContainerNode containerNode = entity4.ContainerNode;
                                    ContainerNode node2 = fent.ContainerNode;
                                    if (((containerNode != null) && (node2 != null)) && !containerNode.IsBranchOrParentSide(node2))
                                    {
                                        prepend = true;
                                    }
                                }
                            }
                            if (prepend)
                            {
                                // Once the prepend is set it stays set, so every later item is
                                // prepended and the whole middle section comes out reversed.
                                selectEntities.Insert(0, entity3);
                                continue;
                            }
                            selectEntities.Add(entity3);
                            continue;
                        }
                    }
                }
                // Example: a route yielding A, B, C with the flag set gives [C, B, A], and adding
                // the picks S and E gives [S, C, B, A, E], so the list always runs from the first
                // pick to the second.
                selectEntities.Insert(0, fent);
                selectEntities.Add(start);
                if (this.settingPanel.OverWrite)
                {
                    foreach (DbEntity entity5 in selectEntities)
                    {
                        FacilityEntity entity6 = entity5 as FacilityEntity;
                        if (entity6 != null)
                        {
                            entity6.ClearFabricate();                            
                        }
                    }
                    CreateSystematics();
                }
                UInt32Collection ids = new UInt32Collection();
                UInt32Collection collection2 = new UInt32Collection();
                // The first member of each bend route in list order is kept and the others are
                // collected, so a bend route is numbered once through the member nearest the
                // start.
                for (int i = 0; i < selectEntities.Count; i++)
                {
                    FacilityEntity entity7 = selectEntities[i] as FacilityEntity;
                    if (entity7 != null)
                    {
                        DbEntities bendRouteEntities = entity7.GetBendRouteEntities();
                        if (bendRouteEntities != null)
                        {
                            bendRouteEntities.Remove(entity7.ID);
                            foreach (DbEntity entity8 in bendRouteEntities)
                            {
                                if (!ids.Contains(entity8.ID) && !collection2.Contains(entity8.ID))
                                {
                                    collection2.Add(entity8.ID);
                                }
                            }
                            if (!ids.Contains(entity7.ID) && !collection2.Contains(entity7.ID))
                            {
                                ids.Add(entity7.ID);
                            }
                        }
                    }
                }
                foreach (uint entityID in collection2)
                {
                    FacilityEntity entity9 = this.FindEntity(entityID) as FacilityEntity;
                    selectEntities.Remove(entity9);
                }
                return this.SetNumberSelectEntities(selectEntities, true);
            }
            return false;
        }
        /// <summary>
        /// Numbers the whole route of one pick. A systematic name is required and the entity must
        /// be a node of its container. The route is gathered with upper and lower sides but no
        /// junctions or boxes; with overwrite on, named entities in it are cleared, and the index
        /// is rebuilt only if something was cleared. The container then fills an ordered node list,
        /// which is numbered unit by unit.
        /// </summary>
        private bool SetNumberAll(DbEntity entity)
        {
            if (string.IsNullOrEmpty(this.settingPanel.SystematicName))
            {
                Message.Stock.Error("系統名を入力してください。");
                return false;
            }
            if (entity == null)
            {
                return false;
            }
            FacilityEntity entity2 = entity as FacilityEntity;
            if ((entity2 != null) && (entity2.ContainerID != 0))
            {
                Container container = this.FindEntity(entity2.ContainerID) as Container;
                if ((container != null) && (container.Nodes.Find(entity2.ID) != null))
                {
                    bool anyCleared = false;
                    GetRouteArg argv = new GetRouteArg();
                    argv.JunctionFlag = false;
                    argv.LowerFlag = true;
                    argv.UpperFlag = true;
                    argv.BoxFlag = false;
                    DbEntities ents2 = entity2.GetRouteWithParameter(base.CurrentViewport, argv);
                    if (this.settingPanel.OverWrite)
                    {
                        foreach (DbEntity entity3 in ents2.Values)
                        {
                            FacilityEntity entity4 = entity3 as FacilityEntity;
                            if ((entity4 != null) && !string.IsNullOrEmpty(entity4.get_SystematicName(this.panelNumberingType)))
                            {
                                entity4.ClearFabricate();
                                anyCleared = true;
                            }
                        }
                        if (anyCleared)
                        {
                            this.CreateSystematics();
                        }
                    }
                    List<ContainerNode> numberingList = null;
                    if (container.NumberingAll(entity2, ref numberingList, true, false))
                    {
                        this.SetNumberAll_SpiralDuct(numberingList);
                        // True is returned once the container produced the list, whatever happens
                        // to the individual entities.
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// One visited map spans the whole pass, so each node starts at most one unit and each
        /// entity is numbered at most once. Zero-ID nodes and chip nodes never start a unit.
        /// Members of a unit are marked, along with every member of their bend route when it has
        /// more than one, and numbering failures for one entity do not stop the rest.
        /// </summary>
        private bool SetNumberAll_SpiralDuct(List<ContainerNode> numberingList)
        {
            if (numberingList==null)
            {
                return false;
            }
            Dictionary<uint, bool> dictionary = new Dictionary<uint, bool>();
            DbEntities entities = new DbEntities();
            
            foreach (ContainerNode containerNode in numberingList)
            {
                uint id = containerNode.ID;
                if ((id != 0) && !dictionary.ContainsKey(id) && !containerNode.Movement.IsChip())
                {
                    List<FacilityEntity> oneUnit = this.GetOneUnit(containerNode);
                    if (oneUnit != null && oneUnit.Count != 0)
                    {
                        for (int i = 0; i < oneUnit.Count; i++)
                        {
                            DbEntity node = oneUnit[i];
                            if (!dictionary.ContainsKey(node.ID))
                            {
                                dictionary[oneUnit[i].ID] = true;
                                FacilityEntity entity5 = node as FacilityEntity;
                                if (entity5 != null)
                                {
                                    List<UInt32> bendRouteIDs = entity5.GetBendRouteIDs();
                                    if ((bendRouteIDs != null) && (bendRouteIDs.Count > 1))
                                    {
                                        foreach (uint bendRouteID in bendRouteIDs)
                                        {
                                            dictionary[bendRouteID] = true;
                                        }
                                    }
                                }
                                // Both joint sides are used and the sub-code counts up; everything
                                // the shared set now holds, including attached joints, is marked
                                // visited so later units skip it.
                                if (this.IsNumberingEnable(node))
                                {
                                    this.SetNumberingEntity(node, entities, true, true, true);
                                    foreach (DbEntity entity6 in entities)
                                    {
                                        dictionary[entity6.ID] = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Finds the unit that contains the node and returns its entities. It first climbs parents
        /// until the next parent is a junction, a divide node is met, a parent repeats or there is
        /// no parent, then collects the unit from that node with GetNumberingNodes. Nodes whose ID
        /// is zero or whose entity is missing are dropped; a null or childless node gives null.
        /// </summary>
        private List<FacilityEntity> GetOneUnit(ContainerNode node)
        {
            FacilityEntity divideUnitNode = null;
            if(node !=null && node.NodeCount != 0)
            {
                Dictionary<ContainerNode, bool> dictionary = new Dictionary<ContainerNode, bool>();
                ContainerNode node2 = node;
                divideUnitNode = null;
                if (node.Parent != null)
                {
                    while (!node2.Parent.Movement.IsJunction())
                    {
                        dictionary[node2] = true;
                        if (this.IsDivideUnitNode(node2, node2.Parent, ref divideUnitNode))
                        {
                            break;
                        }
                        if ((node2.Parent != null) && dictionary.ContainsKey(node2.Parent))
                        {
                            break;
                        }
                        node2 = node2.Parent;
                        if (node2.Parent == null)
                        {
                            break;
                        }
                    }
                }
                dictionary.Clear();
                List<FacilityEntity> list = new List<FacilityEntity>();
                List<ContainerNode> numberingList = new List<ContainerNode>();
                this.GetNumberingNodes(node2, numberingList);
                for(int i=0;i<numberingList.Count;i++)
                {
                    if (numberingList[i].ID != 0)
                    {
                        FacilityEntity item = this.FindEntity(numberingList[i].ID) as FacilityEntity;
                        if (item != null)
                        {
                            list.Add(item);
                        }
                    }
                }
                return list;
            }
            return null;
        }
        /// <summary>
        /// Tells whether a node bounds a unit, and returns the node's entity through fent. Null and
        /// junction nodes count as bounds; a zero ID or missing entity does not; no previous node
        /// does. A route node is a bound when the previous node's port facing it is flange,
        /// housing, constriction or mechanical GJ connected; any other node is checked by its own
        /// port facing the previous node.
        /// </summary>
        private bool IsDivideUnitNode(ContainerNode node, ContainerNode beforenode, ref FacilityEntity fent)
        {
            fent = null;
            if ((node != null) && !node.Movement.IsJunction())
            {
                if (node.ID == 0)
                {
                    return false;
                }
                FacilityEntity entity = this.FindEntity(node.ID) as FacilityEntity;
                fent = entity;
                if (entity == null)
                {
                    return false;
                }
                if (beforenode == null)
                {
                    return true;
                }
                if (node.Movement.IsRoute())
                {
                    FacilityEntity entity2 = this.FindEntity(beforenode.ID) as FacilityEntity;
                    int portNo = beforenode.GetPortNo(node);
                    if ((entity2 != null) && (entity2.get_ChainedItem((short)portNo) != null) && (entity2.get_ChainedItem((short)portNo).IsFlangeConnectType() || (entity2.get_ChainedItem((short)portNo).IsHousingConnectType() || entity2.get_ChainedItem((short)portNo).IsConstrictionConnectType() || entity2.get_ChainedItem((short)portNo).IsMechanicalGJConnectType())))
                    {
                        return true;
                    }
                }
                else
                {
                    short index = (short)node.GetPortNo(beforenode);
                    if ((fent.get_ChainedItem(index) != null) && (fent.get_ChainedItem(index).IsFlangeConnectType() || (fent.get_ChainedItem(index).IsHousingConnectType() || fent.get_ChainedItem(index).IsConstrictionConnectType() || fent.get_ChainedItem(index).IsMechanicalGJConnectType())))                         
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Starts at startNode, which may already be listed, and walks one way from it;
        /// GetNumberingNodeOfOtherNodeSide supplies the next node and puts side branches into list.
        /// The walk stops at a junction, at a node already listed, or at a divide node. A divide
        /// node is still included, ending the walk, when IsAppendUnit accepts it.
        /// </summary>
        private void GetNumberingNodes(ContainerNode startNode, List<ContainerNode> numberingList)
        {
            ContainerNode branchSide;
            ContainerNode node4;
            ContainerNode item = startNode;
            if (numberingList.Contains(startNode))
            {
                return;
            }
            numberingList.Add(startNode);
            List<ContainerNode> list = new List<ContainerNode>();
            branchSide = startNode.get_Branch(0);
            if (startNode.Parent != null)
            {
                branchSide = startNode.GetNumberingNodeOfOtherNodeSide(startNode.Parent, list);
            }
            FacilityEntity divideUnitNode = null;
            if (branchSide != null)
            {
                while (!branchSide.Movement.IsJunction() && !numberingList.Contains(branchSide))
                {
                    bool endsUnit = false;
                    if (this.IsDivideUnitNode(branchSide, item, ref divideUnitNode))
                    {
                        // When only the start and one more node are listed and the previous node
                        // is a chip, the divide node is taken without the IsAppendUnit test.
                        if ((numberingList.Count != 2) || !item.Movement.IsChip())
                        {
                            if (!this.IsAppendUnit(branchSide, divideUnitNode))
                            {
                                break;
                            }
                        }
                        endsUnit = true;
                    }
                    numberingList.Add(branchSide);
                    if (endsUnit)
                    {
                        break;
                    }
                    ContainerNode node2 = branchSide;
                    branchSide = branchSide.GetNumberingNodeOfOtherNodeSide(item, list);
                    item = node2;
                    if (branchSide == null)
                    {
                        break;
                    }
                    divideUnitNode = null;
                }
            }
            // Side branches are handled in rounds: each round walks every collected branch and
            // gathers further branches for the next round. A branch that begins on a divide node
            // is included only when IsAppendUnit accepts it, and is not walked past. The loop ends
            // when a round finds no new branches.
            while (list.Count > 0)
            {
                List<ContainerNode> nextBranches = new List<ContainerNode>();
                foreach (ContainerNode node5 in list)
                {
                    divideUnitNode = null;
                    node4 = node5;
                    if (!numberingList.Contains(node5))
                    {
                        if (this.IsDivideUnitNode(node5, node5, ref divideUnitNode))
                        {
                            if (this.IsAppendUnit(node5, divideUnitNode))
                            {
                                numberingList.Add(node5);
                            }
                            continue;
                        }
                        numberingList.Add(node5);
                        branchSide = node5.get_Branch(0);
                        for (int j = 1; j < node5.BranchNodeCount; j++)
                        {
                            nextBranches.Add(node5.get_Branch(j));
                        }
                        if (branchSide != null)
                        {
                            while (!branchSide.Movement.IsJunction() && !numberingList.Contains(branchSide) && (!this.IsDivideUnitNode(branchSide, node4, ref divideUnitNode) || this.IsAppendUnit(branchSide, divideUnitNode)))
                            {
                                numberingList.Add(branchSide);
                                ContainerNode previous = branchSide;
                                branchSide = branchSide.GetNumberingNodeOfOtherNodeSide(node4, nextBranches);
                                node4 = previous;
                                if (branchSide == null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                list = nextBranches;
            }
        }
        /// <summary>
        /// Decides whether a divide node still belongs to the unit. A null entity does not and a
        /// wedge node does. A notch node does only when every chained item is flange, housing,
        /// constriction or mechanical GJ connected. Any other node does only with shape type "S"
        /// and no mechanical GJ port.
        /// </summary>
        private bool IsAppendUnit(ContainerNode node, FacilityEntity fent)
        {
            if (fent == null)
            {
                return false;
            }
            if (node.IsWedgeNode())
            {
                return true;
            }
            if (node.Movement.IsNotch())
            {
                foreach (ChainedItem item in fent.ChainedItems.Dictionary.Values)
                {
                    if (!item.IsFlangeConnectType() && !item.IsHousingConnectType() && !item.IsConstrictionConnectType() && !item.IsMechanicalGJConnectType())
                    {
                        return false;
                    }
                }
                return true;
            }
            if (node.Movement.ShapeType != "S")
            {
                return false;
            }
            foreach (ChainedItem item2 in fent.ChainedItems.Dictionary.Values)
            {
                if (item2.IsMechanicalGJConnectType())
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The divide-point option works only in single mode; every switch of method also drops the
        /// current selection.
        /// </summary>
        private void RadioChanged(object sender, EventArgs e)
        {
            this.settingPanel.SelectDividePointEnabled = this.methodPanel.IsSingle();
            this.selectEntity.Clear();
        }
        /// <summary>
        /// Applies edits made in the setting panel. Systems marked both Update and Delete first
        /// have their name-and-sub-code cleared from every entity in the drawing. Then every entity
        /// of each updated pipe, or of any pipe of an updated system, is renumbered or deleted. If
        /// any entity was touched, changes are committed, the index rebuilt and handed back to the
        /// panel, and labels redrawn.
        /// </summary>
        private void UpdateSystematics(YSystematics sms)
        {
            if (sms != null)
            {
                bool anyUpdated = false;
                foreach (YSystematic system in sms.SystematicsDic.Values)
                {
                    YSystematicForSpiralDuct duct = system as YSystematicForSpiralDuct;
                    if (duct != null)
                    {
                        if(duct.Update && duct.DeleteFlag)
                        {
                            foreach (DbEntity entity2 in FindEntities())
                            {
                                FacilityEntity entity3 = entity2 as FacilityEntity;
                                if (((entity3 != null) && !string.IsNullOrEmpty(entity3.get_SystematicName(this.panelNumberingType))) && (entity3.get_SystematicNameAndSubCode(this.panelNumberingType) == duct.NameAndSubCode))
                                {
                                    entity3.ClearFabricate();
                                }
                            }
                        }
                        foreach (YSystematicPipe pipe in duct.Pipes)
                        {
                            if (!system.Update && !pipe.Update)
                            {
                                continue;
                            }
                            foreach (UInt32 entityID in pipe.IDs.Keys)
                            {
                                FacilityEntity fent = FindEntity(entityID) as FacilityEntity;
                                if (fent != null)
                                {
                                    // Entries with a number are fabricated again from the system's
                                    // name and sub-code and the entry's number; joint-only
                                    // entries, numbered -1, get the name, sub-code and their
                                    // before joint's number written straight onto the entity.
                                    if ((!pipe.Delete && !duct.DeleteFlag))
                                    {
                                        if (pipe.Number != -1)
                                        {
                                            bool useBeforeJoint = pipe.UseBeforeJoint;
                                            short systematicNumber = (short)pipe.Number;
                                            string systematicSubCode = duct.SubCode;
                                            // The same joint-usage anyUpdated is passed for both sides.
                                            YSystematics.FabricateUpdateEntities(fent, duct.Name, systematicSubCode, systematicNumber, useBeforeJoint, useBeforeJoint, CurrentViewport, true, duct.NumberingType);
                                        }
                                        else
                                        {
                                            YFabricateJointForSpiralDuct beforeJointForSpiralDuct = pipe.Data.BeforeJoint as YFabricateJointForSpiralDuct;
                                            if (beforeJointForSpiralDuct != null)
                                            {
                                                fent.set_SystematicName(this.panelNumberingType, duct.Name);
                                                fent.set_SystematicSubCode(this.panelNumberingType, duct.SubCode);
                                                fent.set_SystematicNumber(this.panelNumberingType, (short)beforeJointForSpiralDuct.SystematicNumber);
                                            }

                                        }
                                    }
                                    else
                                    {
                                        YSystematics.FabricateDeleteEntities(fent, duct.NumberingType);
                                    }
                                    anyUpdated = true;
                                }
                            }
                        }
                    }
                }
                if (anyUpdated)
                {
                    this.FlushUpdateEntities();
                    this.CreateSystematics();
                    this.settingPanel.SetSystematics(this.systematics);
                    this.ShowRubber();
                }
            }
        }

        // Fields
        private YFabricateNumberingSpiralDuctPanel methodPanel;
        /// <summary>
        /// Holds the name, sub-code, number, overwrite and overlap values that every numbering
        /// routine reads; its counters are advanced as entities are numbered.
        /// </summary>
        private YFabricateNumberingSpiralDuctSettingPanel settingPanel;
        /// <summary>
        /// The command's own selection, used instead of the one passed to OnInitialize, and cleared
        /// after each numbering attempt.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// IDs of the selection as of the last expansion; ExpandSelectEntities compares its size
        /// with the current selection to tell additions from removals.
        /// </summary>
        private UInt32Collection selectedEntityIDs;
        /// <summary>
        /// In-memory index of numbered systems keyed by name and sub-code, shared with the setting
        /// panel; numbering updates it step by step, and CreateSystematics rebuilds it from the
        /// drawing.
        /// </summary>
        private YSystematics systematics;
        private ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag panelNumberingType;
    }
}
