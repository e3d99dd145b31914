using ValleLia.Databases;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    public class RouteTextSeparatorAndMvNodeTests
    {
        private static RouteInfomationText UnlinkedTextWithLeader()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Test");
            RouteInfomationText text = (RouteInfomationText)db.CreateEntity(typeof(RouteInfomationText));
            text.HaveLine = true;
            text.LeadLineOffset = new Point(100, 50, 0);
            return text;
        }

        /// <summary>
        /// A route text with a moved leader and no linked element, scaled twice about its base
        /// point, gets a leader twice as long.
        /// </summary>
        [Fact]
        public void UnlinkedRouteTextWithLeaderScalesItsLeader()
        {
            RouteInfomationText text = UnlinkedTextWithLeader();

            text.Scale(new ScaleArg { BasePoint = new Point(0, 0, 0), Scale = 2.0 });

            Assert.Equal(200.0, text.LeadLineOffset.X, 3);
        }

        /// <summary>
        /// A route text with a moved leader and no linked element, mirrored in X about its base
        /// point, gets its leader mirrored.
        /// </summary>
        [Fact]
        public void UnlinkedRouteTextWithLeaderMirrorsItsLeader()
        {
            RouteInfomationText text = UnlinkedTextWithLeader();

            text.Reverse(new ReverseArg { BasePoint = new Point(0, 0, 0), ReverseX = true });

            Assert.Equal(-100.0, text.LeadLineOffset.X, 3);
        }
    }
}
