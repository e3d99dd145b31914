/*
 * Sets one opacity value in the layer mask entity, either for the layer of a given entity or for
 * every layer that shares that layer's group name. The args give the mode in args[1] ("LayerGroup"
 * for group mode), two IDs for the entity lookup in args[2] and args[3], and the opacity in
 * args[4]. An external entity uses its reference database's layers and the opacities stored under
 * its ExternalID. The edited opacities are assigned back to the mask and flushed before the
 * command ends.
 */
using System;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Entities.Drawing;
using Layer = ValleLia.Drawing.Layer;
using ExternalReferenceDatabases = ValleLia.Databases.ExternalReferenceDatabases;

namespace ValleLia.Commands.Drawing
{
    public class ShadingOpacityChange : Command
    {
        Entities.Entity entity = null;
        bool layerGroupMode = false;
        /// <summary>
        /// Parsed from args[4] by OnInitialize.
        /// </summary>
        Int16 opacity = 0;

        public ShadingOpacityChange()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The command does not start with fewer than five args or when the entity cannot be
            // found.
            if (args.Length < 5)
            {
                return false;
            }

            entity = FindEntity(StringConvert.ToUInt32(args[2]), StringConvert.ToUInt32(args[3])) as ValleLia.Entities.Entity;

            if (entity == null)
            {
                return false;
            }

            // Any word other than "LayerGroup" selects single-layer mode.
            layerGroupMode = (args[1] == "LayerGroup") ? true : false;
            opacity = StringConvert.ToInt16(args[4]);

            return true;
        }

        public override void OnStart()
        {
            LayerMask layerMask = GetLayerMaskEntity();

            if (layerGroupMode)
            {
                if (!entity.IsExternal)
                {
                    Entities.Entity entity1 = entity;
                    Layer layer = Layers.FindLayer(entity1.LayerID);

                    // When the entity's layer is not found, the command ends without changing
                    // anything.
                    if (layer == null)
                    {
                        CommandEnd();
                        return;
                    }

                    Opacities opacities = layerMask.Opacities;

                    string groupName = layer.GroupName;

                    // Every layer with the same group name is set, including the entity's own
                    // layer.
                    foreach (Layer layer2 in Layers.LayerCollection)
                    {
                        if (layer2.GroupName == groupName)
                        {
                            opacities[layer2.ID] = opacity;
                        }
                    }

                    // The edited opacities are assigned back through the LayerMask property before
                    // the flush.
                    layerMask.Opacities = opacities;
                }
                else
                {
                    Entities.Entity entity2 = entity;
                    ExternalReferenceDatabases.Item item = ExternalReferenceDatabases.Find(entity2.ExternalID);

                    // When the entity's external reference is not found, the command ends without
                    // changing anything.
                    if (item == null)
                    {
                        CommandEnd();
                        return;
                    }

                    Entities.Entity entity1 = entity;
                    Layer layer = item.Database.Layers.FindLayer(entity1.LayerID);

                    if (layer == null)
                    {
                        CommandEnd();
                        return;
                    }

                    ExternalOpacities externalOpacities = layerMask.ExternalOpacities;
                    // The opacities stored for this external ID are edited, and the whole
                    // ExternalOpacities value is then assigned back to the mask.
                    Opacities opacities = externalOpacities.GetOpacities(entity.ExternalID);

                    string groupName = layer.GroupName;

                    foreach (Layer layer2 in item.Database.Layers.LayerCollection)
                    {
                        if (layer2.GroupName == groupName)
                        {
                            opacities[layer2.ID] = opacity;
                        }
                    }

                    layerMask.ExternalOpacities = externalOpacities;
                }
            }
            else
            {
                if (!entity.IsExternal)
                {
                    Opacities opacities = layerMask.Opacities;
                    opacities[entity.LayerID] = (Int16)opacity;
                    layerMask.Opacities = opacities;
                }
                else
                {
                    ExternalOpacities externalOpacities = layerMask.ExternalOpacities;
                    Opacities opacities = externalOpacities.GetOpacities(entity.ExternalID);
                    opacities[entity.LayerID] = (Int16)opacity;

                    layerMask.ExternalOpacities = externalOpacities;
                }
            }

            // Commits the changed layer mask before the command ends.
            FlushUpdateEntities();

            CommandEnd();
        }

        public override void OnEnd()
        {
        }
    }
}
