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
        /// The first pipe with the number, as the Y pipe it is (null when none, or when it is a plain one).
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("YPipe")]
        public new YSystematicPipe this[short number]
        {
            get { return base[number] as YSystematicPipe; }
        }

        /// <summary>
        /// The pipe that holds the entity ID (a Y pipe by its own parts), or null.
        /// </summary>
        public new SystematicPipe FindPipe(uint id)
        {
            foreach (SystematicPipe pipe in this.Pipes)
            {
                YSystematicPipe yPipe = pipe as YSystematicPipe;
                if (yPipe != null ? yPipe.Contains(id) : pipe.Contains(id))
                    return pipe;
            }
            return null;
        }

        /// <summary>
        /// The number of the first Y pipe whose data equals the given data, or -1.
        /// </summary>
        public short FindPipe(YFabricateData data)
        {
            foreach (SystematicPipe pipe in this.Pipes)
            {
                YSystematicPipe yPipe = pipe as YSystematicPipe;
                if (yPipe != null && yPipe.Data.Equals(data))
                    return yPipe.Number;
            }
            return -1;
        }

        /// <summary>
        /// Adds a pipe under the given numbering type, as Systematic.Add does with the standard number: the entity's
        /// number and joint flags of that type (number -1, before joint only, when it is no numbered route), its
        /// YFabricateData; with overlap, a numbered pipe equal to one already here takes that one's number (and the
        /// entity is rewritten to it). A pipe whose number is here with other data is refused.
        /// </summary>
        public virtual bool Add(FacilityEntity fent, NumberingTypeFlag numberingType, bool overlap, bool userPartsDisplay)
        {
            if (fent == null)
                return false;
            YSystematicPipe pipe = new YSystematicPipe();
            pipe.Add(fent, pipe.Data);
            if (YSystematics.CanNumberingRoute(fent, numberingType == NumberingTypeFlag.Single))
            {
                pipe.Number = fent.get_SystematicNumber(numberingType);
                pipe.UseBeforeJoint = fent.get_YUnitChartUseBeforeJoint(numberingType);
                pipe.UseNextJoint = fent.get_YUnitChartUseNextJoint(numberingType);
            }
            else
            {
                pipe.Number = -1;
                pipe.UseBeforeJoint = true;
                pipe.UseNextJoint = false;
            }
            pipe.Data.Set(fent, false, userPartsDisplay);

            if (overlap && pipe.Number > 0)
            {
                short no = this.FindPipe(pipe.Data);
                if (no >= 0)
                {
                    YSystematics.FabricateUpdateEntities(fent, fent.get_SystematicName(numberingType), fent.get_SystematicSubCode(numberingType),
                        no, pipe.UseBeforeJoint, pipe.UseNextJoint, null, false, numberingType);
                    pipe.Number = no;
                }
            }

            YSystematicPipe p = this[pipe.Number];
            if (p != null && pipe.Number != -1)
            {
                if (!p.Data.Equals(pipe.Data))
                    return false;
                p.Add(fent, pipe.Data);
            }
            else
                this.Pipes.Add(pipe);
            return true;
        }

        public virtual bool Add(FacilityEntity fent, NumberingTypeFlag numberingType, bool overlap)
        {
            return this.Add(fent, numberingType, overlap, false);
        }

        /// <summary>
        /// Adds a joint that hangs on the given pipe under the given numbering type (the joint's entry, number -1,
        /// with the pipe's data), as Systematic.AddJoint does.
        /// </summary>
        public virtual bool AddJoint(FacilityEntity fent, FacilityEntity fentPipe, NumberingTypeFlag numberingType, bool userPartsDisplay)
        {
            if (fent == null)
                return false;
            if (fentPipe == null)
                return this.AddJoint(fent, userPartsDisplay);
            YSystematicPipe data = this.NewJointPipe(fent);
            data.Data.Set(fent, fentPipe, userPartsDisplay);
            data.Data.Pipe.Set(fentPipe);
            this.Pipes.Add(data);
            return true;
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
            if (fent == null)
                return false;
            YSystematicPipe data = this.NewJointPipe(fent);
            data.Data.Set(fent, true, userPartsDisplay);
            this.Pipes.Add(data);
            return true;
        }

        /// <summary>
        /// A joint's entry: number -1, before joint only.
        /// </summary>
        private YSystematicPipe NewJointPipe(FacilityEntity fent)
        {
            YSystematicPipe data = new YSystematicPipe();
            data.Add(fent, data.Data);
            data.Number = -1;
            data.UseBeforeJoint = true;
            data.UseNextJoint = false;
            return data;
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
                clone.Pipes.Add(pipe is YSystematicPipe yPipe ? yPipe.Clone() : pipe.Clone());
            return clone;
        }
    }
}
