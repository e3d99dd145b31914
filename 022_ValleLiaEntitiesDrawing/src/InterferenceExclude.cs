using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// Represents an interference exclusion.
    /// </summary>
    [Serializable]
    public class InterferenceExclude : SystemEntity
    {
        /// <summary>
        /// One exclusion names a pair of targets. Each target is addressed by an external database
        /// ID plus an entity ID, and an external ID of 0 means the current drawing's own database.
        /// </summary>
        private int interferenceNo;
        private uint target1ExternalID;
        private uint target1EntityID;
        private uint target2ExternalID;
        private uint target2EntityID;
        private bool isAllModelTarget;
        private bool isLackOfSeparation;
        private double clearance1;      // 目標物１のクリアランス値
        private double clearance2;      // 目標物２のクリアランス値
        private bool insulation;        // 断熱材を含める
        private bool resistCover;       // 耐火被壊書を含める
        private bool beamPenetrationArea;

        /// <summary>
        /// Gets the entity type path.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Drawing.InterferenceExclude.InterferenceExclude";
            }
        }

        /// <summary>
        /// Gets or sets the sequential interference No.
        /// </summary>
        public int InterferenceNo
        {
            get { return interferenceNo; }
            set
            {
                // Each setter calls Backup only when the value really changes, so assigning the
                // same value adds no undo step.
                if (InterferenceNo != value)
                {
                    Backup();
                    interferenceNo = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the entity ID of the first interference target.
        /// </summary>
        public uint Target1EntityID
        {
            get { return target1EntityID; }
            set
            {
                if (Target1EntityID != value)
                {
                    Backup();
                    target1EntityID = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the external database ID of the first interference target.
        /// </summary>
        public uint Target1ExternalID
        {
            get { return target1ExternalID; }
            set
            {
                if (Target1ExternalID != value)
                {
                    Backup();
                    target1ExternalID = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the entity ID of the second interference target.
        /// </summary>
        public uint Target2EntityID
        {
            get { return target2EntityID; }
            set
            {
                if (Target2EntityID != value)
                {
                    Backup();
                    target2EntityID = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the external database ID of the second interference target.
        /// </summary>
        public uint Target2ExternalID
        {
            get { return target2ExternalID; }
            set
            {
                if (Target2ExternalID != value)
                {
                    Backup();
                    target2ExternalID = value;
                }
            }
        }

        /// <summary>
        /// Gets the first interference target entity.
        /// </summary>
        public Entity TargetEntity1
        {
            get
            {
                return FindEntity(Target1ExternalID, Target1EntityID);
            }
        }
        /// <summary>
        /// Gets the second interference target entity.
        /// </summary>
        public Entity TargetEntity2
        {
            get
            {
                return FindEntity(Target2ExternalID, Target2EntityID);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether separation distance problems are treated as interferences.
        /// </summary>
        public bool IsLackOfSeparation
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return isLackOfSeparation; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (isLackOfSeparation != value)
                {
                    Backup();
                    isLackOfSeparation = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the clearance value for the first target.
        /// </summary>
        public double Clearance1
        {
            get { return clearance1; }
            set
            {
                if (clearance1 != value)
                {
                    Backup();
                    clearance1 = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the clearance value for the second target.
        /// </summary>
        public double Clearance2
        {
            get { return clearance2; }
            set
            {
                if (clearance2 != value)
                {
                    Backup();
                    clearance2 = value;
                }
            }
        }
       
        /// <summary>
        /// Gets or sets a value indicating whether all model targets are included.
        /// </summary>
        public bool IsAllModelTarget
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return isAllModelTarget; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (isAllModelTarget != value)
                {
                    Backup();
                    isAllModelTarget = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether insulation is included.
        /// </summary>
        public bool Insulation
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return insulation; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (insulation != value)
                {
                    Backup();
                    insulation = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether resistive cover is included.
        /// </summary>
        public bool ResistCover
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return resistCover; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (resistCover != value)
                {
                    Backup();
                    resistCover = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether beam penetration areas are included.
        /// </summary>
        public bool BeamPenetrationArea
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return beamPenetrationArea; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (beamPenetrationArea != value)
                {
                    Backup();
                    beamPenetrationArea = value;
                }
            }
        }

        /// <summary>
        /// Gets the layer name of the specified entity.
        /// </summary>
        /// <param name="externalID">The external database ID containing the layer.</param>
        /// <param name="layerID">The layer entity ID.</param>
        /// <returns>The layer name, or an empty string when the layer is not found.</returns>
        private string GetLayerName(uint externalID, uint layerID)
        {
            // An unknown ID or an entity that is not a Layer yields an empty name, so the panel
            // row still gets built.
            var layer = Database.FindEntity(externalID, layerID) as Layer;

            if (layer == null)
            {
                return "";
            }
            return layer.Name;
        }

        /// <summary>
        /// Updates the interference exclusion list.
        /// </summary>
        /// <param name="update"><see langword="true" /> to update an existing row; otherwise <see langword="false" />.</param>
        /// <returns><see langword="true" /> when the list has been updated; otherwise <see langword="false" />.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetList([MarshalAs(UnmanagedType.U1)] bool update)
        {
            var target1 = FindEntity(Target1ExternalID, Target1EntityID);
            var target2 = FindEntity(Target2ExternalID, Target2EntityID);

            // Without a panel or with either target missing, nothing is listed, yet the method
            // still returns true.
            if (InterferencePanel != null && target1 != null && target2 != null)
            {
                // The IDs passed are the stored ones, while the layer lookup uses the external ID
                // that the found entity itself reports.
                return InterferencePanel.SetListExclude(update, ID, InterferenceNo, 
                    target1ExternalID, target1EntityID, GetLayerName(target1.ExternalID, target1.LayerID), target1.GetInterferenceName(),
                    target2ExternalID, target2EntityID, GetLayerName(target2.ExternalID, target2.LayerID), target2.GetInterferenceName());
            }
            return true;
        }

        /// <summary>
        /// Finds an entity in the current database.
        /// </summary>
        /// <param name="externalID">The external database ID containing the entity.</param>
        /// <param name="entityID">The entity ID.</param>
        /// <returns>The found entity, or <see langword="null" />.</returns>
        public Entity FindEntity(uint externalID, uint entityID)
        {
            var e = Database.FindEntity(externalID, entityID) as Entity;

            return e;
        }

        /// <summary>
        /// Clears the interference No. without backup.
        /// </summary>
        public void ClearInterferenceNoNotBackup()
        {
            // This writes the field directly, so unlike the InterferenceNo setter it adds no undo
            // step.
            interferenceNo = 0;
        }

        /// <summary>
        /// Creates a clone of this entity.
        /// </summary>
        /// <returns>A new instance of DbEntity with copied values.</returns>
        public override DbEntity Clone()
        {
            var entity = new InterferenceExclude();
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

            // The type check lets a source of any other type copy only the base state and leave
            // these fields unchanged.
            if (sourceEntity is InterferenceExclude entity)
            {
                interferenceNo = entity.interferenceNo;
                target1EntityID = entity.target1EntityID;
                target1ExternalID = entity.target1ExternalID;
                target2EntityID = entity.target2EntityID;
                target2ExternalID = entity.target2ExternalID;
                isLackOfSeparation = entity.isLackOfSeparation;
                clearance1 = entity.clearance1;
                clearance2 = entity.clearance2;
                isAllModelTarget = entity.isAllModelTarget;
                insulation = entity.insulation;
                resistCover = entity.resistCover;
                beamPenetrationArea=entity.beamPenetrationArea;
            }
        }

        /// <summary>
        /// Restores this entity from a serialized byte array.
        /// </summary>
        /// <param name="reader">The source reader.</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            reader.ReadInt32("InterferenceNo", ref interferenceNo);
            reader.ReadID("Target1ExternalID", ref target1ExternalID);
            reader.ReadID("Target1EntityID", ref target1EntityID);
            reader.ReadID("Target2ExternalID", ref target2ExternalID);
            reader.ReadID("Target2EntityID", ref target2EntityID);
            reader.ReadBoolean("IsLackOfSeparation", ref isLackOfSeparation);

            // Data without "Clearance1" falls back to the key "SeparationDistance1"; if neither
            // key is present the field keeps its current value.
            if (!reader.ReadDouble("Clearance1", ref clearance1))
            {
                reader.ReadDouble("SeparationDistance1", ref clearance1);
            }
            if (!reader.ReadDouble("Clearance2", ref clearance2))
            {
                reader.ReadDouble("SeparationDistance2", ref clearance2);
            }

            // These three flags default to true when their key is absent, while
            // BeamPenetrationArea stays false in that case.
            if (!reader.ReadBoolean("IsAllModelTarget", ref isAllModelTarget))
            {
                isAllModelTarget = true;
            }
            if (!reader.ReadBoolean("Insulation", ref insulation))
            {
                insulation = true;
            }
            if (!reader.ReadBoolean("ResistCover", ref resistCover))
            {
                resistCover = true;
            }

            reader.ReadBoolean("BeamPenetrationArea", ref beamPenetrationArea);
        }

        /// <summary>
        /// Stores this entity as a byte array to the destination stream.
        /// </summary>
        /// <param name="writer">The destination writer.</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            writer.WriteInt32("InterferenceNo", interferenceNo);
            writer.WriteID("Target1ExternalID", target1ExternalID);
            writer.WriteID("Target1EntityID", target1EntityID);
            writer.WriteID("Target2ExternalID", target2ExternalID);
            writer.WriteID("Target2EntityID", target2EntityID);
            writer.WriteBoolean("IsLackOfSeparation", isLackOfSeparation);
            // Only the "Clearance" keys are written, so the "SeparationDistance" keys are read but
            // never produced here.
            writer.WriteDouble("Clearance1", clearance1);
            writer.WriteDouble("Clearance2", clearance2);
            
            writer.WriteBoolean("IsAllModelTarget", isAllModelTarget);
            writer.WriteBoolean("Insulation", insulation);
            writer.WriteBoolean("ResistCover", resistCover);

            writer.WriteBoolean("BeamPenetrationArea", beamPenetrationArea);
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
        /// Gets the property IDs that can be used for rendering.
        /// </summary>
        /// <param name="arg">Target and method used when acquiring the property collection.</param>
        /// <returns>Property ID collection that can be selected.</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            var ids = base.GetPropertyIDs(arg);
            return ids;
        }

        /// <summary>
        /// Gets the state of the specified property ID.
        /// </summary>
        /// <param name="propertyID">The property ID.</param>
        /// <returns>The state when the property ID exists; otherwise <see cref="PropertyState">Unknown</see>.</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            return base.GetPropertyState(propertyID);
        }

        /// <summary>
        /// Replaces the entity ID when a referenced entity is replaced.
        /// </summary>
        /// <param name="info">Information about the replaced entity.</param>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            base.ReplacedEntityID(info);

            var newTarget1ID = target1EntityID;
            var newTarget2ID = target2EntityID;

            // Only targets in the current drawing (external ID 0) are remapped; IDs into an
            // external database are kept as they are.
            if (Target1ExternalID == 0)
            {
                newTarget1ID = info.GetNewID(Target1EntityID);
            }

            if (Target2ExternalID == 0)
            {
                newTarget2ID = info.GetNewID(Target2EntityID);
            }

            bool relinked = false;

            if (newTarget1ID != target1EntityID)
            {
                // The property setter is used so the ID change gets an undo backup.
                Target1EntityID = newTarget1ID;

                // TargetEntity1 looks the target up again under the new ID; a linkage is added
                // only when that lookup finds it.
                if (TargetEntity1 != null)
                {
                    AddLinkageItem(PrmName.InterferenceTagets((int)newTarget1ID), TargetEntity1);
                    relinked = true;
                }
            }

            if (newTarget2ID != target2EntityID)
            {
                Target2EntityID = newTarget2ID;

                if (TargetEntity2 != null)
                {
                    AddLinkageItem(PrmName.InterferenceTagets((int)newTarget2ID), TargetEntity2);
                    relinked = true;
                }
            }

            // The panel row is refreshed once, and only when at least one linkage was re-added.
            if (relinked)
            {
                SetList(false);
            }
        }

        /// <summary>
        /// Notifies linkage updates when a linked value changes.
        /// </summary>
        /// <param name="linkageName">The name of the linkage being notified.</param>
        /// <param name="senderEntity">The entity associated with the linkage.</param>
        /// <param name="parameter1">Optional linkage parameter.</param>
        /// <param name="parameter2">Optional linkage parameter.</param>
        /// <returns><see langword="true" /> when the linkage notification is handled; otherwise <see langword="false" />.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {

            return base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2);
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

            // Losing either target deletes the whole exclusion, because a pair with one side gone
            // has nothing to exclude.
            if (linkageName.StartsWith("InterferenceTaget"))
            {
                Delete();
            }
            return false;
        }

        /// <summary>
        /// Adds this entity to the database.
        /// </summary>
        /// <param name="arg">Processing type for database events.</param>
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
            // Only a newly created entity adds a panel row; other add events leave the list untouched.
            if (arg == DatabaseEventArg.Create)
            {
                // Exclusions from external databases never get a panel row of their own.
                if (!IsExternal)
                {
                    SetList(false);
                }
            }
        }

        /// <summary>
        /// Removes this entity from the database.
        /// </summary>
        /// <param name="arg">Processing type for database events.</param>
        public override void RemoveToDatabaseEvent(DatabaseEventArg arg)
        {
            if (!IsExternal)
            {
                // Closing the file does not remove rows one by one, so this call is skipped for
                // it.
                if (arg != DatabaseEventArg.CloseFile)
                {
                     InterferencePanel?.RemoveExclude(Target1ExternalID, Target1EntityID, Target2ExternalID,Target2EntityID);
                }
            }
        }

        /// <summary>
        /// Restores this entity to the database.
        /// </summary>
        /// <param name="arg">Processing type for database events.</param>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
        }
    }
}
