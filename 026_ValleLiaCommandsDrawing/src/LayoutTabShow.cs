using System;
using ValleLia.Databases;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Shows a hidden layout tab again (LayoutTabHide's other half): args[1] is the layout's ID.
    /// </summary>
    public class LayoutTabShow : Command
    {
        uint id;

        public LayoutTabShow()
        {
        }

        /// <summary>
        /// The menu item exists always. With a layout ID it is enabled while that layout's tab is
        /// hidden; without one, while any layout's tab is hidden.
        /// </summary>
        public static void OnCommandStatus(Database database, string[] cmd, string[] args, ValleLia.Tools.CommandStatus status)
        {
            status.Exists = true;
            status.Enabled = false;
            if (database == null)
            {
                return;
            }
            if (args.Length >= 2)
            {
                var layout = database.FindEntity(StringConvert.ToUInt32(args[1])) as ValleLia.Entities.Drawing.Layout;
                status.Enabled = layout != null && layout.TabHide;
                return;
            }
            foreach (DbEntity entity in database.get_Entities(typeof(ValleLia.Entities.Drawing.Layout)))
            {
                if (((ValleLia.Entities.Drawing.Layout)entity).TabHide)
                {
                    status.Enabled = true;
                    return;
                }
            }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();

            id = 0;
            if (args.Length >= 2)
                id = StringConvert.ToUInt32(args[1]);
            GC.KeepAlive(this);
            // Without a layout the command does not start.
            return id != 0;
        }

        public override void OnStart()
        {
            var layout = FindEntity(id) as ValleLia.Entities.Drawing.Layout;
            if (layout != null && layout.TabHide)
            {
                layout.TabHide = false;
                FlushUpdateEntities();
            }
            CommandEnd();
        }
    }
}
