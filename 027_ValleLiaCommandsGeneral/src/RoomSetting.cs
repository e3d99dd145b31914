/*
 * Runs the room settings command. It clears the selection, then shows RoomListDialog on a clone of
 * the zone setting. On OK it writes the edited setting back and flushes updated entities, but only
 * when the result differs from the current setting. The command ends whether or not the dialog was
 * accepted.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Commands;
using ValleLia.Tools;
using ZoneSetting = ValleLia.Entities.General.ZoneSetting;

namespace ValleLia.Commands.General
{
    public class RoomSetting : Command
    {
        public RoomSetting()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            return true;
        }

        public override void OnStart()
        {
            var dlg = new RoomListDialog(this.ZoneSetting.Clone());

            if (ModalDialog.Show(dlg) == DialogResult.OK)
            {
                var zoneSetting = dlg.GetZoneSetting();
                if (this.ZoneSetting.Equals(zoneSetting) == false)
                {
                    this.GetZoneSettingsEntity().Set(zoneSetting);
                    this.FlushUpdateEntities();
                }
            }

            this.CommandEnd();
        }

        public override void OnEnd()
        {
        }
    }
}
