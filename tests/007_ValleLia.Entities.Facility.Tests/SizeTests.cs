/*
 * Checks how Size parses '|'-separated plan-size text for a rectangular duct and for a three-pipe
 * refrigerant category, and which value a Size keeps when it gets no text.
 */
using ValleLia.Entities.FacilityItems;
using Xunit;

namespace ValleLia.Entities.Facility.Tests
{
    public class SizeTests
    {
        [Fact]
        public void PlanSizeTextGivesRectangularDuctSidesAndSwaps()
        {
            Size size = new Size();
            size.Category = Size.sizeRectDuctCategory;
            // The first number becomes W and the second becomes H, and Area is their product: 500
            // × 400 = 200000.
            size.SetPlanSize("500|400");

            Assert.Equal(SizeType.RectDuct, size.Type);
            Assert.Equal(500, size.W);
            Assert.Equal(400, size.H);
            Assert.Equal(500 * 400, size.Area);
            Assert.Equal("500×400", size.ToString());

            size.SwapWHSize();
            Assert.Equal(400, size.W);
            Assert.Equal(500, size.H);
        }

        [Fact]
        public void PlanSizeTextGivesTripleRefrigerantPipesAndDefaults()
        {
            Size triple = new Size();
            triple.Category = Size.sizeRefrigerantPipe3Category;
            triple.SetPlanSize("19.1|15.9|9.5");
            Assert.Equal(19.1, triple.GasInside, 3);
            // The text lists the second gas pipe before the liquid pipe.
            Assert.Equal(15.9, triple.Gas2Inside, 3);
            Assert.Equal(9.5, triple.LiquidInside, 3);
            // ToString prints the first gas pipe and then, in brackets, the liquid pipe before the
            // second gas pipe, which is the reverse of their order in the input text.
            Assert.Equal("19.1(9.5,15.9)", triple.ToString());

            // No text: a steel pipe takes the 50 it starts from.
            Size pipe = new Size();
            pipe.SetPlanSize(null);
            Assert.Equal(50, pipe.Value1);
        }
    }
}
