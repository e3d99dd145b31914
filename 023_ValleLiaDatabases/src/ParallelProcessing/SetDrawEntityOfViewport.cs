using ValleLia.Drawing;
using System;
using System.Threading.Tasks;

namespace ValleLia.Databases.ParallelProcessing
{
    /** -----------------------------------------------------------
     * Represents the Action<DbEntity> delegate created to
     * assign the parallel buffer for a Viewport object's
     * DrawEntity buffer of Docuemnt objects.
     * This is used in the Parallel.ForEach loop to process the
     * DrawEntity buffer in the viewport.
     * ------------------------------------------------------------
     * **/
    /// <summary>
    /// An object to provide processing for the Viewport.SetDrawEntity method.
    /// This class contains the method SetDrawEntity, specified as an
    /// Action<DbEntity> directing Parallel.ForEach loop.
    /// </summary>
    public class SetDrawEntityOfViewport
    {
        private Database database;
        private Viewport viewport;
        private bool clearCaseHide, progress;
        public SetDrawEntityOfViewport(Database database, Viewport viewport, bool clearCaseHide, bool progress)
        {
            this.database = database;
            this.viewport = viewport;
            this.clearCaseHide = clearCaseHide;
            this.progress = progress;
        }
        public void SetDrawEntity(DbEntity entity)
        {
            DrawEntity drawEntity, myEntity;

            // Entities in any status other than Normal or Edit are skipped and do not advance the
            // progress bar.
            if (entity.status == EntityStatus.Normal)
            {
                // validate stored ParallelBuffer object
                drawEntity = entity.ParallelBuffer as DrawEntity;
                if (drawEntity == null)
                {
                    // create a new DrawEntity with entity properties.
                    entity.ParallelBuffer = database.CreateDrawEntity(viewport, entity);
                }
                else if (clearCaseHide && !drawEntity.DrawLayer.Display && !viewport.LayerThumbnail)
                {
                    drawEntity.Clear();
                    entity.ParallelBuffer = null;
                }

                // Steps the progress bar only for ids whose low byte is 1, about once per 256
                // entities; for example ids 1, 257 and 513 step it, id 2 does not.
                if (progress && ((entity.id & 0xff) == 0x01)) Application.ProgressBar.PerformStepForParallel();
            }
            else if (entity.status == EntityStatus.Edit)
            {
                // validate backup-up ParallelBuffer object.
                myEntity = entity.ParallelBuffer as DrawEntity;
                // A null buffer triggers a rebuild from the backup copy, not from the entity under
                // edit.
                if (myEntity == null)
                {
                    DbEntity current = entity.backup;
                    if (current != null)
                    {
                        drawEntity = database.CreateDrawEntity(viewport, current);
                        if (drawEntity != null)
                            drawEntity.Entity = entity;

                        // Stores the result even when CreateDrawEntity returns null, leaving the
                        // buffer null for the next pass.
                        entity.ParallelBuffer = drawEntity;
                    }
                }
                else if (clearCaseHide && !myEntity.DrawLayer.Display && !viewport.LayerThumbnail)
                {
                    myEntity.Clear();
                    entity.ParallelBuffer = null;
                }

                // Edited entities count toward progress on the same one-in-256 id rule as normal
                // ones.
                if (progress && ((entity.id & 0xff) == 0x01)) Application.ProgressBar.PerformStepForParallel();
            }
            // Holds this processor alive until the parallel body finishes.
            GC.KeepAlive(this);
        }
    }
    /** -----------------------------------------------------------
     * Represents the Action<DbEntity> delegate created to
     * assign the external parallel buffer for a Viewport object's
     * DrawEntity buffer of Docuemnt objects.
     * This is used in the Parallel.ForEach loop to process the
     * DrawEntity buffer in the viewport.
     * ------------------------------------------------------------
     * **/
    /// <summary>
    /// An object to provide processing for the Viewport.SetDrawEntity method.
    /// This class contains the method SetDrawEntity, specified as an
    /// Action<DbEntity> directing Parallel.ForEach loop.
    /// </summary>
    public class SetExternalDrawEntityOfViewport
    {
        private Database database;
        private Viewport viewport;
        private System.Drawing.PointF offset;
        private bool clearCaseHide, progress;
        public SetExternalDrawEntityOfViewport(Database database, Viewport viewport, System.Drawing.PointF offset, bool clearCaseHide, bool progress)
        {
            this.database = database;
            this.viewport = viewport;
            this.offset = offset;
            this.clearCaseHide = clearCaseHide;
            this.progress = progress;
        }
        /// <summary>
        /// External entities are placed with the stored offset, which is passed on to
        /// CreateExternalDrawEntity.
        /// </summary>
        public void SetDrawEntity(DbEntity entity)
        {
            DrawEntity drawEntity;

            // validate stored ParallelBuffer object
            drawEntity = entity.ParallelBuffer as DrawEntity;
            if (drawEntity == null)
            {
                // create a new DrawEntity with entity properties.
                entity.ParallelBuffer = database.CreateExternalDrawEntity(viewport, offset, entity);
            }
            else if (clearCaseHide && !drawEntity.DrawLayer.Display)
            {
                drawEntity.Clear();
                entity.ParallelBuffer = null;
            }

            // Progress is stepped for every external entity whose id low byte is 1, whatever
            // branch was taken above.
            if (progress && ((entity.id & 0xff) == 0x01)) Application.ProgressBar.PerformStepForParallel();
            GC.KeepAlive(this);
        }
    }
}
