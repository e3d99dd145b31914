/*
 * Keeps an image together with a scaled-down copy of it, and disposes both together.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ValleLia.Web.Imaging
{
    /// <summary>
    /// An image with a thumbnail made from it that fits inside the given size, keeping the image's
    /// proportions.
    /// </summary>
    public sealed class ImageWithThumbnail : IDisposable
    {
        public Image Original { get; }

        public Image Thumbnail { get; }

        public ImageWithThumbnail(Image original, int thumbnailWidth, int thumbnailHeight)
        {
            Original = original ?? throw new ArgumentNullException(nameof(original));
            // The smaller ratio makes the image fit in both directions: 800x600 into 200x200 gives
            // min(0.25, 0.333) = 0.25, so 200x150.
            var scale = System.Math.Min((double)thumbnailWidth / original.Width, (double)thumbnailHeight / original.Height);
            // Each side is at least one pixel, so a 1000x10 image scaled into 100x100 becomes
            // 100x1.
            var width = System.Math.Max(1, (int)System.Math.Round(original.Width * scale));
            var height = System.Math.Max(1, (int)System.Math.Round(original.Height * scale));
            var thumbnail = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(thumbnail))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(original, 0, 0, width, height);
            }
            Thumbnail = thumbnail;
        }

        public void Dispose()
        {
            // The original passed in is disposed here too, so once handed over it belongs to this
            // object.
            Original.Dispose();
            Thumbnail.Dispose();
        }
    }
}
