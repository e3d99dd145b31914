using Xunit;

namespace ValleLia.Commands.Debug.Tests
{
    public class CommandLoadTests
    {
        /// <summary>
        /// The program reaches this part only by name: a command id "Cmd.Debug.X" loads the
        /// assembly ValleLia.Commands.Debug and creates its class X.
        /// </summary>
        [Fact]
        public void DebugCommandsAreCreatedFromTheirIds()
        {
            Assert.IsType<GuidChecker>(Command.CreateInstance("Cmd.Debug.GuidChecker".Split('.')));
            Assert.IsType<GuidDuplicates>(Command.CreateInstance("Cmd.Debug.GuidDuplicates".Split('.')));
            Assert.IsType<CreateDefaultPinList>(Command.CreateInstance("Cmd.Debug.CreateDefaultPinList".Split('.')));
            Assert.IsType<FindParentEntities>(Command.CreateInstance("Cmd.Debug.FindParentEntities".Split('.')));
        }
    }
}
