using System;
using ValleLia.Entities.FacilityItems;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    public class ChainedItemsTests
    {
        private static ChainedItem Item(short no, Point point, Point vector)
        {
            ChainedItem item = new ChainedItem();
            item.No = no;
            item.Point = point;
            item.Vector = vector;
            return item;
        }

        [Fact]
        public void ItemsAreKeptByNumberAndMoveTogether()
        {
            ChainedItems items = new ChainedItems();
            items.Add(Item(1, new Point(0, 0, 0), Point.XVector));
            items.Add(Item(2, new Point(1000, 0, 0), -Point.XVector));
            // A second item under a number already held is not taken; number 0 is refused.
            items.Add(Item(2, new Point(5, 5, 5), Point.ZVector));
            Assert.Throws<Exception>(() => items.Add(Item(0, new Point(), Point.XVector)));

            items.Move(new Point(0, 0, 300));
            Assert.Equal(2, items.Count);
            Assert.True(items[(short)2].Point.IsNear(new Point(1000, 0, 300)));
        }

        [Fact]
        public void VerticalSymbolItemIsTheHorizontalEndOfAnElbowUpward()
        {
            // An elbow turning a horizontal run upward: the end that is not along the line of
            // sight is the one its plan symbol is drawn from.
            ChainedItems elbow = new ChainedItems();
            elbow.Add(Item(1, new Point(0, 0, 0), -Point.XVector));
            elbow.Add(Item(2, new Point(0, 0, 0), Point.ZVector));
            ChainedItem item = elbow.GetVerticalSymbolItem(Point.ZVector);
            Assert.NotNull(item);
            Assert.Equal(1, item.No);

            // A run that stays level has no vertical symbol.
            ChainedItems straight = new ChainedItems();
            straight.Add(Item(1, new Point(0, 0, 0), -Point.XVector));
            straight.Add(Item(2, new Point(1000, 0, 0), Point.XVector));
            Assert.Null(straight.GetVerticalSymbolItem(Point.ZVector));
        }
    }
}
