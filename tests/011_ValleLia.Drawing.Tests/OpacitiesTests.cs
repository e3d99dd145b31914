/*
 * Checks Opacities, the per-layer opacity values with 100 as full, and ExternalOpacities, which
 * holds one such set per reference and compares sets by their content.
 */
using ValleLia.Drawing;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// Layer opacities of the external references: equal when every reference holds the same
    /// opacity for the same layers.
    /// </summary>
    public class OpacitiesTests
    {
        /// <summary>
        /// Builds the opacities for reference 2 with layer 4 at the given value and layer 9 at 100.
        /// Each call makes new objects, so Equals has to compare contents rather than identity.
        /// </summary>
        private static ExternalOpacities Create(short opacity)
        {
            var opacities = new Opacities();
            opacities[4] = opacity;
            opacities[9] = 100;
            var external = new ExternalOpacities();
            external.Add(2, opacities);
            return external;
        }

        [Fact]
        public void SameOpacitiesInSeparateSetsAreEqualAndAChangeIsSeen()
        {
            ExternalOpacities external = Create(40);

            Assert.True(external.Equals(Create(40)));
            Assert.False(external.Equals(Create(60)));
            Assert.True(external.Equals(external.Clone()));
        }

        [Fact]
        public void OpacityIsKeptBetweenZeroAndFullOnly()
        {
            var opacities = new Opacities();
            // The value -5 is clamped to 0. Full opacity, 100, is not stored as an entry, so Count
            // is 1 even though two layers were set.
            opacities[1] = -5;
            opacities[2] = 100;

            Assert.Equal(0, opacities[1]);
            Assert.Equal(100, opacities[2]);
            Assert.Equal(1, opacities.Count);
        }
    }
}
