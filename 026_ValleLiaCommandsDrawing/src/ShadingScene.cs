/*
 * Applies a stored scene to the drawing: it sets per-layer opacities on the layer mask entity,
 * then updates the shading entity with a view and viewport. OnInitialize reads the arguments into
 * a scene index, an optional viewpoint index and a flag that keeps the view unchanged. OnStart
 * then applies either that viewpoint or the scene defaults and always ends the command. Before the
 * mask is compared or assigned, opacities are filtered so that only layers present in this drawing
 * or in loaded external references remain.
 */
namespace ValleLia.Commands.Drawing
{
    using System;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Drawing;
    using ValleLia.Math;
    using ValleLia.Shading;
    public class ShadingScene : Command
    {
        public ShadingScene()
        {
            // -1 means no viewpoint was given, so OnStart uses the scene's default opacities and
            // view.
            this.viewpointIndex = -1;
        }

        public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
            this.ReSelectOnEnd = true;
            noUpdateView = false;
            // Two arguments give a scene index directly, for example {cmd, "3"} selects scene 3.
            // Four or more arguments give a scene name pair, a viewpoint index and an optional
            // "NoUpdateView" flag. Zero, one or three arguments fail.
            if (args.Length == 2) {
                this.index = StringConvert.ToInt32(args[1]);
                return true;
            }
            else if (args.Length >= 4) {
                viewpointIndex = StringConvert.ToInt32(args[3]);
                string name = args[1];
                Scene scene = Scenes.Find(name, args[2]);
                // An unknown scene name makes initialization fail.
                if (scene == null) {
                    GC.KeepAlive(this);
                    return false;
                }
                this.index = Scenes.IndexOf(scene);
                if (args.Length >= 5) {
                    if (args[4] == "NoUpdateView") {
                        noUpdateView = true;
                    }
                }
                return true;
            }
            return false;
        }

        public override void OnStart()
        {
            // An index outside the scene list, or a viewpoint index past the scene's viewpoints,
            // skips every update. CommandEnd still runs in those cases.
            if (this.index >= 0)
            {
                int sceneIndex = this.index;
                if (sceneIndex < Scenes.Count)
                {
                    Scene scene = Scenes[sceneIndex];
                    if (viewpointIndex >= 0) {
                        int vIndex = viewpointIndex;
                        if (vIndex < scene.Viewpoints.Count) {
                            SceneViewpoint viewpoint = scene.Viewpoints[vIndex];
                            this.UpdateLayerMaskEntity(viewpoint.LayerOpacities, viewpoint.ExternalLayerOpacities);
                            // Pending entity updates are flushed after the layer mask changes and
                            // before the shading update.
                            FlushUpdateEntities();
                            if (noUpdateView == false) {
                                SetUpdateShadingEntityByScene(viewpoint.View, scene.ViewportID);
                            }
                            else {
                                SetUpdateShadingEntityByScene(scene.ViewportID);
                            }
                        }
                    }
                    else {
                        this.UpdateLayerMaskEntity(scene.DefaultLayerOpacities, scene.DefaultExternalLayerOpacities);
                        FlushUpdateEntities();
                        if (noUpdateView == false) {
                            ShadingView view = scene.DefaultView;
                            SetUpdateShadingEntityByScene(view, scene.ViewportID);
                        }
                        else {
                            SetUpdateShadingEntityByScene(scene.ViewportID);
                        }
                    }
                }
            }
            this.CommandEnd();
        }

        /// <summary>
        /// Both the incoming opacities and the mask's current opacities pass through the same
        /// filtering, so layers missing from the drawing do not make them unequal. For example, if
        /// a scene holds layers 1, 2 and 5, the drawing has only 1 and 2, and the mask already
        /// matches on those two layers, nothing is assigned.
        /// </summary>
        private void UpdateLayerMaskEntity(Opacities layerOpacities, ExternalOpacities externalLayerOpacities)
        {
            LayerMask layerMask = this.GetLayerMaskEntity();
            Opacities revisedOpacities = this.ReviseLayerOpacities(layerOpacities);
            ExternalOpacities revisedExternalOpacities = this.ReviseExternalLayerOpacities(externalLayerOpacities);
            Opacities layerMaskOpacities = this.ReviseLayerOpacities(layerMask.Opacities);
            ExternalOpacities layerMaskExternalOpacities = this.ReviseExternalLayerOpacities(layerMask.ExternalOpacities);
            if (revisedOpacities.Equals(layerMaskOpacities) == false) {
                layerMask.Opacities = revisedOpacities;
            }
            if (revisedExternalOpacities.Equals(layerMaskExternalOpacities) == false) {
                layerMask.ExternalOpacities = revisedExternalOpacities;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A null input yields an empty set. Otherwise only entries whose layer ID exists in this
        /// drawing's layers are copied.
        /// </summary>
        private Opacities ReviseLayerOpacities(Opacities opacities)
        {
            uint layerID;
            Opacities revisedOpacities = new Opacities();
            if (opacities != null) {
                foreach (uint id in opacities.IDs) {
                    layerID = id;
                    if (this.Layers.FindLayer(layerID) != null) {
                        revisedOpacities[layerID] = opacities[layerID];
                    }
                }
            }
            GC.KeepAlive(this);
            return revisedOpacities;
        }

        private ExternalOpacities ReviseExternalLayerOpacities(ExternalOpacities externalOpacities)
        {
            uint layerID;
            ExternalOpacities revisedExtOpacities = new ExternalOpacities();
            if (externalOpacities != null) {
                foreach (ExternalOpacities.Item item in externalOpacities) {
                    // External references that are not in the reference settings are dropped
                    // entirely.
                    if (this.ExternalReferenceSetting.ContainsID(item.ID) == false) {
                        continue;
                    }
                    Opacities revisedOpacities;
                    uint extLayerID = item.ID;
                    ExternalReferenceDatabases.Item extDwg = this.ExternalReferenceDatabases.Find(extLayerID);
                    // When the external drawing is loaded, its entries are filtered against its
                    // own layers. When it is not loaded, its layers cannot be checked, so the
                    // entry is kept whole through Clone.
                    if (extDwg != null && extDwg.Database != null) {
                        revisedOpacities = new Opacities();
                        foreach (uint id in item.Opacities.IDs) {
                            layerID = id;
                            if (extDwg.Database.Layers.FindLayer(layerID) != null) {
                                revisedOpacities[layerID] = item.Opacities[layerID];
                            }
                        }
                    }
                    else
                    {
                        revisedOpacities = item.Opacities.Clone();
                    }
                    revisedExtOpacities.Add(item.ID, revisedOpacities);
                }
            }
            GC.KeepAlive(this);
            return revisedExtOpacities;
        }

        private int index;
        private Boolean noUpdateView;
        private int viewpointIndex ;
    }
}
