using System;
using ValleLia.Entities.Facility;
using NumberingTypeFlag = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// The system of the Y-prefixed numbering commands: a Systematic that also knows which numbering type
    /// (fabricate, unit, group, single) its numbers belong to. An entity carries one number a type.
    /// </summary>
    public class YSystematic : Systematic
    {
        private NumberingTypeFlag numberingType;

        public YSystematic()
            : base()
        {
        }

        public YSystematic(NumberingTypeFlag numberingType)
            : base()
        {
            this.numberingType = numberingType;
        }

        /// <summary>
        /// The numbering type whose numbers this system holds.
        /// </summary>
        public NumberingTypeFlag NumberingType
        {
            get { return this.numberingType; }
        }

        /// <summary>
        /// Adds a pipe under the given numbering type. The plain system reads the entity's standard number.
        /// </summary>
        public virtual bool Add(FacilityEntity fent, NumberingTypeFlag numberingType, bool overlap, bool userPartsDisplay)
        {
            return this.Add(fent, overlap);
        }

        public virtual bool Add(FacilityEntity fent, NumberingTypeFlag numberingType, bool overlap)
        {
            return this.Add(fent, numberingType, overlap, false);
        }

        /// <summary>
        /// Adds a joint that hangs on the given pipe under the given numbering type.
        /// </summary>
        public virtual bool AddJoint(FacilityEntity fent, FacilityEntity fentPipe, NumberingTypeFlag numberingType, bool userPartsDisplay)
        {
            return this.AddJoint(fent, fentPipe);
        }

        public virtual bool AddJoint(FacilityEntity fent, FacilityEntity fentPipe, NumberingTypeFlag numberingType)
        {
            return this.AddJoint(fent, fentPipe, numberingType, false);
        }

        /// <summary>
        /// Adds a joint that hangs on no pipe of this system.
        /// </summary>
        public virtual bool AddJoint(FacilityEntity fent, bool userPartsDisplay)
        {
            return this.AddJoint(fent);
        }

        /// <summary>
        /// Copies the name, flags, numbering type and each pipe.
        /// </summary>
        public new virtual YSystematic Clone()
        {
            YSystematic clone = new YSystematic(this.numberingType);
            clone.Name = this.Name;
            clone.Output = this.Output;
            clone.DeleteFlag = this.DeleteFlag;
            clone.Update = this.Update;
            clone.Pipes.Capacity = this.Pipes.Count;
            foreach (SystematicPipe pipe in this.Pipes)
                clone.Pipes.Add(pipe.Clone());
            return clone;
        }
    }
}
