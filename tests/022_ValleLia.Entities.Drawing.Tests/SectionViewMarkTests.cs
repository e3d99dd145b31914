using ValleLia.Entities.Drawing;
using Xunit;

namespace ValleLia.Entities.Drawing.Tests
{
    /// <summary>
    /// The letters a section view mark shows at its two ends, taken from the name of the viewport
    /// it points at ("XXXX部 AA'-AA'"): the part after the last space, split at the dash.
    /// </summary>
    public class SectionViewMarkTests
    {
        [Fact]
        public void EndTextsComeFromTheViewportNameAroundTheDash()
        {
            Assert.Equal("A'", SectionViewMark.GetAutoTextStringL("断面部 A'-B'"));
            Assert.Equal("B'", SectionViewMark.GetAutoTextStringR("断面部 A'-B'"));

            // With several dashes the left end takes the first part and the right end the last.
            Assert.Equal("A", SectionViewMark.GetAutoTextStringL("A-B-C"));
            Assert.Equal("C", SectionViewMark.GetAutoTextStringR("A-B-C"));

            // A name without a dash gives no text.
            Assert.Equal("", SectionViewMark.GetAutoTextStringL("断面部 A"));
            Assert.Equal("", SectionViewMark.GetAutoTextStringR(null));
        }
    }
}
