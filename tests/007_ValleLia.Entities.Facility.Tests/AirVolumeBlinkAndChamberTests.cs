using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility.Tests
{
    public class AirVolumeBlinkAndChamberTests
    {
        /// <summary>
        /// A level air volume box 400 high: its top at 3000 puts the centre line at 2800, its
        /// bottom at 3000 puts it at 3200.
        /// </summary>
        [Fact]
        public void AirVolumeTopAndBottomBasesGiveOppositeFaces()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            AirVolume box = (AirVolume)db.CreateEntity(typeof(AirVolume));
            box.Data = new List<object> { 1000.0, 400.0, 400.0 };
            box.ChainedItems.Add(new ChainedItem { No = 1, Point = new Point(0, 0, 0), Vector = -Point.XVector, Normal = Point.ZVector });
            box.ChainedItems.Add(new ChainedItem { No = 2, Point = new Point(1000, 0, 0), Vector = Point.XVector, Normal = Point.ZVector });

            Assert.Equal(2800.0, box.GetBaseHeight((int)HeightBaseCode.Top, 3000.0), 3);
            Assert.Equal(3200.0, box.GetBaseHeight((int)HeightBaseCode.Bottom, 3000.0), 3);
        }

        /// <summary>
        /// A partition text copied along with the pipe it reads from links to the pipe's copy.
        /// </summary>
        [Fact]
        public void BlinkPartitionTextLinkFollowsTheCopiedEntity()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Pipe pipe = (Pipe)db.CreateEntity(typeof(Pipe));
            BlinkPartitionText text = (BlinkPartitionText)db.CreateEntity(typeof(BlinkPartitionText));
            text.StringFormat = StringConvert.JoinStringFormat("TextLink0", pipe.ID.ToString(), "Entity.Name", "", "A");

            ReplacedInformation info = new ReplacedInformation();
            info.Dictionary[pipe.ID] = pipe.ID + 100;
            text.ReplacedEntityID(info);

            Assert.Equal((pipe.ID + 100).ToString(), StringConvert.DivStringFormat(text.StringFormat)[0].EntityID);
        }

        /// <summary>
        /// Turning a chamber round through its parameters is reported as done.
        /// </summary>
        [Fact]
        public void ChamberTakesThePartsReverseParameter()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Chamber chamber = (Chamber)db.CreateEntity(typeof(Chamber));

            Assert.True(chamber.SetParameter("PartsReverse", "True"));
            Assert.True(chamber.PartsAlignmentInfo.ReverseX);
        }
    }
}
