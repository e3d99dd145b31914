/*
 * A command that deletes the point named in its arguments from each selected ElectricWire. It runs
 * in two passes: points are deleted first, then hidden line marks are updated. Article mark points
 * are backed up around each deletion and renewed afterwards.
 */
namespace ValleLia.Commands.Electric
{
    using System;
    using ValleLia.Databases;
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;

    public class DeletePointOfWire : Command
    {
        private SelectEntity selectEntity;
        private DbEntities entities;
        private string name;

        public DeletePointOfWire()
        {
            // Turns on the base Command's auto-wiring hidden-line updates, both during and outside
            // editing.
            this.EnabledUpdateAutoWiringHiddenLine = true;
            this.EnabledUpdateAutoWiringHiddenLineInEdit = true;
        }

        /// <summary>
        /// Succeeds only with a non-empty selection, at least three args, and args[1] equal to
        /// "TrackerInfo". The point name is taken from args[2].
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;

            var entities = selectEntity.GetEntities();
            this.entities = entities;
            if (entities.Count <= 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (args.Length < 3)
            {
                return false;
            }

            if (args[1] != "TrackerInfo")
            {
                GC.KeepAlive(this);
                return false;
            }

            this.name = args[2];

            return true;
        }

        public override void OnStart()
        {
            this.Delete(this.entities);

            this.FlushUpdateEntities();

            this.CommandEnd();
        }

        public override void OnEnd()
        {
        }

        private void Delete(DbEntities entities)
        {
            DeletePointArg arg = new DeletePointArg();
            arg.Name = this.name;

            foreach (var item in entities.Values)
            {
                if (item is ElectricWire wireEntity)
                {
                    // Read before the deletion, while the wire still has its original points. When
                    // true, "PassPoint(1)" is deleted as well.
                    bool isSkip = wireEntity.IsSkipNearPointDeleteBy4Point();

                    this.DeletePointArg(wireEntity, arg);

                    if (isSkip)
                    {
                        DeletePointArg arg2 = new DeletePointArg();
                        arg2.Name = "PassPoint" + "(1)";
                        this.DeletePointArg(wireEntity, arg2);
                    }
                }
            }

            // Hidden line marks are refreshed in a separate loop, after every wire has lost its
            // points.
            foreach (var item in entities.Values)
            {
                if (item is ElectricWire wireEntity)
                {
                    wireEntity.UpdateHiddenLineMarks();
                }
            }

            GC.KeepAlive(this);
        }

        private void DeletePointArg(ElectricWire electricWireEntity, DeletePointArg arg)
        {
            int index;
            // Takes the snapshot before DeletePoint so the deleted index can be removed from it
            // afterwards.
            var points = electricWireEntity.BackupArticleMarkPoints();
            index = electricWireEntity.DeletePoint(arg);
            // Deleting index 0 or 1 touches the first segment, so the start gap is cleared.
            if ((index >= 0) && (index < 2))
            {
                electricWireEntity.ClearStartGap();
            }

            // Compared with the count after deletion. For example, with 4 points left the limit is
            // 2, so deleting former index 3 clears the end gap.
            if (index > (electricWireEntity.GetPointCount() - 2))
            {
                electricWireEntity.ClearEndGap();
            }

            // A wire reduced to two points loses both gaps.
            if (electricWireEntity.GetPointCount() == 2)
            {
                electricWireEntity.ClearStartGap();
                electricWireEntity.ClearEndGap();
            }

            // A negative index skips the revision, yet the backup is still passed back to
            // ReNewArticleMarkPoints.
            if ((index >= 0) && (points != null))
            {
                points.RemovePointRevision((short)index);
            }

            electricWireEntity.ReNewArticleMarkPoints(points);
            GC.KeepAlive(this);
        }
    }
}
