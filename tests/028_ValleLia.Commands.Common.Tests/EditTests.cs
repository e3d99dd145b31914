/*
 * Drives the common Move, Rotate and Delete commands against a fresh drawing through the program's
 * own command dispatch. Each test first creates its entities between BeginBackup and EndBackup. It
 * then selects a text linked to a Marker, and in two tests also a plain text, starts the command
 * by name with any message boxes closed, and feeds the active command the vector or angle a user
 * would pick. The results are read from the entities' base points, from whether they still exist,
 * and from whether the command is still active.
 */
using System.Linq;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using ValleLia.Tests;
using Xunit;

namespace ValleLia.Commands.Common.Tests
{
    public class EditTests
    {
        /// <summary>
        /// Builds a minimal one-character text at the given point. Only when a marker is given does
        /// the text get a "Marker" linkage, which is what turns it into a marker shape.
        /// </summary>
        private static Text NewText(Database db, Point at, Marker marker)
        {
            Text text = (Text)db.CreateEntity(typeof(Text));
            text.StringFormat = "A";
            text.Size = 5;
            text.FontRatio = 1;
            text.BasePoint = at;
            if (marker != null)
                text.AddLinkageItem("Marker", marker, null, null);
            return text;
        }

        /// <summary>
        /// Move (the viewer's move) takes the marker shapes of the selection: the vector given in the
        /// view moves them through IMove, a text that is no marker's stays, and the drawing's undo
        /// puts the shape back.
        /// </summary>
        [Fact]
        public void MoveShiftsTheSelectedMarkerShapesAndUndoPutsThemBack()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            Layout layoutEntity = (Layout)db.CreateEntity(typeof(Layout));
            Marker marker = (Marker)db.CreateEntity(typeof(Marker));
            Text shape = NewText(db, new Point(10, 20, 0), marker);
            Text plain = NewText(db, new Point(50, 20, 0), null);
            // Ends the setup backup before any command runs.
            db.EndBackup(false, false, false);
            ValleLia.Drawing.Layout layout = doc.get_Layout(layoutEntity.ID);
            Assert.NotNull(layout);

            TheProgram.Selection(doc).Add(shape, layout, null);
            TheProgram.Selection(doc).Add(plain, layout, null);
            // CloseMessageBoxes wraps the start so that a message box shown while the command
            // starts cannot block the test.
            TheProgram.CloseMessageBoxes(() => TheProgram.MainForm.OnCommand("Cmd.Common.Move"));
            Move move = Assert.IsType<Move>(TheProgram.ActiveCommand(doc));
            // Starting Move leaves only the marker shape selected: the plain text is dropped from
            // the selection before any vector is given.
            Assert.Equal(new[] { shape.ID }, TheProgram.Selection(doc).Items.Select(i => i.Entity.ID).ToArray());

            // The vector (100, 5, 0) moves the base point (10, 20) to (110, 25).
            move.OnSelectVector(new SelectedVector { Vector = new Point(100, 5, 0), BasePoint = new Point(10, 20, 0), Point = new Point(110, 25, 0) });

            Assert.True(shape.BasePoint.IsNear(new Point(110, 25, 0)), shape.BasePoint.ToString());
            Assert.True(plain.BasePoint.IsNear(new Point(50, 20, 0)), plain.BasePoint.ToString());
            // One picked vector finishes the command, so Move is no longer the active command.
            Assert.IsNotType<Move>(TheProgram.ActiveCommand(doc));

            TheProgram.MainForm.OnCommand("Doc.Undo");
            // The entity is fetched again by ID because undo may restore it as another object.
            Assert.True(((Text)db.FindEntity(shape.ID)).BasePoint.IsNear(new Point(10, 20, 0)));
        }

        /// <summary>
        /// Rotate turns the selected marker shape about the given centre through IRotate: the
        /// angle picked in the view (preview, then pick) puts a text at (10,0) on (0,10) for 90 degrees.
        /// </summary>
        [Fact]
        public void RotateTurnsTheMarkerShapeAboutTheCentre()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            Layout layoutEntity = (Layout)db.CreateEntity(typeof(Layout));
            Marker marker = (Marker)db.CreateEntity(typeof(Marker));
            Text shape = NewText(db, new Point(10, 0, 0), marker);
            db.EndBackup(false, false, false);

            TheProgram.Selection(doc).Add(shape, doc.get_Layout(layoutEntity.ID), null);
            TheProgram.CloseMessageBoxes(() => TheProgram.MainForm.OnCommand("Cmd.Common.Rotate"));
            Rotate rotate = Assert.IsType<Rotate>(TheProgram.ActiveCommand(doc));

            var angle = new SelectedAngle { Angle = 90, Normal = Point.ZVector, Vector = Point.XVector, BasePoint = new Point(0, 0, 0) };
            // The move call is the preview; the select call that follows commits the rotation and
            // ends the command.
            rotate.OnMoveAngle(angle);
            rotate.OnSelectAngle(angle);

            // A 90 degree turn about the origin around Z takes (10, 0) to (0, 10).
            Assert.True(shape.BasePoint.IsNear(new Point(0, 10, 0)), shape.BasePoint.ToString());
            Assert.IsNotType<Rotate>(TheProgram.ActiveCommand(doc));
        }

        /// <summary>
        /// Delete, the marker shape's context menu item (削除), removes the selected marker shapes;
        /// a selected text that is no marker's stays.
        /// </summary>
        [Fact]
        public void DeleteRemovesTheSelectedMarkerShapesOnly()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            Layout layoutEntity = (Layout)db.CreateEntity(typeof(Layout));
            Marker marker = (Marker)db.CreateEntity(typeof(Marker));
            Text shape = NewText(db, new Point(10, 20, 0), marker);
            Text plain = NewText(db, new Point(50, 20, 0), null);
            db.EndBackup(false, false, false);
            ValleLia.Drawing.Layout layout = doc.get_Layout(layoutEntity.ID);

            TheProgram.Selection(doc).Add(shape, layout, null);
            TheProgram.Selection(doc).Add(plain, layout, null);
            // Delete needs no further input: it acts on the selection as soon as it starts.
            TheProgram.CloseMessageBoxes(() => TheProgram.MainForm.OnCommand("Cmd.Common.Delete"));

            Assert.Null(db.FindEntity(shape.ID));
            Assert.NotNull(db.FindEntity(plain.ID));
        }
    }
}
