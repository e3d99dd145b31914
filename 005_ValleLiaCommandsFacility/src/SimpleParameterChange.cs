/*
 * Sets or clears the T16 parameter on selected facility entities and updates their containers when
 * that parameter affects them. OnInitialize turns the fourth command token into a PropertyKind and
 * refuses to start without one or without a preselection. OnSelectingEntity limits picks to
 * entities that use T16. Any selection change applies the value at once, flushes the updates and
 * ends the command. GetPropertyIDAndValue maps the kind to the parameter name and text value that
 * ParameterChangeEntities writes.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    public class SimpleParameterChange : Command
    {
        public enum PropertyKind
        {
            None,
            T16,    //T16にする
            UNT16,  //T16でなくする
        }

        private SelectEntity selectEntity;
        private PropertyKind kind;

        public static void OnCommandStatus(string[] cmd, SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = true;

            // Without a T16 or UNT16 token the command stays enabled. With one, it is offered only
            // if some selected FacilityEntity is not a unit chart and uses T16.
            if (cmd.Length > 3 && (cmd[3] == "T16" || cmd[3] == "UNT16"))
            {
                status.Enabled = false;
                for (int i = 0; i < selectEntity.Count; ++i)
                {
                    if (selectEntity[i].Entity is FacilityEntity fac && fac.IsUnitChart() == false && fac.IsUseT16() == true)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
        }

        public SimpleParameterChange()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Initialization fails on an empty selection or on a token other than T16 or UNT16, so
            // OnStart runs only with a preselection and a known kind.
            ObjectStart = selectEntity.Count > 0;
            if (selectEntity.Count <= 0)
            {
                return false;
            }

            this.selectEntity = selectEntity;
            kind = PropertyKind.None;
            if (cmd.Length > 3)
            {
                if (cmd[3] == "T16")
                {
                    kind = PropertyKind.T16;
                }
                else if (cmd[3] == "UNT16")
                {
                    kind = PropertyKind.UNT16;
                }
            }

            if (kind == PropertyKind.None)
            {
                return false;
            }
            return true;
        }

        public override void OnStart()
        {
            SelectItem = this.selectEntity;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            // For either kind, only FacilityEntity instances that use T16 may be picked. Unit
            // charts are not excluded here, while OnCommandStatus does exclude them.
            switch (kind)
            {
                case PropertyKind.T16:
                case PropertyKind.UNT16:
                    FacilityEntity fac = entity as FacilityEntity;
                    if (fac == null)
                    {
                        return false;
                    }
                    return fac.IsUseT16();
            }
            return true;
        }

        public override void OnSelectChangedEntity()
        {
            // Runs on the first selection change. The value is applied to the whole selection and
            // written back, and the command ends even if nothing was selected.
            if (selectEntity.Count > 0)
            {
                DbEntities entities = selectEntity.GetEntities();
                ParameterChangeEntities(entities);

                FlushUpdateEntities();

                selectEntity.Clear();
            }

            CommandEnd();
        }

        private bool GetPropertyIDAndValue(ref string propertyID, ref string propertyValue)
        {
            propertyID = "";
            propertyValue = "";
            switch (kind)
            {
                case PropertyKind.T16:
                    propertyID = "T16";
                    // bool.ToString gives "True" or "False", so both kinds write the same property
                    // ID, differing only in these two texts.
                    bool boolValue = true;
                    propertyValue = boolValue.ToString();
                    return true;
                case PropertyKind.UNT16:
                    propertyID = "T16";
                    boolValue = false;
                    propertyValue = boolValue.ToString();
                    return true;
            }
            return false;
        }

        private void ParameterChangeEntities(DbEntities ents)
        {
            string propertyID = "";
            string propertyValue = "";
            if (GetPropertyIDAndValue(ref propertyID, ref propertyValue))
            {
                // Only the first nonzero work flag is kept, and later entities still get the
                // parameter without changing the flag. If every entity returns 0, no container is
                // touched.
                ContainerNode.WorkFlag workFlag = 0;
                foreach (DbEntity dent in ents.Values)
                {
                    if (dent is FacilityEntity fent)
                    {
                        fent.SetParameter(propertyID, propertyValue);
                        if (workFlag == 0)
                        {
                            workFlag = fent.GetContainerNodeWorkFlag(propertyID);
                        }
                    }
                }
                if (workFlag != 0)
                {
                    // Groups the changed entities by container ID. Each container that still
                    // resolves is rebuilt from its own group of entities using the shared work
                    // flag.
                    var containerEntities = Container.GetContainerEntities(ents);
                    foreach (var id in containerEntities.Keys)
                    {
                        if (FindEntity(id) is Container cont)
                        {
                            cont.ReplacePointContainer(containerEntities[id], workFlag, true, false, true, true);
                        }
                    }
                }
            }
        }
    }
}
