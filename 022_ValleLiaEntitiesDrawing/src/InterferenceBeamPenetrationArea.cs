using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// Represents an interference beam penetration area.
    /// </summary>
    public class InterferenceBeamPenetrationArea : SystemEntity
    {
        /// <summary>
        /// Gets the entity type path.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Drawing.InterferenceBeamPenetrationArea.InterferenceBeamPenetrationArea";
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InterferenceBeamPenetrationArea"/> class.
        /// </summary>
        public InterferenceBeamPenetrationArea() : base()
        {
        }

        /// <summary>
        /// Creates a clone of this entity.
        /// </summary>
        /// <returns>A new instance of DbEntity with copied values.</returns>
        public override DbEntity Clone()
        {
            // Clone goes through Copy, so any state this type adds later must be copied there to
            // survive a clone.
            var entity = new InterferenceBeamPenetrationArea();
            entity.Copy(this);

            return entity;
        }

        /// <summary>
        /// Replaces the entity ID when a referenced entity is replaced.
        /// </summary>
        /// <param name="info">Information about the replaced entity.</param>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            base.ReplacedEntityID(info);

            // The items are taken before ClearLinkageItem empties the list; reversing these two
            // steps would leave nothing to rebuild from.
            var lItems = GetLinkageItems();

            ClearLinkageItem();

            foreach (var item in lItems)
            {
                var id = item.ID;

                var entity = FindEntity(id);

                // Each linkage is re-added under a name built from the target ID, so the name
                // always follows the ID the item carries.
                AddLinkageItem(PrmName.InterferenceTagets((int)id), entity);
            }
        }

        /// <summary>
        /// Notifies linkage updates and recalculates interferences when the target entity changes.
        /// </summary>
        /// <param name="linkageName">The name of the linkage being notified.</param>
        /// <param name="senderEntity">The entity associated with the linkage.</param>
        /// <param name="parameter1">Optional linkage parameter.</param>
        /// <param name="parameter2">Optional linkage parameter.</param>
        /// <returns><see langword="true" /> when the linkage notification is handled; otherwise <see langword="false" />.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
            {
                return true;
            }

            // Every linkage whose name starts with this prefix is handled here and reported as
            // handled, whether or not the sender is a beam opening.
            if (linkageName.StartsWith("InterferenceTaget"))
            {
                var targetEntity = senderEntity as IBeamPenetrationArea;

                if (targetEntity != null)
                {
                    // Every interference in the drawing is scanned, so the cost grows with the
                    // number of interferences, not with the size of the changed opening.
                    var interferenceEnities = FindEntities(typeof(Interference));

                    foreach (Interference interferenceEntity in interferenceEnities.Values)
                    {
                        // 交差点を取得する。
                        var cp = interferenceEntity.CrossPoint;
                        // Only interferences whose cross point lies inside the changed opening are
                        // recreated; the rest keep their current result.
                        if (targetEntity.IsContainInterference(cp))
                        {
                            interferenceEntity.ReCreate(true);
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Notifies that a linked entity has been deleted.
        /// </summary>
        /// <param name="linkageName">The name of the linkage being notified.</param>
        /// <param name="senderEntity">The entity associated with the linkage.</param>
        /// <param name="parameter1">Optional linkage parameter.</param>
        /// <param name="parameter2">Optional linkage parameter.</param>
        /// <returns><see langword="true" /> when the deleted linkage notification is handled; otherwise <see langword="false" />.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
            {
                return true;
            }

            // The deleted target is not checked itself: this entity deletes itself only when no
            // beam opening of any kind is left in the drawing.
            if (linkageName.StartsWith("InterferenceTaget"))
            {
                // 今のところ、linkageName は 1つしかない。

                var entities = FindEntities(typeof(IBeamPenetrationArea));

                // A null result is treated the same as an empty one.
                if (entities == null || entities.Count <= 0)
                {
                    Delete();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the current parameters of this entity.
        /// </summary>
        /// <param name="errs">Collection that receives validation error messages.</param>
        /// <returns><see langword="true" /> when the parameters are valid; otherwise <see langword="false" />.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CheckParameters(StringCollection errs)
        {
            // No parameter is validated, so this always reports success.
            var sts = true;

            return sts;
        }
    }
}
