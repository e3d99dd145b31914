/*
 * Holds one set of marker management infos as a serializable system entity and keeps the owning
 * database's copy of those infos in step with it. Changes go through the Infos setter, which backs
 * up the entity, replaces its own infos, mirrors them into the database and flags markers dirty.
 * Adding or restoring the entity pushes its infos into the database, and removing it clears the
 * database's infos.
 */
using System;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Drawing;

namespace ValleLia.Entities.Drawing
{
    [Serializable()]
    public class MarkerManagement : SystemEntity
    {
        MarkerManagementInfos infos;

        public MarkerManagement() : base()
        {
            this.infos = new MarkerManagementInfos();
        }

        public MarkerManagementInfos Infos
        {
            set
            {
                // Returning on an equal value skips the backup and the dirty flag when nothing
                // changes.
                if (this.infos.Equals(value))
                    return;
                // Backup runs before any field is touched, so it sees the old infos.
                this.Backup();
                this.infos.Clear();
                this.infos.Copy(value);
                // The database's infos are cleared and refilled from the entity's own infos, so
                // both hold the same value afterwards.
                this.Database.MarkerManagementInfos.Clear();
                this.Database.MarkerManagementInfos.Copy((MarkerManagementInfos)this.infos);
                this.Database.SetMarkerDirty();
                GC.KeepAlive(this);
            }
            get
            {
                // Callers get the result of Clone rather than the internal field.
                var rt = this.infos.Clone();
                GC.KeepAlive(this);
                return rt;
            }
        }

        public override string EntityType { get => "Drawing.Marker.MarkerManagement"; }

        public override DbEntity Clone()
        {
            MarkerManagement rt = new MarkerManagement();
            rt.Copy(this);
            return rt;
        }

        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            MarkerManagement source = sourceEntity as MarkerManagement;

            // When the source is not a MarkerManagement, only the base state is copied and the
            // current infos stay as they are.
            if (source != null)
            {
                this.infos.Clear();
                this.infos.Copy(source.infos);
            }
            GC.KeepAlive(this);
        }

        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            // Infos are read after the base state, in the same order Write emits them.
            this.infos.Read(reader);
            GC.KeepAlive(this);
        }
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            this.infos.Write(writer);
            GC.KeepAlive(this);
        }

        public override bool GetParameter(string name, ref string value)
        {
            return base.GetParameter(name, ref value) ;
        }
        public override bool SetParameter(string name, string value)
        {
            return base.SetParameter(name, value) ;
        }

        public override void ReplacedPatternNo(Int16Dictionary patternNoDictionary)
        {
        }
        public override void ReplacedEntityID(ReplacedInformation info)
        {
        }
        public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            this.Database.MarkerManagementInfos.Copy(this.infos);
            GC.KeepAlive(this);
        }
        public override void RemoveToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            this.Database.MarkerManagementInfos.Clear();
            GC.KeepAlive(this);
        }
        public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            this.Database.MarkerManagementInfos.Copy(this.infos);
            GC.KeepAlive(this);
        }
    }
}
