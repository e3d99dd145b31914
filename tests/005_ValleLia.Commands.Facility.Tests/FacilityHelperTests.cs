using System;
using System.Collections.Generic;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;
using Point = ValleLia.Math.Point;
using Utils = ValleLia.Commands.Facility.AutomaticShaftRouteCreateUtils;

namespace ValleLia.Commands.Facility.Tests
{
    /// <summary>
    /// Results of facility helpers that a user meets: the stem conversion dialog's OK with no
    /// folder chosen, the vertical runs of the shaft route command, the depth given to an automatic
    /// cell joined to a sloped pipe.
    /// </summary>
    public class FacilityHelperTests
    {
        private static object Invoke(Type type, object target, string name, params object[] args)
        {
            MethodInfo method = type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            return method.Invoke(target, args);
        }

        /// <summary>
        /// OK is enabled before any folder is chosen (first use, saved path not found): the dialog
        /// then gives no stem files, which the command reports, rather than failing.
        /// </summary>
        [Fact]
        public void StemConversionDialogWithNoFolderChosenGivesNoFiles()
        {
            TheProgram.NewDrawing();
            using (var dialog = new ConvertStemToUserPartsDialog(ValleLia.Application.StemTable))
            {
                Assert.Empty(dialog.GetSelectedItems());
            }
        }

        /// <summary>
        /// A flow linked up from the first floor into the second of three makes one vertical run; it
        /// is handed on lower end first, as the route builder reads it, so the run is not dropped.
        /// </summary>
        [Fact]
        public void ShaftRunSpanningTwoFloorsIsGivenLowerEndFirst()
        {
            Document doc = TheProgram.NewDrawing();
            doc.FloorHeightSetting.AddFloor("1FL", 0.0);
            doc.FloorHeightSetting.AddFloor("2FL", 4000.0);
            doc.FloorHeightSetting.AddFloor("3FL", 8000.0);
            int floorCount = 3;
            var cells = new Utils.FlowCellTable(1, floorCount);
            cells[0, 0] = AutomaticShaftRouteCreateFlowCellType.OpenUpperLink;
            cells[0, 1] = AutomaticShaftRouteCreateFlowCellType.OpenLowerLink;
            var flow = new Utils.FlowItem(doc, null, cells);

            var runs = (List<Tuple<System.Drawing.Point, System.Drawing.Point>>)Invoke(typeof(Utils), null,
                "CreateShaftLineList", doc, new Utils.RoomCellTable(1, floorCount), flow);

            Tuple<System.Drawing.Point, System.Drawing.Point> run = Assert.Single(runs);
            Assert.True(run.Item1.Y < run.Item2.Y, run.ToString());
        }

        /// <summary>
        /// An automatic cell facing a pipe on a 2/100 slope changes height only by the offset along
        /// the run: 300 along and 200 across give 6.
        /// </summary>
        [Fact]
        public void CellDepthFollowsTheSlopeAlongTheRunOnly()
        {
            var connect = new Connect();
            Point slope = new Point(1000, 0, 20);

            double along = (double)Invoke(typeof(Connect), connect, "GetPartsCellDepthChangeHeight",
                new Point(0, 0, 0), new Point(300, 0, 0), slope);
            double alongAndAcross = (double)Invoke(typeof(Connect), connect, "GetPartsCellDepthChangeHeight",
                new Point(0, 0, 0), new Point(300, 200, 0), slope);

            Assert.Equal(6.0, along, 6);
            Assert.Equal(6.0, alongAndAcross, 6);
        }
    }
}
