/*
 * Resets the parts subset of selected facility entities to the one set on each entity's layer.
 * OnCommandStatus enables the command when the selection holds a qualifying facility entity.
 * OnInitialize keeps the selection, and OnEnd clears it. GetDoubleEntities expands single-line
 * selections into the entities they stand for. ChangeToLayerPartsSubSet applies the layer's
 * subset, or a compatible substitute, through each entity's container and collects those
 * containers for the caller.
 */
namespace ValleLia.Commands.Common
{
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.Drawing;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using Layer = ValleLia.Entities.Drawing.Layer;

    public class ResetPartsSubSet : CommandCommon
    {
        private SelectEntity selectEntity = null;

        public ResetPartsSubSet()
        {
        }

        /// <summary>
        /// The command is enabled when at least one selected entity is a FacilityEntity with
        /// EnablePropertyPartsSubSet set that is not an El cable pipe. The loop stops at the first
        /// match, and an empty selection leaves it disabled.
        /// </summary>
        public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;

            foreach (var entity in selectEntity.GetEntities())
            {
                FacilityEntity fe = entity as FacilityEntity;
                if (fe != null && fe.EnablePropertyPartsSubSet && !fe.IsElCablePipe())
                {
                    status.Enabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// An empty selection cancels the command; OnEnd runs only after a successful start, when
        /// the selection is stored.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            bool boolean = selectEntity.Count > 0;
            this.ObjectStart = boolean;

            if (!boolean)
                return false;

            // This is the same object passed in by the caller. GetDoubleEntities reads it, and
            // OnEnd clears it.
            this.selectEntity = selectEntity;

            return true;
        }
        
        public override void OnEnd()
        {
            this.selectEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the working entity set from the stored selection. A SingleLine item is replaced
        /// by the entities whose IDs GetSingleLineIDs returns for that item's viewport. Example:
        /// two SingleLine items that both yield IDs {5, 7} add entities 5 and 7 once each. IDs that
        /// FindEntity cannot resolve are dropped. Other items are added as they are, without the
        /// Contains check.
        /// </summary>
        private DbEntities GetDoubleEntities()
        {
            DbEntities results = new DbEntities();

            foreach (var item in this.selectEntity.Items)
            {
                // This is an exact type comparison, so a type derived from SingleLine takes the
                // else branch and is added as itself.
                if (item.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> singleLineIDs = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
                    if (singleLineIDs != null)
                    {
                        foreach (uint id in singleLineIDs)
                        {
                            if (!results.Contains(id))
                            {
                                DbEntity entity = FindEntity(id);
                                if (entity != null)
                                {
                                    results.Add(entity);
                                }
                            }
                        }
                    }
                }
                else
                {
                    results.Add(item.Entity);
                }
            }

            GC.KeepAlive(this);
            return results;
        }

        /// <summary>
        /// An entity is skipped if it is not a FacilityEntity, or has no container, layer, target
        /// subset or current subset, or already uses its layer's subset. On success, the container
        /// gets the new subset ID and is appended to containerList. Shape kinds with no matching
        /// branch leave the entity unchanged.
        /// </summary>
        private void ChangeToLayerPartsSubSet(DbEntities ents, ref List<Container> containerList)
        {
            Container container = null;
            // All PartsSubSet entities are fetched once, before the loop, as candidates for the
            // substitute searches below.
            DbEntities partsSubSets = FindEntities(typeof(PartsSubSet));
            foreach (DbEntity item in ents)
            {
                FacilityEntity facilityEntity = item as FacilityEntity;
                if (facilityEntity == null)
                    continue;

                container = facilityEntity.GetContainer();
                if (container == null)
                    continue;

                Layer layer = FindEntity(facilityEntity.LayerID) as Layer;
                if (layer == null)
                    continue;

                if (facilityEntity.GetPartsSubSetID() == layer.PartsSubSetID)
                    continue;

                PartsSubSet toPartsSubSet = FindEntity(layer.PartsSubSetID) as PartsSubSet;
                if (toPartsSubSet == null)
                    continue;

                // container is passed by ref, so the container updated below is whatever this call
                // leaves in the variable.
                PartsSubSet fromPartsSubSet = facilityEntity.GetPartsSubSet(ref container);
                if (fromPartsSubSet == null)
                    continue;

                bool isClosedCornerRoundSystem = false;
                bool isPipe = false;

                // Joint systems are classed by their current subset: a duct subset makes one count
                // as a duct, and a pipe subset makes one count as a pipe.
                const string JointSystem = "Facility.Joint.System";
                string typeName = facilityEntity.EntityTypeName;
                if (typeName == JointSystem)
                {
                    if (fromPartsSubSet.IsDuct())
                    {
                        isClosedCornerRoundSystem = true;
                    }
                    else if (fromPartsSubSet.IsPipe())
                    {
                        isPipe = true;
                    }
                }

                // The duct path runs only when the layer's subset is also a duct.
                if ((facilityEntity.IsDuct() || (isClosedCornerRoundSystem == true)) && toPartsSubSet.IsDuct())
                {
                    // Metal duct boxes and metal chambers skip the shape matching and take the
                    // layer's subset directly, in the else below.
                    if (!facilityEntity.IsMetalDuctBox() && !facilityEntity.IsMetalChamber())
                    {
                        // If both subsets are rectangular metal ducts, the layer's subset is used.
                        // Otherwise the first candidate is taken that is a rectangular metal duct,
                        // has a duct material equal to the target's fabricate material and a
                        // pressure equal to the target's, and keeps the source's duct method. If
                        // nothing matches, the entity is unchanged. Example: a rectangular duct on
                        // a layer set to a spiral subset stays rectangular and takes only the
                        // layer's material and pressure.
                        if (fromPartsSubSet.IsRectMetalDuct())
                        {
                            if (toPartsSubSet.IsRectMetalDuct())
                            {
                                container.SetPartsSubSetID(layer.PartsSubSetID, facilityEntity);
                                containerList.Add(container);
                            }
                            else
                            {
                                foreach (DbEntity candidate in partsSubSets)
                                {
                                    PartsSubSet item2 = candidate as PartsSubSet;
                                    if (item2 == null) continue;
                                    if (!item2.IsDuct()) continue;
                                    if (!item2.IsRectMetalDuct()) continue;
                                    if (!object.Equals(item2.GetDuctMaterial(), toPartsSubSet.GetFabricateDuctMaterial())) continue;
                                    if (!object.Equals(item2.GetDuctPressure(), toPartsSubSet.GetDuctPressure())) continue;
                                    if (!object.Equals(item2.GetDuctMethod(), fromPartsSubSet.GetDuctMethod())) continue;
                                    container.SetPartsSubSetID(item2.ID, facilityEntity);
                                    containerList.Add(container);
                                    break;
                                }
                            }
                        }
                        else if (fromPartsSubSet.IsSpiraDuct())
                        {
                            if (toPartsSubSet.IsSpiraDuct())
                            {
                                container.SetPartsSubSetID(layer.PartsSubSetID, facilityEntity);
                                containerList.Add(container);
                            }
                            else
                            {
                                foreach (DbEntity candidate in partsSubSets)
                                {
                                    PartsSubSet item2 = candidate as PartsSubSet;
                                    if (item2 == null) continue;
                                    if (!item2.IsDuct()) continue;
                                    if (!item2.IsSpiraDuct()) continue;
                                    if (!object.Equals(item2.GetFabricateDuctMaterial(), toPartsSubSet.GetFabricateDuctMaterial())) continue;
                                    if (!object.Equals(item2.GetDuctPressure(), toPartsSubSet.GetDuctPressure())) continue;
                                    container.SetPartsSubSetID(item2.ID, facilityEntity);
                                    containerList.Add(container);
                                    break;
                                }
                            }
                        }
                        else if (fromPartsSubSet.IsCircleDuct())
                        {
                            if (toPartsSubSet.IsCircleDuct())
                            {
                                container.SetPartsSubSetID(layer.PartsSubSetID, facilityEntity);
                                containerList.Add(container);
                            }
                            else
                            {
                                foreach (DbEntity candidate in partsSubSets)
                                {
                                    PartsSubSet item2 = candidate as PartsSubSet;
                                    if (item2 == null) continue;
                                    if (!item2.IsDuct()) continue;
                                    if (!item2.IsCircleDuct()) continue;
                                    if (!object.Equals(item2.GetFabricateDuctMaterial(), toPartsSubSet.GetFabricateDuctMaterial())) continue;
                                    if (!object.Equals(item2.GetDuctPressure(), toPartsSubSet.GetDuctPressure())) continue;
                                    container.SetPartsSubSetID(item2.ID, facilityEntity);
                                    containerList.Add(container);
                                    break;
                                }
                            }
                        }
                        else if (fromPartsSubSet.IsPipeDuct())
                        {
                            if (toPartsSubSet.IsPipeDuct())
                            {
                                container.SetPartsSubSetID(layer.PartsSubSetID, facilityEntity);
                                containerList.Add(container);
                            }
                        }
                        else if (fromPartsSubSet.IsShapeFlexible())
                        {
                            if (toPartsSubSet.IsShapeFlexible())
                            {
                                container.SetPartsSubSetID(layer.PartsSubSetID, facilityEntity);
                                containerList.Add(container);
                            }
                        }
                        else if (fromPartsSubSet.IsRectCardboardDuct() || fromPartsSubSet.IsPolygonCardboardDuct())
                        {
                            if (toPartsSubSet.IsRectCardboardDuct() || toPartsSubSet.IsPolygonCardboardDuct())
                            {
                                container.SetPartsSubSetID(layer.PartsSubSetID, facilityEntity);
                                containerList.Add(container);
                            }
                        }
                    }
                    else
                    {
                        container.SetPartsSubSetID(layer.PartsSubSetID, facilityEntity);
                        containerList.Add(container);
                    }
                }
                else if ((facilityEntity.IsPipe() || isPipe) && toPartsSubSet.IsPipe())
                {
                    container.SetPartsSubSetID(layer.PartsSubSetID, facilityEntity);
                    containerList.Add(container);
                }
                else if (facilityEntity.IsElectric() && !facilityEntity.IsElCablePipe() && toPartsSubSet.IsElectric())
                {
                    container.SetPartsSubSetID(layer.PartsSubSetID, facilityEntity);
                    containerList.Add(container);
                }
            }
            GC.KeepAlive(this);
        }
    }
}
