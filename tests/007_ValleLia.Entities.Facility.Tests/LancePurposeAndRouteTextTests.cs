using System.Collections.Generic;
using System.Reflection;
using ValleLia.Databases;
using Xunit;

namespace ValleLia.Entities.Facility.Tests
{
    public class LancePurposeAndRouteTextTests
    {
        /// <summary>
        /// A stand pipe lance copied from one without single scales overlaps its original.
        /// </summary>
        [Fact]
        public void StandPipeLanceCopyOverlapsItsOriginal()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Test");
            StandPipeLance source = (StandPipeLance)db.CreateEntity(typeof(StandPipeLance));
            StandPipeLance copy = (StandPipeLance)db.CreateEntity(typeof(StandPipeLance));
            copy.Copy(source);

            Assert.True(copy.IsNearShapeForOverlapEntity(source));
        }

        /// <summary>
        /// A purpose whose pipe insulation table has an extra size is not equal to one without it.
        /// </summary>
        [Fact]
        public void PurposeWithAnExtraInsulationSizeIsNotEqual()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Test");
            Purpose before = (Purpose)db.CreateEntity(typeof(Purpose));
            Purpose after = (Purpose)db.CreateEntity(typeof(Purpose));
            before.PipeThermalInsulationThicknessDic = new Dictionary<double, double> { { 20.0, 20.0 }, { 50.0, 25.0 } };
            after.PipeThermalInsulationThicknessDic = new Dictionary<double, double> { { 20.0, 20.0 } };

            Assert.False(before.EqualsWithoutSubset(after));
        }

        /// <summary>
        /// A route text with two links into one external drawing counts both, so an index loop
        /// over the count reaches the last of them.
        /// </summary>
        [Fact]
        public void RouteTextCountsEveryExternalLink()
        {
            Database db = new Database((Document)null);
            db.BeginBackup("Test");
            RouteInfomationText text = (RouteInfomationText)db.CreateEntity(typeof(RouteInfomationText));
            Dictionary<uint, List<LinkageItem>> links = new Dictionary<uint, List<LinkageItem>>
            {
                { 5u, new List<LinkageItem> { new LinkageItem { Name = "RouteInfomationLink", ID = 10u }, new LinkageItem { Name = "LinkageStandPipeEntity", ID = 11u } } }
            };
            typeof(RouteInfomationText).GetField("externalLinkageItemDict", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(text, links);

            int count = text.CountLinkageItemWithExternal();
            uint externalID = 0;
            Assert.Equal(text.CountLinkageItem() + 2, count);
            Assert.Equal(11u, text.GetLinkageItemWithExternal(count - 1, ref externalID).ID);
        }
    }
}
