/*
 * Wraps a tool-level collection of electric wire management infos as a serializable database
 * entity so it can be cloned, copied, read and written like other entities. Callers read a
 * detached clone through Get, while Set and InsertNewRouteID change the held collection in place
 * and call Backup before each change. Clone builds an empty instance and fills it through Copy,
 * which copies the base entity data and then the wrapped collection.
 */
using System;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility {
    [Serializable]
    public class ElectricWireManagementInfos : SystemEntity
    {
        /// <summary>
        /// Created once in the constructor and never replaced; Set and Copy overwrite its contents
        /// rather than the reference.
        /// </summary>
        private ValleLia.Tools.ElectricWireManagementInfos electricWireManagementInfos;

        public ElectricWireManagementInfos()
        {
            this.electricWireManagementInfos = new ValleLia.Tools.ElectricWireManagementInfos();
        }

        /// <summary>
        /// Returns the held collection itself, so edits made through it skip Set and its Backup
        /// call; Get returns a clone instead.
        /// </summary>
        public ValleLia.Tools.ElectricWireManagementInfos Value { get { return this.electricWireManagementInfos; } }

        public ValleLia.Tools.ElectricWireManagementInfos Get()
        {
            var wireInfos = electricWireManagementInfos.Clone();

            GC.KeepAlive(this);
            return wireInfos;
        }

        /// <summary>
        /// Nothing happens when infos is null or already equal, so Backup runs only for an actual
        /// change.
        /// </summary>
        public void Set(ElectricWireManagementInfos infos)
        {
            if(ValleLia.Shading.ObjectHelper.IsSome(infos) &&
                              electricWireManagementInfos.Equals(infos.electricWireManagementInfos) == false) {

                Backup();
                electricWireManagementInfos.Copy(infos.electricWireManagementInfos);
                GC.KeepAlive(this);
            }
            else { GC.KeepAlive(this); }
        }

        public void Set(ValleLia.Tools.ElectricWireManagementInfos infos)
        {
            if(ValleLia.Shading.ObjectHelper.IsSome(infos) &&
                                electricWireManagementInfos.Equals(infos) == false) {

                Backup();
                electricWireManagementInfos.Copy(infos);
                GC.KeepAlive(this);
            }
            else { GC.KeepAlive(this); }
        }

        /// <summary>
        /// For every info whose route list holds beforRouteID (searched from position 0), two
        /// routes are added right after it, both with the found route's construction ID; the second
        /// carries newRouteID. For example, with routes [A, B, C] and beforRouteID B at index 1, a
        /// new route goes in at 2 and the newRouteID route at 3, giving [A, B, new, newRoute, C].
        /// Backup runs once for each matching info.
        /// </summary>
        public void InsertNewRouteID(uint beforRouteID, uint newRouteID)
        {
            if(0 < electricWireManagementInfos.Count) {
                for(int i = 0; i < electricWireManagementInfos.Count; i++) {
                    var info = electricWireManagementInfos[i];
                    var index = info.IndexOfRoute(0, beforRouteID);
                    if(0 <= index) {
                        Backup();
                        var constructionID = info.Routes[index].ConstructionID;
                        info.InsertRoute(index+1, constructionID);
                        info.InsertRoute(index+2,constructionID,0, newRouteID);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fixed key that names this entity type.
        /// </summary>
        public override string EntityType { get { return "Facility.ElectricWireManagementInfos.ElectricWireManagementInfos"; } }

        public override DbEntity Clone()
        {
            var infos = new ElectricWireManagementInfos();
            infos.Copy(this);

            return infos;
        }

        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            // A source of another entity type only gets the base copy, and the wrapped collection
            // stays as it was.
            var infos = sourceEntity as ElectricWireManagementInfos;
            if(ValleLia.Shading.ObjectHelper.IsSome(infos)) {
                electricWireManagementInfos.Copy(infos.electricWireManagementInfos);
            }
            GC.KeepAlive(this);
        }

        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            electricWireManagementInfos.Read(reader, "");

            GC.KeepAlive(this);
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            electricWireManagementInfos.Write(writer, "");

            GC.KeepAlive(this);
        }

        public override bool GetParameter(string name, ref string value)
        {
            return base.GetParameter(name, ref value);
        }

        public override bool SetParameter(string name, string value)
        {
            return base.SetParameter(name, value);
        }
    }
}
