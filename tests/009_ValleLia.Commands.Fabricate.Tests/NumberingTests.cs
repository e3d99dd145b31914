using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using Xunit;

namespace ValleLia.Commands.Fabricate.Tests
{
    public class NumberingTests
    {
        /// <summary>
        /// Charts and lists show the numbering in key order: by name (numbers inside a name taken as
        /// numbers), then by the number as a number, so A-2 comes before A-10 and A2 before A10.
        /// </summary>
        [Fact]
        public void KeysSortByNameThenByNumber()
        {
            var keys = new List<NumberingKey>
            {
                new NumberingKey("B", 1), new NumberingKey("A", 10), new NumberingKey("A10", 1),
                new NumberingKey("A", 2), new NumberingKey("A2", 1),
            };
            keys.Sort();
            Assert.Equal(new[] { "A-2", "A-10", "A2-1", "A10-1", "B-1" }, keys.ConvertAll(k => k.NameAndNumber).ToArray());
        }

        /// <summary>
        /// A chart's viewports are named after their key, and the foreign document reads the key back
        /// from that name: the text parses to an equal key, and text without a number is refused.
        /// </summary>
        [Fact]
        public void KeyTextParsesBackToAnEqualKey()
        {
            NumberingKey parsed = null;
            Assert.True(NumberingKey.TryParse(new NumberingKey("SD", 12).NameAndNumber, ref parsed));
            Assert.Equal(new NumberingKey("SD", 12), parsed);
            Assert.Contains(parsed, new HashSet<NumberingKey> { new NumberingKey("SD", 12) });
            Assert.NotEqual(new NumberingKey("SD", 1), parsed);

            NumberingKey unchanged = null;
            Assert.False(NumberingKey.TryParse("SD", ref unchanged));
            Assert.False(NumberingKey.TryParse("SD-x", ref unchanged));
            Assert.Null(unchanged);
        }

        /// <summary>
        /// The save dialogs output only the keys ticked in the list: the filtered dictionary keeps
        /// those keys with their blocks and drops the rest.
        /// </summary>
        [Fact]
        public void FilteredDictionaryKeepsOnlyTheTickedKeys()
        {
            var dictionary = new NumberingDictionary();
            NumberingBlock first = new NumberingBlock();
            dictionary.AddBlock(new NumberingKey("A", 2), first);
            dictionary.AddBlock(new NumberingKey("A", 2), new NumberingBlock());
            dictionary.AddBlock(new NumberingKey("A", 1), new NumberingBlock());
            dictionary.AddBlock(new NumberingKey("B", 1), new NumberingBlock());

            NumberingDictionary filtered = dictionary.GetFilteredDictionary(new HashSet<NumberingKey> { new NumberingKey("A", 2), new NumberingKey("B", 1) });

            Assert.Equal(new[] { "A-2", "B-1" }, new List<NumberingKey>(filtered.SortedKeys).ConvertAll(k => k.NameAndNumber).ToArray());
            Assert.Same(first, filtered[new NumberingKey("A", 2)]);
            Assert.Equal(2, filtered.get_BlockList(new NumberingKey("A", 2)).Count);
            Assert.False(filtered.ContainsBlock(new NumberingKey("A", 1)));
        }
    
        /// <summary>
        /// Each part is numbered with its own kind of run, decided by its type: pipes and their
        /// valves and joints with the pipes, round and spiral ducts with the spiral ducts,
        /// rectangular ducts with the ducts; a type of no kind (an electric conduit) is never numbered.
        /// </summary>
        [Fact]
        public void PartsTakeTheNumberingKindOfTheirType()
        {
            Database database = new Database((Document)null);
            database.BeginBackup("Test");
            NumberingKind KindOf(string entityType)
            {
                Pipe part = (Pipe)database.CreateEntity(typeof(Pipe));
                part.EntityTypeName = entityType;
                return NumberingUtility.GetNumberingKind(part);
            }

            Assert.Equal(NumberingKind.Pipe, KindOf("Facility.Pipe.Pipe"));
            Assert.Equal(NumberingKind.Pipe, KindOf("Facility.Valve.Valve"));
            Assert.Equal(NumberingKind.SpiralDuct, KindOf("Facility.Pipe.SpiralDuct"));
            Assert.Equal(NumberingKind.SpiralDuct, KindOf("Facility.Joint.SpiralDuctJoint"));
            Assert.Equal(NumberingKind.RectDuct, KindOf("Facility.Duct.Duct"));
            Assert.Equal(NumberingKind.Unknown, KindOf("Facility.Pipe.ElPipe"));
        }
    }
}
