using System;
using ValleLia.Forms;
using Xunit;

namespace ValleLia.Commands.Tests
{
    /// <summary>A command of this assembly, whose name (ValleLia.Commands.Tests) makes "Tests" its command group.</summary>
    public class Probe : Command
    {
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        /// <summary>The command's menu state: greyed out while no drawing is open.</summary>
        public static void OnCommandStatus(string[] cmd, string[] args, ValleLia.Databases.Database database, SelectEntity selectEntity, ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = database != null;
        }
    }

    public class CommandTests
    {
        [Fact]
        public void CreateInstanceLoadsTheCommandNamedByItsId()
        {
            // The program's command assemblies lie beside it; under the test runner this one is
            // found through the resolver.
            ResolveEventHandler resolve = (s, e) => e.Name.StartsWith("ValleLia.Commands.Tests,") ? typeof(Probe).Assembly : null;
            AppDomain.CurrentDomain.AssemblyResolve += resolve;
            try
            {
                Command command = Command.CreateInstance("Cmd.Tests.Probe".Split('.'));
                Assert.IsType<Probe>(command);

                // The menu state comes from the command class's static OnCommandStatus; an unknown
                // class or a too short id answers false and leaves the state alone.
                ValleLia.Tools.CommandStatus status = new ValleLia.Tools.CommandStatus();
                status.Enabled = true;
                Assert.True(Command.OnCommandStatus("Cmd.Tests.Probe".Split('.'), new string[0], null, null, status));
                Assert.False(status.Enabled);
                status.Enabled = true;
                Assert.False(Command.OnCommandStatus("Cmd.Tests.Nothing".Split('.'), new string[0], null, null, status));
                Assert.False(Command.OnCommandStatus("Cmd.Tests".Split('.'), new string[0], null, null, status));
                Assert.True(status.Enabled);
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= resolve;
            }
        }
    }
}
