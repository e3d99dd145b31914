/*
 * Sets a CG color either on one entity or on the layer that entity belongs to, as chosen by the
 * command arguments. OnInitialize parses the arguments and stores the target entity, mode and
 * color in fields. OnStart then applies the color, flushes entity updates and ends the command, so
 * it relies on a successful OnInitialize.
 */
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using Layer = ValleLia.Entities.Drawing.Layer;

namespace ValleLia.Commands.Drawing
{
	public class ShadingColorChange : Command
	{
        Entity entity;
        bool layerMode;
        uint color;

		public ShadingColorChange()
		{
		}

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            bool retval = false;

            // Arguments are read as mode at index 1, entity ID at index 2 and color at index 3;
            // fewer than four arguments or an unknown entity makes initialization fail.
            if (args.Length >= 4)
            {
                entity = FindEntity(StringConvert.ToUInt32(args[2])) as Entity;
                if (entity != null)
                {
                    // Any mode text other than exactly "Layer" colors the entity itself.
                    layerMode = args[1] == "Layer";
                    color = StringConvert.ToUInt32(args[3]);
                    retval = true;
                }
            }

            return retval;
        }

        public override void OnStart()
        {
            if (layerMode)
            {
                Layer layer = FindEntity(entity.LayerID) as Layer;
                // If the entity's layer isn't found, no color changes, but updates are still
                // flushed and the command still ends.
                if (layer != null)
                {
                    layer.CGColor = color;
                }
            }
            else
            {
                entity.CGColor = color;
            }

            this.FlushUpdateEntities();
            this.CommandEnd();
        }

        public override void OnEnd()
        {
        }
	}
}
