using System.Drawing;
using System.Drawing.Imaging;
using ValleLia.Drawing;
using ValleLia.Tools;
using Xunit;
using MathArc = ValleLia.Math.Arc;
using MathCircle = ValleLia.Math.Circle;
using MathPoint = ValleLia.Math.Point;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// Drawing part repairs: fixed colours, envelope arcs and kept states.
    /// </summary>
    public class FixedColourAndEnvelopeTests
    {
        /// <summary>
        /// An image drawn under a fixed colour comes out in that colour, not tinted by it.
        /// </summary>
        [Fact]
        public void FixedColourImageIsPaintedInTheFixedColour()
        {
            var resource = new DrawingResource();
            resource.BeginFixColor(Color.Red, DrawingResource.FixColorFlags.Normal);
            resource.SetupFixColorImageAttributes();
            using (var source = new Bitmap(4, 4))
            using (var target = new Bitmap(4, 4))
            {
                using (Graphics graphics = Graphics.FromImage(source))
                {
                    graphics.Clear(Color.Blue);
                }
                using (Graphics graphics = Graphics.FromImage(target))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawImage(source, new Rectangle(0, 0, 4, 4), 0, 0, 4, 4, GraphicsUnit.Pixel, resource.FixColorImageAttributes);
                }

                Assert.Equal(Color.Red.ToArgb(), target.GetPixel(2, 2).ToArgb());
            }
        }

        /// <summary>
        /// A paper-colour (999) pen set before a keep-paper fixed colour begins is set again in the
        /// paper colour afterwards, not left in the fixed colour.
        /// </summary>
        [Fact]
        public void PaperColourPenStaysPaperColourUnderAKeepPaperFixedColour()
        {
            var resource = new DrawingResource
            {
                BackgroundColor = Color.White,
                Colors = new Colors(),
                Widths = new Widths(),
                Patterns = new PatternsEx(new Patterns()),
            };
            resource.SetPen(999, 1, 1);
            resource.BeginFixColor(Color.Red, DrawingResource.FixColorFlags.Temporary);
            resource.SetPen(999, 1, 1);

            Assert.Equal(Color.White.ToArgb(), resource.Pen.Color.ToArgb());
        }

        /// <summary>
        /// A thick arc running through 0 degrees (300 to 420) is found covered by a circle that
        /// sits on the wrap point.
        /// </summary>
        [Fact]
        public void CircleOnTheWrapPointOfAThickArcCoversIt()
        {
            var arc = new MathArc
            {
                Center = new MathPoint(0, 0, 0), Normal = MathPoint.ZVector, Vector = MathPoint.XVector,
                Radius = 100, StartAngle = 300, SweepAngle = 120,
            };
            var circle = new MathCircle
            {
                Center = new MathPoint(95, 0, 0), Normal = MathPoint.ZVector, Vector = MathPoint.XVector, Radius = 16.5,
            };

            Assert.True(EnvelopeData.FindEnvelopeLine(arc, 10, circle));
        }

        /// <summary>
        /// A key set Double and then Single is kept once, as Single.
        /// </summary>
        [Fact]
        public void KeyTurnedFromDoubleToSingleIsCountedOnce()
        {
            var status = new ExternalDoubleSingleStatus();
            status.SetState(1, 5, ExternalDoubleSingleState.Double);
            status.SetState(1, 5, ExternalDoubleSingleState.Single);

            Assert.Equal(1, status.Count);
            Assert.Equal(0, status.DoubleCount);
            Assert.Equal(ExternalDoubleSingleState.Single, status.GetState(1, 5));
        }

        /// <summary>
        /// A copied layer draws with the single pen exactly when its source does.
        /// </summary>
        [Fact]
        public void LayerCopyTakesTheSinglePenSwitch()
        {
            var copy = new Layer();
            copy.Copy(new Layer { EnabledSinglePen = true, SinglePenWidth = 3 });

            Assert.True(copy.EnabledSinglePen);
        }
    }
}
