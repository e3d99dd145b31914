/*
 * Checks how SupportInsertItem reads a support insert key: the bracketed suffix picks the frame
 * class, and the number after the underscore gives the ID.
 */
using ValleLia.Entities;
using Xunit;

namespace ValleLia.Entities.Tests
{
    public class SupportInsertItemTests
    {
        [Theory]
        [InlineData("Insert_2(1)[BeamWall]", SupportInsertFrameClass.Beam)]
        [InlineData("Insert_2(1)[Floor]", SupportInsertFrameClass.Floor)]
        [InlineData("Insert_2(1)[Wall]", SupportInsertFrameClass.Wall)]
        [InlineData("Insert_2(1)[beam]", SupportInsertFrameClass.Unknown)]
        public void FrameClassComesFromTheKey(string key, SupportInsertFrameClass expected)
        {
            // The suffix match is case-sensitive, so [beam] gives Unknown, while [BeamWall] still
            // counts as Beam.
            Assert.Equal(expected, SupportInsertItem.CreateFrameClass(key));
        }

        [Theory]
        [InlineData("Insert_12(3)", (short)12)]
        [InlineData("Insert(3)", (short)0)]
        [InlineData("Insert_12", (short)0)]
        public void IdIsTheNumberBeforeTheBracket(string key, short expected)
        {
            // The ID needs both the underscore and the opening bracket; if either is absent the
            // result is 0.
            Assert.Equal(expected, SupportInsertItem.CreateID(key));
        }
    }
}
