/*
 * Adapts the inherited route information text command to sleeves. It is enabled and selectable
 * only for entities whose exact type is SleeveCube or SleeveCylinder, and it starts the base
 * command under a fixed command path ending in Sleeve.
 */
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// SleeveInfomationTextCreate の概要の説明です。
	/// </summary>
    public class SleeveInfomationTextCreate : RouteInfomationTextCreate
	{
        public SleeveInfomationTextCreate()
        {
        }

        /// <summary>
        /// With an empty selection the command stays enabled. Otherwise it is enabled only if at
        /// least one selected entity is exactly SleeveCube or SleeveCylinder, because a GetType
        /// comparison does not match subclasses.
        /// </summary>
        static public void OnCommandStatus(SelectEntity selectEntity, Tools.CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = true;

            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    if (selectEntity[i].Entity.GetType() == typeof(SleeveCube) ||
                        selectEntity[i].Entity.GetType() == typeof(SleeveCylinder) )
                    {
                        status.Enabled = true;
                        return;
                    }
                }

                status.Enabled = false;
            }
        }

        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public
        override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The incoming cmd is ignored and replaced by this fixed path; ObjectStart is true
            // only when something is already selected.
            ObjectStart = (selectEntity.Count > 0) ? true : false;
            string[] cmdS = new string[4];
            cmdS[0] = @"Cmd";
            cmdS[1] = @"Facility";
            cmdS[2] = @"RouteInfomationTextCreate";
            cmdS[3] = @"Sleeve";

            return base.OnInitialize(cmdS, args, selectEntity);
        }

        public
        override void OnSelectChangedEntity()
        {
            // CancelUpdateEntities runs before the base class handles the new selection.
            CancelUpdateEntities();
            base.OnSelectChangedEntity();
        }

        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public
        override bool OnSelectingEntity(DbEntity entity)
        {
            // The check compares exact types, so a type derived from either sleeve class is
            // rejected.
            return ((entity.GetType() == typeof(SleeveCube) ||
                entity.GetType() == typeof(SleeveCylinder) ) ? true : false);
        }
    }
}
