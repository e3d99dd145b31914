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
            Assert.Null(box.GetItemData(2));

            box.Items.Clear();
            box.AddItem("c", "C", null);
            Assert.Null(box.GetItemData(0));
        }
    }
}
