using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using ValleLia.Math;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tools.Tests
{
    /// <summary>
    /// Repairs in ValleLia.Tools: a renamed static pressure row, boundary
    /// points of an empty set, oversize weights over a save, utilization factors and XML points
    /// under a comma culture and standard slopes of imported pipes.
    /// </summary>
    public class StaticPressureAndWeightTests
    {
        /// <summary>
        /// A row grouped from renamed results reports the rename, so it is saved with the interval.
        /// </summary>
        [Fact]
        public void StaticPressureResultSumReportsTheRenameOfItsResults()
        {
            var result = new StaticPressureResult();
            result.ObjectName = "SA-1";
            var sum = new StaticPressureResultSum(result);
            sum.OverwriteName("Main");

            Assert.True(sum.IsOverwritedName());
            Assert.True(new StaticPressureResultSum(result).IsOverwritedName());
            Assert.Equal("Main", new StaticPressureResultSum(result).DisplayName);
        }

        /// <summary>
        /// Asking a set without sections for its first boundary gives no point instead of a throw.
        /// </summary>
        [Fact]
        public void StaticPressureSetWithoutSectionsHasNoBoundaryPoint()
        {
            var set = new StaticPressureSet();
            var points = new List<IntervalPoint>();

            Assert.False(set.GetIntervalPoint(0, points));
            Assert.Empty(points);
        }

        /// <summary>
        /// An oversize weight of a folder without a custom-size table comes back after Save and Load.
        /// </summary>
        [Fact]
        public void WeightSettingsKeepAnOversizeWeightWithoutSizeTableOverSaveAndLoad()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ws_" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string file = Path.Combine(folder, "weight.xml");
                var saved = new WeightSettings();
                saved.set_CustomOverSizeDuct("duct-folder", 12.5);
                saved.set_CustomOverSizeElectric("tray-folder", 7.25);
                Assert.True(saved.Save(file));

                var loaded = new WeightSettings();
                Assert.True(loaded.Load(file));

                Assert.Equal(12.5, loaded.get_CustomOverSizeDuct("duct-folder"));
                Assert.Equal(7.25, loaded.get_CustomOverSizeElectric("tray-folder"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A table written as text under a culture with a decimal comma parses back to the same values.
        /// </summary>
        [Fact]
        public void UtilizationFactorTextParsesBackUnderADecimalCommaCulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var factor = new UtilizationFactor();
                factor[0, 0] = 0.55;
                factor[11, 16] = 1.25;

                UtilizationFactor parsed = UtilizationFactor.Parse(factor.ToString());

                Assert.NotNull(parsed);
                Assert.Equal(0.55, parsed[0, 0]);
                Assert.Equal(1.25, parsed[11, 16]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        /// <summary>
        /// A point saved under a culture with a decimal comma loads the same under one with a dot.
        /// </summary>
        [Fact]
        public void PointSavedUnderADecimalCommaCultureLoadsTheSameUnderADot()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var element = Xml.CreatePointFXmlElement(Xml.CreateXmlDocument(false), "P", new PointF(1.5f, 2.25f, 3f));
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                PointF point = PointF.Empty;

                Assert.True(Xml.TryGetPointFFromXmlElement(element.ChildNodes, ref point));
                Assert.Equal(1.5f, point.X);
                Assert.Equal(2.25f, point.Y);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        /// <summary>
        /// A pipe with a slight tilt is snapped to the nearest standard slope of 0.57 degrees (1/100).
        /// </summary>
        [Fact]
        public void XMpLantTiltIsSnappedToTheStandardSlopeAngle()
        {
            var item = new XMpLantSocket();

            Point corrected = item.GetCorrectVector(new Point(1.0, 0.0, 0.01), 0.5, true);

            double degrees = System.Math.Atan2(corrected.Z, corrected.LengthXY()) * 180.0 / System.Math.PI;
            Assert.Equal(0.57, degrees, 6);
        }
    }
}
