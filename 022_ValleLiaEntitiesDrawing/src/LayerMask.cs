using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// Represents a layer mask entity that stores visibility masks and opacity settings for the drawing.
    /// This entity is used to control layer visibility and external reference visibility.
    /// </summary>
    [Serializable]
    public class LayerMask : SystemEntity
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the LayerMask class.
        /// </summary>
        public LayerMask()
        {
        }

        #endregion
        #region public properties

        /// <summary>
        /// Gets or sets the layer visibility mask.
        /// </summary>
        public Mask Mask
        {
            get
            {
                if (Database != null)
                {
                    // While attached, the database copy is the live value, and a clone is returned
                    // so callers cannot edit the database mask directly. When detached, the stored
                    // local copy is used, or an empty mask if none is stored.
                    var result = Database.LayerMask.Clone();
                    // Keeps this entity reachable until the database value has been read and
                    // cloned.
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    return layerMask != null ? layerMask.Clone() : new Mask();
                }
            }
            set
            {
                // The local copies are refreshed from the database before comparing, so the test
                // runs against what the drawing shows now, not against a stale stored value. This
                // also dereferences Database, so setting the property requires the entity to be in
                // a database.
                UpdateMasks();

                // Null and non-null local copies are handled separately. A null local copy differs
                // from the value only when the value is non-empty, so assigning an empty mask to
                // an unset entity changes nothing and takes no backup.
                if ((layerMask == null && !value.IsEmpty) ||
                    (layerMask != null && !layerMask.Equals(value)))
                {
                    // Backup is taken before any field changes, so the restore path can bring back
                    // the earlier mask.
                    Backup();

                    if (layerMask == null) layerMask = new Mask();
                    // The value is copied into the local field and then from the field into the
                    // database. The caller's object is never stored, so later edits to it do not
                    // reach this entity.
                    value.CopyTo(layerMask);
                    layerMask.CopyTo(Database.LayerMask);
                    // Visibility changed, so drawn entities must be refreshed per layer. Opacity
                    // setters instead call SetUpdateShadingEntityByLayer.
                    Database.SetUpdateDrawEntityByLayer();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the external layer visibility mask.
        /// </summary>
        public ExternalMask ExternalMask
        {
            get
            {
                if (Database != null)
                {
                    var result = Database.ExternalLayerMask.Clone();
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    return externalLayerMask != null ? externalLayerMask.Clone() : new ExternalMask();
                }
            }
            set
            {
                UpdateMasks();

                if ((externalLayerMask == null && !value.IsEmpty) ||
                    (externalLayerMask != null && !externalLayerMask.Equals(value)))
                {
                    Backup();
                    if (externalLayerMask == null) externalLayerMask = new ExternalMask();
                    value.CopyTo(externalLayerMask);
                    externalLayerMask.CopyTo(Database.ExternalLayerMask);
                    Database.SetUpdateDrawEntityByLayer();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the external group visibility mask.
        /// </summary>
        public Mask ExternalGroupMask
        {
            get
            {
                if (Database != null)
                {
                    var result = Database.ExternalGroupMask.Clone();
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    return externalGroupMask != null ? externalGroupMask.Clone() : new Mask();
                }
            }
            set
            {
                UpdateMasks();

                if ((externalGroupMask == null && !value.IsEmpty) ||
                    (externalGroupMask != null && !externalGroupMask.Equals(value)))
                {
                    Backup();
                    if (externalGroupMask == null) externalGroupMask = new Mask();
                    value.CopyTo(externalGroupMask);
                    // Unlike the layer masks, a change to the group mask triggers no draw or
                    // shading refresh.
                    externalGroupMask.CopyTo(Database.ExternalGroupMask);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the layer opacity settings.
        /// </summary>
        public Opacities Opacities
        {
            get
            {
                if (Database != null)
                {
                    var result = Database.LayerOpacities.Clone();
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    return layerOpacities != null ? layerOpacities.Clone() : new Opacities();
                }
            }
            set
            {
                UpdateMasks();

                // Same empty-versus-null rule as Mask: an empty value on an unset entity is
                // treated as equal and makes no change.
                if ((layerOpacities == null && !value.IsEmpty) ||
                    (layerOpacities != null && !layerOpacities.Equals(value)))
                {
                    Backup();

                    if (layerOpacities == null) layerOpacities = new Opacities();
                    value.CopyTo(layerOpacities);
                    layerOpacities.CopyTo(Database.LayerOpacities);
                    // Opacity changes affect shading, so a shading refresh is requested rather
                    // than a draw refresh.
                    Database.SetUpdateShadingEntityByLayer();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the external layer opacity settings.
        /// </summary>
        public ExternalOpacities ExternalOpacities
        {
            get
            {
                if (Database != null)
                {
                    var result = Database.ExternalLayerOpacities.Clone();
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    return externalLayerOpacities != null ? externalLayerOpacities.Clone() : new ExternalOpacities();
                }
            }
            set
            {
                UpdateMasks();

                if ((externalLayerOpacities == null && !value.IsEmpty) ||
                    (externalLayerOpacities != null && !externalLayerOpacities.Equals(value)))
                {
                    Backup();
                    if (externalLayerOpacities == null) externalLayerOpacities = new ExternalOpacities();
                    value.CopyTo(externalLayerOpacities);
                    externalLayerOpacities.CopyTo(Database.ExternalLayerOpacities);
                    Database.SetUpdateShadingEntityByLayer();
                }
                GC.KeepAlive(this);
            }
        }

        #endregion
        #region public methods

        /// <summary>
        /// Updates the entity from the database.
        /// </summary>
        public void UpdateFromDatabase()
        {
            // The backup comes before the pull from the database, so the backup holds the entity's
            // previous values and the current values are adopted afterwards.
            Backup();
            UpdateMasks();
        }

        /// <summary>
        /// Updates the local mask copies from the database.
        /// </summary>
        protected void UpdateMasks()
        {
            // When detached, nothing is refreshed and the fields keep whatever was last read,
            // copied or set.
            if (Database != null)
            {
                // Every field is created if missing, so after a refresh while attached none are
                // null, even where the database values are empty.
                if (layerMask == null) layerMask = new Mask();
                if (externalLayerMask == null) externalLayerMask = new ExternalMask();
                if (externalGroupMask == null) externalGroupMask = new Mask();
                if (layerOpacities == null) layerOpacities = new Opacities();
                if (externalLayerOpacities == null) externalLayerOpacities = new ExternalOpacities();

                Database.LayerMask.CopyTo(layerMask);
                Database.ExternalLayerMask.CopyTo(externalLayerMask);
                Database.ExternalGroupMask.CopyTo(externalGroupMask);
                Database.LayerOpacities.CopyTo(layerOpacities);
                Database.ExternalLayerOpacities.CopyTo(externalLayerOpacities);

                GC.KeepAlive(this);
            }
        }
        #endregion
        #region fields
        /// <summary>
        /// The layer visibility mask.
        /// </summary>
        private Mask layerMask;

        /// <summary>
        /// The external layer visibility mask.
        /// </summary>
        private ExternalMask externalLayerMask;

        /// <summary>
        /// The external group visibility mask.
        /// </summary>
        private Mask externalGroupMask;

        /// <summary>
        /// The layer opacity settings.
        /// </summary>
        private Opacities layerOpacities;

        /// <summary>
        /// The external layer opacity settings.
        /// </summary>
        private ExternalOpacities externalLayerOpacities;
        #endregion
        #region DbEntity members

        /// <summary>
        /// Gets the entity type identifier.
        /// </summary>
        public override string EntityType
        {
            get
            {
                // This type string identifies the entity kind to the database. Changing it can
                // stop existing saved entities from being recognised.
                return "Drawing.LayerMask.LayerMask";
            }
        }

        /// <summary>
        /// Creates a clone of this layer mask entity.
        /// </summary>
        /// <returns>A new LayerMask with the same properties.</returns>
        public override DbEntity Clone()
        {
            // Cloning goes through Copy, so a clone keeps the same null-versus-present state for
            // each field.
            LayerMask result = new LayerMask();
            result.Copy(this);

            return result;
        }

        /// <summary>
        /// Copies entity properties from a source entity.
        /// </summary>
        /// <param name="sourceEntity">The source entity to copy from.</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            LayerMask source = sourceEntity as LayerMask;

            if (source != null)
            {
                // A null in the source stays null here, not an empty object. Null is what tells
                // the database events to clear the database value instead of copying into it.
                if (source.layerMask != null)
                {
                    // An existing field object is reused and overwritten in place, so the source
                    // and this entity never share an instance.
                    if (layerMask == null) layerMask = new Mask();
                    source.layerMask.CopyTo(layerMask);
                }
                else
                {
                    layerMask = null;
                }

                if (source.externalLayerMask != null)
                {
                    if (externalLayerMask == null) externalLayerMask = new ExternalMask();
                    source.externalLayerMask.CopyTo(externalLayerMask);
                }
                else
                {
                    externalLayerMask = null;
                }

                if (source.externalGroupMask != null)
                {
                    if (externalGroupMask == null) externalGroupMask = new Mask();
                    source.externalGroupMask.CopyTo(externalGroupMask);
                }
                else
                {
                    externalGroupMask = null;
                }

                if (source.layerOpacities != null)
                {
                    if (layerOpacities == null) layerOpacities = new Opacities();
                    source.layerOpacities.CopyTo(layerOpacities);
                }
                else
                {
                    layerOpacities = null;
                }

                if (source.externalLayerOpacities != null)
                {
                    if (externalLayerOpacities == null) externalLayerOpacities = new ExternalOpacities();
                    source.externalLayerOpacities.CopyTo(externalLayerOpacities);
                }
                else
                {
                    externalLayerOpacities = null;
                }
            }
        }

        /// <summary>
        /// Reads entity data from a dictionary reader.
        /// </summary>
        /// <param name="reader">The dictionary reader to read from.</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            // Each field is given a target object to read into. Fields already present are
            // overwritten by the reader.
            if (layerMask == null) layerMask = new Mask();
            if (externalLayerMask == null) externalLayerMask = new ExternalMask();
            if (externalGroupMask == null) externalGroupMask = new Mask();
            if (layerOpacities == null) layerOpacities = new Opacities();
            if (externalLayerOpacities == null) externalLayerOpacities = new ExternalOpacities();

            // These prefixes must match those in Write, or saved settings will not load back.
            layerMask.Read(reader, "LM.");
            externalLayerMask.Read(reader, "ELM.");
            externalGroupMask.Read(reader, "EGLM.");
            layerOpacities.Read(reader, "LO.");
            externalLayerOpacities.Read(reader, "ELO.");

            // Reset to null if empty
            if (layerMask.Count <= 0) layerMask = null;
            // Empty results become null, so an entity that was saved empty reads back as unset,
            // matching the state that AddToDatabaseEvent clears.
            if (externalLayerMask.Count <= 0) externalLayerMask = null;
            if (externalGroupMask.Count <= 0) externalGroupMask = null;
            if (layerOpacities.Count <= 0) layerOpacities = null;
            if (externalLayerOpacities.Count <= 0) externalLayerOpacities = null;
        }

        /// <summary>
        /// Writes entity data to a dictionary writer.
        /// </summary>
        /// <param name="writer">The dictionary writer to write to.</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            // A refresh runs first so the written values reflect the current database. While
            // attached, all five fields are non-null after the refresh, so all five are written.
            // When detached, null fields are skipped.
            UpdateMasks();

            if (layerMask != null) layerMask.Write(writer, "LM.");
            if (externalLayerMask != null) externalLayerMask.Write(writer, "ELM.");
            if (externalGroupMask != null) externalGroupMask.Write(writer, "EGLM.");
            if (layerOpacities != null) layerOpacities.Write(writer, "LO.");
            if (externalLayerOpacities != null) externalLayerOpacities.Write(writer, "ELO.");

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets a parameter value by name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="value">Output parameter for the parameter value.</param>
        /// <returns>True if the parameter was found, false otherwise.</returns>
        public override bool GetParameter(string name, ref string value)
        {
            bool result = false;

            // No parameters of its own are exposed. Only the base entity's parameters are
            // reported.
            if (base.GetParameter(name, ref value) == true)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Sets a parameter value by name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="value">The parameter value to set.</param>
        /// <returns>True if the parameter was set successfully, false otherwise.</returns>
        public override bool SetParameter(string name, string value)
        {
            bool result = false;

            if (base.SetParameter(name, value) == true)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Checks all parameters and reports any errors.
        /// </summary>
        /// <param name="errs">Collection to store error messages.</param>
        /// <returns>True if all parameters are valid, false if errors were found.</returns>
        public override bool CheckParameters(StringCollection errs)
        {

            // Nothing is validated here, and no error is ever added to errs.
            return true;
        }

        /// <summary>
        /// Gets the list of property identifiers for this entity.
        /// </summary>
        /// <param name="arg">Arguments controlling which properties to include.</param>
        /// <returns>Collection of property identifiers.</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {

            return base.GetPropertyIDs(arg);
        }

        /// <summary>
        /// Gets the state of a specific property.
        /// </summary>
        /// <param name="propertyID">The property identifier.</param>
        /// <returns>The current state of the property.</returns>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            return base.GetPropertyState(propertyID);
        }

        /// <summary>
        /// Called when the entity is added to the database.
        /// Sets the database masks to match the entity's values.
        /// </summary>
        /// <param name="arg">The database event arguments.</param>
        public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Set database masks from entity values
            if (layerMask == null)
            {
                Database.LayerMask.Clear();
            }
            else
            {
                layerMask.CopyTo(Database.LayerMask);
            }

            if (externalLayerMask == null)
            {
                Database.ExternalLayerMask.Clear();
            }
            else
            {
                externalLayerMask.CopyTo(Database.ExternalLayerMask);
            }

            if (externalGroupMask == null)
            {
                Database.ExternalGroupMask.Clear();
            }
            else
            {
                externalGroupMask.CopyTo(Database.ExternalGroupMask);
            }

            if (layerOpacities == null)
            {
                Database.LayerOpacities.Clear();
            }
            else
            {
                layerOpacities.CopyTo(Database.LayerOpacities);
            }

            if (externalLayerOpacities == null)
            {
                Database.ExternalLayerOpacities.Clear();
            }
            else
            {
                externalLayerOpacities.CopyTo(Database.ExternalLayerOpacities);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Called when the entity is restored from backup to the database.
        /// Updates the database masks if they have changed.
        /// </summary>
        /// <param name="arg">The database event arguments.</param>
        public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Comparison runs before the database values are overwritten, since the copies below
            // would make every comparison equal. The static Equals is given the possibly-null
            // local field.
            if (!Mask.Equals(Database.LayerMask, layerMask) ||
                !ExternalMask.Equals(Database.ExternalLayerMask, externalLayerMask))
            {
                // Draw refresh follows the two visibility masks only. The group mask restores
                // without a refresh.
                Database.SetUpdateDrawEntityByLayer();
            }
            // Shading refresh is requested only when an opacity value actually differs from the
            // restored one.
            if (!Opacities.Equals(Database.LayerOpacities, layerOpacities) ||
                !ExternalOpacities.Equals(Database.ExternalLayerOpacities, externalLayerOpacities))
            {
                Database.SetUpdateShadingEntityByLayer();
            }

            // Null restores as a cleared database value, the same mapping AddToDatabaseEvent uses.
            if (layerMask == null)
            {
                Database.LayerMask.Clear();
            }
            else
            {
                layerMask.CopyTo(Database.LayerMask);
            }

            if (externalLayerMask == null)
            {
                Database.ExternalLayerMask.Clear();
            }
            else
            {
                externalLayerMask.CopyTo(Database.ExternalLayerMask);
            }

            if (externalGroupMask == null)
            {
                Database.ExternalGroupMask.Clear();
            }
            else
            {
                externalGroupMask.CopyTo(Database.ExternalGroupMask);
            }

            if (layerOpacities == null)
            {
                Database.LayerOpacities.Clear();
            }
            else
            {
                layerOpacities.CopyTo(Database.LayerOpacities);
            }

            if (externalLayerOpacities == null)
            {
                Database.ExternalLayerOpacities.Clear();
            }
            else
            {
                externalLayerOpacities.CopyTo(Database.ExternalLayerOpacities);
            }

            GC.KeepAlive(this);
        }

        #endregion
    }
}
