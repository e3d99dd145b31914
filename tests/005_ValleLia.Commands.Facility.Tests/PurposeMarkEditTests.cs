/*
 * Sets up a pipe carrying two purpose marks and a single line laid on it, then starts the purpose
 * mark edit command on the line. It deletes one mark through its handle and checks that Back gives
 * the handle back. The command's private trackers list, panel field and click handler are reached
 * by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tests;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility.Tests
{
    public class PurposeMarkEditTests
    {
        /// <summary>
        /// Lets reflection reach the command's private instance fields and methods.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Ends numbered 1 and 2 give the route its start and finish.
        /// </summary>
        private static ChainedItem End(short no, Point point)
        {
            return new ChainedItem { No = no, Point = point, Vector = Point.XVector };
        }

        /// <summary>
        /// Each tracker in the command's private list is one purpose mark handle.
        /// </summary>
        private static List<Tracker> Handles(PurposeMarkEdit command)
        {
            return (List<Tracker>)typeof(PurposeMarkEdit).GetField("trackers", Members).GetValue(command);
        }

        /// <summary>
        /// A purpose mark deleted by its handle and brought back with Back gets its handle again.
        /// </summary>
        [Fact]
        public void PurposeMarkDeletedAndBroughtBackGetsItsHandle()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            uint viewportID = db.CurrentViewport.ID;
            db.BeginBackup("Test");
            Pipe pipe = (Pipe)db.CreateEntity(typeof(Pipe));
            pipe.ChainedItems = new ChainedItems();
            pipe.ChainedItems.Add(End(1, new Point(0, 0, 0)));
            pipe.ChainedItems.Add(End(2, new Point(3000, 0, 0)));
            // Marks at 1000 and 2000 on the 3000-long pipe, in the current viewport, are where the
            // two handles are expected.
            pipe.set_PurposeMarkPoints(viewportID, new PointArray { new Point(1000, 0, 0), new Point(2000, 0, 0) });
            SingleLine line = (SingleLine)db.CreateEntity(typeof(SingleLine));
            line.ChainedItems = new ChainedItems();
            line.ChainedItems.Add(End(1, new Point(0, 0, 0)));
            line.ChainedItems.Add(End(2, new Point(3000, 0, 0)));
            // Only the line is selected, and the handle count of 2 shows the command reaches the
            // pipe's marks through it.
            line.AddOnLineIDs(pipe.ID);
            db.EndBackup(false, false, false);

            string[] cmd = "Cmd.Facility.PurposeMarkEdit".Split('.');
            var command = Assert.IsType<PurposeMarkEdit>(Command.CreateInstance(cmd));
            SelectEntity selection = Picker.Select(db, doc);
            selection.Add(line, db.CurrentLayout, null);
            Assert.True(command.Initialize(cmd, new[] { "Cmd.Facility.PurposeMarkEdit" }, doc, db, selection));
            command.Start();
            var panel = (PurposeMarkEditPanel)typeof(PurposeMarkEdit).GetField("panel", Members).GetValue(command);
            // With Delete on, a handle click removes its mark.
            panel.Delete = true;
            Assert.Equal(2, Handles(command).Count);

            Tracker handle = Handles(command).First(t => t.Point.IsNear(new Point(1000, 0, 0)));
            // The click handler is private, so it is invoked with the handle and a null second
            // argument.
            typeof(PurposeMarkEdit).GetMethod("TrackerClickedEvent", Members).Invoke(command, new object[] { handle, null });
            Assert.Equal(1, Handles(command).Count);
            // Back undoes the deletion, so the count goes back from 1 to 2.
            command.Back(false);

            Assert.Equal(2, Handles(command).Count);
            command.End();
        }
    }
}
