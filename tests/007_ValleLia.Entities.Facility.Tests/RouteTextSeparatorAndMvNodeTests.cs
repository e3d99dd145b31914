using System.Collections.Generic;
using System.Runtime.Serialization;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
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

        /// <summary>
        /// A separator with no second outflow is exported with -1 as the construction of that
        /// missing fourth port.
        /// </summary>
        [Fact]
        public void SeparatorWithoutSecondOutflowExportsMinusOneConstruction()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Test");
            Separator separator = (Separator)db.CreateEntity(typeof(Separator));
            separator.ChainedItems.Add(new ChainedItem { No = 1, Point = new Point(0, 0, 0), Vector = -Point.XVector, Normal = Point.ZVector });
            separator.ChainedItems.Add(new ChainedItem { No = 2, Point = new Point(100, 50, 0), Vector = Point.YVector, Normal = Point.ZVector });
            separator.ChainedItems.Add(new ChainedItem { No = 3, Point = new Point(200, 0, 0), Vector = Point.XVector, Normal = Point.ZVector });
            // The export file is made without its constructor, which reads a spec list this test
            // has not got; an empty construction table gives every port code "0".
            CEQExportFile file = (CEQExportFile)FormatterServices.GetUninitializedObject(typeof(CEQExportFile));
            file.Constructions = new Dictionary<string, string>();
            file.EntityInfoDict = new Dictionary<uint, CEQExportEntityInfo> { { separator.ExternalID, new CEQExportEntityInfo() } };
            file.EntityInfoDict[separator.ExternalID].Items[separator.ID] = new CEQExportItem { ID = separator.ID, BlockNoFull = "1" };
            file.FileVersion = 7;

            string[] format = separator.GetCEQFormat(file);

            Assert.Equal("0,0,0,-1", format[32]);
        }
    }
}
