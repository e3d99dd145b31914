/*
 * A command that, for each smoke exhaust area ID passed as an argument, finds the neighbouring
 * areas along a sorted route of terminal fixtures and records them as that area's adjacent areas.
 * OnInitialize parses the IDs and OnStart runs SetAdjacentAreas for each one. If any call
 * succeeded, OnStart recomputes volume data for containers with nodes, flushes the updated
 * entities and recomputes static pressure before ending the command. SetAdjacentAreas starts from
 * the first edge entity in the area and walks the route backward and forward to the nearest entity
 * of another area on the same base floor. It writes at most one neighbour per direction into the
 * SmokeExhaustAreaSetting entity.
 */
namespace ValleLia.Commands.Facility
{
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;

    public class SmokeExhaustAreaSetAdjacentAreasByRoute : FacilityCommand
    {
        private UInt32Collection smokeExhaustAreaIds;

        public SmokeExhaustAreaSetAdjacentAreasByRoute()
        {
            base.NotFocusToDrawingPanel = true;
        }

        public override void OnEnd()
        {
        }

        /// <summary>
        /// args[0] is skipped and every later argument is converted to a uint ID, so at least two
        /// arguments are needed; with fewer the command fails to initialise.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            int argIndex;
            if (args.Length <= 1)
            {
                return false;
            }
            this.smokeExhaustAreaIds = new UInt32Collection();
            for (argIndex = 1; argIndex < args.Length; argIndex++)
            {
                this.smokeExhaustAreaIds.Add(StringConvert.ToUInt32(args[argIndex]));
            }
            return true;
        }

        public override void OnStart()
        {
            bool anySet = false;
            using (IEnumerator<uint> enumerator = this.smokeExhaustAreaIds.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // The call is made first, so every ID is processed; anySet stays true once any
                    // call has returned true.
                    anySet = this.SetAdjacentAreas(enumerator.Current) ? true : anySet;
                }
            }
            if (anySet)
            {
                foreach (ValleLia.Entities.Facility.Container container in base.get_Entities(typeof(ValleLia.Entities.Facility.Container)))
                {
                    if (container.Nodes != null)
                    {
                        base.Calc_UpdateVolumeData(1, container);
                    }
                }
                base.FlushUpdateEntities();
                base.Calc_UpdateStaticPressure();
            }
            base.CommandEnd();
        }

        /// <summary>
        /// Returns false when the area has no edge entity, when no sorted route comes back, or when
        /// the starting entity is not on it. Otherwise it returns true, even if the area is missing
        /// from the setting.
        /// </summary>
        private bool SetAdjacentAreas(uint smokeExhaustAreaId)
        {
            ValleLia.Tools.SmokeExhaustArea frontSmokeExhaustArea;
            List<FacilityEntity> entities = null;
            List<FacilityEntity> list = new List<FacilityEntity>();
            using (List<ValleLia.Tools.EntityKey>.Enumerator enumerator = ((ValleLia.Drawing.Document) base.Document).GetSmokeExhaustEdgeEntityKeys().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FacilityEntity item = base.FindEntity(enumerator.Current) as FacilityEntity;
                    if ((item != null) && (((ISmokeExhaustDiffuser) item).SmokeExhaustAreaID == smokeExhaustAreaId))
                    {
                        list.Add(item);
                    }
                }
            }
            if (list.Count == 0)
            {
                return false;
            }
            entities = null;
            // Only list[0] seeds the route, so other diffusers of the same area count only if they
            // lie on it.
            if (base.GetSortedTerminalFixturesForSmokeExhaustAdjacentAreas(SimulationClassification.DistributedDisaster, list[0], ref entities) == null)
            {
                return false;
            }
            int index = entities.IndexOf(list[0]);
            if (index == -1)
            {
                return false;
            }
            ValleLia.Tools.SmokeExhaustArea smokeExhaustArea = ((ValleLia.Drawing.Document) base.Document).SmokeExhaustAreas[smokeExhaustAreaId];
            ValleLia.Tools.SmokeExhaustArea backSmokeExhaustArea = null;
            // The walk passes entities of the same area and IDs for which the document lookup
            // yields null. The first area found with another ID is kept only if it shares the base
            // floor; otherwise this direction has no neighbour.
            for (int i = index - 1; i >= 0; i--)
            {
                ISmokeExhaustDiffuser diffuser2 = entities[i] as ISmokeExhaustDiffuser;
                // An entity that is not a diffuser, or a diffuser with area ID 0, ends the search with no back neighbour.
                if ((diffuser2 == null) || (diffuser2.SmokeExhaustAreaID == 0))
                {
                    backSmokeExhaustArea = null;
                    break;
                }
                if (diffuser2.SmokeExhaustAreaID != smokeExhaustAreaId)
                {
                    backSmokeExhaustArea = ((ValleLia.Drawing.Document) base.Document).SmokeExhaustAreas[diffuser2.SmokeExhaustAreaID];
                    if (backSmokeExhaustArea != null)
                    {
                        if (backSmokeExhaustArea.BaseFloorName != smokeExhaustArea.BaseFloorName)
                        {
                            backSmokeExhaustArea = null;
                        }
                        break;
                    }
                }
            }
            frontSmokeExhaustArea = null;
            // Mirror of the backward walk. Take route areas A, A, B, C with the start at index 1
            // for A. The back walk reaches the start of the list with null, and the front walk
            // stops at B, so only B is recorded, provided B is found and is on A's floor.
            for (int j = index + 1; j < entities.Count; j++)
            {
                ISmokeExhaustDiffuser diffuser = entities[j] as ISmokeExhaustDiffuser;
                if ((diffuser == null) || (diffuser.SmokeExhaustAreaID == 0))
                {
                    frontSmokeExhaustArea = null;
                    break;
                }
                if (diffuser.SmokeExhaustAreaID != smokeExhaustAreaId)
                {
                    frontSmokeExhaustArea = ((ValleLia.Drawing.Document) base.Document).SmokeExhaustAreas[diffuser.SmokeExhaustAreaID];
                    if (frontSmokeExhaustArea != null)
                    {
                        if (frontSmokeExhaustArea.BaseFloorName != smokeExhaustArea.BaseFloorName)
                        {
                            frontSmokeExhaustArea = null;
                        }
                        break;
                    }
                }
            }
            // Created when the document has none yet. The adjacent list is rebuilt on the value
            // from Get and then written back with Set.
            ValleLia.Entities.Facility.SmokeExhaustAreaSetting setting = base.FindEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            if (setting == null)
            {
                setting = base.CreateEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
            }
            ValleLia.Tools.SmokeExhaustAreaSetting setting2 = setting.Get();
            ValleLia.Tools.SmokeExhaustArea area = setting2.get_Area(smokeExhaustAreaId);
            if (area != null)
            {
                area.ClearAdjacentAreas();
                if (backSmokeExhaustArea != null)
                {
                    area.AddAdjacentArea(backSmokeExhaustArea.ID);
                }
                if (frontSmokeExhaustArea != null)
                {
                    area.AddAdjacentArea(frontSmokeExhaustArea.ID);
                }
            }
            setting.Set(setting2);
            return true;
        }
    }
}
