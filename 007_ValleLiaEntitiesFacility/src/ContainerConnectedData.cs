/*
 * Pairs two facility entities, each with its own 16-bit chained item number, and adds one distance
 * and an error switch value. Every property is a plain get/set over its field with no checks, so
 * callers may fill and read them in any order.
 */
using System;

namespace ValleLia.Entities.Facility
{
    public class ContainerConnectedData
    {
        private ContainerConnectedErrorSw errorSw;
        private FacilityEntity facilityEntity1;
        private Int16 chainedItemNo1;
        private FacilityEntity facilityEntity2;
        private Int16 chainedItemNo2;
        private double distance;

        /// <summary>
        /// Entities start null and distance starts at -1, so an instance whose distance is never
        /// assigned reads -1 rather than 0; both item numbers keep the Int16 default of 0.
        /// </summary>
        public ContainerConnectedData()
        {
            facilityEntity1 = null;
            facilityEntity2 = null;
            distance = -1;
        }

        public ContainerConnectedErrorSw ErrorSw
        {
            get
            {
                return errorSw;
            }
            set
            {
                errorSw = value;
            }
        }
        public FacilityEntity FacilityEntity1
        {
            get
            {
                return facilityEntity1;
            }
            set
            {
                facilityEntity1 = value;
            }
        }
        public FacilityEntity FacilityEntity2
        {
            get
            {
                return facilityEntity2;
            }
            set
            {
                facilityEntity2 = value;
            }
        }
        public Int16 ChainedItemNo1
        {
            get
            {
                return chainedItemNo1;
            }
            set
            {
                chainedItemNo1 = value;
            }
        }
        public Int16 ChainedItemNo2
        {
            get
            {
                return chainedItemNo2;
            }
            set
            {
                chainedItemNo2 = value;
            }
        }
        /// <summary>
        /// No range check here: negative values, including the constructor's -1, are stored and
        /// returned as given.
        /// </summary>
        public double Distance
        {
            get
            {
                return distance;
            }
            set
            {
                distance = value;
            }
        }
    }
}
