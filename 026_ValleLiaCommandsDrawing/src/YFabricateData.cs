/*
 * Builds the fabrication data for one piping element: a pipe part plus the joint at each of its
 * two ends, filled from facility entities and later read back. The Set overloads are the entry
 * points, and the shorter overloads pass false for the flags they omit. A route or nipple entity
 * fills the pipe and both end joints, any other entity or a forced call is stored as the before
 * joint, and the two-entity Set finds which joint group of a pipe holds a given entity.
 * GetAllEntityIDs flattens the stored parts into an ID list, while Clone and Equals work part by
 * part.
 */
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NumberingTypeFlag = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag;

namespace ValleLia.Commands.Drawing
{
    public class YFabricateData
    {
        /// <summary>
        /// Pipe-side data, filled in place by Set, replaced whole by the Pipe setter or by Clone.
        /// </summary>
        private YFabricatePipe pipe;
        /// <summary>
        /// Joint at the before end; the two-entity Set and the fallback path of the main Set both
        /// write here.
        /// </summary>
        private YFabricateJoint beforeJoint;
        private YFabricateJoint nextJoint;

        /// <summary>
        /// All three parts start non-null, but the setters accept null, which is why
        /// GetAllEntityIDs checks each part.
        /// </summary>
        public YFabricateData()
        {
            this.pipe = new YFabricatePipe();
            this.beforeJoint = new YFabricateJoint();
            this.nextJoint = new YFabricateJoint();
        }

        public YFabricatePipe Pipe
        {
            get => this.pipe;
            set => this.pipe = value;
        }

        public YFabricateJoint BeforeJoint
        {
            get => this.beforeJoint;
            set => this.beforeJoint = value;
        }

        public YFabricateJoint NextJoint
        {
            get => this.nextJoint;
            set => this.nextJoint = value;
        }
        [IndexerName("Joint")]
        public YFabricateJoint this[int i]
        {
            get
            {
                YFabricateJoint tempJoint = null;
                // Index 0 selects the before joint; every other value, including negatives and
                // values above 1, selects the next joint, so the indexer never fails on range.
                switch (i)
                {
                    case 0:
                        tempJoint = this.beforeJoint;
                        break;
                    default:
                        tempJoint = this.nextJoint;
                        break;
                }
                return tempJoint;
            }
        }

