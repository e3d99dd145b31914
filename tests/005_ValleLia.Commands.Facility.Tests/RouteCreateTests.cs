using System.Linq;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tests;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility.Tests
{
    /// <summary>
    /// PipingCreate, a route from picked points, on the program's new drawing. The tree holds no
    /// parts library (README), so the drawing has no material: a run is refused, and these tests
    /// follow the picks up to that refusal.
    /// </summary>
    public class RouteCreateTests
    {
        // The viewer edition's Document.CreateCommand drops the facility commands
        // (IsInvalidCommandForViewer); this starts one as CreateCommand does after that check.
        private static PipingCreate Start(Document doc, string id)
        {
            string[] cmd = id.Split('.');
            PipingCreate command = Assert.IsType<PipingCreate>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { id }, doc, doc.Database, TheProgram.Selection(doc)));
            command.Start();
            return command;
        }

        // A pick in the drawing's current view, as the select item hands it on.
        private static void Pick(PipingCreate command, Point point)
        {
            SelectPoint select = (SelectPoint)command.SelectItem;
            select.Items.Add(new SelectedPoint { Point = point, Normal = Point.ZVector, Vector = Point.XVector, Viewport = command.CurrentViewport });
            command.OnSelectChangedPoint();
        }

        private static string LastMessage()
        {
            string text = ((Control)TheProgram.MainForm.MessageBar).Controls.OfType<TextBox>().Single().Text;
            return text.Split('\n').Last().Trim();
        }

        /// <summary>
        /// A pipe route: the first pick starts it there, Back drops the start, the next pick starts
        /// again; the run to the following pick needs a material with pipe parts, so it is refused
        /// with the code's message, nothing is created and the start is let go. End keeps the
        /// panel's settings (the rack cover box, hidden for pipes, is not read).
        /// </summary>
        [Fact]
        public void PipeRunStartsAtThePickAndIsRefusedWithoutMaterial()
        {
            Document doc = TheProgram.NewDrawing();
            PipingCreate command = Start(doc, "Cmd.Facility.PipingCreate");
            SelectPoint select = (SelectPoint)command.SelectItem;

            Pick(command, new Point(0, 0, 3000));
            Assert.True(select.IsSetBasePoint);
            command.Back(false);
            Assert.False(select.IsSetBasePoint);

            Pick(command, new Point(100, 200, 3000));
            Assert.True(select.GetBasePoint().IsNear(new Point(100, 200, 3000)), select.GetBasePoint().ToString());
            Pick(command, new Point(5000, 200, 3000));
            Assert.Equal("部材がないため、ルートを作図できません", LastMessage());
            Assert.Empty(doc.Database.FindEntities().Values.OfType<FacilityEntity>());
            Assert.False(select.IsSetBasePoint);
            command.End();
        }

        /// <summary>
        /// An electric conduit route takes its material later than a pipe: the run reaches its
        /// container, which takes the panel's attributes, and is refused there (no parts), nothing
        /// created; a new start is taken after it.
        /// </summary>
        [Fact]
        public void ConduitRunReachesItsContainerAndIsRefusedWithoutParts()
        {
            Document doc = TheProgram.NewDrawing();
            PipingCreate command = Start(doc, "Cmd.Facility.PipingCreate.ElPipe");
            SelectPoint select = (SelectPoint)command.SelectItem;

            Pick(command, new Point(0, 0, 3000));
            Pick(command, new Point(5000, 0, 3000));
            Assert.Empty(doc.Database.FindEntities().Values.OfType<FacilityEntity>());
            Assert.False(select.IsSetBasePoint);
            Pick(command, new Point(0, 100, 3000));
            Assert.True(select.IsSetBasePoint);
            command.End();
        }
    }
}
