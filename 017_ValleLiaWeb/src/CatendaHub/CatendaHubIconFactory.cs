using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace ValleLia.Web.CatendaHub
{
    /// <summary>
    /// Round user icons: a picture cut to a circle, or the initials of a name on a colour that the
    /// name picks.
    /// </summary>
    public static class CatendaHubIconFactory
    {
        public const int Size = 32;

        private static readonly Color[] Backgrounds =
        {
            Color.FromArgb(0x1E, 0x88, 0xE5), Color.FromArgb(0x43, 0xA0, 0x47), Color.FromArgb(0xF4, 0x51, 0x1E),
            Color.FromArgb(0x8E, 0x24, 0xAA), Color.FromArgb(0x00, 0x89, 0x7B), Color.FromArgb(0x6D, 0x4C, 0x41),
        };

        /// <summary>
        /// The initials of up to two words of the name ("Taro Yamada" gives "TY").
        /// </summary>
        public static Image Create(string name)
        {
            var words = (name ?? "").Split(new[] { ' ', '\u3000' }, StringSplitOptions.RemoveEmptyEntries);
            var initials = string.Concat(words.Take(2).Select(w => char.ToUpperInvariant(w[0])));
            var background = Backgrounds[words.Sum(w => w.Sum(c => c)) % Backgrounds.Length];
            var icon = new Bitmap(Size, Size);
            using (var graphics = Graphics.FromImage(icon))
            using (var brush = new SolidBrush(background))
            using (var font = new Font(FontFamily.GenericSansSerif, Size / 3f, FontStyle.Bold, GraphicsUnit.Pixel))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.FillEllipse(brush, 0, 0, Size - 1, Size - 1);
                graphics.DrawString(initials, font, Brushes.White, new RectangleF(0, 0, Size, Size), format);
            }
            return icon;
        }

        /// <summary>
        /// A new image; the picture given is not kept.
        /// </summary>
        public static Image Create(Image image)
        {
            var icon = new Bitmap(Size, Size);
            using (var graphics = Graphics.FromImage(icon))
            using (var path = new GraphicsPath())
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                path.AddEllipse(0, 0, Size - 1, Size - 1);
                graphics.SetClip(path);
                graphics.DrawImage(image, 0, 0, Size, Size);
            }
            return icon;
        }
    }
}