        /// <summary>
        /// Returns false when either entity is null, when GetJoints reports failure, or when fent's
        /// ID is in neither returned group; it returns true at the first match, checking the first
        /// group before the second.
        /// </summary>
        public virtual bool Set(FacilityEntity fent, FacilityEntity pipe, bool userPartsDisplay)
        {
            if (!(fent != null && pipe != null))
            {
                return false;
            }

            List<FacilityEntity> joint = null;
            List<FacilityEntity> labels = null; 
            List<FacilityEntity> beforeJoint = null;
            List<FacilityEntity> beforeLabels = null;
            Matrix beforeTrans = default;
            Matrix jointTrans = default;
            FacilityEntity jointFent = null;
            FacilityEntity beforeFent = null;
            PartsSubSetPipeJoiningMethod jointJoinMethod = null;
            PartsSubSetPipeJoiningMethod beforeJoinMethod = default;
            if (pipe.GetJoints(
                ref joint,
                ref beforeJoint,
                ref jointJoinMethod,
                ref beforeJoinMethod,
                ref jointFent,
                ref beforeFent,
                ref jointTrans,
                ref beforeTrans,
                ref labels,
                ref beforeLabels,
                NumberingTypeFlag.None,
                false))
            {
                //名称が違うジョイントは消す
                DeleteJointsUnmatchedSystematicName(joint, fent.get_SystematicNameAndSubCode(NumberingTypeFlag.None));
                // Every list is filtered against the systematic name and sub-code of fent, not of
                // the pipe.
                DeleteJointsUnmatchedSystematicName(beforeJoint, fent.get_SystematicNameAndSubCode(NumberingTypeFlag.None));
                DeleteJointsUnmatchedSystematicName(labels, fent.get_SystematicNameAndSubCode(NumberingTypeFlag.None));
                DeleteJointsUnmatchedSystematicName(beforeLabels, fent.get_SystematicNameAndSubCode(NumberingTypeFlag.None));
                if (joint != null)
                {
                    foreach (FacilityEntity joint2 in joint)
                    {
                        if (joint2.ID == fent.ID)
                        {
                            // Whichever group matches, its data goes into this.beforeJoint, never
                            // nextJoint; the first group is paired with jointFent,
                            // jointJoinMethod, jointTrans and labels.
                            this.beforeJoint.Set(joint, jointFent, jointJoinMethod, jointTrans, labels, userPartsDisplay);
                            if (this.beforeJoint.FollowJoints != null && this.beforeJoint.FollowJoints.Count > 0)
                            {
                                // Runs only when the loaded joint has follow joints; fent's ID is
                                // passed to ClearFollowJoints and the over joints are then
                                // cleared.
                                this.beforeJoint.ClearFollowJoints(fent.ID);
                                this.beforeJoint.ClearOverJoints();
                            }
                            return true;
                        }
                    }
                    foreach (FacilityEntity item in beforeJoint)
                    {
                        if (item.ID == fent.ID)
                        {
                            this.beforeJoint.Set(beforeJoint, beforeFent, beforeJoinMethod, beforeTrans, beforeLabels, userPartsDisplay);
                            if (this.beforeJoint.FollowJoints != null && this.beforeJoint.FollowJoints.Count > 0)
                            {
                                this.beforeJoint.ClearFollowJoints(fent.ID);
                                this.beforeJoint.ClearOverJoints();
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same as the three-argument Set with userPartsDisplay false.
        /// </summary>
        public virtual bool Set(FacilityEntity fent, FacilityEntity pipe)
        {
            return this.Set(fent, pipe, false);
        }

        /// <summary>
        /// Fills pipe and both joints from a route or nipple entity; a null entity changes nothing.
        /// </summary>
        public virtual void Set(FacilityEntity fent, bool forceJoint, bool userPartsDisplay)
        {
            if (fent == null)
            {
                return;
            }

            List<FacilityEntity> labels = null;
            List<FacilityEntity> nextLabels = null;
            List<FacilityEntity> beforeJoints = null;
            List<FacilityEntity> joints = null;
            Matrix jointTrans = default;
            Matrix beforeTrans = default;
            FacilityEntity beforeJointFent = null;
            FacilityEntity nextJointFent = null;
            PartsSubSetPipeJoiningMethod beforeJoinMethod = null;
            PartsSubSetPipeJoiningMethod nextJoinMethod = null;

            if (!forceJoint)
            {
                if (fent.IsRoute() || fent.IsNipple())
                {
                    pipe.Set(fent);
                    bool reconnect = false;
                    Purpose purpose = fent.GetPurpose();
                    if (purpose != null)
                    {
                        // A FlowDirection of 0 marks the element as reversed: the pipe's two
                        // connect-end flags are swapped here, and the joint groups below are
                        // stored at the opposite ends. A null purpose leaves reconnect false.
                        reconnect = (purpose.FlowDirection == 0);
                        if (reconnect == true)
                        {
                            Boolean tmp;
                            tmp = pipe.ConnectEndBefore;
                            pipe.ConnectEndBefore = pipe.ConnectEndNext;
                            pipe.ConnectEndNext = tmp;
                        }
                    }
                    // An end not flagged as connected gets the fixed processing-method string on
                    // its joint unless the route's join type is pipe; this runs after the swap, so
                    // it reads the final end assignment.
                    if (!pipe.ConnectEndBefore && !fent.IsRouteJoinTypePipe())
                    {
                        this.beforeJoint.ProcessingMethod = "開先加工";
                    }
                    if (!pipe.ConnectEndNext && !fent.IsRouteJoinTypePipe())
                    {
                        this.nextJoint.ProcessingMethod = "開先加工";
                    }


                    if (fent.GetJoints(
                        ref beforeJoints,
                        ref joints,
                        ref beforeJoinMethod,
                        ref nextJoinMethod,
                        ref beforeJointFent,
                        ref nextJointFent,
                        ref beforeTrans,
                        ref jointTrans,
                        ref labels,
                        ref nextLabels,
                        NumberingTypeFlag.None,
                        false))
                    {
                        // Not reversed: the first group goes to the before joint and the second to
                        // the next joint; labels are passed as null on both paths.
                        if (!reconnect)
                        {
                            if (beforeJoints != null)
                            {
                                this.beforeJoint.Set(beforeJoints, beforeJointFent, beforeJoinMethod, beforeTrans, null, userPartsDisplay);
                            }
                            if (joints != null)
                            {
                                this.nextJoint.Set(joints, nextJointFent, nextJoinMethod, jointTrans, null, userPartsDisplay);
                            }
                        }
                        else
                        {
                            if (beforeJoints != null)
                            {
                                this.nextJoint.Set(beforeJoints, beforeJointFent, beforeJoinMethod, beforeTrans, null, userPartsDisplay);
                            }
                            if (joints != null)
                            {
                                this.beforeJoint.Set(joints, nextJointFent, nextJoinMethod, jointTrans, null, userPartsDisplay);
                            }
                        }
                    }
                    // Returns even when GetJoints fails, leaving the pipe and any processing
                    // methods already set.
                    return;
                }
            }

            // Reached when forceJoint is true or the entity is neither a route nor a nipple: the
            // entity itself is stored as the before joint, and pipe and nextJoint are left as they
            // were.
            this.beforeJoint.Set(fent,userPartsDisplay);
        }
        public virtual void Set(FacilityEntity fent, bool forceJoint)
        {
            this.Set(fent, forceJoint, false);
        }
        public void Set(FacilityEntity fent)
        {
            this.Set(fent, false);
        }

        /// <summary>
        /// Removes in place every entry whose systematic name and sub-code differ from the given
        /// string; matching entries keep their order.
        /// </summary>
        public void DeleteJointsUnmatchedSystematicName(List<FacilityEntity> joints, string systematicNameAndSubCode)
        {
            List<int> del = new List<int>();
            int index = 0;
            foreach (FacilityEntity joint in joints)
            {
                if (systematicNameAndSubCode != joint.get_SystematicNameAndSubCode(NumberingTypeFlag.None))
                {
                    del.Add(index);
                }
                ++index;
            }
            // Indices are gathered in ascending order and removed from the back so earlier indices
            // stay valid. For [A,B,C] with B and C unmatched, del is [1,2]; removing 2 then 1
            // leaves [A], whereas removing 1 first would shift C to index 1 and make RemoveAt(2)
            // go past the end.
            for (int i = del.Count-1; i >= 0; --i)
            {
                joints.RemoveAt(del[i]);
            }
        }
        /// <summary>
        /// Each part is copied through its own Clone, so the copy shares no part object with the
        /// original.
        /// </summary>
        public virtual YFabricateData Clone()
        {
            YFabricateData data = new YFabricateData();
            data.pipe = this.pipe.Clone();
            data.beforeJoint = this.beforeJoint.Clone();
            data.nextJoint = this.nextJoint.Clone();
            return data;

        }


        /// <summary>
        /// Collects IDs in a fixed order: pipe, before follow joints, then before joint and its
        /// over joints if useBeforeJoint, next follow joints, then next joint and its over joints
        /// if useNextJoint. Zero IDs are skipped and duplicates are kept.
        /// </summary>
        public List<uint> GetAllEntityIDs(bool useBeforeJoint, bool useNextJoint)
        {
            List<uint> list = new List<uint>();
            uint tempID;
            YFabricatePipe pipe = this.pipe;
            if (pipe != null)
            {
                tempID = pipe.ID;
                if (tempID != 0U)
                {
                    list.Add(tempID);
                }
            }
            YFabricateJoint beforeJoint = this.beforeJoint;
            if (beforeJoint != null)
            {
                // Follow joints are added whatever the flags; the flags only control the end joint
                // itself and its over joints.
                if (beforeJoint.FollowJoints != null && this.beforeJoint.FollowJoints.Count > 0)
                {
                    foreach (YFabricateJoint followJoint in this.beforeJoint.FollowJoints)
                    {
                        tempID = followJoint.ID;
                        if (tempID != 0U)
                        {
                            list.Add(tempID);
                        }
                    }
                }
                if (useBeforeJoint == true)
                {
                    tempID = this.beforeJoint.ID;
                    if (tempID != 0U)
                    {
                        list.Add(tempID);
                    }
                    if (this.beforeJoint.OverJoints != null && this.beforeJoint.OverJoints.Count > 0)
                    {
                        foreach (YFabricateJoint followJoint in this.beforeJoint.OverJoints)
                        {
                            tempID = followJoint.ID;
                            if (tempID != 0U)
                            {
                                list.Add(tempID);
                            }
                        }
                    }
                }
            }
            YFabricateJoint nextJoint = this.nextJoint;
            if (nextJoint != null)
            {
                if (nextJoint.FollowJoints != null && this.nextJoint.FollowJoints.Count > 0)
                {
                    foreach (YFabricateJoint followJoint in this.nextJoint.FollowJoints)
                    {
                        tempID = followJoint.ID;
                        if (tempID != 0U)
                        {
                            list.Add(tempID);
                        }
                    }
                }
                if (useNextJoint)
                {
                    tempID = nextJoint.ID;
                    if (tempID != 0U)
                    {
                        list.Add(tempID);
                    }
                    if (this.nextJoint.OverJoints != null && this.nextJoint.OverJoints.Count > 0)
                    {
                        foreach (YFabricateJoint followJoint in this.nextJoint.OverJoints)
                        {
                            tempID = followJoint.ID;
                            if (tempID != 0U)
                            {
                                list.Add(tempID);
                            }
                        }
                    }
                }
            }
            // Example: pipe 5, before joint 7 with follow joint 9, next joint 0, both flags true
            // gives [5, 9, 7]; the next joint's zero ID is left out.
            return list;
        }

        /// <summary>
        /// Two instances are equal only when pipe, before joint and next joint are each equal by
        /// their own Equals; null or another type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            YFabricateData target = obj as YFabricateData;
            if (target == null) return false;
            if (!this.pipe.Equals(target.pipe)) return false;
            if (!this.beforeJoint.Equals(target.beforeJoint)) return false;
            if (!this.nextJoint.Equals(target.nextJoint)) return false;
            return true;
        }

    }
}
