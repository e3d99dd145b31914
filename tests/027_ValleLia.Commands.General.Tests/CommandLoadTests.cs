using Xunit;

namespace ValleLia.Commands.General.Tests
{
    public class CommandLoadTests
    {
        /// <summary>
        /// The program reaches this part only by name: a command id "Cmd.General.X" loads the
        /// assembly ValleLia.Commands.General and creates its class X.
        /// </summary>
        [Fact]
        public void GeneralCommandsAreCreatedFromTheirIds()
        {
            Assert.IsType<LineCreate>(Command.CreateInstance("Cmd.General.LineCreate".Split('.')));
            Assert.IsType<RectangleCreate>(Command.CreateInstance("Cmd.General.RectangleCreate".Split('.')));
            Assert.IsType<ChartFormat>(Command.CreateInstance("Cmd.General.ChartFormat".Split('.')));
        }
    }
}
