using System;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// The common base of the maintenance spaces (MaintenanceSpaceCubeBend,
    /// MaintenanceSpacePolyfaceSolid): a space kept beside a machine, linked to it under
    /// MaintenanceSpaceLinkageName, and placed on a base floor.
    /// </summary>
    [Serializable]
    public abstract class MaintenanceSpaceBase : CommonEntity, IBaseFloorName
    {
        /// <summary>
        /// The name of the linkage between a maintenance space and its machine (the facility
        /// entities link under the same name).
        /// </summary>
        public const string MaintenanceSpaceLinkageName = "MaintenanceSpace";

        private string baseFloorName;

        /// <summary>
        /// 基準床名: an empty stored name is resolved from the base point's height on each read.
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                string floor = this.baseFloorName;
                if (string.IsNullOrEmpty(floor))
                {
                    double height = 0d;
                    this.FloorHeightSetting.GetReviceHeight(this.BasePoint.Z, ref floor, ref height);
                }
                return floor;
            }
            set
            {
                if (this.baseFloorName != value)
                {
                    this.Backup();
                    this.baseFloorName = value;
                }
            }
        }

        /// <summary>
        /// Links this space to the machine it serves: the subclasses store their placement
        /// relative to the machine in the linkage parameters.
        /// </summary>
        public abstract void AddLinkForMaintenanceSpace(Entity entity);

        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            MaintenanceSpaceBase src = sourceEntity as MaintenanceSpaceBase;
            if (src != null)
            {
                this.baseFloorName = src.baseFloorName;
            }
        }

        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            reader.ReadString("BaseFloorName", ref this.baseFloorName);
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            writer.WriteString("BaseFloorName", this.baseFloorName);
        }
    }
}
