/*
 * Holds two FacilityEntity references passed to the constructor and exposes them through
 * getter-only properties; no member of the class reassigns them after construction.
 */
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Facility
{
#pragma warning restore 1591
    class AddSystemEntity
    {
        private FacilityEntity mostParentRouteEntity;
        private FacilityEntity fixtureEntity;

        /// <summary>
        /// Argument order matters: the first becomes MostParentRouteEntity and the second
        /// FixtureEntity; no null check is made, so null is stored as given.
        /// </summary>
        public AddSystemEntity(FacilityEntity entity1, FacilityEntity entity2)
        {
            this.mostParentRouteEntity = entity1;
            this.fixtureEntity = entity2;
        }

        public FacilityEntity MostParentRouteEntity
        {
            get
            {
                return mostParentRouteEntity;
            }
        }

        public FacilityEntity FixtureEntity
        {
            get
            {
                return fixtureEntity;
            }
        }
    }
}
