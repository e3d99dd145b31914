using ValleLia.Drawing;
using ValleLia.Shading;
using System;
using System.Threading.Tasks;

namespace ValleLia.Databases.ParallelProcessing
{
    /** -----------------------------------------------------------
     * Represents the Action<DbEntity> delegate created to
     * assign the parallel buffer for a Viewport object's
     * ShadingDocument.ShadingEntities buffer document objects.
     * This is used in the Parallel.ForEach loop to process the
     * ShadingEntities buffer in the viewport.
     * ------------------------------------------------------------
     * **/
    /// <summary>
    /// An object to provide processing for the ViewportDocument.SetShadingEntity method.
    /// This class contains the method SetShadingEntity, specified as an
    /// Action<DbEntity> directing Parallel.ForEach loop.
    /// </summary>
    public class SetShadingEntityOfShading
    {
        private ShadingDocument shadingDocument;
        private Viewport viewport;
        private bool resetOpacity, progress;
        public SetShadingEntityOfShading
            (ShadingDocument shadingDocument, Viewport viewport, bool resetOpacity, bool progress)
        {
            this.shadingDocument = shadingDocument;
            this.viewport = viewport;
            this.resetOpacity = resetOpacity;
            this.progress = progress;
        }
        /// <summary>
        /// Overload for a full build; opacity reset is off, so every entity goes through the create
        /// path.
        /// </summary>
        public SetShadingEntityOfShading
            (ShadingDocument shadingDocument, Viewport viewport, bool progress)
        {
            this.shadingDocument = shadingDocument;
            this.viewport = viewport;
            this.resetOpacity = false;
            this.progress = progress;
        }

        /// <summary>
        /// This method is the Action<DbEntity> method. It represents a method that takes a
        /// single argument and does not return a value. An Action delegate can be used as a parameter
        /// of the Parallel For method.
        /// This Action<DbEntity> method is called in the DrawEntities.AttachEntities loop.
        /// </summary>
        /// <param name="entity">a DbEntity object that is an element of the buffer
        /// list of attached entities.</param>
        public void SetShadingEntity(DbEntity entity)
        {
            // In reset mode an existing shading entity is only updated in place: its hidden state
            // and opacity are refreshed and nothing is rebuilt.
            if (resetOpacity)
            {
                // The shading document is looked up by entity id; if no entry exists, the entity
                // falls through to the normal create path below.
                ShadingEntity shadingEntity = shadingDocument.Entities[entity.id];
                if (shadingEntity != null)
                {
                    shadingEntity.Hide = !entity.IsShading(viewport);
                    // Opacity comes from the entity's layer as recorded on the shading entity, so
                    // a layer change appears without recreating geometry.
                    shadingEntity.Opacity = entity.database.GetLayerOpacity(shadingEntity.LayerID);
                    if (progress && ((entity.id & 0xff) == 0x01)) Application.ProgressBar.PerformStepForParallel();
                    // The early return must keep alive and step progress itself, since it skips
                    // the shared tail of the method.
                    GC.KeepAlive(this);
                    return;
                }
            }

            if (entity.status == EntityStatus.Normal)
            {
                // Entities that should not be shaded in this viewport leave ParallelBuffer as it
                // was, so a stale value can remain.
                if (entity.IsShading(viewport)) 
                    entity.ParallelBuffer = entity.CreateShadingEntity(shadingDocument, viewport);

                if (progress && ((entity.id & 0xff) == 0x01)) Application.ProgressBar.PerformStepForParallel();
            }
            else if (entity.status == EntityStatus.Edit)
            {
                DbEntity backup = entity.backup;
                // An entity under edit is shaded from its backup; without a backup, or if the
                // backup is not shaded here, the buffer is left untouched.
                if (backup != null && backup.IsShading(viewport))
                {
                    ShadingEntity shadingEntity = entity.backup.CreateShadingEntity(shadingDocument, viewport);
                    // The shading is built from the backup but linked to the live entity, matching
                    // the drawable path.
                    if (shadingEntity != null) shadingEntity.Entity = entity;
                    // Stores the result even if it is null, clearing any earlier shading buffer
                    // for this entity.
                    entity.ParallelBuffer = shadingEntity;
                }

                if (progress && ((entity.id & 0xff) == 0x01)) Application.ProgressBar.PerformStepForParallel();
            }
            // Keeps this processor reachable for the whole parallel body.
            GC.KeepAlive(this);
        }
    }
    /** -----------------------------------------------------------
     * Represents the Action<DbEntity> delegate created to
     * assign the parallel external buffer for a Viewport object's
     * ShadingDocument.ShadingEntities buffer document objects.
     * This is used in the Parallel.ForEach loop to process the
     * ShadingEntities buffer in the external viewport.
     * ------------------------------------------------------------
     * **/
    /// <summary>
    /// An object to provide processing for the ViewportDocument.SetShadingEntity method.
    /// This class contains the method SetShadingEntity, specified as an
    /// Action<DbEntity> directing Parallel.ForEach loop.
    /// </summary>
    public class SetExternalShadingEntityOfShading
    {
        private ShadingDocument shadingDocument;
        private ShadingEntities shadingEntities;
        private Viewport viewport;
        private bool resetOpacity, progress;
        public SetExternalShadingEntityOfShading
            (ShadingDocument shadingDocument, ShadingEntities shadingEntities, Viewport viewport, bool resetOpacity, bool progress)
        {
            this.shadingDocument = shadingDocument;
            this.shadingEntities = shadingEntities;
            this.viewport = viewport;
            this.resetOpacity = resetOpacity;
            this.progress = progress;
        }
        /// <summary>
        /// Overload with no separate entity collection, so reset mode cannot run and every entity
        /// takes the create path.
        /// </summary>
        public SetExternalShadingEntityOfShading
            (ShadingDocument shadingDocument, Viewport viewport, bool progress)
        {
            this.shadingDocument = shadingDocument;
            this.shadingEntities = null;
            this.viewport = viewport;
            this.resetOpacity = false;
            this.progress = progress;
        }

        /// <summary>
        /// This method is the Action<DbEntity> method. It represents a method that takes a
        /// single argument and does not return a value. An Action delegate can be used as a parameter
        /// of the Parallel For method.
        /// This Action<DbEntity> method is called in the DrawEntities.AttachEntities loop.
        /// </summary>
        /// <param name="entity">a DbEntity object that is an element of the buffer
        /// list of attached entities.</param>
        public void SetShadingEntity(DbEntity entity)
        {
            // Reset needs the external collection; without it every entity is rebuilt even when
            // resetOpacity is true.
            if (resetOpacity && shadingEntities != null)
            {
                // Lookup uses the entity id in the external collection, not in the shading
                // document's own entities.
                ShadingEntity shadingEntity = shadingEntities[entity.id];
                if (shadingEntity != null)
                {
                    shadingEntity.Hide = !entity.IsShading(viewport);
                    shadingEntity.Opacity = entity.database.GetLayerOpacity(shadingEntity.LayerID);
                    if (progress && ((entity.id & 0xff) == 0x01)) Application.ProgressBar.PerformStepForParallel();
                    // The early return must keep alive and step progress itself because it skips
                    // the tail.
                    GC.KeepAlive(this);
                    return;
                }
            }

            // External entities ignore edit status; every entity shaded in this viewport is
            // rebuilt from itself.
            if (entity.IsShading(viewport))
                entity.ParallelBuffer = entity.CreateShadingEntity(shadingDocument, viewport);

            if (progress && ((entity.id & 0xff) == 0x01)) Application.ProgressBar.PerformStepForParallel();
            GC.KeepAlive(this);
        }
    }
}
