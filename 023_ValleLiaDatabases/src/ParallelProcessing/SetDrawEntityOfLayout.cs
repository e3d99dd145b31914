using ValleLia.Drawing;
using System;
using System.Threading.Tasks;

namespace ValleLia.Databases.ParallelProcessing
{
    /** -----------------------------------------------------------
     * Represents the Action<DbEntity> delegate created to
     * assign the parallel buffer for a Layout object's
     * DrawEntity buffer of Docuemnt objects.
     * This is used in the Parallel.ForEach loop to process the
     * DrawEntity buffer for the layout, part of a drawing
     * document.
     * ------------------------------------------------------------
     * **/
    /// <summary>
    /// An object to provide processing for the Layout.SetDrawEntity method.
    /// This class contains the method SetDrawEntity, specified as an
    /// Action<DbEntity> directing Parallel.ForEach loop.
    /// </summary>
    public class SetDrawEntityOfLayout
    {
        private Database database;
        private Layout layout;
        private bool clearCaseHide;
        public SetDrawEntityOfLayout(Database database, Layout layout, bool clearCaseHide)
        {
            this.database = database;
            this.layout = layout;
            this.clearCaseHide = clearCaseHide;
        }
        public void SetDrawEntity(DbEntity entity)
        {
            DrawEntity drawEntity, myEntity;

            // Entities in any status other than Normal or Edit are skipped and keep whatever
            // ParallelBuffer they already hold.
            if (entity.status == EntityStatus.Normal)
            {
                // validate stored ParallelBuffer object
                drawEntity = entity.ParallelBuffer as DrawEntity;
                // A null buffer, or one that is not a DrawEntity, is replaced by a fresh build
                // from the entity itself.
                if (drawEntity == null)
                {
                    // create a new DrawEntity with entity properties.
                    entity.ParallelBuffer = database.CreateDrawEntity(layout, entity);
                }
                else if (clearCaseHide && !drawEntity.DrawLayer.Display && !layout.LayerThumbnail)
                {
                    // When hidden layers are to be cleared and the layout is not showing a layer
                    // thumbnail, the cached drawing is emptied and dropped so a later pass
                    // rebuilds it.
                    drawEntity.Clear();
                    entity.ParallelBuffer = null;
                }
            }
            else if (entity.status == EntityStatus.Edit)
            {
                // validate backup-up ParallelBuffer object.
                myEntity = entity.ParallelBuffer as DrawEntity;
                if (myEntity == null)
                {
                    // An entity under edit is drawn from its backup copy; with no backup nothing
                    // is built and the buffer stays null.
                    DbEntity current = entity.backup;
                    if (current != null)
                    {
                        drawEntity = database.CreateDrawEntity(layout, current);
                        if (drawEntity != null)
                        {
                            // The drawable is built from the backup but points back at the live
                            // entity, so later lookups reach the object being edited.
                            drawEntity.Entity = entity;
                        }
                        entity.ParallelBuffer = drawEntity;
                    }
                }
                else if (clearCaseHide && !myEntity.DrawLayer.Display && !layout.LayerThumbnail)
                {
                    myEntity.Clear();
                    entity.ParallelBuffer = null;
                }
            }
            // Keeps this processor reachable until the body finishes, since the Parallel.ForEach
            // delegate may be its only reference.
            GC.KeepAlive(this);
        }
    }
    /** -----------------------------------------------------------
     * Represents the Action<DbEntity> delegate created to
     * assign the external parallel buffer for a Layout object's
     * DrawEntity buffer of Docuemnt objects.
     * This is used in the Parallel.ForEach loop to process the
     * DrawEntity buffer for the layout, part of a drawing
     * document.
     * ------------------------------------------------------------
     * **/
    /// <summary>
    /// An object to provide processing for the Layout.SetDrawEntity method.
    /// This class contains the method SetDrawEntity, specified as an
    /// Action<DbEntity> directing Parallel.ForEach loop.
    /// </summary>
    public class SetExternalDrawEntityOfLayout
    {
        private Database database;
        private Layout layout;
        private bool clearCaseHide;
        public SetExternalDrawEntityOfLayout(Database database, Layout layout, bool clearCaseHide)
        {
            this.database = database;
            this.layout = layout;
            this.clearCaseHide = clearCaseHide;
        }
        public void SetDrawEntity(DbEntity entity)
        {
            DrawEntity drawEntity;

            // validate stored ParallelBuffer object
            drawEntity = entity.ParallelBuffer as DrawEntity;
            // External reference entities carry no edit status, so they are always built from the
            // entity itself.
            if (drawEntity == null)
            {
                // create a new DrawEntity with entity properties.
                entity.ParallelBuffer = database.CreateDrawEntity(layout, entity);
            }
            else if (clearCaseHide && !drawEntity.DrawLayer.Display)
            {
                drawEntity.Clear();
                entity.ParallelBuffer = null;
            }
            GC.KeepAlive(this);
        }
    }
}
