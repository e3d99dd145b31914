/*
 * Checks the value boxes: TextBoxWithUnit's number parsing, the up-down box's limits,
 * ImageComboBox's item data, and HeightComboBox's history, connect flag and expression text.
 */
using Xunit;

namespace ValleLia.Forms.Controls.Tests
{
    public class ValueBoxTests
    {
        [Theory]
        [InlineData("12.5", 12.5)]
        [InlineData("-3", -3.0)]
        [InlineData("12mm", 0.0)]
        [InlineData("", 0.0)]
        public void TextBoxWithUnitReadsTheNumberOfItsText(string text, double expected)
        {
            var box = new TextBoxWithUnit { ValueType = ValueType.Double };

            box.Text = text;

            Assert.Equal(expected, box.ValueDouble);
            Assert.Equal(text.Length, box.TextLength);
        }

        [Theory]
        [InlineData(0, 10, 12.0, 10.0)]
        [InlineData(0, 10, -3.0, 0.0)]
        [InlineData(5, 0, -3.0, 5.0)]
        [InlineData(5, 0, 100.0, 100.0)]
        [InlineData(0, 0, -7.0, -7.0)]
        public void AnUpDownBoxClampsItsValueToTheLimits(int minimum, int maximum, double value, double expected)
        {
            var box = new TextBoxWithHeadline { Style = ValueBoxStyle.UpDownBox, ValueType = ValueType.Double, UpDownMinimum = minimum, UpDownMaximum = maximum };

            box.ValueDouble = value;

            Assert.Equal(expected, box.ValueDouble);
        }

        [Fact]
        public void AnImageComboBoxKeepsTheDataOfEachItemUntilCleared()
        {
            var box = new ImageComboBox();
            box.AddItem("a", "A", 1);
            box.AddItem("b", "B", "two");

            Assert.Equal("two", box.GetItemData(1));
            // An index with no item gives null rather than an exception.
            Assert.Null(box.GetItemData(2));

            box.Items.Clear();
            box.AddItem("c", "C", null);
            // Clearing the items also clears their data, so the new first item has null.
            Assert.Null(box.GetItemData(0));
        }

        [Fact]
        public void AHeightBoxKeepsTheNewestTenHeightsOnce()
        {
            var box = new HeightComboBox();
            for (int i = 1; i <= 12; i++) box.AddHistory(i * 100);

            box.AddHistory(500);

            // Twelve heights keep only 300 to 1200; adding 500 again moves it to the end rather
            // than storing it twice.
            Assert.Equal(new double[] { 300, 400, 600, 700, 800, 900, 1000, 1100, 1200, 500 }, box.GetHistories());
        }

        [Fact]
        public void AHeightBoxTakesTheConnectHeightOnlyWhenItMayAndReadsExpressions()
        {
            var box = new HeightComboBox();
            box.ConnectHeight = true;
            // ConnectHeight stays false until UseConnectHeight allows it.
            Assert.False(box.ConnectHeight);

            box.UseConnectHeight = true;
            box.ConnectHeight = true;
            Assert.True(box.ConnectHeight);
            Assert.Equal(0.0, box.RouteHeight);

            box.RouteHeightText = "1000+200";
            Assert.False(box.ConnectHeight);
            // The text is evaluated as an expression, 1000+200 giving 1200, and entering a height
            // clears ConnectHeight.
            Assert.Equal(1200.0, box.RouteHeight);
        }
    }
}
