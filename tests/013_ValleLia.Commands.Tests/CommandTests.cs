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
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= resolve;
            }
        }
    }
}
