using Xunit;

namespace ValleLia.Commands.Common.Tests
{
    public class CommandLoadTests
    {
        /// <summary>
        /// The program reaches this part only by name: a command id "Cmd.Common.X" loads the
        /// assembly ValleLia.Commands.Common and creates its class X.
        /// </summary>
        [Fact]
        public void CommonCommandsAreCreatedFromTheirIds()
        {
            Assert.IsType<Move>(Command.CreateInstance("Cmd.Common.Move".Split('.')));
            Assert.IsType<Rotate>(Command.CreateInstance("Cmd.Common.Rotate".Split('.')));
            Assert.IsType<Paste>(Command.CreateInstance("Cmd.Common.Paste".Split('.')));
            Assert.IsType<GroupSet>(Command.CreateInstance("Cmd.Common.GroupSet".Split('.')));
        }
    }
}
