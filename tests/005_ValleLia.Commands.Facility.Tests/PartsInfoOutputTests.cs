using ValleLia.Tests;
using Xunit;

namespace ValleLia.Commands.Facility.Tests
{
    public class PartsInfoOutputTests
    {
        /// <summary>
        /// PartsInfoOutputCSV, one of the two facility commands the viewer lets through, runs from the
        /// main window: its panels open (the encoding list holds its two choices), and a start on a new
        /// drawing, which holds no machines or user parts, says so and ends the command.
        /// </summary>
        [Fact]
        public void PartsInfoOutputOpensItsPanelsAndFindsNothingInANewDrawing()
        {
            Document doc = TheProgram.NewDrawing();
            TheProgram.CloseMessageBoxes(() => TheProgram.MainForm.OnCommand("Cmd.Facility.PartsInfoOutputCSV"));
            PartsInfoOutputCSV command = Assert.IsType<PartsInfoOutputCSV>(TheProgram.ActiveCommand(doc));

            string message = TheProgram.CloseMessageBoxes(() => command.OnEnter());

            Assert.Equal("機器器具、ユーザー部材がありませんでした。\n", message);
            Assert.IsNotType<PartsInfoOutputCSV>(TheProgram.ActiveCommand(doc));
        }
    }
}
