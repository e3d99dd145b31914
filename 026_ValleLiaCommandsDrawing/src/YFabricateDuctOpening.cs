/*
 * Plain data holder whose public fields callers set directly, with no validation or logic of its
 * own.
 */
using System;
using ValleLia.Entities;

namespace ValleLia.Commands.Drawing {
    public class YFabricateDuctOpening {
        public YFabricateDuctOpeningTypes Type;
        public YFabricateDuctOpeningPlanes Plane;
        public Double OffsetW;
        public Double OffsetH;
        public Double OffsetD;
        public Double X;
        public Double Y;
        public Double W;
        public Double H;
        public Double D;
        public String Method;
        /// <summary>
        /// The empty constructor leaves every number at zero, Method null and both enum fields at
        /// their zero value.
        /// </summary>
        public YFabricateDuctOpening() {

        }
    }
}
