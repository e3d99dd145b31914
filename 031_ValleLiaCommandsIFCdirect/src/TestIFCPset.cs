/*
 * Runs a command that takes the property set list from the IFC information of the first selected
 * entity. It shows that list in a dialog and, when the user confirms with OK, saves the checked
 * items.
 */
using System;

using ValleLia.Entities;
using ValleLia.Math;

namespace ValleLia.Commands.IFCdirect
{
    public class TestIFCPset : Command
    {
        private IfcPropertySetList psetList;

        public TestIFCPset()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // If nothing is selected, the first entity is not an Entity, or it has no IFC
            // information, psetList stays null and the command is not started.
            if (selectEntity.Count > 0)
            {
                if ((selectEntity[0].Entity as Entity) is Entity element)
                {
                    if (element.GetIfcInformation() is IfcInformation entityInfo)
                    {
                        psetList = entityInfo.PropertySet;
                    }
                }
            }
            // Keeps this command object reachable up to this point.
            GC.KeepAlive(this);
            // OnStart relies on a non-null list, because the dialog enumerates it.
            return psetList != null;
        }

        public override void OnStart()
        {
            TestIFCPsetDialog dialog = new TestIFCPsetDialog();
            dialog.LoadSettings(psetList);
            if (Application.ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
            {
                dialog.SaveSettings();
            }
            GC.KeepAlive(this);
        }

        public override void OnEnd()
        {
        }
    }
}
