using Xunit;

namespace ValleLia.Commands.Fabricate.Tests
{
    public class CommandLoadTests
    {
        /// <summary>
        /// The program reaches this part only by name: "Cmd.Fabricate.X" loads the assembly
        /// ValleLia.Commands.Fabricate and creates its class X (the chart save commands through
        /// their Copy base).
        /// </summary>
        [Fact]
        public void FabricateCommandsAreCreatedFromTheirIds()
        {
            Assert.IsType<Numbering>(Command.CreateInstance("Cmd.Fabricate.Numbering".Split('.')));
            Assert.IsType<PipeUnitChartSave>(Command.CreateInstance("Cmd.Fabricate.PipeUnitChartSave".Split('.')));
            Assert.IsType<SpiralDuctUnitChartSave>(Command.CreateInstance("Cmd.Fabricate.SpiralDuctUnitChartSave".Split('.')));
            Assert.IsType<SpiralDuctExportList>(Command.CreateInstance("Cmd.Fabricate.SpiralDuctExportList".Split('.')));
        }
    }
}
