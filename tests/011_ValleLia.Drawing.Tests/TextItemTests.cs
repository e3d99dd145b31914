using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Drawing;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// A text's glyphs are drawn inside the view's clip: the view's buffers are clipped to the
    /// window, and the text's own matrix is then put on the view's transform (under Mono,
    /// Graphics.MultiplyTransform moved the clip off the window and every glyph was cut away).
    /// A mark label anchored at its bottom sits above its point, as an upward offset puts it.
    /// </summary>
    public class TextItemTests
    {
        [Fact]
        public void GlyphsOfATextDrawInsideTheViewClip()
        {
            // One 10-unit "W" laid out in the 1000-unit em space, as Text.Setting lays it out.
            var data = new ValleLia.Drawing.Text.DrawingData(1)
            {
                String = "W", FamilyName = "DejaVu Sans", CharacterHeight = 10, CharacterWidth = 10,
                Range = new RectangleF(0, 0, 1000, 1000),
            };
            data.Ranges[0] = data.Range;
            var text = new TextItem();
            text.Set(data, new PointF(0, 40), new ValleLia.Math.Point(1, 0, 0), new ValleLia.Math.Point(0, 1, 0), 1F);
            var texts = new TextItems();
            texts.Add(text);
            using (var bitmap = new Bitmap(200, 200))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.SetClip(new RectangleF(0, 0, 200, 200));
                    graphics.Transform = new Matrix(2.5F, 0, 0, 2.5F, 10, 150);
                    var resource = new DrawingResource { Graphics = graphics, Scale = 2.5F, Colors = new ValleLia.Tools.Colors() };
                    resource.Colors[1].Color = Color.Black;
                    texts.Draw(resource, false);
                }

                // The glyph cell is (10,50)-(35,75) on the bitmap.
                int inked = 0;
                for (int x = 10; x < 35; x++)
                    for (int y = 50; y < 75; y++)
                        if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                            inked++;
                Assert.True(inked > 30, inked + " pixels inked");
            }
        }

        private class ProbedTextMark : TextMarkItem
        {
            public StringAlignment LineAlignment { get { return lineAlignment; } }
        }

        [Fact]
        public void ABottomAnchoredMarkLabelSitsAboveItsAnchorAsAnUpwardOffsetDoes()
        {
            var upward = new ProbedTextMark();
            upward.Set(new PointF(0, 0), "A", new PointF(0, 1), 10);
            var bottom = new ProbedTextMark();
            bottom.Set(new PointF(0, 0), "A", ValleLia.Drawing.Text.Alignment.LeftBottom);
            var top = new ProbedTextMark();
            top.Set(new PointF(0, 0), "A", ValleLia.Drawing.Text.Alignment.Top);

            Assert.Equal(StringAlignment.Far, upward.LineAlignment);
            Assert.Equal(StringAlignment.Far, bottom.LineAlignment);
            Assert.Equal(StringAlignment.Near, top.LineAlignment);
        }
    }
}
