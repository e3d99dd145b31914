using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using ValleLia.Commands.Parts;
using ValleLia.Tools;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts.Tests
{
    /// <summary>
    /// Parts command repairs: duct and rack panels with nothing selected, the
    /// separator's outlet offsets and the bracket groups of the parts search.
    /// </summary>
    public class DuctAndRackPanelTests
    {
        /// <summary>
        /// A separator whose second pick lies on the swapped side and on an existing duct takes
        /// that outlet's height offset from the picked duct, not from the typed box.
        /// </summary>
        [Fact]
        public void SeparaterTakesTheOffsetOfASwappedPickOnADuct()
        {
            var ductParam = new SettingsProvider();
            ductParam.set_Double("Duct_H1", 400.0);
            ductParam.set_Double("_Duct_H2", 200.0);
            ductParam.set_Boolean("Connected2", true);
            ductParam.set_Boolean("Connected3", false);
            var points = new List<Point> { new Point(0.0, 0.0, 0.0), new Point(1000.0, 500.0, 0.0) };

            using (var panel = new DuctCtrlSeparater())
            {
                panel.Arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Normal);
                panel.SelectedConnectPoints(points, new Point(1.0, 0.0, 0.0), ductParam);
            }

            Assert.Equal(100.0, ductParam.GetDouble("Z3(ずれ)", double.NaN), 6);
        }

        /// <summary>
        /// A keyword search "( a ) b" looks for the words a and b only: the words of the group are
        /// not read a second time and the closing bracket is no search word.
        /// </summary>
        [Fact]
        public void SearchKeywordsReadABracketGroupOnce()
        {
            var dialog = (PartsSearchDialog)FormatterServices.GetUninitializedObject(typeof(PartsSearchDialog));
            MethodInfo create = typeof(PartsSearchDialog).GetMethod("CreateExpression",
                BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(List<string>), typeof(int), typeof(int) }, null);
            var keywords = new List<string> { "(", "a", ")", "b" };

            object expression = create.Invoke(dialog, new object[] { keywords, 0, keywords.Count - 1 });

            var words = new List<string>();
            CollectWords(expression, words);
            Assert.Equal(new[] { "a", "b" }, words);
        }

        private static void CollectWords(object expression, List<string> words)
        {
            if (expression == null)
            {
                return;
            }
            var value = expression.GetType().GetProperty("Value");
            if (value != null)
            {
                words.Add((string)value.GetValue(expression));
                return;
            }
            CollectWords(expression.GetType().GetProperty("Expression1").GetValue(expression), words);
            CollectWords(expression.GetType().GetProperty("Expression2").GetValue(expression), words);
        }

        /// <summary>
        /// The smoke vent panel with an empty parts list restores its last values without failing.
        /// </summary>
        [Fact]
        public void SmokePanelRestoresItsValuesWithAnEmptyList()
        {
            using (var panel = new DuctCtrlSmoke())
            {
                panel.Arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Normal);
                Assert.Null(Record.Exception(() => panel.AcquireParameters("DuctAndRackPanel.Smoke.")));
            }
        }

        /// <summary>
        /// A cable rack branch with no cover type chosen still hands its sizes to the command.
        /// </summary>
        [Fact]
        public void RackBranchGivesItsParametersWithNoCoverChosen()
        {
            using (var panel = new ElectricCtrlRackBranch())
            {
                panel.Arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Normal);
                SettingsProvider parameters = panel.GetSpotPartsParameters();

                Assert.False(parameters.ContainsKey("RackCoverType"));
                Assert.True(parameters.ContainsKey("W1"));
            }
        }
    }
}
