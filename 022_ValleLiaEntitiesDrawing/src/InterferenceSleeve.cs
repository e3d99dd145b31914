using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// Represents an interference sleeve.
    /// </summary>
    [Serializable]
    public class InterferenceSleeve : SystemEntity
    {
        /// <summary>
        /// Gets the entity type path.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Drawing.InterferenceSleeve.InterferenceSleeve";
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InterferenceSleeve"/> class.
        /// </summary>
        public InterferenceSleeve()
            : base()
        {
        }

        /// <summary>
        /// Creates a clone of this entity.
        /// </summary>
        /// <returns>A new instance of DbEntity with copied values.</returns>
        public override DbEntity Clone()
        {
            var entity = new InterferenceSleeve();
            entity.Copy(this);

            return entity;
        }

        /// <summary>
        /// Copies properties from another entity.
        /// </summary>
        /// <param name="sourceEntity">The entity to copy from.</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
        }

        /// <summary>
        /// Restores this entity from a serialized byte array.
        /// </summary>
        /// <param name="reader">The source reader.</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
        }

        /// <summary>
        /// Stores this entity as a byte array to the destination stream.
        /// </summary>
        /// <param name="writer">The destination writer.</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
        }

        /// <summary>
        /// Gets the parameter value corresponding to the specified name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="value">The parameter value.</param>
        /// <returns><see langword="true" /> when the parameter name exists; otherwise <see langword="false" />.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            var sts = base.GetParameter(name, ref value);

            return sts;
        }

        /// <summary>
        /// Sets the parameter value corresponding to the specified name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="value">The parameter value.</param>
        /// <returns><see langword="true" /> when the parameter is set; otherwise <see langword="false" />.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            var sts = base.SetParameter(name, value);

            return sts;
        }

        /// <summary>
        /// Checks the current parameters of this entity.
        /// </summary>
        /// <param name="errs">Collection that receives validation error messages.</param>
        /// <returns><see langword="true" /> when the parameters are valid; otherwise <see langword="false" />.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CheckParameters(StringCollection errs)
        {
            var sts = true;

            return sts;
        }

        /// <summary>
        /// Gets the property IDs that can be used for rendering.
        /// </summary>
        /// <param name="arg">Target and method used when acquiring the property collection.</param>
        /// <returns>Property ID collection that can be selected.</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            var ids = base.GetPropertyIDs(arg);

            // These three pen properties are added on top of the base set and marked Run in
            // GetPropertyState.
            ids.Add("Design.PenColor");

            ids.Add("Design.PenWidth");

            ids.Add("Design.PenPattern");

            return ids;
        }

        /// <summary>
        /// Gets the state of the specified property ID.
        /// </summary>
        /// <param name="propertyID">The property ID.</param>
        /// <returns>The state when the property ID exists; otherwise <see cref="PropertyState">None</see>.</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState state = base.GetPropertyState(propertyID);

            // The base result wins; the pen cases apply only when the base does not know the ID.
            if (state == PropertyState.None)
            {
                switch (propertyID)
                {
                    case "Design.PenColor":
                        state = PropertyState.Normal;
                        break;

                    case "Design.PenWidth":
                        state = PropertyState.Normal;
                        break;

                    case "Design.PenPattern":
                        state = PropertyState.Normal;
                        break;
                }
            }

            return state;
        }

        /// <summary>
        /// Replaces the entity ID when a referenced entity is replaced.
        /// </summary>
        /// <param name="info">Information about the replaced entity.</param>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            base.ReplacedEntityID(info);

            var lItems = GetLinkageItems();

            // The current items are copied out before clearing, then re-added under names rebuilt
            // from each item's ID.
            ClearLinkageItem();

            foreach (var item in lItems)
            {
                var id = item.ID;

                var entity = FindEntity(id);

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

            // Every linkage with this prefix is reported as handled, even when the sender is not a
            // sleeve.
            if (linkageName.StartsWith("InterferenceTaget"))
            {
                if (senderEntity is ISleeve entity)
                {
                    var entities = FindEntities(typeof(Interference));

                    foreach (Interference interferenceEntity in entities.Values)
                    {
                        // 交差点を取得する。
                        var cp = interferenceEntity.CrossPoint;
                        // Only interferences whose cross point falls inside the changed sleeve are
                        // recreated.
                        if (entity.SleeveContains(cp))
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

            if (linkageName.StartsWith("InterferenceTaget"))
            {
                // 今のところ、linkageName は 1つしかない。
                var entities = FindEntities(new FindEntitiesBySleeve());

                // A null result counts as empty.
                if (entities == null || entities.Count <= 0)
                {
                    Delete();
                }
                return true;
            }
            return false;
        }
    }
}
