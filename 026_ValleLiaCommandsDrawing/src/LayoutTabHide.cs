/*
 * Hides a layout's tab: initialization clears the selection and reads a layout id from the second
 * argument, then start looks up that entity, sets TabHide, flushes updates and ends the command.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    public class LayoutTabHide : Command
    {
        uint id;

        public LayoutTabHide()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();

            id = 0;
            if (args.Length >= 2)
                id = StringConvert.ToUInt32(args[1]);
            GC.KeepAlive(this);
            // A missing or zero id returns false.
            return id != 0;
        }

        public override void OnStart()
        {
            var layout = FindEntity(id) as ValleLia.Entities.Drawing.Layout;
            if (layout != null)
            {
                layout.TabHide = true;
                FlushUpdateEntities();
            }
            CommandEnd();
        }

    }
}
