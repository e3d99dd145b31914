using ValleLia.Databases;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Databases.Tests
{
    public class FormulaTests
    {
        /// <summary>
        /// A part's size formulas: one "Prim." formula of two values is not a size and is left
        /// out, while the formulas after it are still worked out.
        /// </summary>
        [Fact]
        public void AFormulaOfTwoValuesLeavesTheFollowingFormulasWorkedOut()
        {
            PartsDatas datas = new PartsDatas();
            datas.SetValue("Prim.Width", "100");
            datas.SetValue("Prim.Offset", "1,2");
            datas.SetValue("Prim.Height", "50*2");
            datas.SetValue("Prim.Origin", "0,0,10");

            SettingsProvider parameters = datas.GetParametricParameter(new SettingsProvider());

            Assert.Equal("100", parameters["Prim.Width"]);
            Assert.False(parameters.ContainsKey("Prim.Offset"));
            Assert.Equal("100", parameters["Prim.Height"]);
            Assert.Equal("0,0,10", parameters["Prim.Origin"]);
        }
    }
}
