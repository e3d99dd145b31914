/*
 * Checks how MoveFocusByEnterKeyGroupList picks the control that Enter moves to. Controls are
 * added with an optional group number, GetNext looks only within the current control's group in
 * the order of adding and skips disabled controls, and the ref num both reports the outcome and,
 * at -1, stops the search.
 */
using System.Windows.Forms;
using ValleLia.Forms;
using Xunit;

namespace ValleLia.Forms.Controls.Tests
{
    public class MoveFocusByEnterKeyGroupListTests
    {
        [Fact]
        public void EnterMovesInTheOrderOfAddingWithinOneGroup()
        {
            var a = new TextBox(); var b = new TextBox(); var c = new TextBox(); var d = new TextBox();
            var list = new MoveFocusByEnterKeyGroupList();
            list.Add(a, 0);
            list.Add(c, 1);
            list.Add(b, 0);
            list.Add(d, 1);
            int num = 0;

            // a and b share group 0 and c and d share group 1, so interleaved adding still pairs
            // them.
            Assert.Same(b, list.GetNext(a, ref num));
            Assert.Same(d, list.GetNext(c, ref num));
            Assert.Equal(0, num);
        }

        [Fact]
        public void EnterSkipsADisabledControl()
        {
            var a = new TextBox(); var b = new TextBox { Enabled = false }; var c = new TextBox();
            var list = new MoveFocusByEnterKeyGroupList();
            list.Add(a); list.Add(b); list.Add(c);
            int num = 0;

            Assert.Same(c, list.GetNext(a, ref num));
        }

        [Theory]
        [InlineData(true, 0)]
        [InlineData(false, -1)]
        public void TheLastControlLeavesTheKeyToTheEndControlOrLetsItThrough(bool withEndControl, int expectedNum)
        {
            var a = new TextBox(); var ok = new Button();
            var list = new MoveFocusByEnterKeyGroupList();
            list.Add(a);
            if (withEndControl) list.SetEndFocusControl(ok);
            int num = 0;

            // Past the last control GetNext returns null. num stays 0 when an end control is set
            // and becomes -1 when none is.
            Assert.Null(list.GetNext(a, ref num));
            Assert.Equal(expectedNum, num);
            Assert.Same(withEndControl ? ok : null, list.GetEndFocusControl());
        }

        [Fact]
        public void AnUnknownControlOrAStoppedSearchGivesNothing()
        {
            var a = new TextBox(); var b = new TextBox();
            var list = new MoveFocusByEnterKeyGroupList();
            list.Add(a); list.Add(b);
            int num = 0;
            Assert.Null(list.GetNext(new TextBox(), ref num));
            Assert.Equal(0, num);

            num = -1;
            // Starting with num at -1 gives null even for a known control.
            Assert.Null(list.GetNext(a, ref num));
        }
    }
}
