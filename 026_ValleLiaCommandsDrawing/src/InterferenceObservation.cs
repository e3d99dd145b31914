/*
 * Command that focuses the current viewport bar on one interference given by ID in args[1].
 * OnStart looks the interference up and, unless it and both its target entities are already shown
 * in the bar, gathers the two targets plus the entities expanded from them, splits their IDs by
 * external ID, and shows them together with the interference in the bar at the interference's base
 * point. A missing ID or a non-Interference entity shows nothing, and the command ends either way.
 */
using ValleLia.Databases;

using ValleLia.Entities;

using ValleLia.Entities.Architecture;

using ValleLia.Entities.Drawing;

using ValleLia.Entities.Facility;

using ValleLia.Math;

using ValleLia.Tools;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;




namespace ValleLia.Commands.Drawing

{
    /// <summary>

    /// 干渉注視コマンド

    /// </summary>

    public class InterferenceObservation : Command

    {

        /// <summary>

        /// 対象干渉ID

        /// </summary>

        private uint targetInterferenceID;



        /// <summary>

        /// コンストラクタ

        /// </summary>

        public InterferenceObservation()

        {

        }



        /// <summary>

        /// 初期化

        /// </summary>

        /// <param name="cmd">コマンド</param>

        /// <param name="args">引数</param>

        /// <param name="selectEntity">選択要素</param>

        /// <returns>成否</returns>

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)

        {

            // The interference ID is args[1], so at least two arguments are needed; otherwise
            // initialization fails.
            if (args.Length > 1)

            {

                this.targetInterferenceID = StringConvert.ToUInt32(args[1]);

                return true;

            }

            else

            {

                return false;

            }

        }



        /// <summary>

        /// コマンド開始

        /// </summary>

        public override void OnStart()

        {

            // 対象干渉の取得

            Interference interferenceEntity = FindEntity(targetInterferenceID) as Interference;

            if (interferenceEntity != null)

            {

                this.Observation(interferenceEntity);

            }



            // コマンド終了

            base.CommandEnd();

        }



        /// <summary>

        /// コマンド終了

        /// </summary>

        public override void OnEnd()

        {

        }



        /// <summary>

        /// ビューポートバー表示

        /// </summary>

        /// <param name="interferenceEntity">干渉</param>

        private void Observation(Interference interferenceEntity)

        {

            int barIndex = this.CurrentViewportBarNo;

            EntityKey keyInterference = new EntityKey(interferenceEntity.ID);

            // The bar is left unchanged only when the interference and both its targets are all
            // already contained in it; if any one is missing, the whole set is shown again.
            if (this.ContainsEntityInViewportBar(barIndex, keyInterference))

            {

                EntityKey key1 = new EntityKey(interferenceEntity.Target1ExternalID, interferenceEntity.Target1EntityID);

                if (this.ContainsEntityInViewportBar(barIndex, key1))

                {

                    EntityKey key2 = new EntityKey(interferenceEntity.Target2ExternalID, interferenceEntity.Target2EntityID);

                    if (this.ContainsEntityInViewportBar(barIndex, key2))

                    {

                        return;

                    }

                }

            }



            // Targets are looked up by external ID and entity ID; if either does not resolve to an
            // Entity, nothing is shown.
            Entity entity1 = this.FindEntity(interferenceEntity.Target1ExternalID, interferenceEntity.Target1EntityID) as Entity;

            Entity entity2 = this.FindEntity(interferenceEntity.Target2ExternalID, interferenceEntity.Target2EntityID) as Entity;

            if (entity1 != null && entity2 != null)

            {

                // The dictionary groups entities by external ID, with each target and its
                // expansions added under that target's external ID.
                DbEntitiesDictionary entitiesDictionary = new DbEntitiesDictionary();

                Observation_AddExpandEntities(entity1, entitiesDictionary);

                Observation_AddExpandEntities(entity2, entitiesDictionary);



                UInt32Collection idWithoutExternalIDs = new UInt32Collection();

                UInt32CollectionDictionary idWithExternalIDs = new UInt32CollectionDictionary();

                // External ID 0 goes into the plain ID list; every other external ID keeps its own
                // ID list, so both kinds can be passed to ShowViewportBar.
                foreach (uint externalID in entitiesDictionary.Keys)

                {

                    UInt32Collection ids = entitiesDictionary[externalID].GetIDs();

                    if (externalID == 0)

                    {

                        idWithoutExternalIDs.AddRange(ids);

                    }

                    else

                    {

                        idWithExternalIDs.AddRange(externalID, ids);

                    }

                }

                // The interference itself is added to the plain list, so it is shown together with
                // its targets.
                idWithoutExternalIDs.Add(interferenceEntity.ID);



                // The bar index and its current view are reused, with an empty point array and the
                // interference's base point.
                int index = barIndex;

                View view = base.GetViewportBarView(index);

                PointArray pb = new PointArray();

                Point point = interferenceEntity.BasePoint;

                base.ShowViewportBar(index, idWithoutExternalIDs, idWithExternalIDs, this.CurrentViewport, view, point, 0.02, pb, false);

            }

        }



        /// <summary>

        /// 表示対象に展開した要素を追加

        /// </summary>

        /// <param name="targetEntity">要素</param>

        /// <param name="targetEntitiesDictionary">辞書</param>

        private void Observation_AddExpandEntities(Entity targetEntity, DbEntitiesDictionary targetEntitiesDictionary)

        {

            // Expansion uses mode All with both Upper and Lower set, within the current viewport.
            ExpandRouteArg expandArg = new ExpandRouteArg();

            expandArg.Mode = ExpandRouteMode.All;

            expandArg.Upper = true;

            expandArg.Lower = true;

            expandArg.Viewport = this.CurrentViewport;

            uint targetEntityExternalID = targetEntity.ExternalID;



            // The target itself is always added first, so it is shown even when nothing expands
            // from it.
            DbEntities expandIdenticalEntities = new DbEntities();

            expandIdenticalEntities.Add(targetEntity);

            targetEntitiesDictionary.Add(targetEntityExternalID, expandIdenticalEntities);



            // Facility entities add their expanded route; other entities add their linked
            // BeamPenetrationArea entities only when they implement IBeamPenetrationAreaTarget and
            // report IsBeamPenetrationAreaTarget. A null result adds nothing beyond the target.
            if (targetEntity is FacilityEntity)

            {

                DbEntities expandEntities = ((FacilityEntity)targetEntity).GetExpandRoute(expandArg);

                if (expandEntities != null)

                {

                    targetEntitiesDictionary.Add(targetEntityExternalID, expandEntities);

                }

            }

            else

            {

                if (targetEntity is IBeamPenetrationAreaTarget && ((IBeamPenetrationAreaTarget)targetEntity).IsBeamPenetrationAreaTarget)

                {

                    DbEntities expandBeamPenetrationAreaEntities = base.GetLinkedEntitiesWithExternalByType(targetEntity, typeof(BeamPenetrationArea));

                    if (expandBeamPenetrationAreaEntities != null)

                    {

                        targetEntitiesDictionary.Add(targetEntityExternalID, expandBeamPenetrationAreaEntities);

                    }

                }

            }

        }

    }

}
