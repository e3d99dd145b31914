/*
 * Checks how CommandInfos loads command definitions from XML. Only CommandInfo elements that have
 * an ID and sit inside a Category are kept. Each entry takes its category's name. An entry's
 * Options are checked against the application's option list to decide whether it is disabled.
 */
using System.IO;
using System.Text;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tools.Tests
{
    public class CommandInfosTests
    {
        /// <summary>
        /// Has five elements that look like commands, but only the two with an ID inside the
        /// Category should load. The one without an ID, the Other element and the one outside any
        /// Category are all skipped.
        /// </summary>
        private const string Xml =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<Commands>" +
            "<Category Name=\"配管\">" +
            "<CommandInfo ID=\"Cmd.Facility.PipingCreate\" Name=\"配管作成\" Flags=\"Recent,ShortcutKey\" />" +
            "<CommandInfo ID=\"Cmd.Facility.DuctCreate\" Name=\"ダクト作成\" Options=\"Duct\" Flags=\"Library\" />" +
            "<CommandInfo Name=\"IDなし\" />" +
            "<Other ID=\"Cmd.Skip\" />" +
            "</Category>" +
            "<CommandInfo ID=\"Cmd.OutsideCategory\" />" +
            "</Commands>";

        /// <summary>
        /// Builds the application option list from the given strings and asserts that Load reports
        /// success.
        /// </summary>
        private static CommandInfos Load(string xml, params string[] options)
        {
            var appOptions = new ValleLia.Tools.StringCollection();
            foreach (string option in options) appOptions.Add(option);
            var infos = new CommandInfos();
            Assert.True(infos.Load(new MemoryStream(Encoding.UTF8.GetBytes(xml)), appOptions));
            return infos;
        }

        [Fact]
        public void LoadReadsCommandsOfEachCategory()
        {
            // "Duct" is passed so that the DuctCreate entry, whose Options is "Duct", stays
            // enabled and keeps its Library flag.
            CommandInfos infos = Load(Xml, "Duct");
            CommandInfo piping = infos["Cmd.Facility.PipingCreate"];
            Assert.NotNull(piping);
            Assert.Equal("配管", piping.Category);
            Assert.Equal("配管作成", piping.Name);
            Assert.True(piping.ShortcutKey);
            Assert.False(piping.Library);
            Assert.True(infos["Cmd.Facility.DuctCreate"].Library);
            Assert.Equal(2, infos.Keys.Count);
            Assert.False(infos.Contains("Cmd.Skip"));
            Assert.False(infos.Contains("Cmd.OutsideCategory"));
            // A null key returns null instead of throwing.
            Assert.Null(infos[null]);
        }

        /// <summary>
        /// Traced from the cases: every plain option must be present in the application options,
        /// and every "!"-prefixed one must be absent. For example, "A,!B" with A and B present is
        /// disabled because B is present.
        /// </summary>
        [Theory]
        [InlineData("A", new[] { "A" }, false)]
        [InlineData("A", new string[0], true)]
        [InlineData("A,!B", new[] { "A", "B" }, true)]
        [InlineData("!B", new[] { "A" }, false)]
        public void OptionsDecideWhetherACommandIsDisabled(string options, string[] appOptions, bool disabled)
        {
            string xml = "<Commands><Category Name=\"C\"><CommandInfo ID=\"Cmd.X\" Options=\"" + options + "\" Flags=\"Library\" /></Category></Commands>";
            CommandInfo info = Load(xml, appOptions)["Cmd.X"];
            Assert.Equal(disabled, info.Disabled);
            // A disabled command loses the Library flag it was given in Flags.
            Assert.Equal(!disabled, info.Library);
        }
    }
}
