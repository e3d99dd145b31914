using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Drawing;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// The GDI drawing of a view: points are taken to device pixels by the view's scale and
    /// offset, and the view's clip holds the drawing in (here through System.Drawing, as there is
    /// no gdi32).
    /// </summary>
    public class GdiGraphicsTests
    {
        [Fact]
        public void SolidFillCoversTheScaledPathInsideTheViewClipOnly()
        {
            using (var bitmap = new Bitmap(40, 40))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.Transform = new Matrix(2, 0, 0, 2, 0, 0);
                    graphics.SetClip(new RectangleF(0, 0, 10, 20));
                    var resource = new DrawingResource { Graphics = graphics };

                    resource.BeginGdi();
                    resource.GdiGraphics.SetFillBrush(Color.Red, true);
                    resource.GdiGraphics.Fill(
                        new List<PointF> { new PointF(0, 0), new PointF(20, 0), new PointF(20, 20), new PointF(0, 20) },
                        new List<byte> { 6, 2, 2, 3 });
                    resource.EndGdi();
                }

                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(5, 20).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(18, 38).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(30, 20).ToArgb());
            }
        }
    }
}
